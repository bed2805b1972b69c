using System;

/// <summary>

/// This is a driver for a 4D interface NCRouter board.

/// </summary>
namespace LORROREL.StepperBoard
{
	public class NCRouter4D: _BaseFirmware
	{
	// Standardized motor selections
	//
		public const int idMotorW = 1;
		/// <summary>
		/// Motor IDs are single bits so selections can be OR-ed together. The combined masks
		/// follow: XY is 2|4 = 6 and WXYZ is 1|2|4|8 = 15.
		/// </summary>
		public const int idMotorX = 2;
		public const int idMotorY = 4;
		public const int idMotorZ = 8;
		public const int idMotorXY = idMotorX | idMotorY;
		public const int idMotorWXYZ = idMotorW | idMotorXY | idMotorZ;

	// Board type codes returned by the boards
	//
		public const int NC_BOARDTYPE_BC4E20 = 1;

	// A constant which is returned from IdleWait() if the controller did not fully stop within a reasonable amount of time.
	//
		public const int NC_IDLE_TIMED_OUT = -1;

	// Constants which define the synchronization points that can be yielded by the IdleWait() method.
	//
		public const int NC_IDLE_DONE = 0;
		public const int NC_IDLE_WAITING_ON_GOTO = 1;
		public const int NC_IDLE_WAITING_ON_QUEUE_SPACE = 2;
		public const int NC_IDLE_WAITING_ON_PAUSE = 3;
		public const int NC_IDLE_WAITING_ON_INSTANT_STOP = 4;

	// If AutoWaitOnMotionComplete is enabled, the driver itself will idle synchronize on commands which imply motion.
	//
		protected internal bool fAutoWaitOnMotionComplete;		/// <value> True if we are supposed to checked motion complete as well as moves complete when executing queued commands </value>
		/// <summary>
		/// When this is true, every queued command blocks in SendQueuedCommand until
		/// IdleWaitForFullyStopped sees the board report done.
		/// </summary>
		public bool AutoWaitOnMotionComplete { get { return fAutoWaitOnMotionComplete; } set { fAutoWaitOnMotionComplete = value; } }

	// The update mode for the SetRequested... commands: absolute ("W", "X", "Y", "Z") or incremental ("w", "x", "y", "z") addressing.
	//
		protected internal bool fUpdateModeIsAbsolute;

	// A required constructor, because this is a derived object with its own requirements, in addition to base class ones. If subclassed another time
	//   this is expected to provide the margin of flexibility required to get a different driver up and running with minimum issues.
	//
		protected NCRouter4D( string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) :
			base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
		{
			ClassInitialize();
		}

	// An explicitly user constructable version which just add in the NCRouter specific route information. Most user code should use this
	//   constructor.
	//
		public NCRouter4D( string strRoute): base(strRoute, "ACDEGKMPU", "BC4E20NCRouter")
		{
			ClassInitialize();
		}

		/// <summary>
		/// An empty route is passed to the base class, so route selection is left to whatever the
		/// base does with an empty string.
		/// </summary>
		public NCRouter4D(): base(string.Empty, "ACDEGKMPU", "BC4E20NCRouter")
		{
			ClassInitialize();
		}

		/// <summary>
		/// All constructors funnel here. A selection cache of 0 never equals a real selection, so
		/// the first SelectMotor always sends its "B" command.
		/// </summary>
		private void ClassInitialize()
		{
			AutoWaitOnMotionComplete = true;		/// Disable this to have the synchronization occur the same way the board itself is originally designed
			fUpdateModeIsAbsolute = true;
			zScaleCurrent = 1000.0;
			sCurrentMax = 2600;

			idBoardType = NC_BOARDTYPE_BC4E20;
			idLastWaitType = NC_IDLE_WAITING_ON_GOTO;
			cLastQueueCount = 0;

			fsCurrentMotorSelections = 0;
		}

	// The board type, as identified from the copyright line.
	//
		protected int idBoardType;
		public int BoardType { get { return idBoardType; } }

		protected int cLastQueueCount;
		public int LastQueueCount { get { return cLastQueueCount; } }
		protected int idLastWaitType;
		public int LastWaitType { get { return idLastWaitType; } }

	// Read this to find out the max rate of the board.
	//
		public virtual int MaxRate { get { return ReportNumericSingleValue(-20); } }

	// Allow selective blocking of each limit switch. See the NCRouter for full info.
	//
		public void BlockLimitSwitches( int fsLimitSwitchesToBlock)
		{
			SetLimitSwitchEnables(fsLimitSwitchesToBlock);
		}

