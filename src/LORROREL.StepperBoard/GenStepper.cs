/*
 * Adds version-5 features to a pot-stepper board: EEPROM access, relays, A-to-D readouts, baud
 * rate, IO configuration and pot-rate scaling. The firmware generation is found lazily, because
 * CheckFirmwareType runs CheckCopyright once and caches 1 or 2 in idGSFirmwareType. Each version-5
 * command first calls CheckVersion5Firmware, which passes StepperBoardUnimplementedFeature to
 * ErrRaise on older firmware. Per-motor reports and settings select the motor before they query or
 * send, so that motor stays selected after the call.
 */
#pragma warning disable  1591, 1587, 1589, 1570, 1584, 1573

namespace LORROREL.StepperBoard
{
    public class GenStepper : PotStepper
    {
        /// <summary>
        /// 0 means not yet checked, 1 means firmware before major version 5, and 2 means version 5
        /// or later.
        /// </summary>
        protected int idGSFirmwareType;

        public GenStepper(string strReqRoute) : base(strReqRoute, "I", "GenStepper")
        {
            idGSFirmwareType = 0;
        }

        public GenStepper() : base(string.Empty, "I", "GenStepper")
        {
            idGSFirmwareType = 0;
        }

        protected GenStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            idGSFirmwareType = 0;
        }

        public override void CheckCopyright()
        {
            base.CheckCopyright();
            int iMajorVer = hStepperIO.FirmwareMajorVersionFromCopyright();
            if (iMajorVer >= 5)
            {
                idGSFirmwareType = 2;
                // Version 5 firmware reports its own maximum rate, which replaces the constructor
                // default, and its long-wait command letter becomes e.
                sMaxRate = ReportNumericSingleValue(-15);
                LongWaitCommands = "e";
            }
            else
            {
                idGSFirmwareType = 1;
            }
        }

        public int CheckFirmwareType()
        {
            if (idGSFirmwareType == 0)
            {
                CheckCopyright();
            }

            return idGSFirmwareType;
        }

        protected void CheckVersion5Firmware(string strFailedCommand)
        {
            if (CheckFirmwareType() != 2)
            {
                ErrRaise(new StepperBoardUnimplementedFeature("GenStepper" + strFailedCommand, "The Firmware on the current board does not support the " + strFailedCommand + " command: requires GenStepper version 5.0 or later"));
            }
        }

        public void DirectPulseControlMode(int idMode, int fsInverted)
        {
            // Mode goes in the low bits and the inversion flag in bit 4, so mode 1 inverted sends
            // 17.
            idMode |= fsInverted << 4;
            SendValueAndCmd(idMode, "E");
        }

        public int EEPromReadData(int idWhichElement)
        {
            CheckVersion5Firmware("EEPromReadData");
            // Element indexes are offset by 0x4000 in the query, so element 3 reads query 16387.
            return ReportNumericSingleValue(0x4000 + idWhichElement);
        }

        public void EEPromReset()
        {
            CheckVersion5Firmware("EEPromReset");
            // Reset and save both use the e command and differ only in the fixed code sent with
            // it.
            SendCmd("987654321e");
        }

        public void EEPromSaveCurrentSettings()
        {
            CheckVersion5Firmware("EEPromSaveCurrentSettings");
            SendCmd("123456789e");
        }

        public void EEPromWriteData(int idWhichElement, int lValue)
        {
            CheckVersion5Firmware("EEPromWriteData");
            // Sends two e commands in this order: first the index offset by 65536 (element 3 sends
            // 65539), then the value.
            SendValueAndCmd(65536 + idWhichElement, "e");
            SendValueAndCmd(lValue, "e");
        }

        public void RelayClose(int lRelayBits)
        {
            CheckVersion5Firmware("RelayCose");
            SendValueAndCmd(lRelayBits, "C");
        }

        public void RelayOpen(int lRelayBits)
        {
            CheckVersion5Firmware("RelayOpen");
            SendValueAndCmd(lRelayBits, "U");
        }

        public void RelaySet(int lRelayBits)
        {
            CheckVersion5Firmware("RelaySet");
            SendValueAndCmd(lRelayBits, "D");
        }

        public int ReportAToDAtMaxPotRate(string strMotor)
        {
            // The string and int overloads differ only in how the motor is named, and both select
            // it before query -19.
            CheckVersion5Firmware("ReportAToDAtMaxPotRate");
            SelectMotor(strMotor);
            return ReportNumericSingleValue(-19);
        }

