using Xunit;
using LORROREL.StepperBoard;
using LORROREL.StepperBoard.StandIn;

namespace LORROREL.StepperBoard.Tests
{
    public class PotBoardTests
    {
        // PotStepper
        [Fact]
        public void PotStepperMovesAndReportsPerMotor()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            PotStepper pot = TestLink.Open(board).CreatePotStepperRef();
            pot.CheckCopyright();
            // cStart is read after CheckCopyright, so the banner exchange is left out and the
            // first Sent slice holds only the commands that follow.
            int cStart = board.Received.Length;
            pot.SetRunRate("X", 2000);
            pot.SetRampRate("X", 300);
            pot.GoToLocation("X", 1200);
            Assert.Equal("X2000R300P1200GI", TestLink.Sent(board, ref cStart));
            Assert.Equal(1200, pot.ReportCurrentLocation("X"));
            Assert.Equal(300, pot.ReportRampRate("X"));
            Assert.Equal(2000, pot.ReportRunRate("X"));
            // Each report sends one numbered query ending in '?', here -1, -3 and -10 in call
            // order, and returns the answer as a number.
            Assert.Equal("-1?-3?-10?", TestLink.Sent(board, ref cStart));
            pot.SetStopOKRate("Y", 50);
            pot.SeekLocation("Y", -40);
            pot.SetCurrentWhenMotorInMotion("Y", 200);
            pot.SetCurrentWhenMotorIdle("Y", 20);
            Assert.Equal(50, pot.ReportStopOKRate("Y"));
            Assert.Equal(-40, pot.ReportTargetPosition("Y"));
            Assert.Equal(200, pot.ReportWindingsState("Y"));
            Assert.Equal(20, pot.ReportStopWindingsState("Y"));
            // Set commands and reports can share one slice: four set commands for Y, then the
            // queries -11, -4, -6 and -7 in the order of the asserts above.
            Assert.Equal("Y50K-40SI200H20W-11?-4?-6?-7?", TestLink.Sent(board, ref cStart));
            pot.MarkCurrentLocation("B");
            pot.GoToMarkedLocation("B");
            pot.Slew("B", -1);
            pot.StopMotor("B", true);
            pot.SetVerboseMode(1);
            // SetVerboseMode(1) is expected to set the object's own VerboseResponse flag as well
            // as send a command.
            Assert.True(pot.VerboseResponse);
            Assert.Equal("B0M1MI-SZI1V", TestLink.Sent(board, ref cStart));
            pot.ResetBoard(2);
            // The reset command's text is not checked here; the test only expects the Y location
            // to read back as 0 afterwards.
            Assert.Equal(0, pot.ReportCurrentLocation("Y"));
        }

        // current-based two-axis pot boards
        [Fact]
        public void CurrentBasedBoardsSendDacCodesAndFirmwareBits()
        {
            using BoardStandIn boardOld = new BoardStandIn("BCPotStepper 1.22 COPYRIGHT 2005");
            BC2D15PotStepper bcOld = TestLink.Open(boardOld).CreateBC2D15PotStepperRef();
            bcOld.CheckCopyright();
            int cStart = boardOld.Received.Length;
            bcOld.SetIO6AndIO7Directions(3);
            bcOld.SetLimitSwitchEnables(255);
            bcOld.SetCurrentWhenMotorInMotion("X", 1.0);
            bcOld.SetCurrentWhenMotorIdle(0.0);
            bcOld.DirectPulseControlMode(2, 1);
            Assert.Equal("192T207TX170H0W18E", TestLink.Sent(boardOld, ref cStart));
            // On this board, 3.0 gives the code 255 and 0.001 gives 1, not 0.
            Assert.Equal(255, bcOld.CalculateDacFromMotorCurrent(3.0));
            Assert.Equal(1, bcOld.CalculateDacFromMotorCurrent(0.001));

            using BoardStandIn boardNew = new BoardStandIn("BCPotStepper 2.05 COPYRIGHT 2006");
            BC2D15PotStepper bcNew = TestLink.Open(boardNew).CreateBC2D15PotStepperRef();
            bcNew.CheckCopyright();
            cStart = boardNew.Received.Length;
            bcNew.SetIO6AndIO7Directions(3);
            bcNew.SetLimitSwitchEnables(255);
            // The same two calls made on the 1.22 board produce different text on 2.05 firmware,
            // so the banner version picks the encoding.
            Assert.Equal("768T1023T", TestLink.Sent(boardNew, ref cStart));

            using BoardStandIn boardRouter = new BoardStandIn("BC2D20PotRouter 5.01 COPYRIGHT 2007", "-15=40000");
            BC2D15PotRouter router = TestLink.Open(boardRouter).CreateBC2D15PotRouterRef();
            router.CheckCopyright();
            // MaxRate comes from the preset answer to query -15, which is read during
            // CheckCopyright or after it.
            Assert.Equal(40000, router.MaxRate);
            Assert.Equal(2, router.CheckFirmwareType());
            cStart = boardRouter.Received.Length;
            router.SetCurrentWhenMotorInMotion(1.5);
            // On the router, the motion current takes no motor name and 1.5 is sent as 1500.
            Assert.Equal("1500H", TestLink.Sent(boardRouter, ref cStart));
            Assert.Throws<StepperBoardUnimplementedFeature>(() => router.SetMicrostepSize(2));

            using BoardStandIn boardUC = new BoardStandIn("UCDualStepper 1.10 COPYRIGHT 2008");
            UCDualStepper uc = TestLink.Open(boardUC).CreateUCDualStepperRef();
            uc.CheckCopyright();
            // The UC board maps current the other way from the BC board: 0.0 gives 255 and 1.0
            // gives 1.
            Assert.Equal(255, uc.CalculateDacFromMotorCurrent(0.0));
            Assert.Equal(1, uc.CalculateDacFromMotorCurrent(1.0));
            // The board type is set before cStart and before the current call, so "76H" is the
            // expected code for this type.
            uc.UCCBoardType = UCPotStepper.UC_BOARD_UCC3015;
            cStart = boardUC.Received.Length;
            uc.SetCurrentWhenMotorInMotion(1.0);
            Assert.Equal("76H", TestLink.Sent(boardUC, ref cStart));
        }