	// The board itself takes raw DAC codes for the motor currents. This code offers the same interface,
	//    but lets the user think of current in amps, being a little smarter about what to do with bad inputs:
	//    the amps are scaled by zScaleCurrent and limited to the range 1 to sCurrentMax, with zero or less turning the current off.
		protected double zScaleCurrent;
		protected int sCurrentOff;
		protected int sCurrentMax;
		/// <summary>
		/// Amps become a DAC code: zero or negative gives 0 (off), and anything positive gives at
		/// least 1 and at most sCurrentMax. For example, 1.5 A times 1000 is 1500, 3.0 A gives 3000
		/// and is clamped to 2600, and 0.0004 A gives 0.4 and is raised to 1. Fractions are
		/// truncated, so 1.2345 A gives 1234.
		/// </summary>
		public int CalculateDacFromMotorCurrent( double zCurrent)
		{
			if (zCurrent <= 0.0)
				return 0;
			zCurrent *= zScaleCurrent;
			if (zCurrent > sCurrentMax)
				return sCurrentMax;
			if (zCurrent < 1.0)
				return 1;
			return (int)zCurrent;
		}

	//  This is here to initialize the board type on the receipt of a Copyright line.
		public override void CheckCopyright()
		{
			base.CheckCopyright();
			idBoardType = WhichCopyright();
		}

	// Draw an arc, with the angles given either in micro-degrees or in degrees.
		public void DrawArc(int lRadius, int lBeginAngleInMicroDegrees, int lDeltaAngleInMicroDegrees, int cSteps)
		{
			// The angles and step count go out as plain commands first. The queued "A" carrying
			// the radius comes last, so the board has all arc parameters before the queued arc is
			// synchronized.
			SendValueAndCmd(lBeginAngleInMicroDegrees, "S");
			SendValueAndCmd(lDeltaAngleInMicroDegrees, "d");
			SendValueAndCmd(cSteps, "c");
			SendQueuedCommandWithParameter(lRadius, "A");
		}
		public void DrawArc(int lRadius, double zBeginAngleInDegrees, double zDeltaAngleInDegrees, int cSteps)
		{
			// Degrees become micro-degrees, truncated toward zero: 45.5 becomes 45500000. Only
			// angles within about ±2147 degrees fit in an int.
			int lBeginAngleInMicroDegrees = (int)(zBeginAngleInDegrees * 1000000.0);
			int lDeltaAngleInMicroDegrees = (int)(zDeltaAngleInDegrees * 1000000.0);
			DrawArc(lRadius, lBeginAngleInMicroDegrees, lDeltaAngleInMicroDegrees, cSteps);
		}

	// Access the 4D EEProm commands. See the firmware source or notes.
		public int EEPromReadData(int idWhichElement)
		{
			// EEProm reads use the single-value report with 16384 added to the element number, so
			// element 5 is read as value 16389.
			return ReportNumericSingleValue(16384 + idWhichElement);
		}

		public void EEPromReset()
		{
			SendCmd("987654321e");
		}

		public void EEPromSaveCurrentSettings()
		{
			SendCmd("123456789e");
		}
		
		public void EEPromWriteData(int idWhichElement, int lValue)
		{
			// A write is two "e" commands in this order: the element number offset by 65536, then
			// the value. Swapping or splitting them would send the value as the address.
			SendValueAndCmd(65536 + idWhichElement, "e");
			SendValueAndCmd(lValue, "e");
		}
		
	// The queued command to start motion to the currently requested location.
	//
		public void GoToCurrentRequestedLocation()
			{ SendQueuedCommand("G"); }

	// The queued goto command with a parameter allows you to set a vector length explicitly.
	//
		public void GoToCurrentRequestedLocationWithVectorLength( int lVectorLength)
			{ SendQueuedCommandWithParameter(lVectorLength, "G"); }

	// Combined convenience to save round tripping two commands
	//
		public void GoToLocation( int lW, int lX, int lY, int lZ)
		{
			// The four requested coordinates go out as immediate commands, and only the final "G"
			// is queued and synchronized.
			SetRequestedLocation(lW, lX, lY, lZ);
			GoToCurrentRequestedLocation();
		}

	// Combined convenience to save round tripping
	//
		public void GoToLocationWithVectorLength( int lW, int lX, int lY, int lZ, int lVectorLength)
		{
			SetRequestedLocation(lW, lX, lY, lZ);
			GoToCurrentRequestedLocationWithVectorLength( lVectorLength);
		}


