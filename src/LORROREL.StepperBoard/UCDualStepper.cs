/*
 * Dual-stepper variant of the UC pot-stepper board that keeps its current limits (off 255, max
 * 115, scale 1.0, rate 41667) and adds the direct pulse control mode command.
 */
#pragma warning disable  1591, 1587, 1589, 1570, 1584, 1573

namespace LORROREL.StepperBoard
{
    public class UCDualStepper : UCPotStepper
    {
        protected UCDualStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            sCurrentOff = 255;
            sCurrentMax = 115;
            sMaxRate = 41667;
            zScaleCurrent = 1.0;
        }

        public UCDualStepper(string strRoute) : base(strRoute, "I", "UCDualStepper")
        {
            sCurrentOff = 255;
            sCurrentMax = 115;
            sMaxRate = 41667;
            zScaleCurrent = 1.0;
        }

        public UCDualStepper() : base(string.Empty, "I", "UCDualStepper")
        {
            sCurrentOff = 255;
            sCurrentMax = 115;
            sMaxRate = 41667;
            zScaleCurrent = 1.0;
        }

        public void DirectPulseControlMode(int idMode, int fsInverted)
        {
            // Bit 4 carries the inversion flag, so mode 3 inverted sends 19.
            idMode |= fsInverted << 4;
            SendValueAndCmd(idMode, "E");
        }
    }
}
