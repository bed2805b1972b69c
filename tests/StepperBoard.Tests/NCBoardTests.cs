using Xunit;
using LORROREL.StepperBoard;
using LORROREL.StepperBoard.StandIn;

namespace LORROREL.StepperBoard.Tests
{
    public class NCBoardTests
    {
        // two-axis NC boards
        [Fact]
        public void TwoAxisNCBoardsGoToDrawAndSetCurrents()
        {
            using BoardStandIn board = new BoardStandIn("NCStepper 1.50 COPYRIGHT 2003");
            NCStepper nc = TestLink.Open(board).CreateNCStepperRef();
            nc.CheckCopyright();
            int cStart = board.Received.Length;
            nc.GoToLocation(100, 200);
            Assert.Equal(100, nc.ReportCurrentX());
            Assert.Equal(200, nc.ReportCurrentY());
            nc.SetXYAddressMode(false);
            nc.DrawArc(0, 0, 50, 90, 8, 2);
            Assert.Equal("I100X200YGII-1?I-2?I1=II0X0Y90B8C2D50AI", TestLink.Sent(board, ref cStart));

            using BoardStandIn boardSingle = new BoardStandIn("BC2DNCE 1.00 COPYRIGHT 2004");
            BC2D15NCStepper single = TestLink.Open(boardSingle).CreateBC2D15NCStepperRef();
            single.CheckCopyright();
            cStart = boardSingle.Received.Length;
            single.SetIO6And7(3);
            single.SetCurrentWhenMotorInMotion(1.0, 0.5);
            // The BC2DNCE board sends one H value for the motion current. The BC2DNC board below
            // rejects SetIO6And7 and sends two values, 682 and 341, in the 2:1 ratio of the 1.0
            // and 0.5 arguments.
            Assert.Equal("I192EII170H", TestLink.Sent(boardSingle, ref cStart));

            using BoardStandIn boardDual = new BoardStandIn("BC2DNC 1.00 COPYRIGHT 2004");
            BC2D15NCStepper dual = TestLink.Open(boardDual).CreateBC2D15NCStepperRef();
            dual.CheckCopyright();
            Assert.Throws<StepperBoardUnimplementedFeature>(() => dual.SetIO6And7(3));
            cStart = boardDual.Received.Length;
            dual.SetCurrentWhenMotorInMotion(1.0, 0.5);
            Assert.Equal("II682HI341H", TestLink.Sent(boardDual, ref cStart));

            // CalculateDacFromMotorCurrent needs no port: a board from a builder that opened none
            // gives 57 for 1.5 and 255 for 0.0 on a UCC3030.
            UCNCStepper uc = new StepperBoardIOClassBuilder().CreateUCNCStepperRef();
            uc.UCCBoardType = UCNCStepper.UC_BOARD_UCC3030;
            Assert.Equal(57, uc.CalculateDacFromMotorCurrent(1.5));
            Assert.Equal(255, uc.CalculateDacFromMotorCurrent(0.0));
        }

        // four-axis NC boards
        [Fact]
        public void FourAxisNCBoardsGoToAndAddressModes()
        {
            using BoardStandIn board = new BoardStandIn("NCStepper4D 1.20 COPYRIGHT 2005");
            NCStepper4D nc = TestLink.Open(board).CreateNCStepper4DRef();
            nc.CheckCopyright();
            int cStart = board.Received.Length;
            nc.GoToLocation(1, 2, 3, 4);
            Assert.Equal(2, nc.ReportCurrentX());
            nc.SelectMotor("WZ");
            nc.SetCurrentCoordinates(5, 6, 7, 8);
            // SetCurrentCoordinates sends 6 with X, so register -1 and the next report give 6. The
            // bare = carries no number and changes no register.
            Assert.Equal(6, nc.ReportCurrentX());
            nc.SetCurrentWhenMotorInMotion("Y", 100);
            nc.StopMotors(true);
            // StopMotors sends q, which pauses BoardStandIn, so the i that follows is answered
            // with P0* rather than I0*.
            Assert.Equal("1W2X3Y4ZGi2M-1?9Mi5W6X7Y8Z=2M-1?4M100HqiQ", TestLink.Sent(board, ref cStart));

            using BoardStandIn boardBC = new BoardStandIn("BC4E15NCRouter 2.05 COPYRIGHT 2006");
            BC4E15NCRouter bc = TestLink.Open(boardBC).CreateBC4E15NCRouterRef();
            bc.CheckCopyright();
            Assert.Equal(2, bc.BoardType);
            cStart = boardBC.Received.Length;
            bc.GoToLocation(1, 2, 3, 4);
            bc.UpdateModeIsAbsolute = false;
            bc.SetRequestedXLocation(5);
            bc.UpdateModeIsAbsolute = true;
            bc.SetCurrentWhenMotorInMotion("X", 1.0);
            // The expected string puts 1= before the relative 5x and 0= after it.
            Assert.Equal("1W2X3Y4ZG~I~I1=5x~I0=2M170H", TestLink.Sent(boardBC, ref cStart));
            // This board type throws as unimplemented for pausing, restart requests, arcs and the
            // queue count.
            Assert.Throws<StepperBoardUnimplementedFeature>(() => bc.PauseMotors());
            Assert.Throws<StepperBoardUnimplementedFeature>(() => bc.RequestMotorRestart());
            Assert.Throws<StepperBoardUnimplementedFeature>(() => bc.DrawArc(50, 90, 8, 2, 1));
            Assert.Throws<StepperBoardUnimplementedFeature>(() => bc.LastQueueCount);
        }

