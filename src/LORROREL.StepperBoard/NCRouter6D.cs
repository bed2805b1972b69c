/*
 * Drives a six-axis stepper controller board by writing short ASCII commands through the base
 * firmware's send methods and the shared hStepperIO port; most commands are a number or
 * comma-separated numbers followed by a command letter. Calls for particular motors first go
 * through SelectMotor, which turns letters or bit flags into a six-bit mask and sends it only when
 * it is non-zero and differs from the cached selection. Motion commands are either sent at once or
 * through SendQueuedCommand, which reads the reply, records the wait state and queue count via
 * ParseLastWaitResponse, and blocks in IdleWaitForFullyStopped while AutoWaitOnMotionComplete is
 * set. IdleWait polls the board with "h" until it reports a settled state or its time budget runs
 * out. Queue-element snapshots are split into astrItems for the ReportParsedResponse accessors.
 */
using System;

namespace LORROREL.StepperBoard
{
    public class NCRouter6D: _BaseFirmware
    {
        // First 5 constants are return values from IdleWait, and so match up with
        // the eBoardIdleStates constants in the .h file. Make sure they match.
        static public readonly char[] achCommaDelim = new char[] { ',' };

        /// <summary>
        /// NC_IDLE_TIMED_OUT is also what ParseLastWaitResponse records for an unrecognised leading
        /// letter, and what IdleWait returns when its budget runs out.
        /// </summary>
        public const int NC_IDLE_TIMED_OUT = -1;
        public const int NC_IDLE_DONE = 0;
        public const int NC_IDLE_WAITING_ON_GOTO = 1;
        public const int NC_IDLE_WAITING_ON_QUEUE_SPACE = 2;
        public const int NC_IDLE_WAITING_ON_PAUSE = 3;
        public const int NC_IDLE_WAITING_ON_INSTANT_STOP = 4;
        public const int NC_IDLE_WAITING_ON_ASYNCH = 5;
        /// <summary>
        /// Alias for the base IO's done status; SendQueuedCommand, ResetBoard and SetVerboseMode
        /// compare their read or send results against it.
        /// </summary>
        public const int NML_RES_OK = StepperBoardIO.STP_IDLE_DONE;

        /// <summary>
        /// Motor selection bit flags, one bit per axis, combined by OR; e.g. X and Y give 2 | 4 =
        /// 6, which equals idMotorXY, and idMotorAll (63) is the mask SelectMotor(int) applies to
        /// every selection.
        /// </summary>
        public const int idMotorW = 1;
        public const int idMotorX = 2;
        public const int idMotorY = 4;
        public const int idMotorZ = 8;
        public const int idMotorA = 16;
        public const int idMotorB = 32;
        public const int idMotorXY = 6;
        public const int idMotorWXYZ = 15;
        public const int idMotorAll = 63;
        public  const int NC_BOARDTYPE_BC6D20 = 1;
        /// <summary>
        /// When true, queued motion commands and asynchronous go-to calls block until IdleWait
        /// reports done; ClassInitialize turns it on.
        /// </summary>
        protected internal bool fAutoWaitOnMotionComplete = false;
        /// <summary>
        /// Chooses the absolute or relative form of go-to commands: "G" versus "g" for queued moves
        /// and "$G" versus "$S" for asynchronous ones; SetAddressMode sets it.
        /// </summary>
        protected internal bool fUpdateModeIsAbsolute = false;
        /// <summary>
        /// Comma-separated fields of the last packed response, filled by ParseLastResponse and read
        /// by the ReportParsedResponse accessors.
        /// </summary>
        protected string[] astrItems;
        protected int idBoardType = 0;
        /// <summary>
        /// Wait state and queue count decoded by ParseLastWaitResponse from the board's last line;
        /// IdleWait uses both to decide whether to keep polling.
        /// </summary>
        protected int idLastWaitType = 0;
        protected int cLastQueueCount = 0;
        /// <summary>
        /// Cached mask of the motors last sent to the board; SelectMotor skips resending an
        /// identical mask, and ResetBoard clears it so the next selection after a reset is always
        /// sent.
        /// </summary>
        protected int fsCurrentMotorSelections = 0;
        protected int sCurrentOff = 0;
        protected int sCurrentMax = 0;
        /// <summary>
        /// Multiplier from the caller's current value to the integer sent to the board, with
        /// sCurrentMax as the upper clamp; see CalculateDacFromMotorCurrent.
        /// </summary>
        protected double zScaleCurrent;
        /// <summary>
        /// For derived firmware variants that supply their own route, long-wait command letters and
        /// firmware names; the public constructors pass this board's fixed values.
        /// </summary>
        protected NCRouter6D(string strReqRoute, 
			string strReqLongWaitCommands,
			string strReqFirmwareNames) : 
		base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
		{
			ClassInitialize();
		}
		public NCRouter6D(string strRoute) : 
			base(strRoute, "ACDEGKMPU", "BC6D20NCRouter")
		{
			ClassInitialize();
		}
		public NCRouter6D():
			base("", "ACDEGKMPU", "BC6D20NCRouter")
		{
			ClassInitialize();
		}
		/// <summary>
		/// Shared by every constructor, so all start with auto-wait on, absolute addressing, the
		/// default current scaling and an empty selection cache, which forces the first SelectMotor
		/// to send.
		/// </summary>
		private void ClassInitialize()
		{
			AutoWaitOnMotionComplete = true;
			fUpdateModeIsAbsolute = true;
            zScaleCurrent = 1000.0;
            sCurrentMax = 2000;
            idBoardType = NC_BOARDTYPE_BC6D20;

			// Starts as if a go-to were pending with an empty queue, the same combination on which
			// IdleWait keeps polling.
			idLastWaitType = NC_IDLE_WAITING_ON_GOTO;
			cLastQueueCount = 0;
			fsCurrentMotorSelections = 0;
		}
 
