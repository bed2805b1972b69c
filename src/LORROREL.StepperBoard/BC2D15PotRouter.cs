using System;

namespace LORROREL.StepperBoard
{
    public class BC2D15PotRouter : _BC2D15NonNCCommon
    {
        /// <summary>
        /// Set true only after base.CheckCopyright returns without throwing. CheckFirmwareType
        /// reads it to decide whether detection must run again.
        /// </summary>
        protected bool fFirmwareTypeValid;

        /// <summary>
        /// Lets a subclass supply its own long-wait commands and the space-separated firmware names
        /// it accepts.
        /// </summary>
        protected BC2D15PotRouter(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames)
            : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            fFirmwareTypeValid = false;
        }

        public BC2D15PotRouter(string strRoute)
            : base(strRoute, "I", "BC2D15PotRouter BC2D20PotRouter")
        {
            fFirmwareTypeValid = false;
        }

        public BC2D15PotRouter()
            : base(String.Empty, "I", "BC2D15PotRouter BC2D20PotRouter")
        {
            fFirmwareTypeValid = false;
        }


        public override void CheckCopyright()
        {

            // Cleared first so that if base.CheckCopyright throws, the type stays unknown and the
            // next CheckFirmwareType call retries detection.
            fFirmwareTypeValid = false;
            base.CheckCopyright();
            fFirmwareTypeValid = true;

            idBCFirmwareType = 0;

            // These defaults give the older firmware a current range of 0 to 0xFF, scaled by
            // 170.0, with a maximum rate of 44801.
            sCurrentOff = 0x00;
            sCurrentMax = 0xFF;

            sMaxRate = 44801;

            zScaleCurrent = 170.0;

            // test for which firmware the board is using

            idBCFirmwareType = 1;
            // Type 1 is already set, so every major version below 5 ends as type 1, including 0,
            // 1, 3 and 4. For example, v=3 gives type 1 and v=5 gives type 2.
            int v = hStepperIO.FirmwareMajorVersionFromCopyright();

            if (v == 0 || v >= 2)
            {
                // it's version 2 or 3 - still old style
                idBCFirmwareType = 1;
            }

            if (v >= 5)
            {
                // Version 5 firmware raises sCurrentMax to 2600 and the scale to 1000.0. It
                // replaces the fixed maximum rate with the value reported for selector -15.
                idBCFirmwareType = 2;

                sCurrentMax = 2600;
                zScaleCurrent = 1000.0;


                // pick up the true max
                sMaxRate = ReportNumericSingleValue(-15);
            }

        }

        public int CheckFirmwareType()
        {
            // Detection runs only when the cached type is not marked valid, so after one
            // successful check the stored idBCFirmwareType is reused.
            if (!fFirmwareTypeValid)
            {
                CheckCopyright();
            }
            return idBCFirmwareType;
        }

        protected void CheckVersion5Firmware(string strFailedCommand)
        {
            // The error source is the class name joined to the command name with no separator, for
            // example "BC2D15PotRouterEEPromReset".
            if ((CheckFirmwareType() != 2))
            {
                ErrRaise(new StepperBoardUnimplementedFeature("BC2D15PotRouter" + strFailedCommand, "The Firmware on the current board does not support the "
                    + strFailedCommand + " command: requires BC2D20PotRouter version 5.0 or later"));
            }
        }

        protected void CheckPreVersion5Firmware(string strFailedCommand)
        {
            // Raises whenever the board was detected as type 2, so any type other than 2 is
            // allowed through.
            if (CheckFirmwareType() == 2)
            {
                ErrRaise(new StepperBoardUnimplementedFeature("BC2D15PotRouter" + strFailedCommand, "The Firmware on the current board does not support the "
                    + strFailedCommand + " command: requires BC2D15PotRouter version 2.x or earlier"));
            }

        }

        public void DiagnosticSetDecayModesAndCurrentScale(int idDecayMode, int idCurrentScale) {
            CheckPreVersion5Firmware("DiagnosticSetDecayModesAndCurrentScale");

            // Both 2-bit decay fields get the same mode: the mode lands at bits 2-3 and again at
            // bits 5-6. The current scale takes bits 0-1. For example, mode 3 and scale 1 give
            // 12+96+1 = 109, sent with J.
            idDecayMode = idDecayMode & 0x03;
            idDecayMode = (idDecayMode << 2) + (idDecayMode << 5);

            idCurrentScale = idCurrentScale & 0x03;

            SendValueAndCmd(idDecayMode + idCurrentScale, "J");
        }

        public void DiagnosticWindingMode(string strWhichMotor, int idWindingA, int idWindingB)
        {
            // The firmware check runs here and again in the two-argument overload after the motor
            // is selected.
            CheckPreVersion5Firmware("DiagnosticWindingMode");
            SelectMotor(strWhichMotor);
            DiagnosticWindingMode(idWindingA, idWindingB);
        }

        public void DiagnosticWindingMode(int fsWhichMotor, int idWindingA, int idWindingB)
        {
            CheckPreVersion5Firmware("DiagnosticWindingMode");
            SelectMotor(fsWhichMotor);
            DiagnosticWindingMode(idWindingA, idWindingB);
        }