        // SD4DNCRouter and SD4DFifoNCStepper, protocol and board type from the firmware version
        [Fact]
        public void SD4DNCBoardsFollowTheirFirmwareVersion()
        {
            using BoardStandIn boardOld = new BoardStandIn("SD4DNCRouter 2.05 COPYRIGHT 2007");
            SD4DNCRouter sdOld = TestLink.Open(boardOld).CreateSD4DNCRouterRef();
            sdOld.CheckCopyright();
            Assert.Equal(SD4DNCRouter.NC_BOARDTYPE_SD4DG, sdOld.BoardType);
            Assert.Equal(SD4DNCRouter.SD4D_MAX_RATE, sdOld.MaxRate);
            int cStart = boardOld.Received.Length;
            sdOld.GoToLocation(1, 2, 3, 4);
            sdOld.EEPromWriteData(2, 9);
            // On version 2.05, EEPromWriteData sends nothing: the expected bytes end with the
            // GoToLocation command.
            Assert.Equal("1W2X3Y4ZGi", TestLink.Sent(boardOld, ref cStart));

            using BoardStandIn boardFifo = new BoardStandIn("SD4DFifoNCStepper 3.00 COPYRIGHT 2008", "-20=45000");
            // The preset gives register -20 the value 45000, which the test expects back as
            // MaxRate. Below, register -15 gives 60000 for version 5.02.
            SD4DFifoNCStepper fifo = TestLink.Open(boardFifo).CreateSD4DFifoNCStepperRef();
            fifo.CheckCopyright();
            Assert.Equal(SD4DNCRouter.NC_BOARDTYPE_SD4DP, fifo.BoardType);
            Assert.Equal(45000, fifo.MaxRate);
            cStart = boardFifo.Received.Length;
            fifo.GoToLocation(1, 2, 3, 4);
            fifo.SetDac(1, 2.5);
            Assert.Equal("1W2X3Y4ZGh383d", TestLink.Sent(boardFifo, ref cStart));

            using BoardStandIn boardX = new BoardStandIn("SD4DNCRouter 5.02 COPYRIGHT 2009", "-15=60000");
            SD4DNCRouter sdX = TestLink.Open(boardX).CreateSD4DNCRouterRef();
            sdX.CheckCopyright();
            Assert.Equal(SD4DNCRouter.NC_BOARDTYPE_SD4DX, sdX.BoardType);
            Assert.Equal(60000, sdX.MaxRate);
            cStart = boardX.Received.Length;
            sdX.EEPromWriteData(2, 9);
            sdX.QueuePause(500);
            sdX.DrawArc(50, 90, 8, 2);
            sdX.PauseMotors();
            // PauseMotors ends in q, so BoardStandIn answers each later h with P0* until r
            // arrives. That is why this wait throws and the one after ResumeMotors returns.
            Assert.Throws<StepperBoardUnexpectedlyPausedException>(() => sdX.IdleWaitForFullyStopped());
            sdX.ResumeMotors();
            sdX.IdleWaitForFullyStopped();
            sdX.StopMotors(true);
            // EEPromWriteData(2, 9) goes out as 65538e9e on version 5.02, unlike version 2.05
            // above.
            Assert.Equal("65538e9e-500ph90B8C2D50AhqhrhqhQ", TestLink.Sent(boardX, ref cStart));
        }
    }
}