        public bool AutoWaitOnMotionComplete
        {
            get
            {
                return fAutoWaitOnMotionComplete;
            }
            set
            {
                fAutoWaitOnMotionComplete = value;
            }
        }
        public int BoardType
        {
            get
            {
                return idBoardType;
            }
        }
        /// <summary>
        /// Virtual so a derived board can read its maximum rate differently; here it is a
        /// single-value report.
        /// </summary>
        public virtual int MaxRate
        {
            get
            {
                return ReportNumericSingleValue(-20);
            }
        }
        /// <summary>
        /// With auto-wait on, the call returns only after the selected motor reports fully stopped.
        /// </summary>
        public void AsynchGoToLocation(string strWhichMotor, int lLocation)
        {
            AsynchGoToOrSeekToLocation(strWhichMotor, lLocation, fUpdateModeIsAbsolute ? "$G" : "$S");
        }
        public void AsynchGoToLocation(int idWhichMotor, int lLocation)
        {
            AsynchGoToOrSeekToLocation(idWhichMotor, lLocation, fUpdateModeIsAbsolute ? "$G" : "$S");
        }
        /// <summary>
        /// Sends "1$M" to the selection; AsynchMarkCurrentLocation sends "0$M" to a selection the
        /// same way. With auto-wait on this returns only once stopped.
        /// </summary>
        public void AsynchGoToMarkedLocation(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            SendCmd("1$M");
            if (fAutoWaitOnMotionComplete)
            {
                IdleWaitForFullyStopped(strWhichMotor);
            }
        }
        public void AsynchGoToMarkedLocation(int idWhichMotor)
        {
            SelectMotor(idWhichMotor);
            SendCmd("1$M");
            if (fAutoWaitOnMotionComplete)
            {
                IdleWaitForFullyStopped(idWhichMotor);
            }
        }
		/// <summary>
		/// Shared by both AsynchGoToLocation overloads; strCmd is "$G" or "$S" per the addressing
		/// mode, and the location is sent ahead of it for the selected motor.
		/// </summary>
		private void AsynchGoToOrSeekToLocation(string strWhichMotor, int lLocation, string strCmd)
		{
			SendValueAndCmdForMotor(strWhichMotor, lLocation, strCmd);
			if(fAutoWaitOnMotionComplete)
			{
				IdleWaitForFullyStopped(strWhichMotor);
			}
		}
        private void AsynchGoToOrSeekToLocation(int idWhichMotor, int lLocation, string strCmd)
        {
            SendValueAndCmdForMotor(idWhichMotor, lLocation, strCmd);
            if (fAutoWaitOnMotionComplete)
            {
                IdleWaitForFullyStopped(idWhichMotor);
            }
        }
        public void AsynchMarkCurrentLocation(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            SendCmd("0$M");
        }
        public void AsynchMarkCurrentLocation(int idWhichMotor)
        {
            SelectMotor(idWhichMotor);
            SendCmd("0$M");
        }
        /// <summary>
        /// The Asynch rate setters differ from SetRampRate, SetRunRate and SetStopOKRate by the "$"
        /// prefix on the command letter and by selecting a motor explicitly.
        /// </summary>
        public void AsynchSetRampRate(string strWhichMotor, double zRampRate)
        {
            SetRateViaCmd(strWhichMotor, zRampRate, "$P");
        }
        public void AsynchSetRampRate(int idWhichMotor, double zRampRate)
        {
            SetRateViaCmd(idWhichMotor, zRampRate, "$P");
        }
        public void AsynchSetRunRate(string strWhichMotor, double zRunRate)
        {
            SetRateViaCmd(strWhichMotor, zRunRate, "$R");
        }
        public void AsynchSetRunRate(int idWhichMotor, double zRunRate)
        {
            SetRateViaCmd(idWhichMotor, zRunRate, "$R"); 
        }
        public void AsynchSetStopOKRate(string strWhichMotor, double zStopOKRate)
        {
            SetRateViaCmd(strWhichMotor, zStopOKRate, "$K"); 
        }
        public void AsynchSetStopOKRate(int idWhichMotor, double zStopOKRate)
        {
            SetRateViaCmd(idWhichMotor, zStopOKRate, "$K"); 
        }
        /// <summary>
        /// Only the sign of lDirection matters: zero and positive send "+$S", negative sends "-$S".
        /// </summary>
        public void AsynchSlew(string strWhichMotor, int lDirection)
        {
            SelectMotor(strWhichMotor);
            SendCmd(lDirection >= 0 ? "+$S" : "-$S");
        }
        public void AsynchSlew(int idWhichMotor, int lDirection)
        {
            SelectMotor(idWhichMotor);
            SendCmd(lDirection >= 0 ? "+$S" : "-$S");
        }
        /// <summary>
        /// Sends "z" to the selected motors and, when asked, blocks in IdleWaitForFullyStopped for
        /// them.
        /// </summary>
        public void AsynchStopMotor(string strWhichMotor, bool fWaitForStopped)
        {
            SelectMotor(strWhichMotor);
            SendCmd("z");
            if (fWaitForStopped)
            {
                IdleWaitForFullyStopped(strWhichMotor);
            }
        }
        public void AsynchStopMotor(int idWhichMotor, bool fWaitForStopped)
        {
            SelectMotor(idWhichMotor);
            SendCmd("z");
            if (fWaitForStopped)
            {
                IdleWaitForFullyStopped(idWhichMotor);
            }
        }
        /// <summary>
        /// Scales by zScaleCurrent and clamps positive input to 1..sCurrentMax; e.g. 0.75 gives
        /// 750, 3.0 gives 3000 clamped to 2000, 0.0004 gives 0.4 raised to 1, and zero or negative
        /// input gives 0.
        /// </summary>
        public int CalculateDacFromMotorCurrent(double zCurrent)
        {
            if (zCurrent <= 0.0)
            {
                return 0;
            }
            zCurrent *= zScaleCurrent; // converts to mA.
            if (zCurrent > sCurrentMax)
            {
                return sCurrentMax;
            }
            if (zCurrent < 1.0)
            {
                return 1; // never round down to 0. at least 1 mA.
            }
            // The cast truncates, so 0.9999 becomes 999.
            return (int)zCurrent;
        }
        /// <summary>
        /// After the base check, the board type is refreshed from WhichCopyright, so BoardType
        /// reflects what the board reports rather than the constructor default.
        /// </summary>
        public override void CheckCopyright()
		{
			base.CheckCopyright();
			idBoardType = WhichCopyright();
		}
		/// <summary>
		/// Parameters go out in a fixed order, each followed by a comma: begin angle, delta angle
		/// and step count, then the radius without a comma. "$A" goes through SendQueuedCommand so
		/// status handling and auto-wait apply.
		/// </summary>
		public void DrawArc(double zRadius, double zBeginAngleInDegrees, double zDeltaAngleInDegrees, int cSteps)
		{
			SendFloatCommaValue(zBeginAngleInDegrees);
			SendFloatCommaValue(zDeltaAngleInDegrees);
			SendLongCommaValue(cSteps);
			SendFloatValue(zRadius);
			SendQueuedCommand("$A");
		}
		/// <summary>
		/// The rate goes first, terminated by ";", ahead of the arc parameters.
		/// </summary>
		public void DrawArcWithRate(double zRadius, double zBeginAngleInDegrees, double zDeltaAngleInDegrees, int cSteps, double zRate)
		{
			SendFloatSemiValue(zRate);
			DrawArc(zRadius, zBeginAngleInDegrees, zDeltaAngleInDegrees, cSteps);
		}
		/// <summary>
		/// Same "$A" command as DrawArc but with the end radius inserted before the begin radius,
		/// giving five values instead of four.
		/// </summary>
		public void DrawSpiral(double zBeginRadius,
			double zEndRadius,
			double zBeginAngleInDegrees,
			double zDeltaAngleInDegrees,
			int cSteps)
		{
			SendFloatCommaValue(zBeginAngleInDegrees);
			SendFloatCommaValue(zDeltaAngleInDegrees);
			SendLongCommaValue(cSteps);
			SendFloatCommaValue(zEndRadius);
			SendFloatValue(zBeginRadius);
			SendQueuedCommand("$A");
		}
		public void DrawSpiralWithRate(double zBeginRadius,
			double zEndRadius, 
			double zBeginAngleInDegrees,
			double zDeltaAngleInDegrees, 
			int cSteps,
			double zRate)
		{
			SendFloatSemiValue(zRate);
			DrawSpiral(zBeginRadius, zEndRadius, zBeginAngleInDegrees, zDeltaAngleInDegrees, cSteps);
		}
        /// <summary>
        /// The element index is offset by 0x4000 before the report, so element 5 is requested as
        /// 0x4005 (16389).
        /// </summary>
        public int EEPromReadData(int idWhichElement)
        {
            return ReportNumericSingleValue(0x4000 + idWhichElement);
        }
        public void EEPromReset()
        {
            SendCmd("-987654321e");
        }
        public void EEPromSaveCurrentSettings()
        {
            SendCmd("-123456789e");
        }
        /// <summary>
        /// Casting to UInt32 in an unchecked context keeps the bits, so -1 is sent as 4294967295.
        /// The leading "-" goes out before the element index.
        /// </summary>
        public void EEPromWriteData(int idWhichElement, int lValue)
        {
            UInt32 lValueUnsigned = (UInt32)lValue;
            SendString("-");
            SendValueAndCmd(idWhichElement, "e");   // yes send e twice, 
            SendValueAndCmd(lValueUnsigned, "e");   // second value comes in, first e is stripped
        }
        /// <summary>
        /// Sends "G" or "g" per the addressing mode as a queued command; any values already sent,
        /// such as coordinates or a vector length, precede it in the same command.
        /// </summary>
        public void GoToCurrentRequestedLocation()
        {
            SendQueuedCommand(fUpdateModeIsAbsolute ? "G" : "g");
        }
        public void GoToCurrentRequestedLocationWithVectorLength(int lVectorLength)
        {
            // The vector length is sent after any coordinates and right before the go-to letter.
            SendLongValue(lVectorLength);
            GoToCurrentRequestedLocation();
        }
        /// <summary>
        /// All six coordinates are sent comma-terminated, in W, X, Y, Z, A, B order, before the
        /// go-to letter.
        /// </summary>
        public void GoToLocation(int lW,
			int lX,
			int lY,
			int lZ,
			int lA,
            int lB)
        {
            SendLongCommaValue(lW);
            SendLongCommaValue(lX);
            SendLongCommaValue(lY);
            SendLongCommaValue(lZ);
            SendLongCommaValue(lA);
            SendLongCommaValue(lB);
            GoToCurrentRequestedLocation();
        }
		public void GoToLocationWithVectorLength(int lW,
			int lX, 
			int lY,
			int lZ,
			int lA,
            int lB,
			int lVectorLength)
		{
            SendLongCommaValue(lW);
			SendLongCommaValue(lX);
			SendLongCommaValue(lY);
			SendLongCommaValue(lZ);
			SendLongCommaValue(lA);
            SendLongCommaValue(lB);
			GoToCurrentRequestedLocationWithVectorLength(lVectorLength);
		}
		/// <summary>
		/// Rate first with ";", then coordinates, vector length and go-to, the same prefix pattern
		/// as DrawArcWithRate.
		/// </summary>
		public void GoToLocationWithVectorLengthAndRate(double zRate,
			int lW,
			int lX, 
			int lY,
			int lZ,
			int lA,
            int lB,
            int lVectorLength)
		{
			SendFloatSemiValue(zRate);
			GoToLocationWithVectorLength(lW, lX, lY, lZ, lA, lB,  lVectorLength);
		}
		/// <summary>
		/// Polls the board with "h" until it reports something other than a pending go-to or
		/// queue-space wait with an empty queue, or until lMaxWait ticks pass; LongIdleTime is
		/// temporarily set to lMaxWait and restored on each return.
		/// </summary>
		public virtual int IdleWait(int lMaxWait)
		{
			SelectThisBoard();
			int lFirstResultCode;
			int lStartTicks = GetTickCount();
			// Zero or negative means the default budget of 1000 ticks; IdleWaitForFullyStopped
			// relies on this by passing 0.
			if(lMaxWait <= 0)
			{
				lMaxWait = 1000;
			}			
			int lElapsed;
			int lSavedLongTimeout = LongIdleTime;
			LongIdleTime = lMaxWait;
			lElapsed = 0;
			while(lElapsed <= lMaxWait)
			{
				// The returned code is checked first; ParseLastWaitResponse then updates
				// idLastWaitType and cLastQueueCount from the reply's last line.
				lFirstResultCode = SendCmd("h");
				ParseLastWaitResponse();
				// Code 1 is treated as paused and returned without looking at the parsed reply.
				if(lFirstResultCode == 1)
				{
					LongIdleTime = lSavedLongTimeout;
					return NC_IDLE_WAITING_ON_PAUSE;
				}
				// Any other non-done code flushes the route. The first failure is retried once by
				// setting lElapsed to 1 and skipping the elapsed update; a second failure restores
				// LongIdleTime and raises a synch exception.
				if(lFirstResultCode != NC_IDLE_DONE)
				{
					hStepperIO.FlushRoute();
					if(lElapsed == 0)
					{
						lElapsed = 1;
						continue;
					}
					LongIdleTime = lSavedLongTimeout;
					ErrRaise(new StepperBoardFailedSynchException("NCStepper.IdleWait",
						"Failed idle synch with board -- expected 'Ix*', 'Px*', 'Sx', 'Gx*', 'Dx*' or 'Ax*', saw " +
						hStepperIO.LastResponse));
				}
				// A non-zero queue count returns the parsed wait type at once; e.g. a reply "A3"
				// returns NC_IDLE_WAITING_ON_QUEUE_SPACE with LastQueueCount 3.
				if(cLastQueueCount != 0)
				{
					LongIdleTime = lSavedLongTimeout;
					return idLastWaitType;
				}
				// With an empty queue, only go-to and queue-space waits keep the loop polling;
				// done, pause, instant stop, asynch, timed-out and the -2 empty-line value are
				// returned directly.
				if(idLastWaitType != NC_IDLE_WAITING_ON_QUEUE_SPACE && idLastWaitType != NC_IDLE_WAITING_ON_GOTO)
				{
					LongIdleTime = lSavedLongTimeout;
					return idLastWaitType;
				}
				lElapsed = GetTickCount() - lStartTicks;
			}
			LongIdleTime = lSavedLongTimeout;
			return NC_IDLE_TIMED_OUT;
		}
        /// <summary>
        /// Overloads that select motors before the board-wide wait.
        /// </summary>
        public int IdleWait(int idWhichMotor, int lMaxWait)
        {
            SelectMotor(idWhichMotor);
            return IdleWait(lMaxWait);
        }
        public int IdleWait(string strWhichMotor, int lMaxWait)
        {
            SelectMotor(strWhichMotor);
            return IdleWait(lMaxWait);
        }

