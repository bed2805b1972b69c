/*
 * Holds the UC pot-stepper's current limits and lets callers name the UCC board model, from which
 * the amps-to-DAC scale is derived. Setting UCCBoardType recomputes zScaleCurrent from the present
 * sCurrentMax, so the scale used by CalculateDacFromMotorCurrent depends on both values and on the
 * order they are set.
 */
#pragma warning disable  1591, 1587, 1589, 1570, 1584, 1573

namespace LORROREL.StepperBoard
{
    public class UCPotStepper : _TwoAxisCurrentBasedNonNC
    {
        public const int UC_BOARD_UNKNOWN = 0;
        public const int UC_BOARD_UCC3005 = 1;
        public const int UC_BOARD_UCC3015 = 2;
        public const int UC_BOARD_UCC3030 = 3;
        /// <summary>
        /// Starts at the field default 0, which equals UC_BOARD_UNKNOWN.
        /// </summary>
        protected int idUCCBoardType;

        protected UCPotStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            // Off is DAC 255 and the ceiling is 115. The scale stays 1.0 until a board type is
            // set.
            sCurrentOff = 255;
            sCurrentMax = 115;
            sMaxRate = 41667;
            zScaleCurrent = 1.0;
        }

        public UCPotStepper(string strRoute) : base(strRoute, "I", "UCPotStepper")
        {
            sCurrentOff = 255;
            sCurrentMax = 115;
            sMaxRate = 41667;
            zScaleCurrent = 1.0;
        }

        public UCPotStepper() : base(string.Empty, "I", "UCPotStepper")
        {
            sCurrentOff = 255;
            sCurrentMax = 115;
            sMaxRate = 41667;
            zScaleCurrent = 1.0;
        }

        public int UCCBoardType
        {
            get
            {
                return idUCCBoardType;
            }
            set
            {
                idUCCBoardType = value;
                switch (idUCCBoardType)
                {
                    // The scale maps the model's rated amps onto sCurrentMax: UCC3015 gives 115 /
                    // 1.5 ≈ 76.7, so 1.5 A converts to DAC 115.
                    case UC_BOARD_UCC3005:
                        {
                            zScaleCurrent = sCurrentMax / 0.5;
                            break;
                        }

                    case UC_BOARD_UCC3015:
                        {
                            zScaleCurrent = sCurrentMax / 1.5;
                            break;
                        }

                    case UC_BOARD_UCC3030:
                        {
                            zScaleCurrent = sCurrentMax / 3.0;
                            break;
                        }

                    default:
                        {
                            // Any other value is stored as unknown, and the scale falls back to
                            // 1.0.
                            idUCCBoardType = UC_BOARD_UNKNOWN;
                            zScaleCurrent = 1.0;
                            break;
                        }
                }
            }
        }
    }
}