	// The idle wait command. It polls the board with the idle query until the board reports a state other than
	//    waiting on a goto or on queue space, the queue is not empty, or the maximum wait has elapsed.
	//
		public virtual int IdleWait(int lMaxWait)
		{
			SelectThisBoard();
			int cIdleReportValue;
			int lTimer = GetTickCount();

			// Zero or negative waits become 1000, so IdleWaitForFullyStopped's IdleWait(0) polls
			// in 1000-tick slices.
			if (lMaxWait <= 0) lMaxWait = 1000;

			int lSavedLongIdleTime = LongIdleTime;
			// LongIdleTime is widened for the "h" polls and must be restored on every exit,
			// including just before ErrRaise.
			LongIdleTime = lMaxWait;

			int lElapsed = 0;
			while (lElapsed <= lMaxWait) {
				cIdleReportValue = SendCmd("h");
				ParseLastWaitResponse();

				// A send status of 1 is treated as the board being paused, without looking at the
				// parsed wait type.
				if (cIdleReportValue == 1) {
					LongIdleTime = lSavedLongIdleTime;
					return NC_IDLE_WAITING_ON_PAUSE;
				}
				// Any other nonzero status flushes the route. The first failure is retried once by
				// faking one elapsed tick; a second failure raises.
				if (cIdleReportValue != 0) {
					hStepperIO.FlushRoute();
					if (lElapsed == 0) {
					// Try again once quickly in this case to see if its a real problem or just a transient
						lElapsed = 1;
						continue;
					}

					LongIdleTime = lSavedLongIdleTime;
					ErrRaise(new StepperBoardFailedSynchException("NCStepper.IdleWait", "Failed idle synch with board -- expected 'Ix*', 'Px*', 'Sx', 'Gx*', 'Dx*' or 'Ax*', saw " + hStepperIO.LastResponse));
				}
				// Any nonzero queue count in the reply ends the wait at once with the parsed wait
				// type.
				if (cLastQueueCount != 0) {			// last command issue was queued, idle command is serving to *forbid* idleness!
					LongIdleTime = lSavedLongIdleTime;
					return idLastWaitType;
				}
				// Only goto and queue-space states keep polling. Done, pause, instant stop, timed
				// out and the -2 set for an empty reply are all returned as they are.
				if (idLastWaitType != NC_IDLE_WAITING_ON_QUEUE_SPACE && idLastWaitType != NC_IDLE_WAITING_ON_GOTO) {
					LongIdleTime = lSavedLongIdleTime;
					return idLastWaitType;				// everything done
				}
				lElapsed = GetTickCount() - lTimer;
			}

			LongIdleTime = lSavedLongIdleTime;
			return NC_IDLE_TIMED_OUT;
		}

		/// <summary>
		/// Repeats IdleWait until the board reports done. Timed-out slices simply loop again, while
		/// pause and instant-stop states raise.
		/// </summary>
		public void IdleWaitForFullyStopped()
		{
			int lLastIdleStatus;
			while ((lLastIdleStatus = IdleWait(0)) != NC_IDLE_DONE) {
				if (lLastIdleStatus == NC_IDLE_WAITING_ON_PAUSE) ErrRaise( new StepperBoardUnexpectedlyPausedException("NCStepper.IdleWaitForFullyStopped", "The board has reported that it is in a 'pause' state when a normal wait for fully stopped is being requested."));
				if (lLastIdleStatus == NC_IDLE_WAITING_ON_INSTANT_STOP) ErrRaise( new StepperBoardUnexpectedlyPausedException("NCStepper.IdleWaitForFullyStopped", "The board has reported that it is in an 'instant stopped' state when a normal wait for fully stopped is being requested."));
			}
		}

		/// <summary>
		/// Reply format is one type letter followed by an optional queue count, with '*' removed
		/// first. "G12" gives goto with count 12. "I" gives done with count 0, because the empty
		/// count fails TryParse.
		/// </summary>
		public int ParseLastWaitResponse()
		{
			string strLine = hStepperIO.LastLine;
			cLastQueueCount = 0;

			strLine = strLine.Replace("*", "");
			// An empty reply sets wait type -2, which matches none of the NC_IDLE constants.
			if (strLine == "") {		// no response at all for the idle command
				idLastWaitType = -2;
				return cLastQueueCount;
			}

			string strCount = strLine.Substring(1);
			if (!Int32.TryParse(strCount, out cLastQueueCount))
				cLastQueueCount = 0;

			switch (strLine[0]) {
			case 'I':
				idLastWaitType = NC_IDLE_DONE;
				break;
			case 'P':
				idLastWaitType = NC_IDLE_WAITING_ON_PAUSE;
				break;
			case 'S':
				idLastWaitType = NC_IDLE_WAITING_ON_INSTANT_STOP;
				break;
			case 'A':
				idLastWaitType = NC_IDLE_WAITING_ON_QUEUE_SPACE;
				break;
			case 'G':
			case 'D':
				idLastWaitType = NC_IDLE_WAITING_ON_GOTO;
				break;
			// 'H' and any unknown letter are reported as timed out, and their count is discarded.
			case 'H':
			default:
				idLastWaitType = NC_IDLE_TIMED_OUT;
				cLastQueueCount = 0;
				break;
			}

			return cLastQueueCount;
		}

