using System;
using System.IO;
using Xunit;
using LORROREL.StepperBoard;
using LORROREL.StepperBoard.StandIn;

namespace LORROREL.StepperBoard.Tests
{
    public class LinkTests
    {
        // open a board's port and verify its firmware
        [Fact]
        public void PortOpenAndTestReadsTheFirmwareFromTheCopyright()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            StepperBoardIOClassBuilder io = new StepperBoardIOClassBuilder();
            io.FastIdleTime = 2000;
            io.PortOpenAndTest(board.PortName);
            Assert.True(io.PortIsOpen());
            Assert.Equal("PotStepper 2.05 COPYRIGHT 2004", io.Copyright);
            Assert.Equal("POTSTEPPER", io.FirmwareNameFromCopyright());
            Assert.Equal("2.05", io.FirmwareVersionFromCopyright());
            Assert.Equal(2, io.FirmwareMajorVersionFromCopyright());
            Assert.Equal(5, io.FirmwareMinorVersionFromCopyright());
            Assert.Throws<StepperBoardFailedCopyrightException>(() => io.CreateGenStepperRef().CheckCopyright());
            Assert.Equal(0, io.WhichCopyright("GenStepper  NCStepper "));
            io.CreatePotStepperRef().CheckCopyright();
            io.ReleaseAll();
        }

        [Fact]
        public void CopyrightWordInMixedCaseEndsTheVersion()
        {
            StepperBoardIO io = new StepperBoardIO();
            io.Copyright = "SerRoute Copyright 2005";
            Assert.Equal("BETA", io.FirmwareVersionFromCopyright());
            Assert.Equal(0, io.FirmwareMajorVersionFromCopyright());
        }

        // find the board's port by itself; no port here holds a board, and a port that no board answers is left closed
        [Fact]
        public void PortSearchWithNoBoardRaisesPortOpen()
        {
            StepperBoardIO io = new StepperBoardIO();
            // A new StepperBoardIO already has a current board route that points back to it.
            Assert.Same(io, io.BoardRouteCurrent.StepperIO);
            io.FastIdleTime = 2000;
            Assert.Throws<StepperBoardPortOpenException>(() => io.PortOpen(""));
            Assert.Throws<StepperBoardFailedCopyrightException>(() => io.PortOpenAndTest(TestLink.SilentPortName()));
            Assert.False(io.PortIsOpen());
        }