        public void DiagnosticWindingMode(int idWindingA, int idWindingB)
        {
            CheckPreVersion5Firmware("DiagnosticWindingMode");
            // Winding A keeps its magnitude in bits 0-3, and a negative value also sets flag
            // 0x100. For example, -3 becomes 3|0x100 = 259.
            if (idWindingA < 0)
            {
                idWindingA = ((-idWindingA) & (0x0F)) | 0x100;
            }
            else
            {
                idWindingA = idWindingA & (0x0F);
            }

            if (idWindingB < 0)
            {
                // Winding B takes bits 4-7, and a negative value sets flag 0x200. For example, -2
                // becomes (2<<4)|0x200 = 544, so A=-3 with B=-2 sends 803 with Q.
                idWindingB = ((((-idWindingB & 0x0F))) << 4) | 0x200;
            }
            else
            {
                idWindingB = ((idWindingB & 0x0F)) << 4;
            }

            SendValueAndCmd(idWindingA | idWindingB, "Q");
        }

        public void SetMicrostepSize(string strWhichMotor, int sMicrostepSize)
        {
            // These overloads select the motor with no firmware check and leave the check to the
            // single-argument form.
            SelectMotor(strWhichMotor);
            SetMicrostepSize(sMicrostepSize);
        }

        public void SetMicrostepSize(int fsWhichMotor, int sMicrostepSize)
        {
            SelectMotor(fsWhichMotor);
            SetMicrostepSize(sMicrostepSize);
        }

        public void SetMicrostepSize(int sMicrostepSize)
        {
            // Reads idBCFirmwareType directly rather than through CheckFirmwareType. Only a value
            // of 1, set by an earlier CheckCopyright, lets the command through.
            if (idBCFirmwareType == 1)
            {

                SendValueAndCmd(sMicrostepSize, "A");
            }
            else
            {
                ErrRaise(new StepperBoardUnimplementedFeature("BC2D15PotRouter.SetMicrostepSize", "The Firmware on the current board does not support the SetMicrostepSize command -- use ResetBoard instead"));
            }
        }


        public int EEPromReadData(int idWhichElement)
        {
            CheckVersion5Firmware("EEPromReadData");
            // The element index is offset by 16384 to form the report selector. For example,
            // element 5 reads selector 16389.
            return ReportNumericSingleValue(16384 + idWhichElement);
        }

        public void EEPromReset()
        {
            CheckVersion5Firmware("EEPromReset");
            // EEPromReset and EEPromSaveCurrentSettings differ only in the fixed digit string sent
            // with e.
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

            // A write takes two e commands. The first sends the element index offset by 65536, and
            // the second sends the value.
            SendValueAndCmd(65536 + idWhichElement, "e");
            SendValueAndCmd(lValue, "e");
        }

        public void RelayClose(int lRelayBits)
        {
            CheckVersion5Firmware("RelayClose");
            // The relay commands pass the bit mask unchanged and differ only in the letter: C, U
            // or D.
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
            CheckVersion5Firmware("ReportAToDAtMaxPotRate");
            // Reads a per-motor value, so the motor must be selected before the report selector
            // (-19) is read.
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
            // Selector -17 gives the A-to-D reading at the minimum pot rate. The maximum-rate pair
            // uses -19, and the rate reports use -16 and -18.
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
            // Unlike the other reports, this one sends the channel number with the a command and
            // returns the board's reply.
            return ReportNumericResponse(idWhich, "a");
        }

        public int ReportIOConfig()
        {
            CheckVersion5Firmware("ReportIOConfig");
            // Selector -13 returns the I/O configuration word that SetIOConfig writes with t.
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

            // note: the first character must be sent at the current baud rate
            int lActualRate = ReportNumericResponse(lRate, "b");



            // now change the baud rate on the PC end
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

            // The settings are sent as one framed sequence: "0r" opens it, four fields follow, and
            // "1r" closes it.
            SelectMotor(strWhichMotor);

            // this is through a meta command

            SendCmd("0r");
            // Each value is shifted left 4 bits, and the field index 2 to 5 goes in the low bits.
            // For example, lMinRate 100 is sent as 1602. Values of 2^27 or more lose their high
            // bits in the shift.
            SendValueAndCmd((lMinRate << 4) + 2, "r");
            SendValueAndCmd((lAToDAtMinRate << 4) + 3, "r");
            SendValueAndCmd((lMaxRate << 4) + 4, "r");
            SendValueAndCmd((lAToDAtMaxRate << 4) + 5, "r");
            SendCmd("1r");
        }

        public void SetPotRateScales(int fsMotor, int lMinRate, int lMaxRate, int lAToDAtMinRate, int lAToDAtMaxRate)
        {

            CheckVersion5Firmware("SetPotRateScales");

            // Same framed sequence as the string overload, with the motor selected by number.
            SelectMotor(fsMotor);

            // this is through a meta command

            SendCmd("0r");
            SendValueAndCmd((lMinRate << 4) + 2, "r");
            SendValueAndCmd((lAToDAtMinRate << 4) + 3, "r");
            SendValueAndCmd((lMaxRate << 4) + 4, "r");
            SendValueAndCmd((lAToDAtMaxRate << 4) + 5, "r");
            SendCmd("1r");
        }
    }
}