	// Wait for fully stopped, if AutoWaitOnMotionComplete is enabled.
	//
		public void MayWaitForFullyStopped()
		{
			if (fAutoWaitOnMotionComplete) IdleWaitForFullyStopped();
		}

	// Tell the system to halt all motors using the 'q' command.
	//
		public void PauseMotors()
		{
			SendCmd("q");
		}

		public void PauseMotorsWithTTLRestart(int lTTLRestartOptions, int lidTTLPort)
		{
			// Restart options take the low three bits and the port number is multiplied by 8 above
			// them. Options 3 on port 2 give 3 + 16 = 19, so options must stay within 0 to 7.
			int lTTLPortOptions = lTTLRestartOptions + 8 * lidTTLPort;
			SendValueAndCmd(lTTLPortOptions, "q");
		}


		public void PauseNow(int lPauseInMicroseconds)
		{
			SendValueAndCmd(lPauseInMicroseconds, "p");
		}

	// Queue a pause of the given number of microseconds behind the other queued commands.
	//
		public void QueuePause(int lPauseInMicroseconds)
		{
			// The "-" goes out before the value, so the queued "p" carries the parameter with a
			// leading minus sign.
			SendNegativeQueuedCommandWithParameter(lPauseInMicroseconds, "p");
		}

		public void QueuePauseMotorsWithTTLRestart(int lTTLRestartOptions, int lidTTLPort)
		{
			int lTTLPortOptions = lTTLRestartOptions + 8 * lidTTLPort;
			SendNegativeQueuedCommandWithParameter(lTTLPortOptions, "q");
		}

	// Override the current rate. Scaling is unusual on this board in a few ways -- see the firmware documents or source for more info.
	//
		public void QueueRateSet(int lQueuedRate)
		{
			SendQueuedCommandWithParameter(lQueuedRate, "k");
		}

	// Queued relay commands, executed in order with the other queued commands.
	//
		public void QueueRelayClose(int lRelayBits)
		{
			SendNegativeQueuedCommandWithParameter(lRelayBits, "C");
		}

		public void QueueRelayOpen(int lRelayBits)
		{
			SendNegativeQueuedCommandWithParameter(lRelayBits, "U");
		}

		public void QueueRelaySet(int lRelayBits)
		{
			SendNegativeQueuedCommandWithParameter(lRelayBits, "D");
		}

		public void QueueSetIOPorts(int fsNewSlewBits)
			{ QueueRelaySet(fsNewSlewBits); }
		public void QueueSetIOPorts(int fsNewBitsIO4to7, int fsNewSlewBits)
		{
			// The low nibble is kept for IO4 to IO7 (idMotorWXYZ is reused as the 0xF mask), and
			// eight slew bits are shifted into bits 4 to 11. IO 0x5 with slew 0x3 gives 0x35; slew
			// bits above the eighth are dropped.
			fsNewBitsIO4to7 &= idMotorWXYZ;
			fsNewSlewBits = (fsNewSlewBits << 4) & 0x000000ff0;
			fsNewBitsIO4to7 |= fsNewSlewBits;
			QueueSetIOPorts(fsNewBitsIO4to7);
		}

		public void QueueSetIOPortsHigh(int fsNewSlewBits)
			{ QueueRelayClose(fsNewSlewBits); }
		public void QueueSetIOPortsHigh(int fsNewBitsIO4to7, int fsNewSlewBits)
		{
			fsNewBitsIO4to7 &= idMotorWXYZ;
			fsNewSlewBits = (fsNewSlewBits << 4) & 0x000000ff0;
			fsNewBitsIO4to7 |= fsNewSlewBits;
			QueueSetIOPortsHigh(fsNewBitsIO4to7);
		}

		public void QueueSetIOPortsLow(int fsNewSlewBits)
			{ QueueRelayOpen(fsNewSlewBits); }
		public void QueueSetIOPortsLow(int fsNewBitsIO4to7, int fsNewSlewBits)
		{
			fsNewBitsIO4to7 &= idMotorWXYZ;
			fsNewSlewBits = (fsNewSlewBits << 4) & 0x000000ff0;
			fsNewBitsIO4to7 |= fsNewSlewBits;
			QueueSetIOPortsLow(fsNewBitsIO4to7);
		}

