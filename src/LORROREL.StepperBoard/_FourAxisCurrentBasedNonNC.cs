/*
 * Converts requested motor currents in amps to DAC values for four-axis boards and forwards them
 * to the base idle and in-motion setters. The conversion reads sCurrentOff, sCurrentMax and
 * zScaleCurrent, which this class declares but never assigns. Overloads that take a motor select
 * it first, then convert and send.
 */
#pragma warning disable  1591, 1587, 1589, 1570, 1584, 1573

namespace LORROREL.StepperBoard
{
    public class _FourAxisCurrentBasedNonNC : _FourAxisBoardNonNC
    {
        protected int sCurrentOff;
        protected int sCurrentMax;
        protected double zScaleCurrent;

        protected _FourAxisCurrentBasedNonNC(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
        }

        public int CalculateDacFromMotorCurrent(double zCurrent)
        {
            // Zero or a negative current returns sCurrentOff. Otherwise the scaled value is
            // clamped to sCurrentMax, raised to at least 1 and truncated: with scale 100 and max
            // 200, 0.5 A gives 50, 3.0 A gives 200 and 0.004 A gives 1.
            if (zCurrent <= 0.0)
            {
                return sCurrentOff;
            }
            else
            {
                zCurrent *= zScaleCurrent;
                if (zCurrent > sCurrentMax)
                {
                    return sCurrentMax;
                }
                else if (zCurrent < 1.0)
                {
                    return 1;
                }
                else
                {
                    return (int)zCurrent;
                }
            }
        }

        public void SetCurrentWhenMotorIdle(double zCurrent)
        {
            // The base prefix is required, because overload resolution would otherwise pick this
            // class's double overload for the int argument and recurse.
            base.SetCurrentWhenMotorIdle(CalculateDacFromMotorCurrent(zCurrent));
        }

        public void SetCurrentWhenMotorIdle(string strMotor, double zCurrent)
        {
            SelectMotor(strMotor);
            SetCurrentWhenMotorIdle(zCurrent);
        }

        public void SetCurrentWhenMotorIdle(int fsMotor, double zCurrent)
        {
            SelectMotor(fsMotor);
            SetCurrentWhenMotorIdle(zCurrent);
        }

        public void SetCurrentWhenMotorInMotion(double zCurrent)
        {
            base.SetCurrentWhenMotorInMotion(CalculateDacFromMotorCurrent(zCurrent));
        }

        public void SetCurrentWhenMotorInMotion(string strMotor, double zCurrent)
        {
            SelectMotor(strMotor);
            SetCurrentWhenMotorInMotion(zCurrent);
        }

        public void SetCurrentWhenMotorInMotion(int fsMotor, double zCurrent)
        {
            SelectMotor(fsMotor);
            SetCurrentWhenMotorInMotion(zCurrent);
        }
    }
}
