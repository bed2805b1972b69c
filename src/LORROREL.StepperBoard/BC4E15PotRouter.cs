/*
 * Drives a four-axis stepper board, storing the generation returned by WhichCopyright in
 * idBCFirmwareType. Type 0 means not yet detected, and type 3 or higher switches to
 * current-control scaling and a maximum rate read from the board. CheckFirmwareType runs detection
 * while the type is still 0, and the two guard methods compare it with 3 to allow or refuse
 * commands. ReportIOPorts and ReportMotorBacklash choose their behaviour from the stored type. The
 * slew-bit overloads pack two fields into one word before calling the inherited single-argument
 * I/O methods.
 */
using System;

namespace LORROREL.StepperBoard
{
    public class BC4E15PotRouter : _FourAxisCurrentBasedNonNC
    {
        /// <summary>
        /// 0 means detection has not run. BoardType exposes this value raw, while CheckFirmwareType
        /// fills it in on demand.
        /// </summary>
        protected int idBCFirmwareType;

        public BC4E15PotRouter(string strReqRoute)
            : base(strReqRoute, "I", "BC4D15PotRouter BC4E15PotRouter BC4E20PotRouter")
        {
            // Every constructor runs PrivInit after the base constructor, so the older scaling and
            // type 0 apply until CheckCopyright runs.
            PrivInit ();
        }

        public BC4E15PotRouter()
            : base(String.Empty, "I", "BC4D15PotRouter BC4E15PotRouter BC4E20PotRouter")
        {
            PrivInit ();
        }

        protected BC4E15PotRouter(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames)
            : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            PrivInit ();
        }

        private void PrivInit()
        {
            sCurrentOff = 0x00;
            sCurrentMax = 0xFF;

            sMaxRate = 32000;

            zScaleCurrent = 170.0;

            idBCFirmwareType = 0;
        }

        public override void CheckCopyright()
        {
            // idBCFirmwareType is not cleared first, so if the base check throws, the previously
            // stored type remains.
            base.CheckCopyright();

            idBCFirmwareType = WhichCopyright();

            // Any type of 3 or more gets current control. CheckVersion5Firmware accepts exactly 3,
            // so a higher type gets these settings but still fails that guard.
            if ((idBCFirmwareType >= 3))
            {

                // ok - has current control

                sCurrentMax = 2600;
                zScaleCurrent = 1000.0;


                // pick up the results of any self test
                sMaxRate = ReportNumericSingleValue (-15);


            }
            else
            {
                // Restores the PrivInit values so that detecting older firmware undoes any earlier
                // current-control settings.
                sCurrentMax = 0xFF;
                zScaleCurrent = 170.0;

                sMaxRate = 32000;
            }

        }

        public int BoardType
        {
            get
            {
                // Returns the stored type without running detection, so it reads 0 until
                // CheckCopyright has run.
                return idBCFirmwareType;
            }
        }

        public void SetAutoFullPowerRate( int lRate) {
            // this is not supported on BC4E15PotRouter boards
            ErrRaise( new StepperBoardUnimplementedFeature ("BC4E15PotRouter.SetAutoFullPowerRate", "BC4E15PotRouter does not support SetAutoFullPowerRate"));
        }

        public int CheckFirmwareType()
        {
            // If WhichCopyright returns 0, each call runs detection again.
            if (idBCFirmwareType == 0)
            {
                CheckCopyright();
            }
            return idBCFirmwareType;
        }

        protected void CheckVersion5Firmware(string strFailedCommand)
        {

            if ((CheckFirmwareType() != 3))
            {
                ErrRaise(new StepperBoardUnimplementedFeature("BC4E15PotRouter" + strFailedCommand, "The Firmware on the current board does not support the "
                    + strFailedCommand + " command: requires BC4E15PotRouter version 5.0 or later"));
            }
        }

        protected void CheckPreVersion5Firmware(string strFailedCommand)
        {



            if (CheckFirmwareType() == 3)
            {
                // The error here names BC4D15PotRouter, while the version-5 guard names
                // BC4E15PotRouter.
                ErrRaise(new StepperBoardUnimplementedFeature("BC4D15PotRouter" + strFailedCommand, "The Firmware on the current board does not support the "
                    + strFailedCommand + " command: requires BC4D15PotRouter version 2.x or earlier"));
            }
        }

        public void DiagnosticWindingMode(string strWhichMotor, int idWindingA, int idWindingB)
        {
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

            if (idWindingA < 0)
            {
                // Same packing as the other boards: A takes bits 0-3 with flag 0x100 when
                // negative, and B takes bits 4-7 with flag 0x200 when negative.
                idWindingA = ((-idWindingA) & (0x0F)) | 0x100;
            }
            else
            {
                idWindingA = idWindingA & (0x0F);
            }

            if (idWindingB < 0)
            {
                idWindingB = ((((-idWindingB & 0x0F))) << 4) | 0x200;
            }
            else
            {
                idWindingB = ((idWindingB & 0x0F)) << 4;
            }

            SendValueAndCmd(idWindingA | idWindingB, "Q");
        }

