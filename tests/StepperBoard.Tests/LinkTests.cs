using System;
using Xunit;
using LORROREL.StepperBoard;

namespace LORROREL.StepperBoard.Tests
{
    public class LinkTests
    {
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
