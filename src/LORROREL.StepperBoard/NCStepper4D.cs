/*
 * Adds per-motor current and idle-winding commands on top of the four-axis NC board class, and
 * fixes the long-wait command letters, firmware name and wait type in its public constructors.
 * Each motor-specific overload first calls SelectMotor, which sends "M" only when the selection
 * changes. It then calls the parameterless form, which sends a value with a one-letter command
 * through SendValueAndCmd. The parameterless forms therefore act on whatever selection an earlier
 * call left. The idle-winding calls pack a four-bit windings mask and a mode code into one value
 * sent with "N", the same letter used for the idle current.
 */
namespace LORROREL.StepperBoard
{
    public class NCStepper4D : _FourAxisBoardNC
    {
        public NCStepper4D(string strReqRoute) : base(strReqRoute, "AGKPRWXYZ", "NCStepper4D")
        {
            // Both public constructors set the goto wait type, which makes IdleWait retry with "h"
            // after a failed "i", and they set the rate reported by MaxRate.
            idWaitType = NC_IDLE_WAITING_ON_GOTO ;
            sMaxRate = 38422;
        }
        /// <summary>
        /// Same as the routed constructor, but with an empty route string.
        /// </summary>
        public NCStepper4D() : base(string.Empty, "AGKPRWXYZ", "NCStepper4D")
        {
            idWaitType = NC_IDLE_WAITING_ON_GOTO ;
            sMaxRate = 38422;
        }

        /// <summary>
        /// Derived boards pass their own long-wait commands and firmware names; sMaxRate is not set
        /// here, so it stays at zero unless the derived class assigns it.
        /// </summary>
        protected NCStepper4D(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute,strReqLongWaitCommands,strReqFirmwareNames)
        {
            idWaitType = NC_IDLE_WAITING_ON_GOTO;
        }


        //
        // New current methods for the NC4D boards are defined here
        //
        public void SetCurrentWhenMotorIdle(int sCurrent)
        {
            // The value goes out unchanged with "N", which SetIdleWindingsMode also uses, so only
            // the value tells the two apart on this side.
            SendValueAndCmd(sCurrent, "N");
        }

        public void SetCurrentWhenMotorIdle(string strWhichMotor, int sCurrent)
        {
            SelectMotor(strWhichMotor);
            SetCurrentWhenMotorIdle(sCurrent);
        }

        public void SetCurrentWhenMotorIdle(int fsWhichMotor, int sCurrent)
        {
            SelectMotor(fsWhichMotor);
            SetCurrentWhenMotorIdle(sCurrent);
        }

        public void SetCurrentWhenMotorInMotion(int sCurrent)
        {
            SendValueAndCmd(sCurrent, "H");
        }

        public void SetCurrentWhenMotorInMotion(string strWhichMotor, int sCurrent)
        {
            SelectMotor(strWhichMotor);
            SetCurrentWhenMotorInMotion(sCurrent);
        }

        public void SetCurrentWhenMotorInMotion(int fsWhichMotor, int sCurrent)
        {
            SelectMotor(fsWhichMotor);
            SetCurrentWhenMotorInMotion(sCurrent);
        }

        protected void SetIdleWindingsMode(int sWindings , int sMode)
        {
            // Only the low four bits of the windings survive, and they move to bits 4 to 7; sMode
            // is added unmasked, so it must stay within 0 to 15 to leave the windings intact. For
            // example, windings 0x1F with mode 7 becomes 0x0F, then 0xF0 + 7 = 0xF7.
            sWindings &= 0x0f; // Might warn on discards later...
            sWindings = (sWindings << 4) + sMode;
            SendValueAndCmd(sWindings, "N");
        }

        protected void SetIdleWindingsMode(string strWhichMotor, int sWindings , int sMode)
        {
            SelectMotor(strWhichMotor);
            SetIdleWindingsMode(sWindings, sMode);
        }

        protected void SetIdleWindingsMode(int fsWhichMotor , int sWindings , int sMode)
        {
            SelectMotor(fsWhichMotor);
            SetIdleWindingsMode(sWindings, sMode);
        }

        public void SetIdleWindings(string strWhichMotor, int sWindings)
        {
            // The public idle-winding setters differ only in the mode code they pass: 3 here, 7
            // for High, 11 for Low and 15 for Invert.
            SetIdleWindingsMode(strWhichMotor, sWindings, 3);
        }

        public void SetIdleWindings(int fsWhichMotor, int sWindings)
        {
            SetIdleWindingsMode(fsWhichMotor, sWindings, 3);
        }

        public void SetIdleWindingsHigh(string strWhichMotor, int sWindings)
        {
            SetIdleWindingsMode(strWhichMotor, sWindings, 7);
        }

        public void SetIdleWindingsHigh(int fsWhichMotor, int sWindings)
        {
            SetIdleWindingsMode(fsWhichMotor, sWindings, 7);
        }

        public void SetIdleWindingsLow(string strWhichMotor, int sWindings)
        {
            SetIdleWindingsMode(strWhichMotor, sWindings, 11);
        }

        public void SetIdleWindingsLow(int fsWhichMotor, int sWindings)
        {
            SetIdleWindingsMode(fsWhichMotor, sWindings, 11);
        }

        public void SetIdleWindingsInvert(string strWhichMotor, int sWindings)
        {
            SetIdleWindingsMode(strWhichMotor, sWindings, 15);
        }

        public void SetIdleWindingsInvert(int fsWhichMotor, int sWindings)
        {
            SetIdleWindingsMode(fsWhichMotor, sWindings, 15);
        }

    }
}