        // GenStepper version 5 features, refused on older firmware
        [Fact]
        public void GenStepperVersion5Features()
        {
            using BoardStandIn board = new BoardStandIn("GenStepper 5.02 COPYRIGHT 2006", "-15=48000", "16387=77");
            StepperBoardIOClassBuilder io = TestLink.Open(board);
            GenStepper gen = io.CreateGenStepperRef();
            gen.CheckCopyright();
            // Here MaxRate 48000 comes from the preset -15 answer. The 2.05 board below has no
            // such answer and gives 62500.
            Assert.Equal(48000, gen.MaxRate);
            int cStart = board.Received.Length;
            gen.EEPromWriteData(3, 77);
            Assert.Equal(77, gen.EEPromReadData(3));
            gen.RelayClose(5);
            Assert.Equal(2, gen.ReportAToDValue(2));
            gen.SetPotRateScales("X", 100, 2000, 10, 1000);
            gen.SetIOConfig(3);
            gen.SetBoardBaudRate(4800);
            // One slice covers the EEPROM, relay, A-to-D, rate-scale, I/O-config and baud calls,
            // so their call order must match this string.
            Assert.Equal("65539e77e16387?5C2aX0r1602r163r32004r16005r1r3t4800b", TestLink.Sent(board, ref cStart));
            // After SetBoardBaudRate, the builder's own BaudRate also reads 4800.
            Assert.Equal(4800, io.BaudRate);

            using BoardStandIn boardOld = new BoardStandIn("GenStepper 2.05 COPYRIGHT 2004");
            GenStepper genOld = TestLink.Open(boardOld).CreateGenStepperRef();
            genOld.CheckCopyright();
            Assert.Equal(62500, genOld.MaxRate);
            // On 2.05 firmware, each of these version 5 features throws
            // StepperBoardUnimplementedFeature.
            Assert.Throws<StepperBoardUnimplementedFeature>(() => genOld.EEPromReadData(3));
            Assert.Throws<StepperBoardUnimplementedFeature>(() => genOld.RelayClose(5));
            Assert.Throws<StepperBoardUnimplementedFeature>(() => genOld.SetBoardBaudRate(4800));
        }

        // four-axis pot boards
        [Fact]
        public void FourAxisPotBoards()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper4D 2.05 COPYRIGHT 2004", "-13=20");
            PotStepper4D pot = TestLink.Open(board).CreatePotStepper4DRef();
            pot.CheckCopyright();
            int cStart = board.Received.Length;
            pot.SelectMotor("WZ");
            pot.SetIOPorts(5);
            pot.SetSlewSwitchEnables(3);
            pot.SetLimitSwitchEnables(1, 2);
            pot.SetIdleWindingsHigh("X", 3);
            pot.SetMotorBacklash("X", 20);
            Assert.Equal(20, pot.ReportMotorBacklash("X"));
            // ReportMotorBacklash sends query -13 and returns the preset answer 20.
            Assert.Equal("9B5C3U513T2B55W20F-13?", TestLink.Sent(board, ref cStart));

