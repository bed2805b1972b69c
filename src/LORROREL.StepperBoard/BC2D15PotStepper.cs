/*
 * Drives BC2D15-family two-axis boards and packs limit-switch enables and IO6/IO7 directions into
 * one flags word whose layout depends on firmware. CheckCopyright classifies the firmware into
 * idBCFirmwareType. Each flags setter reads that type to pick the layout: type 1 puts switches in
 * bits 0-7 and directions in bits 8-9, and type 0 puts switches in bits 0-3 and directions in bits
 * 6-7. The cached fsLimitSwitchAndPortIOFlags lets one half change without losing the other, and
 * ResetBoard clears it.
 */
#pragma warning disable  1591, 1587, 1589, 1570, 1584, 1573

namespace LORROREL.StepperBoard
{
    public class _BC2D15NonNCCommon : _TwoAxisCurrentBasedNonNC
    {
        /// <summary>
        /// Chooses the layout of the shared flags word: 1 is the wide layout and 0 the narrow one.
        /// The constructor starts it at 1.
        /// </summary>
        protected int idBCFirmwareType;

        protected _BC2D15NonNCCommon(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            // With these limits CalculateDacFromMotorCurrent multiplies amps by 170 and clamps at
            // 255, so 1.0 A gives 170 and 2.0 A gives 255.
            sCurrentOff = 0;
            sCurrentMax = 255;
            sMaxRate = 44801;
            zScaleCurrent = 170.0;
            idBCFirmwareType = 1;
        }

        public override void CheckCopyright()
        {
            base.CheckCopyright();
            idBCFirmwareType = 0;
        }

        public int ReportIO6And7()
        {
            // The shift binds before the mask, so bits 6 and 7 of register C come back as 0..3; a
            // register value of 197 gives 3.
            return ReportRegisterC() >> 6 & 3;
        }
    }

    public class BC2D15PotStepper : _BC2D15NonNCCommon
    {
        /// <summary>
        /// Holds the last limit-switch and direction word sent, so each setter can replace its own
        /// half and resend the whole word.
        /// </summary>
        protected int fsLimitSwitchAndPortIOFlags;

        protected BC2D15PotStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            fsLimitSwitchAndPortIOFlags = 0;
        }

        public BC2D15PotStepper(string strRoute) : base(strRoute, "I", "BCPotStepper")
        {
            fsLimitSwitchAndPortIOFlags = 0;
        }

        public BC2D15PotStepper() : base(string.Empty, "I", "BCPotStepper")
        {
            fsLimitSwitchAndPortIOFlags = 0;
        }

        public override void CheckCopyright()
        {
            base.CheckCopyright();
            idBCFirmwareType = 0;
            // A major version of 0 or less, or 2 and above, picks the wide layout. Major 1 needs a
            // minor above 22: 1.23 gives type 1, while 1.22 keeps the 0 set above.
            int iMajorVer = hStepperIO.FirmwareMajorVersionFromCopyright();
            if (iMajorVer > 0)
            {
                if (iMajorVer >= 2)
                {
                    idBCFirmwareType = 1;
                    return;
                }

                else
                {
                    iMajorVer = hStepperIO.FirmwareMinorVersionFromCopyright();
                    if (iMajorVer > 22)
                    {
                        idBCFirmwareType = 1;
                        return;
                    }
                }
            }
            else
            {
                idBCFirmwareType = 1;
            }
        }

        public void DirectPulseControlMode(int idMode, int fsInverted)
        {
            // Bit 4 carries the inversion flag, so mode 2 with fsInverted 1 sends 18.
            idMode |= fsInverted << 4;
            SendValueAndCmd(idMode, "E");
        }

        public override void ResetBoard(int sMicrostepSize)
        {
            base.ResetBoard(sMicrostepSize);
            // Clears the cache so the next setter does not resend bits from before the reset.
            fsLimitSwitchAndPortIOFlags = 0;
        }

        public void SetIO6And7(int fsNewBits)
        {
            // Only the two low bits count, and they move to bits 6-7, so an input of 3 sends 192.
            fsNewBits = (fsNewBits & 3) << 6;
            SendValueAndCmd(fsNewBits, "C");
        }

        public void SetIO6AndIO7Directions(int fsNewDirections)
        {
            if (idBCFirmwareType == 1)
            {
                // Wide layout keeps switch bits 0-7 and replaces bits 8-9: directions 2 with
                // switches 15 gives 527.
                fsNewDirections = (fsNewDirections & 3) << 8;
                fsLimitSwitchAndPortIOFlags = (fsLimitSwitchAndPortIOFlags & 255) | fsNewDirections;
            }
            else
            {
                fsNewDirections = (fsNewDirections & 3) << 6;
                fsLimitSwitchAndPortIOFlags = (fsLimitSwitchAndPortIOFlags & 15) | fsNewDirections;
            }
            SendValueAndCmd(fsLimitSwitchAndPortIOFlags, "T");
        }

        public override void SetLimitSwitchEnables(int fsLimitSwitchesToBlock)
        {
            if (idBCFirmwareType == 1)
            {
                // Keeps the cached direction bits (768 is bits 8-9, 192 is bits 6-7) and replaces
                // only the switch bits.
                fsLimitSwitchesToBlock &= 255;
                fsLimitSwitchAndPortIOFlags = (fsLimitSwitchAndPortIOFlags & 768) | fsLimitSwitchesToBlock;
            }
            else
            {
                fsLimitSwitchesToBlock &= 15;
                fsLimitSwitchAndPortIOFlags = (fsLimitSwitchAndPortIOFlags & 192) | fsLimitSwitchesToBlock;
            }
            base.SetLimitSwitchEnables(fsLimitSwitchAndPortIOFlags);
        }

        public void SetLimitSwitchEnablesAndIOPortDirections(int fsLimitSwitchesToBlock, int fsPortIO)
        {
            if (idBCFirmwareType == 1)
            {
                // Sets both halves at once and ignores the cache: switches 5 with directions 1
                // gives 261 in the wide layout and 69 in the narrow one.
                fsLimitSwitchesToBlock &= 255;
                fsPortIO = (fsPortIO & 3) << 8;
            }
            else
            {
                fsLimitSwitchesToBlock &= 15;
                fsPortIO = (fsPortIO & 3) << 6;
            }
            fsLimitSwitchAndPortIOFlags = fsLimitSwitchesToBlock | fsPortIO;
            base.SetLimitSwitchEnables(fsLimitSwitchAndPortIOFlags);
        }
    }
}