	// Set relays
	//
		public void RelayClose(int lRelayBits)
		{
			SendValueAndCmd(lRelayBits, "C");
		}

		public int RelayOpen(int lRelayBits)
		{
			return SendValueAndCmd(lRelayBits, "U");
		}

		public int RelaySet(int lRelayBits)
		{
			return SendValueAndCmd(lRelayBits, "D");
		}

	// Report the A to D value.
	//
		public int ReportAToDValue(int lIdChannel)
		{
			return ReportNumericResponse(lIdChannel, "a");
		}

	// Sometimes you're interested only in the encoders, as opposed to the specification points, unusual but
	//    possible.
	//
		public int ReportCurrentEncoderLocation(int idWhichMotor)
		{
			return ReportNumericSingleValueForMotor(idWhichMotor, -11);
		}
		public int ReportCurrentEncoderLocation(string strWhichMotor)
		{
			return ReportNumericSingleValueForMotor(strWhichMotor, -11);
		}
	// Common diags
	//
		public int ReportCurrentLocation(string strWhichMotor)
		{
			return ReportNumericSingleValueForMotor(strWhichMotor, -1);
		}
		public int ReportCurrentLocation(int idWhichMotor)
		{
			return ReportNumericSingleValueForMotor(idWhichMotor, -1);
		}

	// I/O registers and other single value reports.
	//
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
			// Limit switches come from register B, while slew switches and TTL values below both
			// come from register C.
			return ReportRegisterB();
		}
		public int ReportMicrostepSize()
		{
			return ReportNumericSingleValue(-14);
		}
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

		public int ReportCurrentW()		{ return ReportCurrentLocation("W"); }
		public int ReportCurrentX()		{ return ReportCurrentLocation("X"); }
		public int ReportCurrentY()		{ return ReportCurrentLocation("Y"); }
		public int ReportCurrentZ()		{ return ReportCurrentLocation("Z"); }

		public int ReportMotorBacklash(string strWhichMotor)
		{
			return ReportNumericSingleValueForMotor(strWhichMotor, -18);
		}
		public int ReportMotorBacklash(int idWhichMotor)
		{
			return ReportNumericSingleValueForMotor(idWhichMotor, -18);
		}

		public int ReportQueueElementCurrentExecutionID()
		{
			return ReportNumericSingleValue(-2);
		}
		public int ReportQueueElementID()
		{
			return ReportNumericSingleValue(-3);
		}
		public int ReportQueueElementCommand()
		{
			return ReportNumericSingleValue(-4);
		}

		public int ReportQueueElementWordParameter()
		{
			return ReportNumericSingleValue(-5);
		}

		public int ReportQueueElementLongParameter1()
		{
			return ReportNumericSingleValue(-6);
		}
		public int ReportQueueElementLongParameter2()
		{
			return ReportNumericSingleValue(-7);
		}
		public int ReportQueueElementLongParameter3()
		{
			return ReportNumericSingleValue(-8);
		}
		public int ReportQueueElementLongParameter4()
		{
			return ReportNumericSingleValue(-9);
		}
		public override int ReportSlewSwitches()
		{
			return ReportRegisterC();
		}
		public override int ReportTTLValues()
		{
			return ReportRegisterC();
		}
			

	// Put the board into a known state as if it had just been reset.
	//
		public void ResetBoard(int sMicrostepSize)
		{
			SelectThisBoard();
			// Flushing first keeps stale replies from being read as the response to the reset.
			hStepperIO.FlushRoute();
			VerboseResponse = true;

			// The microstep size is sent as the value that precedes the "!" reset command.
			SendValue(sMicrostepSize);
			SendString("!");

			var eStatus = hStepperIO.ReadToDone(400);
			if (eStatus != 0) {
				hStepperIO.PortOpenAndTest(hStepperIO.PortName);
			}
			CheckCopyright();

			// The board is reset, so the cached selection is cleared to force the next SelectMotor
			// to resend "B".
			fsCurrentMotorSelections = 0;
		}

	// Request that the indexers stop and wait for a restart condition to occur.
	//
		public void RequestMotorPause()
		{
			SendCmd("q");
		}

	// Quit, or restart the board after it has been paused.
	//
		public void RequestMotorQuit()
		{
			SendCmd("Q");
		}

		public virtual void RequestMotorRestart()
		{
			SendCmd("r");
		}

