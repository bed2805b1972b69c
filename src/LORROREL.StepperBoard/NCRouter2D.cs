/*
 * Drives a two-axis stepper routing board over the inherited serial route by sending single-letter
 * commands, usually preceded by a numeric value, and reading its status replies. Motion commands
 * go through SendQueuedCommand, which reads the board's reply and runs ParseLastWaitResponse to
 * record the wait type and queue count in idLastWaitType and cLastQueueCount. It then blocks in
 * IdleWaitForFullyStopped when AutoWaitOnMotionComplete is set, or polls IdleWait after a failed
 * read. Per-axis settings first call SelectMotor, which caches the last selection so repeated
 * selections send nothing. CheckCopyright, also run by ResetBoard, identifies the board type and
 * sets the current scaling used by CalculateDacFromMotorCurrent.
 */
namespace LORROREL.StepperBoard
{
	using System;

	public class NCRouter2D:_BaseFirmware
	{
		public const int NC_IDLE_TIMED_OUT = -1;
		public const int NC_IDLE_DONE = 0;
		public const int NC_IDLE_WAITING_ON_GOTO = 1;
		public const int NC_IDLE_WAITING_ON_QUEUE_SPACE = 2;
		public const int NC_IDLE_WAITING_ON_PAUSE = 3;
		public const int NC_IDLE_WAITING_ON_INSTANT_STOP = 4;
		public const int idMotorX = 0x01;
		public const int idMotorY = 0x02;
		public const int idMotorXY = 0x03;
		public const int NC_BOARDTYPE_dsPic = 0x0001;
		public const int NC_BOARDTYPE_BC2D20 = 0x0002;

