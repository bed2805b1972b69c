/*
 * Controls a pulse-generator and IO board over the inherited serial route by sending values with
 * single-letter commands. Pulse-generator calls first go through MaySelectPulseGenerators, which
 * sends a B selection only when the requested generators differ from the cached
 * lCurrentPulseGenerator. They then send widths, edge timing or pulse counts. The DAC, SPI and
 * ready helpers each send their arguments as one value with a single command.
 */
namespace LORROREL.StepperBoard
{
    public class SD4DPGenIO : SerRoute
    {

	/*
	 * Variables
	 */
        protected int lCurrentPulseGenerator;
	/*
	 * Constructors
	 */
        public SD4DPGenIO(string strReqRoute) : base(strReqRoute, "PT", "SD4DPGenIO SD4DGenIO")
	{
	    // Both constructors record the firmware type that SetDacRaw checks before sending.
	    idSRFirmwareType = (int)SRFirmwareType.SRF_SD4DPGENIO;
	}
        public SD4DPGenIO() : base(string.Empty, "PT", "SD4DPGenIO SD4DGenIO")
	{
	    idSRFirmwareType = (int)SRFirmwareType.SRF_SD4DPGENIO;
	}
	/*
	 * Implemented
	 */
        public void DefinePulseGeneratorPorts(int lWhichGenerators, int lWhichPorts)
        {
            MaySelectPulseGenerators(lWhichGenerators);
            SendValueAndCmd(lWhichPorts, "g");
        }
        public void GenerateCompletePulses(int lWhichGenerators, int lWidthFirstHalf, int lWidthSecondHalf, int lTimeToFirstEdge, int cPulses)
        {
            MaySelectPulseGenerators(lWhichGenerators);
            SendValueAndCmd(lWidthFirstHalf, "W");
            SendValueAndCmd(lWidthSecondHalf, "w");
            SendValueAndCmd(lTimeToFirstEdge, "b");
            SendValueAndCmd(cPulses, "G");
        }
        public void GeneratePulses(int lWhichGenerators, int cPulses)
        {
            MaySelectPulseGenerators(lWhichGenerators);
            SendValueAndCmd(cPulses, "G");
        }
        public int ReportPulseGeneratorStates()
        {
            return ReportNumericSingleValue(11);
        }
        public override int ReportTTLValues()
        {
            return ReportNumericResponse("0T");
        }
        public override void SelectPulsePort(int idNewPort)
        {
            SendValueAndCmd(idNewPort, "p");
        }
        public void SendSPIData(int cDataBits, int idCSPort, int lData)
        {
            // Packs the bit count into bits 0-4, the chip-select port into bits 5-7 and the data
            // into bits 8 and up, dropping its top byte. For 12 bits on port 2 with data 0xABC,
            // the result is 0x0C | 0x40 | 0xABC00 = 0xABC4C.
            cDataBits = cDataBits & 0x1f;
            idCSPort = (idCSPort << 5) & 0x0e0;
            lData = (int)((lData << 8) & 0x0ffffff00);
            int lResult = cDataBits | idCSPort | lData;
            SendValueAndCmd(lResult, "S");
        }
        public void SetDacRaw(int idWhichDac, int lDacRaw)
        {
            // Sends only for the SD4DPGenIO firmware type. The raw value is cut to 8 bits and a
            // negative DAC index becomes 0, so DAC 1 with raw 127 sends 1 * 256 + 127 = 383.
            if (idSRFirmwareType == (int)SRFirmwareType.SRF_SD4DPGENIO)
	    {
            	lDacRaw = lDacRaw & 0x0ff;
            	if (idWhichDac <0)
            	{
            		idWhichDac = 0;
            		}
            	SendValueAndCmd(idWhichDac * 256 + lDacRaw, "D");
            }
        }
        public void SetDac(int idWhichDac, double zDac)
        {
            int lDacRaw;
            if (zDac < 0)
            {
                zDac = 0;
            }
            else if (zDac > 5.0)
            {
                zDac = 5.0;
            }
	    /*
	     * 8bit dac only
	     */
            lDacRaw = (int) (zDac * 51);
            SetDacRaw(idWhichDac, lDacRaw);
        }
        public void SetPulseGeneratorFirstWidth(int lWhichGenerators, int lWidthFirstHalf)
        {
            MaySelectPulseGenerators(lWhichGenerators);
            SendValueAndCmd(lWidthFirstHalf, "W");
        }
        public void SetPulseGeneratorSecondWidth(int lWhichGenerators, int lWidthSecondHalf)
        {
            MaySelectPulseGenerators(lWhichGenerators);
            SendValueAndCmd(lWidthSecondHalf, "w");
        }
        public void SetPulseGeneratorTimeToNextEdge(int lWhichGenerators, int lTimeToNextEdge)
        {
            MaySelectPulseGenerators(lWhichGenerators);
            SendValueAndCmd(lTimeToNextEdge, "b");
        }
        public void SetRdy(int iValue)
        {
            // Sends only when the firmware type is the SD4DGenIO value.
            if (idSRFirmwareType == (int)SRFirmwareType.SRF_SD4DGENIO)
            {
                SendValueAndCmd(iValue, "r");
            }
        }
        public int WaitForTTLChange(int lWhichPorts)
        {
            return ReportNumericResponse(lWhichPorts, "T");
        }
        private void MaySelectPulseGenerators(int lWhichGenerators)
        {
            // Skipping an unchanged selection avoids resending B before every setting.
            if (lWhichGenerators != lCurrentPulseGenerator)
            {
                lCurrentPulseGenerator = lWhichGenerators;
                SendValueAndCmd(lCurrentPulseGenerator, "B");
            }
        }
    }
}
