using Xunit;
using LORROREL.StepperBoard;
using LORROREL.StepperBoard.StandIn;

namespace LORROREL.StepperBoard.Tests
{
    public class NCRouterTests
    {
        // NCRouter2D
        [Fact]
        public void NCRouter2DGoesToAndKeepsItsLongIdleTime()
        {
            using BoardStandIn board = new BoardStandIn("BC2D20NCRouter 1.10 COPYRIGHT 2009");
            NCRouter2D nc = TestLink.Open(board).CreateNCRouter2DRef();
            nc.CheckCopyright();
            Assert.Equal(NCRouter2D.NC_BOARDTYPE_BC2D20, nc.BoardType);
            int cStart = board.Received.Length;
            nc.GoToLocation(100, 200);
            Assert.Equal(60000, nc.LongIdleTime);
            Assert.Equal(100, nc.ReportCurrentX());
            nc.SetCurrentWhenMotorInMotion(1.5);
            Assert.Equal("100X200YGh1B-1?1500H", TestLink.Sent(board, ref cStart));
        }

        // NCRouter4D
        [Fact]
        public void NCRouter4DQueuesPausesAndRestarts()
        {
            using BoardStandIn board = new BoardStandIn("BC4E20NCRouter 1.05 COPYRIGHT 2010");
            NCRouter4D nc = TestLink.Open(board).CreateNCRouter4DRef();
            nc.CheckCopyright();
            int cStart = board.Received.Length;
            nc.GoToLocation(1, 2, 3, 4);
            Assert.Equal(2, nc.ReportCurrentX());
            nc.QueueRelaySet(3);
            nc.PauseMotors();
            // After the q, h is answered with P0* until r is sent, so only the second wait
            // returns.
            Assert.Throws<StepperBoardUnexpectedlyPausedException>(() => nc.IdleWaitForFullyStopped());
            nc.RequestMotorRestart();
            nc.IdleWaitForFullyStopped();
            Assert.Equal("1W2X3Y4ZGh2B-1?-3Dhqhrh", TestLink.Sent(board, ref cStart));
        }

        // NCRouter6D, as a program connects it itself
        [Fact]
        public void NCRouter6DSixAxesFloatsArcsAndMotorsAB()
        {
            using BoardStandIn board = new BoardStandIn("BC6D20NCRouter 1.00 COPYRIGHT 2011");
            StepperBoardIO io = new StepperBoardIO();
            io.FastIdleTime = 2000;
            io.PortOpen(board.PortName);
            NCRouter6D nc = new NCRouter6D();
            io.BoardConnect(nc);
            nc.CheckCopyright();
            int cStart = board.Received.Length;
            nc.GoToLocation(1, 2, 3, 4, 5, 6);
            nc.SetCurrentCoordinates(7, 8, 9, 10, 11, 12);
            // Six comma-separated values go out with one letter, and BoardStandIn keeps the text
            // after the last comma, so = stores 12 in register -1.
            Assert.Equal(12, nc.ReportCurrentX());
            nc.SetRunRate(12.5);
            nc.SetStopOKRate(-0.25);
            // 1e7 goes out as 10000000P, and the -1 in EEPromWriteData below goes out as
            // 4294967295e, its unsigned 32-bit form.
            nc.SetRampRate(1e7);
            nc.DrawArc(10.5, 0, 90, 8);
            nc.QueueSetIOPorts(5);
            nc.EEPromWriteData(3, -1);
            // A text field is sent as 3[hello followed by CR, and BoardStandIn answers it with the
            // text between line breaks followed by a *.
            Assert.Equal("hello*", nc.SetTextField(3, "hello"));
            nc.SetReportQueueElementSnapshot(4);
            Assert.Equal(4, nc.ReportQueueElementCurrentExecutionID());
            nc.AsynchGoToLocation("B", 700);
            // BoardStandIn drops the $ in 700$G and writes 700 to register -1 through G, which the
            // -1? query returns.
            Assert.Equal(700, nc.ReportCurrentB());
            nc.SelectMotor("A");
            nc.SelectMotor("B");
            nc.PauseMotors();
            Assert.Throws<StepperBoardUnexpectedlyPausedException>(() => nc.IdleWaitForFullyStopped());
            Assert.Equal("1,2,3,4,5,6,Gh7,8,9,10,11,12=h2m-1?12.5R-0.25K10000000P0,90,8,10.5$Ah-5Dh-3e4294967295e3[hello\r4E32m700$Gh-1?16m32mqh",
                TestLink.Sent(board, ref cStart));
        }
    }
}