		/// <summary>
		/// When true, each queued command waits until the board reports done before returning;
		/// ClassInitialize turns it on.
		/// </summary>
		protected internal bool fAutoWaitOnMotionComplete;
		protected internal bool fUpdateModeIsAbsolute;		// Legacy xy updating for nonNC applications cause weird behavior 
		protected int idBoardType;
		protected int idLastWaitType;
		protected int cLastQueueCount;
		/// <summary>
		/// Last motor mask sent with B; SelectMotor compares against it to skip repeat sends, and
		/// ResetBoard zeroes it so the next selection is always sent.
		/// </summary>
		protected int fsCurrentMotorSelections;
		protected int sCurrentOff;
		protected int sCurrentMax;
		/// <summary>
		/// Multiplier and ceiling for CalculateDacFromMotorCurrent, chosen by CheckCopyright from
		/// the board type.
		/// </summary>
		protected double zScaleCurrent;
	/*
	 * For subclass build purposes only
	 */
		protected NCRouter2D(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
		{
			ClassInitialize();
			
		}
	/*
	 * constructor
	 */
		public NCRouter2D(string strRoute):base(strRoute, "ACDEGKMPU", "dsPicNCRouter2D BC2D20NCRouter")
		{
			ClassInitialize();
		}
	/*
	 * constructor
	 */
		public NCRouter2D():base(string.Empty, "ACDEGKMPU", "dsPicNCRouter2D BC2D20NCRouter")
		{	
			ClassInitialize();
		}
		/// <summary>
		/// Defaults used until CheckCopyright identifies the board: the current scale and ceiling
		/// match the dsPic values, and the wait type starts as waiting on a goto.
		/// </summary>
		private void ClassInitialize()
		{
			AutoWaitOnMotionComplete = true;
			fUpdateModeIsAbsolute = true;
			zScaleCurrent = 100;
			sCurrentMax = 100;
			idBoardType = 0;
			idLastWaitType = NC_IDLE_WAITING_ON_GOTO;
			cLastQueueCount = 0;
			fsCurrentMotorSelections = 0;
		}
	/*
	 * Access routines
	 */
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
		public virtual int MaxRate
		{
			get
			{
				return ReportNumericSingleValue(-20);
			}
		}
		public void BlockLimitSwitches(int fsLimitSwitchesToBlock)
		{
			SetLimitSwitchEnables(fsLimitSwitchesToBlock);
		}
		/// <summary>
		/// Converts a motor current to the board's integer setting by scaling, then clamping to
		/// 1..sCurrentMax; zero or negative input gives 0. With the dsPic values, 0.5 gives 50, 1.5
		/// gives 150 clamped to 100, and 0.004 gives 0.4 raised to 1. On the other board type, 1.2
		/// gives 1200.
		/// </summary>
		public int CalculateDacFromMotorCurrent(double zCurrent)
		{
			if (zCurrent <= 0.0)
			{
				return 0;
			}
			zCurrent = zCurrent * zScaleCurrent;
			if (zCurrent > sCurrentMax)
			{
				return sCurrentMax;
			}
			else if (zCurrent < 1)
			{
				return 1;
			}
			// The cast truncates, so 0.567 on dsPic gives 56.
			return (int)(zCurrent);
		}
		public override void CheckCopyright()
		{
			base.CheckCopyright();
			// Any board type other than NC_BOARDTYPE_dsPic, including NC_BOARDTYPE_BC2D20 or an
			// unrecognized value, gets the 1000 scale and the 2600 ceiling.
			idBoardType = WhichCopyright();
			if (idBoardType == NC_BOARDTYPE_dsPic)
			{
				zScaleCurrent = 100.0;
				sCurrentMax = 100;
			}
			else
			{
				zScaleCurrent = 1000.0;
				sCurrentMax = 2600;
			}	
		}
		/// <summary>
		/// Start angle, delta angle and step count are sent as plain settings with S, d and c. Only
		/// the radius with A goes through the queued path, so the auto-wait applies once, after A.
		/// </summary>
		public void DrawArc(int lRadius, int lBeginAngleInMicroDegrees, int lDeltaAngleInMicroDegrees, int cSteps)
		{
			SendValueAndCmd(lBeginAngleInMicroDegrees, "S");
			SendValueAndCmd(lDeltaAngleInMicroDegrees, "d");
			SendValueAndCmd(cSteps, "c");
			SendQueuedCommandWithParameter(lRadius, "A");
		}
		public void DrawArc(int lRadius, double zBeginAngleInDegrees, double zDeltaAngleInDegrees, int cSteps)
		{
			// Degrees become micro-degrees by truncation, so 90.5 becomes 90500000; inputs beyond
			// about ±2147 degrees do not fit in an int.
			int dBegin = (int) (zBeginAngleInDegrees * 1000000.0);
			int dDelta = (int) (zDeltaAngleInDegrees	* 1000000.0);
			DrawArc(lRadius, dBegin, dDelta, cSteps);
		}
		public int EEPromReadData(int idWhichElement)
		{
			return ReportNumericSingleValue(0x4000 + idWhichElement);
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
			// The element index is offset by 0x10000 and sent with e, then the value is sent with
			// the same letter, so the two calls must stay in this order.
			SendValueAndCmd(0x00010000 + idWhichElement, "e");
			SendValueAndCmd(lValue, "e");
		}
		public void GoToCurrentRequestedLocation()
		{
			SendQueuedCommand("G");
		}
		public void GoToCurrentRequestedLocationWithVectorLength(int lVectorLength)
		{
			SendQueuedCommandWithParameter(lVectorLength, "G");
		}
		public void GoToLocation(int lX, int lY)
		{
			SetRequestedLocation(lX, lY);
			GoToCurrentRequestedLocation();
		}
		public void GoToLocationWithVectorLength(int lX, int lY, int lVectorLength)
		{
			SetRequestedLocation(lX, lY);
			GoToCurrentRequestedLocationWithVectorLength(lVectorLength);
		}
		/// <summary>
		/// Polls the board with h until one of three things happens: it reports something other
		/// than a goto or queue-space wait, it reports queued items, or lMaxWait ticks pass. A zero
		/// or negative lMaxWait means 1000. LongIdleTime is raised to lMaxWait for the polls and
		/// restored before every return.
		/// </summary>
		public virtual int IdleWait(int lMaxWait)
		{
			SelectThisBoard();
			int idReturnedStatus, lTickCount; lTickCount = GetTickCount();
			if (lMaxWait <= 0)
			{
				lMaxWait = 1000;
			}
			int lOldLongWait, lElapsed;
			lOldLongWait = LongIdleTime;
			LongIdleTime = lMaxWait;
			for (lElapsed = 0; lElapsed <= lMaxWait; )
			{
				idReturnedStatus = SendCmd("h");
				ParseLastWaitResponse();
				// A send status of 1 is reported as a pause without looking at the parsed reply.
				if (idReturnedStatus == 1)
				{
					LongIdleTime = lOldLongWait;
					return NC_IDLE_WAITING_ON_PAUSE;
				}
				else if (idReturnedStatus != 0)
				{
					hStepperIO.FlushRoute();
					// While lElapsed is still zero, a failed poll is retried once after flushing.
					// Setting lElapsed to 1 lets the loop poll again without recomputing elapsed
					// time, and a second failure raises.
					if (lElapsed == 0)
					{
						lElapsed = 1;
						continue;
					}
					LongIdleTime = lOldLongWait;
					ErrRaise(new StepperBoardFailedSynchException("NCStepper.IdleWait", "Failed idle synch with board -- expected 'Ix*', 'Px*', 'Sx', 'Gx*', 'Dx*' or 'Ax*', saw " + hStepperIO.LastResponse));
				}
				// With items still queued, the parsed wait type is returned at once, so callers
				// get the goto or queue-space wait rather than waiting for a stop.
				if (cLastQueueCount != 0)			// Queue has stuff to board, cannot permit it to enter stopped state
				{
					LongIdleTime = lOldLongWait;
					return idLastWaitType;
				}
				// Done, pause, instant stop, timed out and the -2 empty-reply marker all end the
				// wait at once; only goto and queue-space waits with an empty queue keep polling.
				if (idLastWaitType != NC_IDLE_WAITING_ON_QUEUE_SPACE && idLastWaitType != NC_IDLE_WAITING_ON_GOTO)
				{
					LongIdleTime = lOldLongWait;
					return idLastWaitType;
				}
				lElapsed = GetTickCount() - lTickCount;
			}
			LongIdleTime = lOldLongWait;
			return NC_IDLE_TIMED_OUT;
		}
	/*
	 * This does what idlewait with a board idle detect is supposed to, but has no
	 * recourse if that board is disconnected, shutdown, hand killed, etc.
	 * It is designed for interactive uses where the operator can see if alarms are
	 * hung on some page, and that the machine  itself is not moving( where possible )/
	 */
		public void IdleWaitForFullyStopped()
		{
			int status;
			// Each pass is an IdleWait with the default 1000 limit; timed-out, goto and
			// queue-space results loop again, with no overall limit.
			while ((status = IdleWait(0)) != NC_IDLE_DONE)
			{
				if (status == NC_IDLE_WAITING_ON_PAUSE)
				{
					ErrRaise(new StepperBoardUnexpectedlyPausedException("NCStepper.IdleWaitForFullyStopped", "The board has reported that it is in a 'pause' state when a normal wait for fully stopped is being requested."));
				}
				if (status == NC_IDLE_WAITING_ON_INSTANT_STOP)
				{
					ErrRaise(new StepperBoardUnexpectedlyPausedException("NCStepper.IdleWaitForFullyStopped", "The board has reported that it is in an 'instant stopped' state when a normal wait for fully stopped is being requested."));
		        }
	        }
        }
        public int LastQueueCount
        {
        	get { return cLastQueueCount; }
        }
        public int LastWaitType
        {
			get
			{
		        return idLastWaitType;
			}
		}
		public void MayWaitForFullyStopped()
		{
			if (fAutoWaitOnMotionComplete)
			{
				IdleWaitForFullyStopped();
			}
		}
	/*
	 * Following must be maintained with the ParseLastWaitResponse code is firmware
	 */
		public int ParseLastWaitResponse()
		{
			char cRespType;
			string strResp = hStepperIO.LastLine;
			cLastQueueCount = 0;
			strResp = strResp.Replace("*", "");
			if (strResp == "")
			{
				idLastWaitType = -2;
				return cLastQueueCount;
			}
			string strResult = strResp.Substring(1);
			if (!int.TryParse(strResult, out cLastQueueCount))
			{
				cLastQueueCount = 0;
			}
			cRespType = strResp[0];
		/*
		 * Queue-type responses
		 */
			switch (cRespType)
			{
				case 'A':
				{
					idLastWaitType = NC_IDLE_WAITING_ON_QUEUE_SPACE;
					break;
				}
			/*
			 * responses for what we are doing now modeed queue contents
			 */
				case 'D':
				case 'G':
				{
					idLastWaitType = NC_IDLE_WAITING_ON_GOTO;
					break;
				}
				case 'I':
				{
					idLastWaitType = NC_IDLE_DONE;
					break;
				}
				case 'P':
				{
					idLastWaitType = NC_IDLE_WAITING_ON_PAUSE;
					break;
				}
				case 'S':
				{
					idLastWaitType = NC_IDLE_WAITING_ON_INSTANT_STOP;
					break;
				}
				default:
				{
					idLastWaitType = NC_IDLE_TIMED_OUT;
					// An unknown letter also clears any count parsed from the rest, so "Z5" gives
					// NC_IDLE_TIMED_OUT with 0.
					cLastQueueCount = 0;
					break;
				}
			}
			return cLastQueueCount;
		}
		public void PauseMotors()
		{
			SendCmd("q");
		}
		public void PauseMotorsWithTTLRestart(int lTTLRestartOptions, int lidTTLPort)
		{
			// Options and port are packed as options + 8 * port, so options 3 on port 2 sends 19;
			// options of 8 or more overlap the port term.
			SendValueAndCmd(lTTLRestartOptions + 8 * lidTTLPort, "q");
		}
		public void PauseNow(int lPauseInMicroseconds)
		{
			SendValueAndCmd(lPauseInMicroseconds, "p");
		}
		public void QueuePause(int lPauseInMicroseconds)
		{
			// Queued form of PauseNow: a leading '-' precedes the value and p, and the call
			// follows the queued wait path.
			SendNegativeQueuedCommandWithParameter(lPauseInMicroseconds, "p");
		}
		public void QueuePauseMotorsWithTTLRestart(int lTTLRestartOptions, int lidTTLPort)
		{
			SendNegativeQueuedCommandWithParameter(lTTLRestartOptions + 8 * lidTTLPort, "q");
		}
		public void QueueRateSet(int lQueuedRate)
		{
			SendQueuedCommandWithParameter(lQueuedRate, "k");
		}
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
		/// <summary>
		/// The IO port aliases map set, high and low onto the relay set, close and open commands,
		/// in queued and immediate forms.
		/// </summary>
		public void QueueSetIOPorts(int fsNewSlewBits)
		{
			QueueRelaySet(fsNewSlewBits);
		}
		public void QueueSetIOPortsHigh(int fsNewSlewBits)
		{
			QueueRelayClose(fsNewSlewBits);
		}
		public void QueueSetIOPortsLow(int fsNewSlewBits)
		{
			QueueRelayOpen(fsNewSlewBits);
		}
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
        public int ReportAToDValue(int lIdChannel)
        {
            return ReportNumericResponse(lIdChannel, "a");
        }
		public int ReportCurrentEncoderLocation(int idWhichMotor)
		{
			return ReportNumericSingleValueForMotor(idWhichMotor, -11);
		}
		public int ReportCurrentEncoderLocation(string strWhichMotor)
		{
			return ReportNumericSingleValueForMotor(strWhichMotor, -11);
		}
		public int ReportCurrentLocation(string strWhichMotor)
		{
			return ReportNumericSingleValueForMotor(strWhichMotor, -1);
		}
		public int ReportCurrentLocation(int idWhichMotor)
		{
			return ReportNumericSingleValueForMotor(idWhichMotor, -1);
		}
		public int ReportIOConfig()
		{
			return ReportNumericSingleValue(-13);
		}
		public int ReportLatchedData()
		{
			return ReportNumericResponse("L");
		}
		public int ReportMicrostepSize()
		{
			return ReportNumericSingleValue(-14);
		}
		/// <summary>
		/// Selects the motor first so the report applies to that axis; the selection stays in force
		/// for later per-axis calls.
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
		public int ReportCurrentX()
		{
			return ReportCurrentLocation("X");
		}
		public int ReportCurrentY()
		{
			return ReportCurrentLocation("Y");
		}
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
	/*
	 * Hard reset for the board firmware, sMicroStep controls the microstep size when
	 * the board is on.
	 */
		public void ResetBoard(int sMicrostepSize)
		{
			// Verbose replies are turned on locally before the microstep size and '!' are sent,
			// and the reply is read with a 400 limit. On failure the port is reopened by name and
			// tested. CheckCopyright then re-identifies the board and its current scaling.
			// Clearing the cached selection makes the next SelectMotor always send.
			SelectThisBoard();
			hStepperIO.FlushRoute();
			VerboseResponse = true;
			SendValue(sMicrostepSize);
			SendString("!");
			int lStatus = hStepperIO.ReadToDone(400);
			if (lStatus != 0)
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
		public void RequestMotorQuit()
		{
			SendCmd("Q");
		}
		public virtual void RequestMotorRestart()
		{
			SendCmd("r");
		}
		/// <summary>
		/// Sends a queue-bound command letter, after any value already sent, and reads the reply
		/// with the fast idle time. A good reply is parsed into the wait fields; a failed one
		/// flushes the route. With auto-wait on, it then blocks until the board is fully stopped.
		/// Otherwise it returns at once after a good reply; after a failed reply it polls
		/// IdleWait(1000) until done, goto or queue-space, raising on pause or instant stop and
		/// repeating on timeout.
		/// </summary>
		private void SendQueuedCommand(string strCmd)
		{
			SendString(strCmd);
			int lStatus;
			lStatus = hStepperIO.ReadToDone(hStepperIO.FastIdleTime);
			if (lStatus != 0)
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
				return;
			}
			while (lStatus != 0)
			{
				switch (lStatus = IdleWait(1000))
				{
					default:
					{
						break;
					}
					case NC_IDLE_DONE:
					case NC_IDLE_WAITING_ON_GOTO:
					case NC_IDLE_WAITING_ON_QUEUE_SPACE:
					{
						return;
					}
					case NC_IDLE_WAITING_ON_PAUSE:
					{
						ErrRaise(new StepperBoardUnexpectedlyPausedException("NCRouter2D.SendQueuedCommand", "Controller is paused during command '" + strCmd + "'"));
						break;
					}
					case NC_IDLE_WAITING_ON_INSTANT_STOP:
					{
						ErrRaise(new StepperBoardUnexpectedlyPausedException("NCRouter2D.SendQueuedCommand", "Controller is stopped during command '" + strCmd + "'"));
						break;
					}
				}
			}
		}
		/// <summary>
		/// Builds a bit mask from the letters: X gives 1, Y gives 2, and A or B give both, case
		/// ignored; any other character raises. "xy" and "B" both give 3, and an empty string gives
		/// 0, which sends nothing.
		/// </summary>
		public void SelectMotor(string strMotors)
		{
			int fsMotors = 0;
			foreach (char ch in strMotors.ToCharArray())
			{
				switch (ch)
				{
					case 'x':
					case 'X':
					{
						fsMotors = fsMotors | NCRouter2D.idMotorX;
						break;
					}
					case 'y':
					case 'Y':
					{
						fsMotors = fsMotors | NCRouter2D.idMotorY;

						break;
					}
					case 'a':
					case 'A':
					case 'b':
					case 'B':
					{
						fsMotors = fsMotors | NCRouter2D.idMotorXY;
						break;
					}
					default:
					{
						ErrRaise(new StepperBoardIllegalArgumentException("NCRouter2D.SelectMotor", "Could not parse requested motor selection. Only X, Y and B are supported, '" + strMotors + "' requested"));
						break;
					}
				}
			}
			SelectMotor(fsMotors);
		}
		public void SelectMotor(int fsSelections)
		{
			// Only the low two bits are kept, so 5 selects X alone; a zero mask, or one equal to
			// the cached selection, sends nothing.
			fsSelections = fsSelections & NCRouter2D.idMotorXY;
			if (fsSelections != 0 && fsSelections != fsCurrentMotorSelections)
			{
				fsCurrentMotorSelections = fsSelections;
				SendValueAndCmd(fsSelections, "B");
			}
		}
		public void SelectMotorX()
		{
			SelectMotor(NCRouter2D.idMotorX);
		}
		public void SelectMotorXY()
		{
			SelectMotor(NCRouter2D.idMotorXY);
		}
		public void SelectMotorY()
		{
			SelectMotor(NCRouter2D.idMotorY);
		}
		private void SendQueuedCommandWithParameter(int lParam, string strCmd)	
		{
			SendValue(lParam);
			SendQueuedCommand(strCmd);
		}
		private void SendNegativeQueuedCommandWithParameter(int lParam, string strCmd) 
		{
			// '-' goes out before the value, then the queued path sends the letter and waits as
			// SendQueuedCommand does.
			SendString("-");
			SendQueuedCommandWithParameter(lParam, strCmd);
		}
		public void SetBoardBaudRate(int lRate)
		{
			int lBaudRate;
			// The local port takes the baud rate the board reports back, not lRate itself.
			lBaudRate = ReportNumericResponse(lRate, "b");
			hStepperIO.BaudRate = lBaudRate;
		}
		public void SetCurrentCoordinates(int lX , int lY)
		{
			SetRequestedLocation(lX, lY);
			// Sends the same requested-location values as GoToLocation, but follows them with '='
			// instead of G.
			SendQueuedCommand("=");
		}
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
		public void SetEncoderCoordinates(int lX, int lY)
		{
			// Each axis is selected before its '#' command, so Y is left selected.
			SetEncoderCoordinate(NCRouter2D.idMotorX, lX);
			SetEncoderCoordinate(NCRouter2D.idMotorY, lY);
		}
		public void SetCurrentWhenMotorIdle(int sCurrent)
		{
			SendValueAndCmd(sCurrent, "W");
		}
		public void SetCurrentWhenMotorIdle(double zCurrent)
		{
			// The double overloads convert through CalculateDacFromMotorCurrent, so the result
			// depends on the board type found by CheckCopyright.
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
		public void SetIOPorts(int fsNewSlewBits)
		{
			RelaySet(fsNewSlewBits);
		}
		public void SetIOPortsHigh(int fsNewSlewBits)
		{
			RelayClose(fsNewSlewBits);
		}
		public void SetIOPortsLow(int fsNewSlewBits)
		{
			RelayOpen(fsNewSlewBits);
		}
		public void SetLimitSwitchEnables(int fsLimitSwitchesToBlock)
		{
			SendValueAndCmd(fsLimitSwitchesToBlock, "T");
		}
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
		public void SetRampRate(int lRampRate)
		{
			SendValueAndCmd(lRampRate, "P");
		}
		public void SetRateScaleFactor(int lRateScaleFactor)
		{
			SendValueAndCmd(lRateScaleFactor, "f");
		}
		public void SetRunRate(int lRunRate)
		{
			SendValueAndCmd(lRunRate, "R");
		}
		public void SetStopOKRate(int lStopOKRate)
		{
			SendValueAndCmd(lStopOKRate, "K");
		}
		public void SetVerboseMode(int sVerboseMode)
		{
			int lStatus;
			lStatus = SendValueAndCmd(sVerboseMode, "V");
			// The local VerboseResponse flag follows bit 0 of the mode only when the board
			// accepted the command with status 0.
			if (lStatus == 0)
			{
				if ((sVerboseMode & 0x01) != 0)
				{
					VerboseResponse = true;
				}
				else
				{
					VerboseResponse = false;
				}
			}
		}
		public void SetWindingUpdateMode(int lUpdateMode)
		{
			SendValueAndCmd(lUpdateMode, "O");
		}
		public void SetReportQueueElementSnapshot(int lQueueElement)
		{
			SendValueAndCmd(lQueueElement, "E");
		}
		public void SetNextQueueElementLongID(int lidNew)
		{
			SendValueAndCmd(lidNew, "n");
		}
		public void SetRequestedLocation(int lX, int lY)
		{
			SetRequestedXLocation(lX);
			SetRequestedYLocation(lY);
		}
		public void SetRequestedXLocation(int lX)
		{
			// Uppercase letters are sent when fUpdateModeIsAbsolute is set, which ClassInitialize
			// does by default and SetAddressMode changes; otherwise lowercase letters are sent.
			if (fUpdateModeIsAbsolute)
				SendValueAndCmd(lX, "X");
			else
				SendValueAndCmd(lX, "x");
		}
		public void SetRequestedYLocation(int lY)
		{
			if (fUpdateModeIsAbsolute)
				SendValueAndCmd(lY, "Y");
			else
				SendValueAndCmd(lY, "y");
		}
		public void SetXY(int lX, int lY)
		{
			SetRequestedLocation(lX, lY);
		}
		public void SetAddressMode(bool fXYIsAbsolute)
		{
			fUpdateModeIsAbsolute = fXYIsAbsolute;
		}
		public void StartMultiVectorSequence(int lTotalLength)
		{
			SendQueuedCommandWithParameter(lTotalLength, "M");
		}
		public void StopMotors()
		{
			RequestMotorQuit();
		}
	}
}