        public int ReportAToDAtMaxPotRate(int fsMotor)
        {
            CheckVersion5Firmware("ReportAToDAtMaxPotRate");
            SelectMotor(fsMotor);
            return ReportNumericSingleValue(-19);
        }

        public int ReportAToDAtMinPotRate(string strMotor)
        {
            CheckVersion5Firmware("ReportAToDAtMinPotRate");
            SelectMotor(strMotor);
            return ReportNumericSingleValue(-17);
        }

        public int ReportAToDAtMinPotRate(int fsMotor)
        {
            CheckVersion5Firmware("ReportAToDAtMinPotRate");
            SelectMotor(fsMotor);
            return ReportNumericSingleValue(-17);
        }

        public int ReportAToDValue(int idWhich)
        {
            CheckVersion5Firmware("ReportAToDValue");
            // The channel index travels with the a command, unlike the fixed negative-coded
            // single-value queries.
            return ReportNumericResponse(idWhich, "a");
        }

        public int ReportIOConfig()
        {
            CheckVersion5Firmware("ReportIOConfig");
            return ReportNumericSingleValue(-13);
        }

        public int ReportMaxPotRate(string strMotor)
        {
            CheckVersion5Firmware("ReportMaxPotRate");
            SelectMotor(strMotor);
            return ReportNumericSingleValue(-18);
        }

        public int ReportMaxPotRate(int fsMotor)
        {
            CheckVersion5Firmware("ReportMaxPotRate");
            SelectMotor(fsMotor);
            return ReportNumericSingleValue(-18);
        }

        public int ReportMicrostepSize()
        {
            CheckVersion5Firmware("ReportMicrostepSize");
            return ReportNumericSingleValue(-14);
        }

        public int ReportMinPotRate(string strMotor)
        {
            CheckVersion5Firmware("ReportMinPotRate");
            SelectMotor(strMotor);
            return ReportNumericSingleValue(-16);
        }

        public int ReportMinPotRate(int fsMotor)
        {
            CheckVersion5Firmware("ReportMinPotRate");
            SelectMotor(fsMotor);
            return ReportNumericSingleValue(-16);
        }

        public void SetBoardBaudRate(int lRate)
        {
            CheckVersion5Firmware("SetBoardBaudRate");
            // Stores the rate the board replies with, not the one requested, on the IO handle so
            // the host follows the board.
            int lActualRate = ReportNumericResponse(lRate, "b");
            hStepperIO.BaudRate = lActualRate;
        }

        public void SetIOConfig(int lIOConfig)
        {
            CheckVersion5Firmware("SetIOConfig");
            SendValueAndCmd(lIOConfig, "t");
        }

        public void SetPotRateScales(string strWhichMotor, int lMinRate, int lMaxRate, int lAToDAtMinRate, int lAToDAtMaxRate)
        {
            CheckVersion5Firmware("SetPotRateScales");
            SelectMotor(strWhichMotor);
            // Framed by 0r and 1r, each value is shifted left four bits and a field number 2..5
            // goes in the low nibble. A minimum rate of 100 sends 1602 and an A-to-D of 50 sends
            // 803. Values must stay below 2^27 to keep the shifted result positive.
            SendCmd("0r");
            SendValueAndCmd(lMinRate << 4 | 2, "r");
            SendValueAndCmd(lAToDAtMinRate << 4 | 3, "r");
            SendValueAndCmd(lMaxRate << 4 | 4, "r");
            SendValueAndCmd(lAToDAtMaxRate << 4 | 5, "r");
            SendCmd("1r");
        }

        public void SetPotRateScales(int fsMotor, int lMinRate, int lMaxRate, int lAToDAtMinRate, int lAToDAtMaxRate)
        {
            CheckVersion5Firmware("SetPotRateScales");
            SelectMotor(fsMotor);
            SendCmd("0r");
            // Uses the same framed sequence as the string overload.
            SendValueAndCmd(lMinRate << 4 | 2, "r");
            SendValueAndCmd(lAToDAtMinRate << 4 | 3, "r");
            SendValueAndCmd(lMaxRate << 4 | 4, "r");
            SendValueAndCmd(lAToDAtMaxRate << 4 | 5, "r");
            SendCmd("1r");
        }
    }
}
