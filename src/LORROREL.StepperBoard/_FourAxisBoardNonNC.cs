#pragma warning disable  1591, 1587, 1589, 1570, 1584, 1573

namespace LORROREL.StepperBoard
{
    public class _FourAxisBoardNonNC : GenStepper
    {
        public const int idMotorW = 1;
        public const int idMotorZ = 8;
        public const int idMotorWXYZ = 15;

        public _FourAxisBoardNonNC(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
        }

        public override int ReportLimitSwitches()
        {
            return ReportRegisterB();
        }

        public virtual int ReportMotorBacklash()
        {
            if (CheckFirmwareType() == 2)
            {
                return ReportNumericSingleValue(-28);
            }

            return ReportNumericSingleValue(-13);
        }

        public int ReportMotorBacklash(string strMotor)
        {
            SelectMotor(strMotor);
            return ReportMotorBacklash();
        }

        public int ReportMotorBacklash(int fsMotor)
        {
            SelectMotor(fsMotor);
            return ReportMotorBacklash();
        }

        public int ReportRegisterD()
        {
            return ReportNumericSingleValue(8);
        }

        public int ReportRegisterE()
        {
            return ReportNumericSingleValue(9);
        }

        public override int ReportSlewSwitches()
        {
            return ReportRegisterC();
        }

        public override int ReportTTLValues()
        {
            return ReportRegisterC();
        }

        public override void ResetBoard(int sMicrostepSize)
        {
            base.ResetBoard(sMicrostepSize);
            fsCurrentMotorSelections = 15;
        }

        public override void SelectMotor(string strMotors)
        {
            int fsMotorSelections = 0;

            foreach (char ch in strMotors)
            {
                switch (ch)
                {
                    case 'w':
                    case 'W':
                        {
                            fsMotorSelections |= 1;
                            break;
                        }

                    case 'x':
                    case 'X':
                        {
                            fsMotorSelections |= 2;
                            break;
                        }

                    case 'y':
                    case 'Y':
                        {
                            fsMotorSelections |= 4;
                            break;
                        }

                    case 'z':
                    case 'Z':
                        {
                            fsMotorSelections |= 8;
                            break;
                        }

                    case 'a':
                    case 'b':
                    case 'A':
                    case 'B':
                        {
                            fsMotorSelections |= 15;
                            break;
                        }

                    default:
                        {
                            ErrRaise(new StepperBoardIllegalArgumentException("_FourAxisBoardNonNC.SelectMotor", "Could not parse requested motor selection. Only W, X, Y, Z and B are supported, '" + strMotors + "' requested"));
                            break;
                        }
                }
            }

            SelectMotor(fsMotorSelections);
        }

        public override void SelectMotor(int fsSelections)
        {
            fsSelections &= 15;
            if (fsSelections != 0 && fsSelections != fsCurrentMotorSelections)
            {
                fsCurrentMotorSelections = fsSelections;
                SendValueAndCmd(fsSelections, "B");
            }
        }

        public void SelectMotorW()
        {
            SelectMotor(1);
        }

        public void SelectMotorWXYZ()
        {
            SelectMotor(15);
        }

        public void SelectMotorZ()
        {
            SelectMotor(8);
        }

        public void SelectWMotor()
        {
            SelectMotor(1);
        }

        public void SelectZMotor()
        {
            SelectMotor(8);
        }

        public void SetIOPorts(int fsNewSlewBits)
        {
            SendValueAndCmd(fsNewSlewBits, "C");
        }

        public void SetIOPortsHigh(int fsNewSlewBits)
        {
            SendValueAndCmd(fsNewSlewBits, "J");
        }

        public void SetIOPortsLow(int fsNewSlewBits)
        {
            SendValueAndCmd(fsNewSlewBits, "N");
        }

        public void SetIOPortDirections(int fsNewSlewDirections)
        {
            SendValueAndCmd(fsNewSlewDirections, "D");
        }

        public override void SetLimitSwitchEnables(int fsLimitSwitchesToBlock, int fsLimitSwitchSenseLevels)
        {
            SetLimitSwitchEnables(fsLimitSwitchesToBlock | fsLimitSwitchSenseLevels << 8);
        }

        public void SetSlewSwitchEnables(int fsSlewSwitchesToBlock)
        {
            SendValueAndCmd(fsSlewSwitchesToBlock, "U");
        }
    }
}