		/// <summary>
		/// Loops IdleWait in default-budget windows until it returns done, with no overall time
		/// limit; a timeout or a go-to or queue-space result just starts another window. Pause and
		/// instant stop raise exceptions.
		/// </summary>
		public void IdleWaitForFullyStopped()
		{
			int lResult;
			while((lResult = IdleWait(0)) != NC_IDLE_DONE)
			{
				if(lResult == NC_IDLE_WAITING_ON_PAUSE)
				{
					ErrRaise(new StepperBoardUnexpectedlyPausedException("NCStepper.IdleWaitForFullyStopped",
						"The board has reported that it is in a 'pause' state when a normal wait for fully stopped is being requested."));
				}
				if (lResult == NC_IDLE_WAITING_ON_INSTANT_STOP)
				{
					ErrRaise(new StepperBoardUnexpectedlyPausedException("NCStepper.IdleWaitForFullyStopped",
						"The board has reported that it is in an 'instant stopped' state when a normal wait for fully stopped is being requested."));
				}
			}
		}
        public void IdleWaitForFullyStopped(int idWhichMotor)
        {
            SelectMotor(idWhichMotor);
            IdleWaitForFullyStopped();
        }
        public void IdleWaitForFullyStopped(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            IdleWaitForFullyStopped();
        }
        public int LastQueueCount
        {
            get
            {
                return cLastQueueCount;
            }
        }
        public int LastWaitType
        {
            get
            {
                return idLastWaitType;
            }
        }
        /// <summary>
        /// Blocks only when auto-wait is on; SendQueuedCommand calls it after checking the same
        /// flag.
        /// </summary>
        public void MayWaitForFullyStopped()
        {
            if (fAutoWaitOnMotionComplete)
            {
                IdleWaitForFullyStopped();
            }
        }
        /// <summary>
        /// Strips CR and LF so a multi-line reply becomes one string for display or splitting.
        /// </summary>
        public string PackedLastResponse()
        {
            string strReturn = hStepperIO.LastResponse.Replace("\r", "");
            strReturn = strReturn.Replace("\n", "");
            return strReturn;
        }
        /// <summary>
        /// Removes '*', takes the first letter as the wait type and parses the rest as the queue
        /// count. E.g. "G12*" gives NC_IDLE_WAITING_ON_GOTO and 12; "I" gives NC_IDLE_DONE and 0
        /// because an empty number fails to parse; an unknown letter gives NC_IDLE_TIMED_OUT and 0.
        /// Returns the count.
        /// </summary>
        public int ParseLastWaitResponse()
        {
            string lastline = hStepperIO.LastLine;
            cLastQueueCount = 0;
            lastline = lastline.Replace("*", "");
            // An empty line yields -2, a value outside the named constants, which IdleWait then
            // returns directly.
            if (lastline == "")
            {
                idLastWaitType = -2;
                return cLastQueueCount;
            }

            string extract = lastline.Substring(1);
            if (!int.TryParse(extract, out cLastQueueCount))
            {
                cLastQueueCount = 0;
            }
            switch (lastline[0])
            {
                // Both 'D' and 'G' map to a pending go-to, and lowercase 'i' is distinct from
                // uppercase 'I'.
                case 'A':   idLastWaitType = NC_IDLE_WAITING_ON_QUEUE_SPACE; break;
                case 'D':
                case 'G':   idLastWaitType = NC_IDLE_WAITING_ON_GOTO; break;
                case 'I':   idLastWaitType = NC_IDLE_DONE; break;
                case 'P':   idLastWaitType = NC_IDLE_WAITING_ON_PAUSE; break;
                case 'S':   idLastWaitType = NC_IDLE_WAITING_ON_INSTANT_STOP; break;
                case 'i':   idLastWaitType = NC_IDLE_WAITING_ON_ASYNCH; break;
                default:
                    idLastWaitType = NC_IDLE_TIMED_OUT;
                    cLastQueueCount = 0;
                    break;
            }
            return cLastQueueCount;
        }
        public void PauseMotors()
		{
			SendCmd("q");
		}
		/// <summary>
		/// Options and port are packed into one value as options + 8 * port; e.g. options 3 on port
		/// 2 sends 19 before "q".
		/// </summary>
		public void PauseMotorsWithTTLRestart(int lTTLRestartOptions, int lidTTLPort)
		{
			SendValueAndCmd(lTTLRestartOptions + 8 * lidTTLPort, "q");
		}
		public void PauseNow(int lPauseInMicroseconds)
		{
			SendValueAndCmd(lPauseInMicroseconds, "p");
		}
		/// <summary>
		/// Queued variants differ from the immediate forms such as PauseNow by a leading "-" before
		/// the parameter and by going through SendQueuedCommand.
		/// </summary>
		public void QueuePause(int lPauseInMicroseconds)
		{
			SendNegativeQueuedCommandWithParameter(lPauseInMicroseconds, "p");
		}
		public void QueuePauseMotorsWithTTLRestart(int lTTLRestartOptions, int lidTTLPort)
		{
			SendNegativeQueuedCommandWithParameter(lTTLRestartOptions + 8 * lidTTLPort, "q");
		}
        /// <summary>
        /// Rate value followed by the queued "k" command.
        /// </summary>
        public void QueueRateSet(double zQueuedRate)
        {
            SendFloatValue(zQueuedRate);
            SendQueuedCommand("k");
        }
        public void QueueSetIOPorts(int lTTLIoBits)
        {
            SendNegativeQueuedCommandWithParameter(lTTLIoBits, "D");
        }
        /// <summary>
        /// Packs IO and slew bits into one word: IO bits are masked to the low five and slew bits
        /// shifted up five, e.g. IO 0x13 and slew 3 give 0x13 | 0x60 = 0x73. Slew bits are not
        /// masked, so their higher bits pass through shifted.
        /// </summary>
        public void QueueSetIOAndSlewPorts(int fsNewIOBits, int fsNewSlewBits)
        {
            fsNewIOBits &= 0x1f;
            fsNewSlewBits <<= 5;
            fsNewIOBits |= fsNewSlewBits;
            QueueSetIOPorts(fsNewIOBits);
        }
        public void QueueSetIOPortsHigh(int lTTLIoBits)
        {
            SendNegativeQueuedCommandWithParameter(lTTLIoBits, "C");
        }
        public void QueueSetIOAndSlewPortsHigh(int fsNewIOBits, int fsNewSlewBits)
        {
            fsNewIOBits &= 0x1f;
            fsNewSlewBits <<= 5;
            fsNewIOBits |= fsNewSlewBits;
            QueueSetIOPortsHigh(fsNewIOBits);
        }
        public void QueueSetIOPortsLow(int lTTLIoBits)
        {
            SendNegativeQueuedCommandWithParameter(lTTLIoBits, "U");
        }
        public void QueueSetIOAndSlewPortsLow(int fsNewIOBits, int fsNewSlewBits)
        {
            fsNewIOBits &= 0x1f;
            fsNewSlewBits <<= 5;
            fsNewIOBits |= fsNewSlewBits;
            QueueSetIOPortsLow(fsNewIOBits);
        }
        public int ReportAToDAtMaxPotRate(string strMotor, int lIdChannel)
        {
            return ReportNumericSingleValueForMotor(strMotor, -19);
        }
        public int ReportAToDAtMaxPotRate(int idWhichMotor, int lIdChannel)
        {
            return ReportNumericSingleValueForMotor(idWhichMotor, -19);
        }
        public int ReportAToDAtMinPotRate(string strMotor, int lIdChannel)
        {
            return ReportNumericSingleValueForMotor(strMotor, -17);
        }
        public int ReportAToDAtMinPotRate(int idWhichMotor, int lIdChannel)
        {
            return ReportNumericSingleValueForMotor(idWhichMotor, -17);
        }
        /// <summary>
        /// The channel is masked to 0..7, so 10 reads channel 2.
        /// </summary>
        public int ReportAToDValue(int lIdChannel)
        {
            return ReportNumericResponse(lIdChannel & 7, "a");
        }
        /// <summary>
        /// Same channel mask with bit 3 set, so channel 2 is sent as 10, and the reply is read as a
        /// double.
        /// </summary>
        public double ReportAToDFloatValue(int lIdChannel)
        {
            return ReportNumericDoubleResponse((lIdChannel & 7) | 8, "a");
        }
        public int ReportCurrentEncoderLocation(int idWhichMotor)
        {
            return ReportNumericSingleValueForMotor(idWhichMotor, -31);
        }
        public int ReportCurrentEncoderLocation(string strWhichMotor)
        {
            return ReportNumericSingleValueForMotor(strWhichMotor, -31);
        }
        public int ReportCurrentLocation(string strWhichMotor)
        {
            return ReportNumericSingleValueForMotor(strWhichMotor, -1);
        }
        public int ReportCurrentLocation(int idWhichMotor)
        {
            return ReportNumericSingleValueForMotor(idWhichMotor, -1);
        }
        public int ReportCurrentStepAction(string strWhichMotor)
        {
            return ReportNumericSingleValueForMotor(strWhichMotor, -8);
        }
        public int ReportCurrentStepAction(int idWhichMotor)
        {
            return ReportNumericSingleValueForMotor(idWhichMotor, -8);
        }
        public int ReportExtendedInputs()
        {
            return ReportNumericSingleValue(8);
        }
        public int ReportIOConfig()
        {
            return ReportNumericSingleValue(-13);
        }
        public int ReportLatchedData()
        {
            return ReportNumericResponse("L");
        }
        public override int ReportLimitSwitches()
        {
            return ReportNumericSingleValue(6);
        }
        public int ReportMicrostepSize()
        {
            return ReportNumericSingleValue(-14);
        }
        /// <summary>
        /// Selects the motors, then reads one value; the selection stays cached, so a later
        /// SelectMotor with the same mask sends nothing.
        /// </summary>
        public int ReportNumericSingleValueForMotor(string strMotor, int lValue)
        {
            SelectMotor(strMotor);
            return ReportNumericSingleValue(lValue);
        }
        public int ReportNumericSingleValueForMotor(int idMotor, int lValue)
        {
            SelectMotor(idMotor);
            return ReportNumericSingleValue(lValue);
        }
        /// <summary>
        /// Each axis helper passes its letter through SelectMotor(string), so it also changes the
        /// current selection.
        /// </summary>
        public int ReportCurrentA()
        {
            return ReportCurrentLocation("A");
        }
        public int ReportCurrentB()
        {
            return ReportCurrentLocation("B");
        }
        public int ReportCurrentW()
        {
            return ReportCurrentLocation("W");
        }
        public int ReportCurrentX()
        {
            return ReportCurrentLocation("X");
        }
        public int ReportCurrentY()
        {
            return ReportCurrentLocation("Y");
        }
        public int ReportCurrentZ()
        {
            return ReportCurrentLocation("Z");
        }
        public int ReportMotorBacklash(string strWhichMotor)
        {
            return ReportNumericSingleValueForMotor(strWhichMotor, -28);
        }
        public int ReportMotorBacklash(int idWhichMotor)
        {
            return ReportNumericSingleValueForMotor(idWhichMotor, -28);
        }
        public int ReportMotorSwitches(string strWhichMotor)
        {
            return ReportNumericSingleValueForMotor(strWhichMotor, 5);
        }
        public int ReportMotorSwitches(int idWhichMotor)
        {
            return ReportNumericSingleValueForMotor(idWhichMotor, 5);
        }
        /// <summary>
        /// Reads a field of astrItems from the last ParseLastResponse; an out-of-range index or
        /// unparsable field gives 0.
        /// </summary>
        public double ReportParsedResponseDouble(int idWhich)
        {
            double zReturn = 0;
            if ((idWhich >= 0) && (idWhich < astrItems.Length))
            {
                if (!double.TryParse(astrItems[idWhich], out zReturn))
                {
                    zReturn = 0;
                }
            }
            return zReturn;
        }
        public int ReportParsedResponseLong(int idWhich)
        {
            int lReturn = 0;
            if ((idWhich >= 0) && (idWhich < astrItems.Length))
            {
                if (!int.TryParse(astrItems[idWhich], out lReturn))
                {
                    lReturn = 0;
                }
            }
            return lReturn;
        }
        /// <summary>
        /// An out-of-range index returns an empty string rather than throwing.
        /// </summary>
        public string ReportParsedResponseString(int idWhich)
        {
            string strReturn = "";
            if ((idWhich >= 0) && (idWhich < astrItems.Length))
            {
                strReturn = astrItems[idWhich];
            }
            return strReturn;
        }
        /// <summary>
        /// These accessors read fixed positions of the snapshot split by
        /// SetReportQueueElementSnapshot: 1 execution ID, 2 element ID, 3 command, 4 float
        /// parameter and 5 onward long parameters, so idWhich 0 reads field 5. Field 0 is not read
        /// here.
        /// </summary>
        public int ReportQueueElementCurrentExecutionID()
        {
            return ReportParsedResponseLong(1);
        }
        public int ReportQueueElementID()
        {
            return ReportParsedResponseLong(2);
        }
        public int ReportQueueElementCommand()
        {
            return ReportParsedResponseLong(3);
        }
        public double ReportQueueElementFloatParameter()
        {
            return ReportParsedResponseDouble(4);
        }
        public int ReportQueueElementLongParameter(int idWhich)
        {
            return ReportParsedResponseLong(5 + idWhich);
        }
        public override int ReportSlewSwitches()
        {
            return ReportNumericSingleValue(7);
        }
        public override int ReportTTLValues()
        {
            return ReportNumericSingleValue(9);
        }
        /// <summary>
        /// Flushes, forces verbose responses, sends the microstep size followed by "!" and waits up
        /// to 400 for completion; on any other status the port is reopened by name. CheckCopyright
        /// then refreshes the board type, and clearing the cache makes the next SelectMotor send
        /// even an unchanged mask.
        /// </summary>
        public void ResetBoard(int sMicrostepSize)
		{
			SelectThisBoard();
			hStepperIO.FlushRoute();
			VerboseResponse = true;
			SendValue(sMicrostepSize);
			SendString("!");
			int lStatusCode = hStepperIO.ReadToDone(400);
			if(lStatusCode != NML_RES_OK)
			{
				hStepperIO.PortOpenAndTest(hStepperIO.PortName);
			}
			CheckCopyright();
			fsCurrentMotorSelections = 0;
		}
        public void RequestMotorPause()
        {
            SendCmd("q");
        }
        /// <summary>
        /// Virtual so a derived board can restart differently.
        /// </summary>
        public virtual void RequestMotorRestart()
        {
            SendCmd("r");
        }
        /// <summary>
        /// Sends the command and reads the reply within the fast idle time. On success the reply's
        /// wait state and queue count are parsed; on failure the route is flushed. With auto-wait
        /// on it then waits for a full stop; otherwise a failed read leads to IdleWait polling.
        /// </summary>
        private void SendQueuedCommand(string strCmd)
        {
            SendString(strCmd);
            int lStatus = hStepperIO.ReadToDone(hStepperIO.FastIdleTime);
            if (lStatus != NML_RES_OK)
            {
                hStepperIO.FlushRoute();
            }
            else
            {
                ParseLastWaitResponse();
            }

            if (fAutoWaitOnMotionComplete)
            {
                MayWaitForFullyStopped();
            }
            else while (lStatus != NML_RES_OK)
                {
                    int idIn = IdleWait(1000);
                    switch (idIn)
                    {
                        case NC_IDLE_DONE:
                        case NC_IDLE_WAITING_ON_GOTO:
                        case NC_IDLE_WAITING_ON_QUEUE_SPACE:
                        case NC_IDLE_WAITING_ON_ASYNCH:
                            return;
                        case NC_IDLE_WAITING_ON_PAUSE:
                            ErrRaise(new StepperBoardUnexpectedlyPausedException("NCRouter6D.SendQueuedCommand",
                                "Controller is paused during command '" + strCmd + "'"));
                            break;
                        case NC_IDLE_WAITING_ON_INSTANT_STOP:
                            ErrRaise(new StepperBoardUnexpectedlyPausedException("NCRouter6D.SendQueuedCommand",
                                "Controller is stopped during command '" + strCmd + "'"));
                            break;
                        default:
                            continue;
                    }
                }
        }
        public void SendFloatCommaValue(double zValue)
		{
			SendFloatValue(zValue);
			SendString(",");
		}
		public void SendFloatSemiValue(double zValue)
		{
			SendFloatValue(zValue);
			SendString(";");
        }
        /// <summary>
        /// Sends the sign separately, then the magnitude in invariant culture so the decimal
        /// separator is always '.'. Values of 7000000 or more go out as whole numbers; smaller ones
        /// use fifteen decimals with trailing zeros and a trailing point stripped, e.g. 2.5 becomes
        /// "2.5", 3 becomes "3", and -0.25 becomes "-" then "0.25".
        /// </summary>
        public void SendFloatValue(double zValue)
        {
            if (zValue < 0)
            {
                SendString("-");
                zValue = -zValue;
            }
            if (zValue >= 7000000)
            {
                SendString(zValue.ToString("F0", System.Globalization.CultureInfo.InvariantCulture));
                return;
            }

            string strValue = zValue.ToString("F15", System.Globalization.CultureInfo.InvariantCulture);
            if (strValue.IndexOf('.') != -1)
            {
                strValue = strValue.TrimEnd('0');
                strValue = strValue.TrimEnd('.');
            }
            SendString(strValue);
		}
		/// <summary>
		/// An integer with a trailing comma, the separator used between multi-value parameters.
		/// </summary>
		public void SendLongCommaValue(int lValue)
		{
			SendLongValue(lValue);
			SendString(",");
		}
		public void SendLongValue(int lValue)
		{
			SendValue(lValue);
		}
        public void SendValueAndCmdForMotor(string strMotor, int lValue, string strCmd)
        {
            SelectMotor(strMotor);
            SendValueAndCmd(lValue, strCmd);
        }
        public void SendValueAndCmdForMotor(int idMotor, int lValue, string strCmd)
        {
            SelectMotor(idMotor);
            SendValueAndCmd(lValue, strCmd);
        }
        /// <summary>
        /// Maps letters in either case to motor bits and ORs them, so "xY" gives 6 and "XX" gives
        /// 2. An unknown letter raises an argument exception; an empty string gives 0, which
        /// SelectMotor(int) ignores, leaving the current selection unchanged.
        /// </summary>
        public void SelectMotor(string strMotors)
        {
            int fsSelections = 0;
            foreach (char chMotor in strMotors)
            {
                switch (chMotor)
                {
                    case 'W':
                    case 'w':
                        fsSelections |= idMotorW;
                        break;
                    case 'X':
                    case 'x':
                        fsSelections |= idMotorX;
                        break;
                    case 'Y':
                    case 'y':
                        fsSelections |= idMotorY;
                        break;
                    case 'Z':
                    case 'z':
                        fsSelections |= idMotorZ;
                        break;
                    case 'A':
                    case 'a':
                        fsSelections |= idMotorA;
                        break;
                    case 'B':
                    case 'b':
                        fsSelections |= idMotorB;
                        break;
                   default:
                        ErrRaise(new StepperBoardIllegalArgumentException("NCRouter6D.SelectMotor",
                            "Could not parse requested motor selection. Only W, X, Y, A and B are supported, '" +
                            strMotors + "' requested"));
                        continue;
                }
            }
            SelectMotor(fsSelections);
        }
        /// <summary>
        /// Masks to the six motor bits, then sends "m" only for a non-zero mask that differs from
        /// the cache; e.g. 64 masks to 0 and sends nothing, and selecting 6 twice sends only once.
        /// </summary>
        public void SelectMotor(int fsSelections)
        {
            fsSelections &= idMotorAll;
            if ((fsSelections != 0) && (fsSelections != fsCurrentMotorSelections))
            {
                fsCurrentMotorSelections = fsSelections;
                SendValueAndCmd(fsSelections, "m");
            }
        }
        /// <summary>
        /// The value, then the command letter through SendQueuedCommand.
        /// </summary>
        private void SendQueuedCommandWithParameter(int lParam, string strCmd)
		{
			SendValue(lParam);
			SendQueuedCommand(strCmd);
		}
		private void SendNegativeQueuedCommandWithParameter(int lParam, string strCmd)
		{
			SendString("-");
			SendQueuedCommandWithParameter(lParam, strCmd);
		}
		/// <summary>
		/// Asks the board with "b" and sets the host port to the rate the board reports back rather
		/// than to lRate.
		/// </summary>
		public void  SetBoardBaudRate(int lRate)
		{
			int iRateSetTo = ReportNumericResponse(lRate, "b");
			hStepperIO.BaudRate = iRateSetTo;
		}

