/*
 * Extends GenStepper to four axes W, X, Y and Z and caches the motor selection as a bit mask in
 * fsCurrentMotorSelections. Letter strings become a mask that goes to the integer SelectMotor.
 * That method sends the B command only when the masked selection is nonzero and differs from the
 * cache, and ResetBoard sets the cache to all four motors. Limit, slew and TTL reports read
 * registers B and C, and each IO-port helper sends one command letter.
 */
#pragma warning disable  1591, 1587, 1589, 1570, 1584, 1573

namespace LORROREL.StepperBoard
{
    public class _FourAxisBoardNonNC : GenStepper
    {
        /// <summary>
        /// W and Z take bits 1 and 8, X and Y are inherited, and 15 covers all four bits.
        /// </summary>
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
            // Version 5 firmware reads backlash with query -28, and older firmware uses -13.
            if (CheckFirmwareType() == 2)
            {
                return ReportNumericSingleValue(-28);
            }

            return ReportNumericSingleValue(-13);
        }

        public int ReportMotorBacklash(string strMotor)
        {
            // The motor is selected first, then the virtual report runs, so a subclass override
            // still applies to that motor.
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
            // Registers D and E are read with queries 8 and 9.
            return ReportNumericSingleValue(8);
        }

        public int ReportRegisterE()
        {
            return ReportNumericSingleValue(9);
        }

        public override int ReportSlewSwitches()
        {
            // Slew switches and TTL values both come from register C.
            return ReportRegisterC();
        }

        public override int ReportTTLValues()
        {
            return ReportRegisterC();
        }

        public override void ResetBoard(int sMicrostepSize)
        {
            base.ResetBoard(sMicrostepSize);
            // After a reset all four motors count as selected, so a following SelectMotor(15)
            // sends nothing.
            fsCurrentMotorSelections = idMotorWXYZ;
        }

        public override void SelectMotor(string strMotors)
        {
            int fsMotorSelections = 0;

            // Letters ignore case and add up: "XZ" gives idMotorX | 8, and A or B selects all
            // four. An empty string gives 0, which the int overload ignores.
            foreach (char ch in strMotors)
            {
                switch (ch)
                {
                    case 'w':
                    case 'W':
                        {
                            fsMotorSelections |= idMotorW;
                            break;
                        }

                    case 'x':
                    case 'X':
                        {
                            fsMotorSelections |= idMotorX;
                            break;
                        }

                    case 'y':
                    case 'Y':
                        {
                            fsMotorSelections |= idMotorY;
                            break;
                        }

                    case 'z':
                    case 'Z':
                        {
                            fsMotorSelections |= idMotorZ;
                            break;
                        }

                    case 'a':
                    case 'b':
                    case 'A':
                    case 'B':
                        {
                            fsMotorSelections |= idMotorWXYZ;
                            break;
                        }

                    default:
                        {
                            // Each unrecognised letter is passed to ErrRaise.
                            ErrRaise(new StepperBoardIllegalArgumentException("_FourAxisBoardNonNC.SelectMotor", "Could not parse requested motor selection. Only W, X, Y, Z and B are supported, '" + strMotors + "' requested"));
                            break;
                        }
                }
            }

            SelectMotor(fsMotorSelections);
        }

        public override void SelectMotor(int fsSelections)
        {
            // Bits above 15 are dropped. A zero or unchanged mask skips the B command, so repeated
            // per-motor calls do not resend the selection.
            fsSelections &= idMotorWXYZ;
            if (fsSelections != 0 && fsSelections != fsCurrentMotorSelections)
            {
                fsCurrentMotorSelections = fsSelections;
                SendValueAndCmd(fsSelections, "B");
            }
        }

        public void SelectMotorW()
        {
            SelectMotor(idMotorW);
        }

        public void SelectMotorWXYZ()
        {
            SelectMotor(idMotorWXYZ);
        }

        public void SelectMotorZ()
        {
            SelectMotor(idMotorZ);
        }

        public void SelectWMotor()
        {
            SelectMotor(idMotorW);
        }

        public void SelectZMotor()
        {
            SelectMotor(idMotorZ);
        }

        public void SetIOPorts(int fsNewSlewBits)
        {
            // The port setters send their bits with C for all ports, J for high, N for low and D
            // for directions.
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
            // Sense levels go into bits 8 and up of one word: block 5 with levels 3 gives 773.
            SetLimitSwitchEnables(fsLimitSwitchesToBlock | fsLimitSwitchSenseLevels << 8);
        }

        public void SetSlewSwitchEnables(int fsSlewSwitchesToBlock)
        {
            SendValueAndCmd(fsSlewSwitchesToBlock, "U");
        }
    }
}