	// Send a queued command and synchronize with the board. With AutoWaitOnMotionComplete the driver waits for fully stopped,
	//   otherwise it only idle waits if the board did not answer the command right away.
	//
		private void SendQueuedCommand(string strCmd)
		{
			SendString(strCmd);					// send without EOL in a high priority fashion

			// Only a short FastIdleTime read is attempted here. A slow reply is flushed and left
			// to the idle-wait logic below.
			int idLastLineStatus = hStepperIO.ReadToDone(hStepperIO.FastIdleTime);

			if (idLastLineStatus != 0) {
				// If we didn't get the Idle back immediately, then flush the route to stop communications.
				hStepperIO.FlushRoute();
			}
			else {
				ParseLastWaitResponse();
			}

			// Auto-wait always ends in a full-stop wait, whether or not the board answered
			// immediately.
			if (fAutoWaitOnMotionComplete) {
				MayWaitForFullyStopped();
				return;
			}

			// Without auto-wait, an immediate reply means no waiting at all. Otherwise
			// IdleWait(1000) is retried until it returns done, goto or queue space, and timed-out
			// results loop again.
			while (idLastLineStatus != 0) {
				idLastLineStatus = IdleWait(1000);

				switch (idLastLineStatus) {
				case NC_IDLE_DONE:
				case NC_IDLE_WAITING_ON_GOTO:
				case NC_IDLE_WAITING_ON_QUEUE_SPACE:
					return;							// These conditions legitimately wait properly in the wait call, we're done synching.

				case NC_IDLE_WAITING_ON_PAUSE:
					ErrRaise(new StepperBoardUnexpectedlyPausedException("NCRouter4D.SendQueuedCommand", "Controller is paused during command '" + strCmd + "'"));
					break;

				case NC_IDLE_WAITING_ON_INSTANT_STOP:
					ErrRaise(new StepperBoardUnexpectedlyPausedException("NCRouter4D.SendQueuedCommand", "Controller is stopped during command '" + strCmd + "'"));
					break;
				}
			}
		}

	// Select motor's motor control registers to communicate with. Once selected, the motor selection is sticky until something else re-selects something
	//    new. NCRouter4D boards are fixed on motors W, X, Y and Z.
	//
		public void SelectMotor(string strMotors)
		{
			int fsSelections = 0;
			// Letters are case-insensitive, and 'A' or 'B' select all four motors. Any other
			// character raises.
			foreach (var chLetter in strMotors) {
				switch (chLetter) {
				case 'W': case 'w': fsSelections |= idMotorW; break;
				case 'X': case 'x': fsSelections |= idMotorX; break;
				case 'Y': case 'y': fsSelections |= idMotorY; break;
				case 'Z': case 'z': fsSelections |= idMotorZ; break;
				case 'A': case 'B': case 'a': case 'b': fsSelections |= idMotorWXYZ; break;
				default: ErrRaise(new StepperBoardIllegalArgumentException("NCRouter4D.SelectMotor", "Could not parse requested motor selection. Only X, Y and B are supported, '" + strMotors + "' requested")); break;
				}
			}
			// An empty string ORs to 0, which SelectMotor(int) ignores, leaving the current
			// selection in place.
			SelectMotor(fsSelections);
		}

		protected int fsCurrentMotorSelections;
		public void SelectMotor(int fsSelections)
		{
			// A zero selection is ignored, and a selection equal to the cached one is not resent.
			// The cache therefore has to be cleared whenever the board's own selection may have
			// changed.
			fsSelections &= idMotorWXYZ;			// allow only the W, X, Y and Z motors
			if (fsSelections != 0 && fsSelections != fsCurrentMotorSelections) {
				fsCurrentMotorSelections = fsSelections;
				SendValueAndCmd(fsSelections, "B");
			}
		}

		public void SelectMotorX() { SelectMotor(idMotorX); }
		public void SelectMotorXY() { SelectMotor(idMotorXY); }
		public void SelectMotorY() { SelectMotor(idMotorY); }
		public void SelectXMotor() { SelectMotor(idMotorX); }
		public void SelectYMotor() { SelectMotor(idMotorY); }
		public void SelectMotorW() { SelectMotor(idMotorW); }
		public void SelectMotorWXYZ() { SelectMotor(idMotorWXYZ); }
		public void SelectMotorZ() { SelectMotor(idMotorZ); }
		public void SelectWMotor() { SelectMotor(idMotorW); }
		public void SelectZMotor() { SelectMotor(idMotorZ); }

		private void SendQueuedCommandWithParameter(int lParam, string strCmd)
		{
			SendValue(lParam);
			SendQueuedCommand(strCmd);
		}

		private void SendNegativeQueuedCommandWithParameter(int lParam, string strCmd)
		{
			// The "-" precedes the value so the queued command receives a negative-signed
			// parameter.
			SendString("-");
			SendQueuedCommandWithParameter(lParam, strCmd);
		}
		