        // command sequences, replies and switches
        [Fact]
        public void CommandSequencesAndSwitches()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            StepperBoardIOClassBuilder io = TestLink.Open(board);
            // BoardStandIn echoes the number sent before an ordinary letter such as Q, so the
            // reply is CR LF ,25 CR LF *. LastLine is the text after the last line break, and
            // LastCommaResult is the number after the comma.
            Assert.Equal(0, io.StringWriteDataThenCommand(25, "Q"));
            Assert.Equal("\r\n,25\r\n*", io.LastResponse);
            Assert.Equal("*", io.LastLine);
            Assert.Equal("25", io.LastCommaResult);
            io.StringWriteCommandSequence("q");
            Assert.Equal(1, io.StringWriteCommandSequence("I"));
            // Sequences that begin with '/' change link settings, as the asserts read back: /B
            // sets the baud rate, /C the long-wait command letters (set to QX, read back as QXI),
            // /I the long idle time and /P the port, which it opens again after PortClose.
            io.StringWriteCommandSequence("/B,4800");
            Assert.Equal(4800, io.BaudRate);
            io.StringWriteCommandSequence("/C,QX");
            Assert.Equal("QXI", io.LongWaitCommands);
            io.StringWriteCommandSequence("/I,5000");
            Assert.Equal(5000, io.LongIdleTime);
            io.PortClose();
            io.StringWriteCommandSequence("/P," + board.PortName);
            Assert.True(io.PortIsOpen());
            Assert.Equal(board.PortName, io.PortName);
        }

        // log the serial traffic to a file
        [Fact]
        public void LogFileHoldsTheTrafficUntilClosed()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            StepperBoardIOClassBuilder io = TestLink.Open(board);
            string strLogFile = Path.GetTempFileName();
            io.LogFileOpen(strLogFile);
            // The log must show the sent text, the reply with CR and LF written as (0x0D)(0x0A),
            // the problem line and the closing line. 8Q, which is sent after LogFileClose, must
            // not appear.
            io.StringWriteCommandSequence("7Q");
            io.LogFileWriteTime(StepperBoardIO.LOGFILE_TYPE.LOGFILE_PROBLEM, "slow board");
            io.LogFileClose();
            io.StringWriteCommandSequence("8Q");
            string strLog = File.ReadAllText(strLogFile);
            // The file is deleted before the asserts, so it is removed even when one of them
            // fails.
            File.Delete(strLogFile);
            Assert.Contains("EVENT:LOG File '" + strLogFile + "' opened.", strLog);
            Assert.Contains("SENT:7Q", strLog);
            Assert.Contains("RCVD:(0x0D)(0x0A),7(0x0D)(0x0A)*", strLog);
            Assert.Contains("PROBLEM:slow board", strLog);
            Assert.Contains("LOG FILE CLOSING:LOG FILE CLOSED", strLog);
            Assert.DoesNotContain("8Q", strLog);
        }

        // keep the PC awake on every serial read and write, through the kernel32 stand-in
        [Fact]
        public void EveryReadAndWriteKeepsTheSystemAwake()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            StepperBoardIO io = new StepperBoardIO();
            io.PortOpen(board.PortName);
            // PollKeepSystemAwake(1u) is expected to return the 3 set in AutoAwakeFlags once a
            // character has been written.
            io.AutoAwakeFlags = 3u;
            io.CharWrite('~');
            Assert.Equal(3u, io.PollKeepSystemAwake(1u));
            io.PortClose();
        }

        // routed boards share one bus
        [Fact]
        public void RoutedBoardsShareTheBus()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            StepperBoardIOClassBuilder io = TestLink.Open(board);
            PotStepper potFirst = io.CreatePotStepperRef("{0}<");
            PotStepper potSecond = io.CreatePotStepperRef("{1}<");
            // The expected tail shows a route prefix written when the addressed board changes:
            // {0}< once before both 100R and 5P, and {1}< again before 200R.
            potFirst.SetRunRate(100);
            potFirst.SetRampRate(5);
            potSecond.SetRunRate(200);
            Assert.EndsWith("{1}<{0}<100R5P{1}<200R", board.Received);
            BinaryRoutedBoard binary = io.CreateBinaryRoutedBoardRef("{2}<");
            binary.BufferWrite("9Q");
            // The reply CR LF ,9 CR LF * is exactly 7 characters, the count BufferRead asks for.
            Assert.Equal("\r\n,9\r\n*", binary.BufferRead(7, 500));
            int cStart = board.Received.Length;
            // Each of the five bytes {, }, <, > and \ arrives as three backslashes followed by the
            // byte itself, 20 bytes in all.
            binary.BufferWrite("{}<>\\");
            Assert.Equal(@"\\\{\\\}\\\<\\\>\\\\", TestLink.ReceivedFrom(board, cStart, 20));
            // A route missing its closing brace and one with 0000 inside the braces are both
            // rejected.
            Assert.Throws<StepperBoardIllegalArgumentException>(() => io.CreateBinaryRoutedBoardRef("{2<"));
            Assert.Throws<StepperBoardIllegalArgumentException>(() => io.CreateBinaryRoutedBoardRef("{0000}<"));
        }

        // errors carry the link's and the board's state
        [Fact]
        public void ErrorCarriesLinkAndBoardState()
        {
            StepperBoardIO io = new StepperBoardIO();
            // An unknown '/' letter throws even with no port open. The exception carries the port
            // and the route under these Data keys, which ToString writes as <key>= entries.
            StepperBoardIllegalArgumentException ex = Assert.Throws<StepperBoardIllegalArgumentException>(() => io.StringWriteCommandSequence("/Z,1"));
            Assert.True(ex.Data.Contains("StepperBoardIO.Comport"));
            Assert.True(ex.Data.Contains("StepperBoardIO.Board.Route"));
            Assert.Contains("<StepperBoardIO.Comport>=", ex.ToString());
            Assert.Contains("<StepperBoardIO.Board.Route>=", ex.ToString());
        }

        // every board comes from the class builder joined to the link, with or without a route
        [Fact]
        public void ClassBuilderJoinsEveryBoardToTheLink()
        {
            // Each entry calls one builder factory, using the route overload when r is given and
            // the default overload when r is null.
            Func<StepperBoardIOClassBuilder, string, _BoardRoute>[] afnCreate =
            {
                (io, r) => r == null ? io.CreateBC2D15NCStepperRef() : io.CreateBC2D15NCStepperRef(r),
                (io, r) => r == null ? io.CreateBC2D15PotRouterRef() : io.CreateBC2D15PotRouterRef(r),
                (io, r) => r == null ? io.CreateBC2D15PotStepperRef() : io.CreateBC2D15PotStepperRef(r),
                (io, r) => r == null ? io.CreateBC4E15NCRouterRef() : io.CreateBC4E15NCRouterRef(r),
                (io, r) => r == null ? io.CreateBC4E15PotRouterRef() : io.CreateBC4E15PotRouterRef(r),
                (io, r) => r == null ? io.CreateBinaryRoutedBoardRef() : io.CreateBinaryRoutedBoardRef(r),
                (io, r) => r == null ? io.CreateGenStepperRef() : io.CreateGenStepperRef(r),
                (io, r) => r == null ? io.CreateNCStepperRef() : io.CreateNCStepperRef(r),
                (io, r) => r == null ? io.CreateNCRouter2DRef() : io.CreateNCRouter2DRef(r),
                (io, r) => r == null ? io.CreateNCRouter4DRef() : io.CreateNCRouter4DRef(r),
                (io, r) => r == null ? io.CreateNCStepper4DRef() : io.CreateNCStepper4DRef(r),
                (io, r) => r == null ? io.CreatePotStepperRef() : io.CreatePotStepperRef(r),
                (io, r) => r == null ? io.CreatePotStepper4DRef() : io.CreatePotStepper4DRef(r),
                (io, r) => r == null ? io.CreateRelayStepperRef() : io.CreateRelayStepperRef(r),
                (io, r) => r == null ? io.CreateSD4DFifoNCStepperRef() : io.CreateSD4DFifoNCStepperRef(r),
                (io, r) => r == null ? io.CreateSD4DFifoStepperRef() : io.CreateSD4DFifoStepperRef(r),
                (io, r) => r == null ? io.CreateSD4DNCRouterRef() : io.CreateSD4DNCRouterRef(r),
                (io, r) => r == null ? io.CreateSD4DPGenIORef() : io.CreateSD4DPGenIORef(r),
                (io, r) => r == null ? io.CreateSD4DPotRouterRef() : io.CreateSD4DPotRouterRef(r),
                (io, r) => r == null ? io.CreateSerRouteRef() : io.CreateSerRouteRef(r),
                (io, r) => r == null ? io.CreateUCDualStepperRef() : io.CreateUCDualStepperRef(r),
                (io, r) => r == null ? io.CreateUCNCStepperRef() : io.CreateUCNCStepperRef(r),
                (io, r) => r == null ? io.CreateUCPotStepperRef() : io.CreateUCPotStepperRef(r),
            };
            foreach (Func<StepperBoardIOClassBuilder, string, _BoardRoute> fnCreate in afnCreate)
            {
                // Each check gets a fresh builder, so the board made with a route and the one made
                // without it never share a link.
                StepperBoardIOClassBuilder ioRouted = new StepperBoardIOClassBuilder();
                Assert.Equal("{1}<", fnCreate(ioRouted, "{1}<").Route);
                StepperBoardIOClassBuilder io = new StepperBoardIOClassBuilder();
                // A board made without a route must point to its builder, be enumerated by it and
                // become its current board.
                _BoardRoute bdr = fnCreate(io, null);
                Assert.Same(io, bdr.StepperIO);
                Assert.Contains(bdr, io);
                Assert.Same(bdr, io.BoardRouteCurrent);
                if (bdr is _BaseFirmware firmware)
                {
                    using BoardStandIn board = new BoardStandIn(firmware.LegalFirmwareNames.Split(' ')[0] + " 2.05 COPYRIGHT 2004");
                    io.FastIdleTime = 2000;
                    io.PortOpen(board.PortName);
                    // A BoardStandIn named after the first legal firmware name lets CheckCopyright
                    // pass, and the board must still be current afterwards.
                    firmware.CheckCopyright();
                    Assert.Same(bdr, io.BoardRouteCurrent);
                }
            }
        }
    }
}