            using BoardStandIn boardBC = new BoardStandIn("BC4E20PotRouter 5.01 COPYRIGHT 2008", "-15=30000", "7=2816");
            BC4E15PotRouter bc = TestLink.Open(boardBC).CreateBC4E15PotRouterRef();
            bc.CheckCopyright();
            // BoardType follows the banner: 3 for this BC4E20 5.01 router and 1 for the BC4D15
            // 2.05 router below.
            Assert.Equal(3, bc.BoardType);
            Assert.Equal(30000, bc.MaxRate);
            // The two routers read different queries, 7 here and 5 below, and turn the answers
            // 2816 and 112 into 11 and 7.
            Assert.Equal(11, bc.ReportIOPorts());
            // The same 1.5 gives 1500 on the newer router and 255 on the older one.
            Assert.Equal(1500, bc.CalculateDacFromMotorCurrent(1.5));
            Assert.Throws<StepperBoardUnimplementedFeature>(() => bc.SetMicrostepSize(2));
            using BoardStandIn boardBCOld = new BoardStandIn("BC4D15PotRouter 2.05 COPYRIGHT 2004", "5=112");
            BC4E15PotRouter bcOld = TestLink.Open(boardBCOld).CreateBC4E15PotRouterRef();
            bcOld.CheckCopyright();
            Assert.Equal(1, bcOld.BoardType);
            Assert.Equal(7, bcOld.ReportIOPorts());
            Assert.Equal(255, bcOld.CalculateDacFromMotorCurrent(1.5));

            using BoardStandIn boardSD = new BoardStandIn("SD4DPotRouter 5.00 COPYRIGHT 2009", "11=4660");
            SD4DPotRouter sd = TestLink.Open(boardSD).CreateSD4DPotRouterRef();
            sd.CheckCopyright();
            cStart = boardSD.Received.Length;
            sd.SetDac(1, 6.0);
            // ReportAllIOPorts on this board sends query 11 and returns the preset 4660 unchanged.
            Assert.Equal(4660, sd.ReportAllIOPorts());
            Assert.Equal("511A11?", TestLink.Sent(boardSD, ref cStart));
            // The SD4D router refuses SendSPIData, while the SD4D FIFO board below sends it.
            Assert.Throws<StepperBoardUnimplementedFeature>(() => sd.SendSPIData(8, 2, 0x1234));
            using BoardStandIn boardFifo = new BoardStandIn("SD4DFifoStepper 2.05 COPYRIGHT 2009", "9=5", "7=3", "-7=1");
            SD4DFifoStepper fifo = TestLink.Open(boardFifo).CreateSD4DFifoStepperRef();
            fifo.CheckCopyright();
            cStart = boardFifo.Received.Length;
            fifo.SendSPIData(8, 2, 0x1234);
            // On the FIFO board, ReportAllIOPorts sends queries 9, 7 and -7, which are answered 5,
            // 3 and 1, and combines them into 66309.
            Assert.Equal(66309, fifo.ReportAllIOPorts());
            fifo.SetDac(1, 1.0);
            Assert.Equal("1193032F9?7?-7?307A", TestLink.Sent(boardFifo, ref cStart));
            // No -15 answer is preset for this board, and MaxRate is expected to be 50000.
            Assert.Equal(50000, fifo.MaxRate);
        }

        // RelayStepper
        [Fact]
        public void RelayStepperRelaysAndPulseCount()
        {
            using BoardStandIn board = new BoardStandIn("RelayStepper 1.05 COPYRIGHT 2004");
            RelayStepper relay = TestLink.Open(board).CreateRelayStepperRef();
            relay.CheckCopyright();
            int cStart = board.Received.Length;
            relay.RelayClose(1);
            relay.RelayOpen(2);
            relay.RelaySet(3);
            // ReadPulseCount(250) is expected to send "250Q" and return 250.
            Assert.Equal(250, relay.ReadPulseCount(250));
            Assert.Equal("1C2U3D250Q", TestLink.Sent(board, ref cStart));
            // the 'Q' read waits for its reply for the read time, not the short idle time
            Assert.Contains("Q", relay.LongWaitCommands);
            Assert.Equal(60000, relay.LongIdleTime);
        }
    }
}