		/// <summary>
		/// Six values with the last one not comma-terminated, then "=" as a queued command.
		/// </summary>
		public void SetCurrentCoordinates(int lW,
			int lX,
			int lY,
			int lZ,
			int lA,
            int lB)
		{
            SendLongCommaValue(lW);
            SendLongCommaValue(lX);
			SendLongCommaValue(lY);
			SendLongCommaValue(lZ);
			SendLongCommaValue(lA);
			SendLongValue(lB);
			SendQueuedCommand("=");
        }
		/// <summary>
		/// Two encoder values sent at once with "#", not through the queued path.
		/// </summary>
		public void SetEncoderCoordinate(int lEnc0, int lEnc1)
		{
			SendLongCommaValue(lEnc0);
			SendLongValue(lEnc1);
			SendCmd("#");
		}
 		/// <summary>
 		/// Integer overloads send the raw value with "N"; double overloads convert through
 		/// CalculateDacFromMotorCurrent, and motor overloads select first.
 		/// </summary>
 		public void SetCurrentWhenMotorIdle(int sCurrent)
		{
			SendValueAndCmd(sCurrent, "N");	
		}
        public void SetCurrentWhenMotorIdle(double zCurrent)
        {
            SetCurrentWhenMotorIdle(CalculateDacFromMotorCurrent(zCurrent));
        }
        public void SetCurrentWhenMotorIdle(int idWhichMotor, int sCurrent)
        {
            SelectMotor(idWhichMotor);
            SetCurrentWhenMotorIdle(sCurrent);
        }
        public void SetCurrentWhenMotorIdle(int fsMotor, double zCurrent)
        {
            SetCurrentWhenMotorIdle(fsMotor, CalculateDacFromMotorCurrent(zCurrent));
        }
        public void SetCurrentWhenMotorIdle(string strWhichMotor, int sCurrent)
        {
            SelectMotor(strWhichMotor);
            SetCurrentWhenMotorIdle(sCurrent);
        }
        public void SetCurrentWhenMotorIdle(string strWhichMotor, double zCurrent)
        {
            SetCurrentWhenMotorIdle(strWhichMotor, CalculateDacFromMotorCurrent(zCurrent));
        }
        /// <summary>
        /// Same overload pattern as SetCurrentWhenMotorIdle, with the "H" command.
        /// </summary>
        public void SetCurrentWhenMotorInMotion(int sCurrent)
        {
            SendValueAndCmd(sCurrent, "H");	
        }
        public void SetCurrentWhenMotorInMotion(double zCurrent)
        {
            SetCurrentWhenMotorInMotion(CalculateDacFromMotorCurrent(zCurrent));
        }
        public void SetCurrentWhenMotorInMotion(int idWhichMotor, int sCurrent)
        {
            SelectMotor(idWhichMotor);
            SetCurrentWhenMotorInMotion(sCurrent);
        }
        public void SetCurrentWhenMotorInMotion(int idWhichMotor, double zCurrent)
        {
            SetCurrentWhenMotorInMotion(idWhichMotor, CalculateDacFromMotorCurrent(zCurrent));
        }
        public void SetCurrentWhenMotorInMotion(string strWhichMotor, int sCurrent)
        {
            SelectMotor(strWhichMotor);
            SetCurrentWhenMotorInMotion(sCurrent);
        }
        public void SetCurrentWhenMotorInMotion(string strWhichMotor, double zCurrent)
        {
            SetCurrentWhenMotorInMotion(strWhichMotor, CalculateDacFromMotorCurrent(zCurrent));
        }
        public void SetIOConfig(int lIOConfig)
        {
            SendValueAndCmd(lIOConfig, "t");
        }
        public void SetIOPorts(int lTTLIoBits)
        {
            SendValueAndCmd(lTTLIoBits, "D");
        }
        /// <summary>
        /// Same IO and slew packing as QueueSetIOAndSlewPorts, sent at once with "D", "C" or "U".
        /// </summary>
        public void SetIOPorts(int fsNewIOBits, int fsNewSlewBits)
        {
            fsNewIOBits &= 0x1f;
            fsNewSlewBits <<= 5;
            fsNewIOBits |= fsNewSlewBits;
            SetIOPorts(fsNewIOBits);
        }
        public void SetIOPortsHigh(int lTTLIoBits)
        {
            SendValueAndCmd(lTTLIoBits, "C");
        }
        public void SetIOPortsHigh(int fsNewIOBits, int fsNewSlewBits)
        {
            fsNewIOBits &= 0x1f;
            fsNewSlewBits <<= 5;
            fsNewIOBits |= fsNewSlewBits;
            SetIOPortsHigh(fsNewIOBits);
        }
        public void SetIOPortsLow(int lTTLIoBits)
        {
            SendValueAndCmd(lTTLIoBits, "U");
        }
        public void SetIOPortsLow(int fsNewIOBits, int fsNewSlewBits)
        {
            fsNewIOBits &= 0x1f;
            fsNewSlewBits <<= 5;
            fsNewIOBits |= fsNewSlewBits;
            SetIOPortsLow(fsNewIOBits);
        }
        public void SetIOPortDirections(int fsNewSlewDirections)
        {
            SendValueAndCmd(fsNewSlewDirections, "u");
        }
        /// <summary>
        /// Direction bits are packed the same way: five IO directions low, slew directions from bit
        /// 5.
        /// </summary>
        public void SetIOPortDirections(int fsNewDirections, int fsNewSlewDirections)
        {
            fsNewDirections &= 0x1f;
            fsNewSlewDirections <<= 5;
            fsNewDirections |= fsNewSlewDirections;
            SetIOPortDirections(fsNewDirections);
        }
        public void SetLimitSwitchEnables(string strWhichMotor, int fsLimitSwitchesToBlock)
        {
            SendValueAndCmdForMotor(strWhichMotor, fsLimitSwitchesToBlock, "T");
        }
        public void SetLimitSwitchEnables(int idWhichMotor, int fsLimitSwitchesToBlock)
        {
            SendValueAndCmdForMotor(idWhichMotor, fsLimitSwitchesToBlock, "T");
        }
        public void SetMicrostepSize(string strWhichMotor, int sSize)
        {
            SendValueAndCmdForMotor(strWhichMotor, sSize, "j");
        }
        public void SetMicrostepSize(int idWhichMotor, int sSize)
        {
            SendValueAndCmdForMotor(idWhichMotor, sSize, "j");
        }
        /// <summary>
        /// Virtual so a derived board can send backlash differently; the motor overloads select and
        /// then call this method, so an override also applies to them.
        /// </summary>
        public virtual void SetMotorBacklash(int lBacklash)
        {
            SendValueAndCmd(lBacklash, "F");
        }
        public void SetMotorBacklash(string strWhichMotor, int lBacklash)
        {
            SelectMotor(strWhichMotor);
            SetMotorBacklash(lBacklash);
        }
        public void SetMotorBacklash(int fsWhichMotor, int lBacklash)
        {
            SelectMotor(fsWhichMotor);
            SetMotorBacklash(lBacklash);
        }
        public void SetNextQueueElementLongID(int lidNew)
        {
            SendValueAndCmd(lidNew, "n");
        }
        /// <summary>
        /// Each setting is sent as value * 16 plus an index in the low four bits, 2 through 5,
        /// between "0$r" and "1$r"; e.g. lMinRate 100 goes out as 1602.
        /// </summary>
        public void SetPotRateScales(string strWhichMotor,
			int lMinRate,
			int lMaxRate,
			int lAToDAtMinRate,
			int lAToDAtMaxRate)
		{
            SelectMotor(strWhichMotor);
            SendCmd("0$r");
			SendValueAndCmd(lMinRate * 0x10 + 2, "$r");
			SendValueAndCmd(lAToDAtMinRate * 0x10 + 3, "$r");
			SendValueAndCmd(lMaxRate * 0x10 + 4, "$r");
			SendValueAndCmd(lAToDAtMaxRate * 0x10 + 5, "$r");
            SendCmd("1$r");
        }
        public void SetPotRateScales(int fsMotor,
			int lMinRate,
			int lMaxRate,
			int lAToDAtMinRate,
			int lAToDAtMaxRate)
		{
            SelectMotor(fsMotor);
            SendCmd("0$r");
			SendValueAndCmd(lMinRate * 0x10 + 2, "$r");
			SendValueAndCmd(lAToDAtMinRate * 0x10 + 3, "$r");
			SendValueAndCmd(lMaxRate * 0x10 + 4, "$r");
			SendValueAndCmd(lAToDAtMaxRate * 0x10 + 5, "$r");
            SendCmd("1$r");
        }
        public void SetPotRateScalesToDefaults(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            SendCmd("0$r");
            SendCmd("1$r");
        }
        /// <summary>
        /// An empty motor string selects nothing, so SetRampRate, SetRunRate, SetStopOKRate and
        /// SetRateScaleFactor apply to whichever motors were last selected.
        /// </summary>
        private void SetRateViaCmd(string strWhichMotor, double zRate, string strCmd)
        {
            SelectMotor(strWhichMotor);
            SendFloatValue(zRate);
            SendCmd(strCmd);
        }
        private void SetRateViaCmd(int idWhichMotor, double zRate, string strCmd)
        {
            SelectMotor(idWhichMotor);
            SendFloatValue(zRate);
            SendCmd(strCmd);
        }
        public void SetRampRate(double zRampRate)
        {
            SetRateViaCmd("", zRampRate, "P");
        }
        public void SetRateScaleFactor(double zRateScaleFactor)
        {
            SetRateViaCmd("", zRateScaleFactor, "f");
        }
        public void SetRunRate(double zRunRate)
        {
            SetRateViaCmd("", zRunRate, "R");
        }
        public void SetStopOKRate(double zStopOKRate)
        {
            SetRateViaCmd("", zStopOKRate, "K");
        }
		/// <summary>
		/// Requests a snapshot with "E" and splits the reply so the ReportQueueElement accessors
		/// can read its fields.
		/// </summary>
		public void SetReportQueueElementSnapshot(int lidQueueElement)
		{
			SendValueAndCmd(lidQueueElement, "E");
			ParseLastResponse();
		}
        /// <summary>
        /// Removes CR, LF and '*', then splits on commas; e.g. "7,3,12*" gives three items. Returns
        /// the item count.
        /// </summary>
        public int ParseLastResponse()
        {
            string strlast = PackedLastResponse().Replace("*", "");
            astrItems = strlast.Split(achCommaDelim);
            return astrItems.Length;
        }
		/// <summary>
		/// VerboseResponse follows bit 0 of the mode only when the board acknowledges; on any other
		/// status it is left unchanged.
		/// </summary>
		public void SetVerboseMode(int sVerboseMode)
		{
			int lStatus = SendValueAndCmd(sVerboseMode, "V");
			if(lStatus == NML_RES_OK)
			{
				if((sVerboseMode & 1) != 0)
				{
                    VerboseResponse = true;
				}
				else
				{
                    VerboseResponse = false;
				}
			}
		}
        /// <summary>
        /// Each axis goes out as its own immediate command rather than as one comma-separated list.
        /// </summary>
        public void SetRequestedLocation(int lW,
            int lX,
            int lY,
            int lZ,
            int lA,
            int lB)
        {
            SetRequestedWLocation(lW);
            SetRequestedXLocation(lX);
            SetRequestedYLocation(lY);
            SetRequestedZLocation(lZ);
            SetRequestedALocation(lA);
            SetRequestedBLocation(lB);
        }
        public void SetRequestedWLocation(int lW)
        {
            SendValueAndCmd(lW, "W");
        }
        public void SetRequestedXLocation(int lX)
        {
            SendValueAndCmd(lX, "X");
        }
        public void SetRequestedYLocation(int lY)
        {
            SendValueAndCmd(lY, "Y");
        }
        public void SetRequestedZLocation(int lZ)
        {
            SendValueAndCmd(lZ, "Z");
        }
        public void SetRequestedALocation(int lA)
        {
            SendValueAndCmd(lA, "A");
        }

        public void SetRequestedBLocation(int lB)
        {
            SendValueAndCmd(lB, "B");
        }
		/// <summary>
		/// Changes only host-side state; it affects commands built afterwards and sends nothing.
		/// </summary>
		public void SetAddressMode(bool fXYIsAbsolute)
		{
            fUpdateModeIsAbsolute = fXYIsAbsolute;
		}
		/// <summary>
		/// The total length is sent with a queued "M" command.
		/// </summary>
		public void StartMultiVectorSequence(int lTotalLength)
		{
			SendQueuedCommandWithParameter(lTotalLength, "M");
		}
		public void StopMotors()
		{
			SendCmd("Q");
		}
		public void StopVectorMotors()
		{
			SendCmd("1Q");
		}
		public void StopASynchMotors()
		{
			SendCmd("2Q");
		}
		/// <summary>
		/// Sends the id, "[", the text and a CR, waits up to 1000 for completion, and returns the
		/// packed reply whatever the status.
		/// </summary>
		public string SetTextField(int lidWhich, string strFieldData)
        {
			SendLongValue(lidWhich);
            SendString("[");
			SendString(strFieldData);
			SendString("\r");
			hStepperIO.ReadToDone(1000);
			return PackedLastResponse();
 		}
    }
}