	// Set the paramters between the UART on the target NCRouter board and its directly connected PC host serial port.
	//
		public void SetBoardBaudRate(int lRate)
		{
		// Use the rate the board reports back
			int boardRate = ReportNumericResponse(lRate, "b");
			// The host port is switched to the rate the board reports back, which may differ from
			// the requested lRate.
			hStepperIO.BaudRate = boardRate;
		}

	// Force the system to establish known coordinates here.
	//
		public void SetCurrentCoordinates(int lW, int lX, int lY, int lZ)
		{
			SetRequestedLocation(lW, lX, lY, lZ);
			// The requested location is sent first, and the queued "=" then makes it the current
			// coordinates.
			SendQueuedCommand("=");
		}

	// Set the encoder coordinate of one selected motor, or of all four motors at once with "SetEncoderCoordinates".
	//
		public void SetEncoderCoordinate(string strWhichMotor, int lValue)
		{
			SelectMotor(strWhichMotor);
			SendQueuedCommandWithParameter(lValue, "#");
		}
		public void SetEncoderCoordinate(int idWhichMotor, int lValue)
		{
			SelectMotor(idWhichMotor);
			SendQueuedCommandWithParameter(lValue, "#");
		}
		public void SetEncoderCoordinates(int lW, int lX, int lY, int lZ)
		{
			// Each call selects one motor before its queued "#", so motor Z is left selected
			// afterwards.
			SetEncoderCoordinate(idMotorW, lW);
			SetEncoderCoordinate(idMotorX, lX);
			SetEncoderCoordinate(idMotorY, lY);
			SetEncoderCoordinate(idMotorZ, lZ);
		}

	// Set current when idle, either as a raw DAC code or in amps.
	//
		public void SetCurrentWhenMotorIdle(int sCurrent)
		{
			// An int argument is a raw DAC code, while a double is amps.
			// SetCurrentWhenMotorIdle(1) sends code 1, but 1.0 sends 1000.
			SendValueAndCmd(sCurrent, "N");
		}
		public void SetCurrentWhenMotorIdle( double zCurrent)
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
			SetCurrentWhenMotorIdle( fsMotor, CalculateDacFromMotorCurrent( zCurrent));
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

	// Set current when moving, either as a raw DAC code or in amps.
	//
		public void SetCurrentWhenMotorInMotion(int sCurrent)
		{
			// As with idle current, an int is a raw code and a double is converted through
			// CalculateDacFromMotorCurrent.
			SendValueAndCmd(sCurrent, "H");
		}
		public void SetCurrentWhenMotorInMotion( double zCurrent)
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

	// Immediate updates of the I/O configuration and ports, which don't go through the command queue.
	//
		public void SetIOConfig(int lIOConfig)
		{
			SendValueAndCmd(lIOConfig, "t");
		}
		public void SetIOPorts(int fsNewSlewBits)
			{ RelaySet(fsNewSlewBits); }
		public void SetIOPorts(int fsNewBitsIO4to7, int fsNewSlewBits)
		{
			fsNewBitsIO4to7 &= idMotorWXYZ;
			fsNewSlewBits = (fsNewSlewBits << 4) & 0x000000ff0;
			fsNewBitsIO4to7 |= fsNewSlewBits;
			SetIOPorts(fsNewBitsIO4to7);
		}

		public void SetIOPortsHigh(int fsNewSlewBits)
			{ RelayClose(fsNewSlewBits); }
		public void SetIOPortsHigh(int fsNewBitsIO4to7, int fsNewSlewBits)
		{
			fsNewBitsIO4to7 &= idMotorWXYZ;
			fsNewSlewBits = (fsNewSlewBits << 4) & 0x000000ff0;
			fsNewBitsIO4to7 |= fsNewSlewBits;
			SetIOPortsHigh(fsNewBitsIO4to7);
		}

		public void SetIOPortsLow(int fsNewSlewBits)
			{ RelayOpen(fsNewSlewBits); }
		public void SetIOPortsLow(int fsNewBitsIO4to7, int fsNewSlewBits)
		{
			fsNewBitsIO4to7 &= idMotorWXYZ;
			fsNewSlewBits = (fsNewSlewBits << 4) & 0x000000ff0;
			fsNewBitsIO4to7 |= fsNewSlewBits;
			SetIOPortsLow(fsNewBitsIO4to7);
		}