        public int ReportIOPorts()
        {

            int rs;

            // Reads the stored type directly, so this method does not trigger detection.
            if (idBCFirmwareType == 3)
            {
                rs = ReportNumericSingleValue(7);
                // Keeps bits 8-11 of report 7. For example, 0x0A35 gives 0x0A, or 10.
                rs = ((rs >> 8) & 0x0f);
                // don't report the debounce stuff
            }
            else if (idBCFirmwareType == 2)
            {

                int rsD = ReportRegisterD();
                int rsE = ReportRegisterE();

                // pack up the results

                rs = (((rsD >> 5) & 0x04));    /* bit 2 */
                rs = rs | ((rsE >> 4) & 0x08);    /* bit 3 */
            }
            else
            {

                // Older boards keep the ports in the high nibble of register A. For example, 0xB7
                // gives 0x0B.
                rs = ReportRegisterA() >> 4;
                rs = rs & 0x0F;
            }

            return rs;
        }

        public override int ReportMotorBacklash()
        {
            // Only type 2 uses the base report; every other type returns 0.
            if (idBCFirmwareType == 2)
            {
                return base.ReportMotorBacklash();
            }
            else
            {
                // need to handle the older minidrive in an inline way -- there's an extra bit that we don't communciate to the user
                return 0;
            }
        }

        public void SetIOPorts(int fsNewBitsIO4to7, int fsNewSlewBits)
        {

            // The I/O bits take bits 0-3 and the 8 slew bits take bits 4-11. For example, I/O 0x5
            // with slew 0x03 gives 0x35. The high, low and direction overloads pack their
            // arguments the same way.
            fsNewBitsIO4to7 = fsNewBitsIO4to7 & 0x0F;
            fsNewSlewBits = (fsNewSlewBits & 0xFF) << 4;

            fsNewBitsIO4to7 = fsNewBitsIO4to7 | fsNewSlewBits;

            SetIOPorts(fsNewBitsIO4to7);
        }

        public void SetIOPortsHigh(int fsNewBitsIO4to7, int fsNewSlewBits)
        {

            fsNewBitsIO4to7 = fsNewBitsIO4to7 & 0x0F;
            fsNewSlewBits = (fsNewSlewBits & 0xFF) << 4;

            fsNewBitsIO4to7 = fsNewBitsIO4to7 | fsNewSlewBits;

            SetIOPortsHigh(fsNewBitsIO4to7);
        }


        public void SetIOPortsLow(int fsNewBitsIO4to7, int fsNewSlewBits)
        {

            fsNewBitsIO4to7 = fsNewBitsIO4to7 & 0x0F;
            fsNewSlewBits = (fsNewSlewBits & 0xFF) << 4;

            fsNewBitsIO4to7 = fsNewBitsIO4to7 | fsNewSlewBits;

            SetIOPortsLow(fsNewBitsIO4to7);
        }


        public void SetIOPortDirections(int fsNewBitsIO4to7Directions, int fsNewSlewDirections)
        {

            fsNewBitsIO4to7Directions = fsNewBitsIO4to7Directions & 0x0F;
            fsNewSlewDirections = (fsNewSlewDirections & 0xFF) << 4;

            fsNewBitsIO4to7Directions = fsNewBitsIO4to7Directions | fsNewSlewDirections;

            SetIOPortDirections(fsNewBitsIO4to7Directions);
        }

        public void SetMicrostepSize(string strWhichMotor, int sMicrostepSize)
        {
            // Checked here and again in the single-argument overload.
            CheckPreVersion5Firmware("SetMicrostepSize");
            SelectMotor(strWhichMotor);
            SetMicrostepSize(sMicrostepSize);
        }

        public void SetMicrostepSize(int fsWhichMotor, int sMicrostepSize)
        {
            CheckPreVersion5Firmware("SetMicrostepSize");
            SelectMotor(fsWhichMotor);
            SetMicrostepSize(sMicrostepSize);
        }

        public void SetMicrostepSize(int sMicrostepSize)
        {
            CheckPreVersion5Firmware("SetMicrostepSize");
            SendValueAndCmd(sMicrostepSize, "A");
        }

        public void SetMotorBacklash(string strWhichMotor, int lBacklash)
        {
            CheckPreVersion5Firmware("SetMotorBacklash");
            // Passes the motor name straight to the three-argument SendValueAndCmd without calling
            // SelectMotor first.
            SendValueAndCmd(strWhichMotor, lBacklash, "F");
        }

        public void SetMotorBacklash(int fsWhichMotor, int lBacklash)
        {
            CheckPreVersion5Firmware("SetMotorBacklash");
            SendValueAndCmd(fsWhichMotor, lBacklash, "F");
        }
    }
}
