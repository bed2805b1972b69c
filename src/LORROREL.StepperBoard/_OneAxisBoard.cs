namespace LORROREL.StepperBoard
{
	/// <summary>
	/// General route to any stepper board which serves a single motor
	/// </summary>
	public class _OneAxisBoard : _BaseFirmware
	{
//
//
//************************** Protected internal members ********************
//
//

		protected internal bool fAutoWaitOnMotionComplete;
		protected int sMaxRate;

		/// <summary>
		/// Create a controller for a one-axis board, providing the route to the board and the name
		/// of at least one (the first) acceptable firmware name
		/// </summary>
		/// <param name="strReqRoute"></param>
		/// <param name="strReqLongWaitCommands"></param>
		/// <param name="strReqFirmwareNames"></param>
		public _OneAxisBoard(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames)
			: base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
		{
			// Motion commands wait for a full stop by default. Set AutoWaitOnMotionComplete to
			// false to issue several moves and wait later.
			this.AutoWaitOnMotionComplete = true;
			this.sMaxRate = 62500;
		}
		/// <summary>
		/// Create a controller for a one-axis board, providing the name
		/// of at least one (the first) acceptable firmware name
		/// </summary>
		/// <param name="strReqFirmwareNames"></param>
		public _OneAxisBoard(string strReqFirmwareNames)
			: base(strReqFirmwareNames)
		{
			this.AutoWaitOnMotionComplete = true;
			this.sMaxRate = 62500;
		}

//
//
//************************** Public Properties ********************
//
//

		/// <summary>
		/// Is the object waiting automatically for the motor to come to a complete stop
		/// on where needed, or will the caller do the Idle Wait if desired
		/// </summary>
		public bool AutoWaitOnMotionComplete
		{
			get
			{
				return this.fAutoWaitOnMotionComplete;
			}
			set
			{
				fAutoWaitOnMotionComplete = value;
			}
		}

		/// <summary>
		/// Maximum run rate that we support
		/// </summary>
		public virtual int MaxRate
		{
			get
			{
				return this.sMaxRate;
			}
		}

//
//
//************************** Public methods ********************
//
//

		/// <summary>
		/// Block limit switch notifications
		/// This method does not alter the current step action, but this
		/// setting applies to forward, reverse, stop okay, goto\, seek
		/// to, slew immediate and slew gated actions.
		/// Lowest 6 bits only are adjusted, other values are
		/// discarded
		/// Command sent: 'T'.
		/// </summary>
		/// <param name="fsLimitSwitchesToBlock">New bits with the desired values</param>
		public void BlockLimitSwitches(int fsLimitSwitchesToBlock)
		{
			// The bits are passed unmasked. A derived class that overrides SetLimitSwitchEnables
			// changes what is sent here.
			this.SetLimitSwitchEnables(fsLimitSwitchesToBlock);
		}

		/// <summary>
		/// Define any current location.
		/// Command sent: '='.
		/// The location is a signed integer, the range is -2147483647 to +21474733647,
		/// Currently the range is unused
		/// </summary>
		/// <param name="lNewLocation">New location</param>
		public void DefineCurrentLocation(int lNewLocation)
		{
			this.SendValueAndCmd(lNewLocation, "=");
		}

		/// <summary>
		/// Establish a motor step action moving from any position to mark 1 then any
		/// position back the save path leading to the origin.
		/// Command sent: 'G'.
		/// The target is a signed integer, the range is -2147483647 to +21474733647,
		/// </summary>
		/// <param name="lNewLocation">New location</param>
		public void GoToLocation(int lNewLocation)
		{
			this.SendValueAndCmd(lNewLocation, "G");
			// Waiting happens only after 'G' has been sent, and only when AutoWaitOnMotionComplete
			// is true.
			this.MayWaitForFullyStopped();
		}
		/// <summary>
		/// Establish a motor step action moving to mark 1 then back the save path leading
		/// to the origin. This is the same as <b>GoToLocation(Mark(1))</b>.
		/// Command sent: '1M'.
		/// </summary>
		public void GoToMarkedLocation()
		{
			this.SendCmd("1M");
			this.MayWaitForFullyStopped();
		}
		/// <summary>
		/// Issue an idle wait to everyone normally ahead of where the
		/// actual wait is occurring, and wait for the stepper board to become 
		/// 'idle' again.
		/// Command sent: 'I'.
		/// ******************************************************************
		/// ****************** Caller's warning **************************
		/// ******************************************************************
		/// You NEVER want to do this in a few special cases, so we have provided 
		/// a way to surpress this handling.
		/// 
		/// Specifically, you generally do not want to do this following a
		/// ResetBoard() and certain other limited commands which
		/// do not generate an I response. This is because the implied echo of the
		/// I command can actually disturb another command you may have just 
		/// issued, or did in the past. Because we always wait for the I
		/// response just before deciding we are done,
		/// if it is not there we can in fact end up waiting for it and
		/// reproting a failure to reset command (because the reset itself
		/// doesn't return an I response).
		/// 
		/// </summary>
		/// <param name="cMaxWait">Maximum time in milliseconds to wait for response, a '0' value causes the object to use its default</param>
		/// <returns>0 means a complete change of state without pause, -1 means pause was indicated</returns>
		public virtual int IdleWait(int cMaxWait)
		{
			int iIdleStatus;

			// A positive cMaxWait replaces LongIdleTime for every later wait, not just this one. A
			// value of 0 or less keeps the current limit.
			if (cMaxWait > 0) this.LongIdleTime = cMaxWait;
			// Make sure we are talking to the correct board
			SelectThisBoard();
			// A status of -1 flushes the route, so stale reply text is not read as the answer to
			// the next command.
			iIdleStatus = this.SendCmd("I");
			// Error wait for idle? throw away all buffered response data
			//   to hopefully be ready for next command
			if (iIdleStatus == -1)
				hStepperIO.FlushRoute();
			return iIdleStatus;
		}
		/// <summary>
		/// Repeatedly call IdleWait until a complete change of motor state without pause
		/// occurs, then return
		/// Command sent: 'I' until a successful wait completes.
		/// </summary>
		public void IdleWaitForFullyStopped()
		{
			int iIdleStatus;

			// Check for fully stopped until fully stopped without pause comes back.
			// Pause is not allowed with
			// this form of wait, and exception will be thrown if it occurs.
			do
			{
				// Negative statuses retry with the current LongIdleTime and no retry limit. The
				// loop ends only on 0 or a positive status.
				iIdleStatus = IdleWait(0);
			}
			while (iIdleStatus < 0);
			// A positive status is treated as a pause and raised as
			// StepperBoardUnexpectedlyPausedException.
			if (iIdleStatus != 0)
			{
				this.ErrRaise(new StepperBoardUnexpectedlyPausedException("_OneAxisBoard.IdleWaitForFullyStopped",
								"The board has reported that it is in a 'pause' state when a normal wait for fully stopped is being requested."));
			}
		}

		/// <summary>
		/// Mark current location.
		/// Command send: '0M'.
		/// </summary>
		public void MarkCurrentLocation()
		{
			this.SendCmd("0M");
		}

		public void MayWaitForFullyStopped()
		{
			if (this.fAutoWaitOnMotionComplete)
			{
				this.IdleWaitForFullyStopped();
			}
		}
		/// <summary>
		/// Report current location
		/// Command sent: "?".
		/// </summary>
		/// <returns>Actual motor location.</returns>
		public int ReportCurrentLocation()
		{
			// Report values used by this class: -1 location, -2 speed, -3 ramp, -4 target
			// position, -5 target speed, -6 and -7 winding states, -8 step action, -9 step style,
			// -10 run rate, -11 stop-ok rate.
			return this.ReportNumericSingleValue(-1);
		}

		/// <summary>
		/// Report the current stepping rate.
		/// Command sent: "?".
		/// </summary>
		/// <returns>Steps per second times 256.</returns>
		public int ReportCurrentSpeed()
		{
			return this.ReportNumericSingleValue(-2);
		}

		/// <summary>
		/// Report the current step action code.
		/// Command sent: "?".
		/// </summary>
		/// <returns>One of the defined step action codes.</returns>
		public int ReportCurrentStepAction()
		{
			return this.ReportNumericSingleValue(-8);
		}

		public int ReportLatchedData()
		{
			return this.ReportNumericResponse("L");
		}
		/// <summary>
		/// Report the current ramp rate.
		/// Command sent: "?".
		/// </summary>
		/// <returns>Rate at which motor will accelerate or decelerate in steps per second squared times 256.</returns>
		public int ReportRampRate()
		{
			return this.ReportNumericSingleValue(-3);
		}

		/// <summary>
		/// Report the current run rate.
		/// Command sent: "?".
		/// </summary>
		/// <returns>Rate at which the step action is cruising in steps per second times 256.</returns>
		public int ReportRunRate()
		{
			return this.ReportNumericSingleValue(-10);
		}

		/// <summary>
		/// Report the current stepping style.
		/// Command sent: "?".
		/// </summary>
		/// <returns>1 or 0 where 1 means half step and zero means whole step.</returns>
		public int ReportStepStyle()
		{
			return this.ReportNumericSingleValue(-9);
		}
		/// <summary>
		/// Report the current stop-ok rate.
		/// Command sent: "?".
		/// </summary>
		/// <returns>Rate below which it is safe to stop at the current location without losing steps.</returns>
		public int ReportStopOKRate()
		{
			return this.ReportNumericSingleValue(-11);
		}
		/// <summary>
		/// Report what the winding power state will be when the motor is: remote, not in motion.
		/// Command sent: "?".
		/// </summary>
		/// <returns>Power during motor stopped period.</returns>
		public int ReportStopWindingsState()
		{
			return this.ReportNumericSingleValue(-7);
		}
		/// <summary>
		/// Report the current target location.
		/// Command sent: "?".
		/// </summary>
		/// <returns>Returned target, zero if none.</returns>
		public int ReportTargetPosition()
		{
			return this.ReportNumericSingleValue(-4);
		}
		/// <summary>
		/// Report the current target speed.
		/// Command sent: "?".
		/// </summary>
		/// <returns>Returned target rate in steps per second times 256.</returns>
		public int ReportTargetSpeed()
		{
			return this.ReportNumericSingleValue(-5);
		}
		/// <summary>
		/// Report what the winding power state is if the motor remote.
		/// Command sent: "?"
		/// </summary>
		/// <returns>Power during motor not stopped period.</returns>
		public int ReportWindingsState()
		{
			return this.ReportNumericSingleValue(-6);
		}

		/// <summary>
		/// Force a complete reset of the board including forcing a reload
		/// Command sent: '!'
		/// </summary>
		/// <param name="sMicrostepSize">Requested microstep size</param>
		public virtual void ResetBoard(int sMicrostepSize)
		{
			SelectThisBoard();
			// The flag is set to verbose before the reset so that later reply parsing expects
			// verbose replies.
			VerboseResponse = true;
			// The microstep size goes out as a bare value and '!' is sent raw, so no reply is
			// awaited for the reset itself. IdleWait must not follow it, as the IdleWait summary
			// explains.
			this.SendValue(sMicrostepSize);
			this.SendString("!");
			// delay to avoid rom setup race problems within the board we were talking to
			// prior to the reset
			if (hStepperIO.ReadToDone(400) != 0)
				hStepperIO.PortOpenAndTest(hStepperIO.PortName);
			this.CheckCopyright();
		}

		/// <summary>
		/// Establish a step action that moves directly from where it is to the new location
		/// (it may dip through the origin washing out marks if it crosses zero, but
		/// the marks will be restored before the motor finishes moving). Zero is a legal new location
		/// Command sent: 'S'.
		/// The target is a signed integer, the range is -2147483647 to +21474733647,
		/// </summary>
		/// <param name="lNewLocation">Final destination</param>
		public void SeekLocation(int lNewLocation)
		{
			this.SendValueAndCmd(lNewLocation, "S");
			// As with GoToLocation, the wait depends on AutoWaitOnMotionComplete.
			this.MayWaitForFullyStopped();
		}

		/// <summary>
		/// Set the auto full power rate
		/// Command sent: 'A'.
		/// Any value less or equal to zero disables this function
		/// </summary>
		/// <returns>Rate (see text), -1 to disable</returns>
		public void SetAutoFullPowerRate(int lRate)
		{
			this.SendValueAndCmd(lRate, "A");
		}
		/// <summary>
		/// Set the
		/// Command sent: 'W'.
		/// Current setting 0 is one-quarter, 1 is one-half, 2 is three-quarters, 3 is full, 4 is off
		/// </summary>
		public void SetCurrentWhenMotorIdle(int sCurrent)
		{
			// Codes 0 to 4 are documented, and the value is not range-checked.
			this.SendValueAndCmd(sCurrent, "W");
		}
		/// <summary>
		/// Set the
		/// Command sent: 'H'.
		/// Current setting 0 is one-quarter, 1 is one-half, 3 is full, 4 is off
		/// </summary>
		public void SetCurrentWhenMotorInMotion(int sCurrent)
		{
			this.SendValueAndCmd(sCurrent, "H");
		}

		public virtual void SetLimitSwitchEnables(int fsLimitSwitchesToBlock)
		{
			// Command sent: 'T'.
			// Disable limit switch notifications
			this.SendValueAndCmd(fsLimitSwitchesToBlock, "T");
		}
		/// <summary>
		/// Set the ramp rate
		/// Command sent: 'P'.
		/// </summary>
		/// <returns>Rate at which motor will accelerate or decelerate in steps per second squared times 256.</returns>
		public void SetRampRate(int lRampRate)
		{
			this.SendValueAndCmd(lRampRate, "P");
		}
		/// <summary>
		/// Set the cruise rate
		/// Command sent: 'R'.
		/// </summary>
		/// <returns>Rate step action should sustain in steps per second times 256.</returns>
		public void SetRunRate(int lRunRate)
		{
			this.SendValueAndCmd(lRunRate, "R");
		}
		/// <summary>
		/// Set the stop-ok rate
		/// Command send: 'K'.
		/// </summary>
		/// <returns>Rate below which it is safe to stop at the current location without losing steps.</returns>
		public void SetStopOKRate(int lStopOKRate)
		{
			this.SendValueAndCmd(lStopOKRate, "K");
		}

		/// <summary>
		/// Select the response mode for the controller
		/// Command Sent: 'V'
		/// Use this value to select immediate, verbose or long response
		/// </summary>
		/// <param name="sVerboseMode">Verbose or long mode</param>
		public void SetVerboseMode(int sVerboseMode)
		{
			this.SendValueAndCmd(sVerboseMode, "V");
			// The flag follows bit 0 even when the send failed. SerRoute.SetVerboseMode changes it
			// only on success.
			VerboseResponse = (sVerboseMode & 1) != 0;
		}

		/// <summary>
		/// Set the updates for the windings on the motor. This command can provide
		/// immediate updates to the driver bits and/or may force the driver bits
		/// to a known value even when they are not being updated.
		/// Command sent: 'O'.
		/// Use this value to tell the controller to refresh winding states, suspend such
		/// refresh and/or to force a specific winding state overriding any suspend
		/// winding state suspend.
		/// </summary>
		/// <param name="lUpdateMode">Winding state to write, 4 bits wide, following the
		/// normal winding ordering definitions</param>
		public void SetWindingUpdateMode(int lUpdateMode)
		{
			this.SendValueAndCmd(lUpdateMode, "O");
		}

		/// <summary>
		/// Establish a step action that continued until one direction limit switch is asserted, the
		/// motor limit is reached or a stop command occurs. Slew will cross zero if it is in
		/// progress, forcing it to re-establish the position marks after zero on the next slew
		/// or motion command.
		/// Command sent: '[+-]S'.
		/// </summary>
		/// <param name="lDirection">Greater than or less than zero means forward or backward respectively.</param>
		public void Slew(int lDirection)
		{
			// Zero counts as forward.
			if (lDirection >= 0)
			{
				// Slew never waits for a stop, whatever AutoWaitOnMotionComplete is set to.
				this.SendCmd("+S");
			}
			else
			{
				this.SendCmd("-S");
			}
		}

		/// <summary>
		/// Stop the motor
		/// Command sent: 'Z'.
		/// </summary>
		/// <param name="fWaitForStopped">Flag to indicate stop should wait for motor halt or not.</param>
		public void StopMotor(bool fWaitForStopped)
		{
			this.SendCmd("Z");
			// The wait depends only on fWaitForStopped, not on AutoWaitOnMotionComplete.
			if (fWaitForStopped) this.IdleWaitForFullyStopped();
		}
	}
}