	// Set the directions of the I/O ports.
	//
		public void SetIOPortDirections(int fsNewSlewDirections)
		{
			SendValueAndCmd(fsNewSlewDirections, "u");
		}
		public void SetIOPortDirections(int fsNewBitsIO4to7Directions, int fsNewSlewDirections)
		{
			fsNewBitsIO4to7Directions &= idMotorWXYZ;
			fsNewSlewDirections = (fsNewSlewDirections << 4) & 0x000000ff0;
			fsNewBitsIO4to7Directions |= fsNewSlewDirections;
			SetIOPortDirections(fsNewBitsIO4to7Directions);
		}

	// Enable/disable limit switches. You can enable or disable them by bit combinations here to control which limit
	//   switches are halting the indexers.
	//
		public void SetLimitSwitchEnables(int fsLimitSwitchesToBlock)
		{
			SendValueAndCmd(fsLimitSwitchesToBlock, "T");
		}

	// Set backlash correction for the selected motors.
	//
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

	// Allow the next queue element to be identified by a number that can be put into the queue and returned, so that
	//    we can track the machine's actual queue execution.
	//
		public void SetNextQueueElementLongID(int lidNew)
		{
			SendValueAndCmd(lidNew, "n");
		}

	// Set the ramp rate.
	//
		public void SetRampRate(int lRampRate)
		{
			SendValueAndCmd(lRampRate, "P");
		}

	// Set the rate scale factor.
	//
		public void SetRateScaleFactor(int lRateScaleFactor)
		{
			SendValueAndCmd(lRateScaleFactor, "f");
		}

	// Change the running cruise rate.
	//
		public void SetRunRate(int lRunRate)
		{
			SendValueAndCmd(lRunRate, "R");
		}

	// Specify the rate at which it is acceptable to stop.
	//
		public void SetStopOKRate(int lStopOKRate)
		{
			SendValueAndCmd(lStopOKRate, "K");
		}

	// Control diagnostic verbosity by setting Verbose Mode. If you set it to '1' the board will report many numbers.
	//
		public void SetVerboseMode(int sVerboseMode)
		{
			int lStatus = SendValueAndCmd(sVerboseMode, "V");
			// VerboseResponse mirrors only bit 0 of the mode, and only when the board accepted the
			// "V" command.
			if (lStatus == 0) {
				if ((sVerboseMode & 1) != 0)
					VerboseResponse = true;
				else
					VerboseResponse = false;
			}
		}

	// Set the winding update mode of the selected motors.
	//
		public void SetWindingUpdateMode(int lUpdateMode)
		{
			SendValueAndCmd(lUpdateMode, "O");
		}

	//
	// And here are some multi-queue element commands which allow us to peek into the queue at any time to see what's there
	//

		public void SetReportQueueElementSnapshot(int lQueueElement)
		{
			SendValueAndCmd(lQueueElement, "E");
		}

	//
	// Specify a requested position.  This is the location to which the controller will move when queued commands are
	// executed. Assume that commands are queued up and then executed with a "go" command.
	//
	// All coordinates are in units of encoder ticks.
	//
		public void SetRequestedLocation(int lW, int lX, int lY, int lZ)
		{
			SetRequestedWLocation(lW);
			SetRequestedXLocation(lX);
			SetRequestedYLocation(lY);
			SetRequestedZLocation(lZ);
		}
		public void SetRequestedWLocation(int lW)
		{
			// The letter is chosen at send time, so SetAddressMode affects only coordinates sent
			// after it.
			SendValueAndCmd(lW, fUpdateModeIsAbsolute ? "W" : "w");
		}
		public void SetRequestedXLocation(int lX)
		{
			SendValueAndCmd(lX, fUpdateModeIsAbsolute ? "X" : "x");
		}
		public void SetRequestedYLocation(int lY)
		{
			SendValueAndCmd(lY, fUpdateModeIsAbsolute ? "Y" : "y");
		}
		public void SetRequestedZLocation(int lZ)
		{
			SendValueAndCmd(lZ, fUpdateModeIsAbsolute ? "Z" : "z");
		}
		public void SetWXYZ(int lW, int lX, int lY, int lZ)
		{
			SetRequestedLocation(lW, lX, lY, lZ);
		}

	// Choose whether the requested locations are sent as absolute or as incremental coordinates.
	//
		public void SetAddressMode( bool fXYIsAbsolute)
		{
			fUpdateModeIsAbsolute = fXYIsAbsolute;
		}

	// Multiple vector sequences
	//
		public void StartMultiVectorSequence(int lTotalLength)
		{
			SendQueuedCommandWithParameter(lTotalLength, "M");
		}

	// Quit now altogether.
	//
		public void StopMotors()
		{
			// Sends the same "Q" as RequestMotorQuit, which is the immediate quit, not the queued
			// pause.
			RequestMotorQuit();
		}
	}
}
