using Xunit;
using LORROREL.StepperBoard;
using LORROREL.StepperBoard.StandIn;

namespace LORROREL.StepperBoard.Tests
{
    public class IOBoardTests
    {
        // SerRoute, firmware type from the version
        [Fact]
        public void SerRouteRelaysPulsesAndEncoders()
        {
            using BoardStandIn board = new BoardStandIn("SerRoute 2.05 COPYRIGHT 2005", "-6=777");
            SerRoute ser = TestLink.Open(board).CreateSerRouteRef();
            ser.CheckCopyright();
            Assert.Equal((int)SerRoute.SRFirmwareType.SRF_POST200, ser.FirmwareType);
            int cStart = board.Received.Length;
            ser.RelayClose(1);
            ser.RelayOpen(2);
            ser.RelaySet(3);
            Assert.Equal(250, ser.ReadPulseCount(250));
            Assert.Equal(60000, ser.LongIdleTime);
            ser.SendValueAndCmd(120, "W");
            ser.SendValueAndCmd(80, "w");
            Assert.Equal(80, ser.ReadPulseWidths(1));
            Assert.Equal(120, ser.LastPulseWidthLow);
            // The preset -6=777 is what the -6? query returns.
            Assert.Equal(777, ser.ReportEncoderLocation(2));
            ser.SetCurrentEncoderLocation(3, 500);
            Assert.Equal("1C2O3R250P120W80w-1P-6?3E500=", TestLink.Sent(board, ref cStart));
            Assert.Throws<StepperBoardIllegalArgumentException>(() => ser.ReportEncoderLocation(8));

            using BoardStandIn boardOld = new BoardStandIn("SerRoute 1.16 COPYRIGHT 2003");
            SerRoute serOld = TestLink.Open(boardOld).CreateSerRouteRef();
            serOld.CheckCopyright();
            Assert.Equal((int)SerRoute.SRFirmwareType.SRF_PRE117, serOld.FirmwareType);
            // Version 1.16 gives SRF_PRE117, under which channel 0 is rejected and setting an
            // encoder location throws as unimplemented.
            Assert.Throws<StepperBoardIllegalArgumentException>(() => serOld.ReportEncoderLocation(0));
            Assert.Throws<StepperBoardUnimplementedFeature>(() => serOld.SetCurrentEncoderLocation(3, 500));
        }

        // SD4DPGenIO
        [Fact]
        public void SD4DPGenIOGeneratesAndReadsPulses()
        {
            using BoardStandIn board = new BoardStandIn("SD4DPGenIO 1.00 COPYRIGHT 2010");
            SD4DPGenIO gen = TestLink.Open(board).CreateSD4DPGenIORef();
            gen.CheckCopyright();
            Assert.Equal((int)SerRoute.SRFirmwareType.SRF_SD4DPGENIO, gen.FirmwareType);
            int cStart = board.Received.Length;
            gen.GenerateCompletePulses(1, 120, 80, 10, 5);
            gen.GeneratePulses(1, 3);
            // -2P is answered with the stored W and w values 120,80, so here the first is the
            // result and the second is LastPulseWidthHigh.
            Assert.Equal(120, gen.ReadPulseWidths(0));
            Assert.Equal(80, gen.LastPulseWidthHigh);
            gen.SetDac(1, 6.0);
            gen.SetDac(0, -1.0);
            gen.SendSPIData(8, 2, 0x1234);
            Assert.Equal(3, gen.WaitForTTLChange(3));
            Assert.Equal("1B120W80w10b5G3G-2P511D0D1193032S3T", TestLink.Sent(board, ref cStart));
        }
    }
}
