using System;
using Xunit;
using LORROREL.StepperBoard;
using LORROREL.StepperBoard.StandIn;

namespace LORROREL.StepperBoard.Tests
{
    public class LinkTests
    {
        // job 1: open a board's port and verify its firmware
        [Fact]
        public void PortOpenAndTestReadsTheFirmwareFromTheCopyright()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            StepperBoardIOClassBuilder io = new StepperBoardIOClassBuilder();
            io.FastIdleTime = 100;
            io.PortOpenAndTest(board.PortName);
            Assert.True(io.PortIsOpen());
            Assert.Equal("PotStepper 2.05 COPYRIGHT 2004", io.Copyright);
            Assert.Equal("PotStepper", io.FirmwareNameFromCopyright());
            Assert.Equal("2.05", io.FirmwareVersionFromCopyright());
            Assert.Equal(2, io.FirmwareMajorVersionFromCopyright());
            Assert.Equal(5, io.FirmwareMinorVersionFromCopyright());
            Assert.Throws<StepperBoardFailedCopyrightException>(() => io.CreateGenStepperRef().CheckCopyright());
            io.CreatePotStepperRef().CheckCopyright();
            io.ReleaseAll();
        }

        // job 5: keep the PC awake on every serial read and write, through the kernel32 stand-in
        [Fact]
        public void EveryReadAndWriteKeepsTheSystemAwake()
        {
            using BoardStandIn board = new BoardStandIn("PotStepper 2.05 COPYRIGHT 2004");
            StepperBoardIO io = new StepperBoardIO();
            io.PortOpen(board.PortName);
            io.AutoAwakeFlags = 3u;
            io.CharWrite('~');
            Assert.Equal(3u, io.PollKeepSystemAwake(1u));
            io.PortClose();
        }

        // job 7: errors carry the link's and the board's state
        [Fact]
        public void ErrorCarriesLinkAndBoardState()
        {
            StepperBoardIO io = new StepperBoardIO();
            StepperBoardIllegalArgumentException ex = Assert.Throws<StepperBoardIllegalArgumentException>(() => io.StringWriteCommandSequence("/Z,1"));
            Assert.True(ex.Data.Contains("StepperBoardIO.Comport"));
            Assert.True(ex.Data.Contains("StepperBoardIO.Board.Route"));
            Assert.Contains("<StepperBoardIO.Comport>=", ex.ToString());
            Assert.Contains("<StepperBoardIO.Board.Route>=", ex.ToString());
        }
    }
}
