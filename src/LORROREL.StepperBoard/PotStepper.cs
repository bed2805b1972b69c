namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Abstraction of PotStepper Board used to animate a motor stage. All
	/// the motor motion commands can be made on this object, as can commands to perform arbitrary
	/// command sequences.
	/// </summary>
	public class PotStepper : LORROREL.StepperBoard._TwoAxisBoard
	{

		/// <summary>
		/// Create an object - the presence of a stepper board will not be 
		/// established by the constructor
		/// </summary>
		/// <param name="strReqRoute">Port name to the board, empty if the route will be specified when accessed.</param>
		public PotStepper(string strReqRoute)
			: base(strReqRoute, "I", "PotStepper")
		{
		}
		/// <summary>
		/// Create an object - the presence of a stepper board will not be 
		/// established by the constructor
		/// </summary>
		public PotStepper()
			: base(string.Empty, "I", "PotStepper")
		{
		}
		/// <summary>
		/// Create an object - the presence of a stepper board will not be 
		/// established by the constructor
		/// </summary>
		/// <param name="strReqRoute">Port name to the board, empty if the port will be specified when accessed.</param>
		/// <param name="strFirmwareName">Our firmware name, used to uniquely identify the type of board we control</param>
		protected PotStepper(string strReqRoute, string strLongWaitCmd, string strFirmwareName)
			: base(strReqRoute, strLongWaitCmd, strFirmwareName)
		{
		}

		/// <summary>
		/// Define a stepper motor current location.
		/// Command sent: 'MotorSel1,=' and 'MotorSel2,='
		/// </summary>
		/// <param name="strMotors">Command sent to selet motor X, Y or Both</param>
		/// <param name="lNewLocation">New location</param>
		public void DefineCurrentLocation(string strMotors, int lNewLocation)
		{
			// The selector must go out first, because the one-argument overload sends '=' to
			// whichever motor the board has selected at that moment. A string such as "XY" or "B"
			// defines the same location on both motors.
			this.SelectMotor(strMotors);
			this.DefineCurrentLocation(lNewLocation);
		}
		/// <summary>
		/// Define a stepper motor current location.
		/// Command sent: 'MotorSel1,=' and 'MotorSel2,='
		/// </summary>
		/// <param name="fsMotors">Command sent to selet motor X, Y or Both</param>
		/// <param name="lNewLocation">New location</param>
		public void DefineCurrentLocation(int fsMotors, int lNewLocation)
		{
			// Only bits 2 and 4 of fsMotors count. A value such as 1 masks to 0, sends no
			// selector, and leaves the previously selected motor as the target.
			this.SelectMotor(fsMotors);
			this.DefineCurrentLocation(lNewLocation);
		}
		/// <summary>
		/// Establish a motor step action moving from any position to mark 1 then any
		/// position back the save path leading to the origin.
		/// Command sent: 'MotorSel1,G' and 'MotorSel2,G'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor</param>
		/// <param name="lNewLocation">New location</param>
		public void GoToLocation(string strMotor, int lNewLocation)
		{
			// This returns only after the motor has fully stopped when AutoWaitOnMotionComplete is
			// true. Otherwise it returns as soon as 'G' has been sent.
			this.SelectMotor(strMotor);
			this.GoToLocation(lNewLocation);
		}
		/// <summary>
		/// Establish a motor step action moving from any position to mark 1 then any
		/// position back the save path leading to the origin.
		/// Command sent: 'MotorSel1,G' and 'MotorSel2,G'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <param name="lNewLocation">New location</param>
		public void GoToLocation(int fsMotor, int lNewLocation)
		{
			// With idMotorXY, both motors get the same target from a single 'G' command.
			this.SelectMotor(fsMotor);
			this.GoToLocation(lNewLocation);
		}

		/// <summary>
		/// Establish a motor step action moving to mark 1 then back the save path leading
		/// to the origin. This is the same as <b>GoToLocation(Mark(1))</b>.
		/// Command sent: 'MotorSel1,1M' and 'MotorSel2,1M'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor</param>
		public void GoToMarkedLocation(string strMotor)
		{
			// An empty string selects nothing, so the mark move runs on whichever motor the
			// previous call selected.
			this.SelectMotor(strMotor);
			this.GoToMarkedLocation();
		}
		/// <summary>
		/// Establish a motor step action moving to mark 1 then back the save path leading
		/// to the origin. This is the same as <b>GoToLocation(Mark(1))</b>.
		/// Command sent: 'MotorSel1,1M' and 'MotorSel2,1M'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		public void GoToMarkedLocation(int fsMotor)
		{
			// This waits for a full stop under the same AutoWaitOnMotionComplete rule as
			// GoToLocation.
			this.SelectMotor(fsMotor);
			this.GoToMarkedLocation();
		}

		/// <summary>
		/// Mark current location.
		/// Command send: 'MotorSel1,0M' and 'MotorSel2,0M'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor</param>
		public void MarkCurrentLocation(string strMotor)
		{
			// Mark 0 is recorded on every selected motor. This command never waits for motion.
			this.SelectMotor(strMotor);
			this.MarkCurrentLocation();
		}
		/// <summary>
		/// Mark current location.
		/// Command send: 'MotorSel1,0M' and 'MotorSel2,0M'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		public void MarkCurrentLocation(int fsMotor)
		{
			// The selector is sent only when it differs from the cached selection, so repeated
			// calls on the same motor send just '0M'.
			this.SelectMotor(fsMotor);
			this.MarkCurrentLocation();
		}

		/// <summary>
		/// Report current location
		/// Command Sent: 'MotorSel1,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor</param>
		/// <returns>Actual motor location.</returns>
		public int ReportCurrentLocation(string strMotor)
		{
			// The reply is parsed as a single integer, so a selection of both motors still yields
			// one number.
			this.SelectMotor(strMotor);
			return this.ReportCurrentLocation();
		}
		/// <summary>
		/// Report current location
		/// Command Sent: 'MotorSel1,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <returns>Actual motor location.</returns>
		public int ReportCurrentLocation(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportCurrentLocation();
		}

		/// <summary>
		/// Report the current stepping rate of a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to select motor 'X' or 'Y'</param>
		/// <returns>Steps per second times 256.</returns>
		public int ReportCurrentSpeed(string strMotor)
		{
			// Speed is in steps per second times 256. A reply of 25600 means 100 steps per second.
			this.SelectMotor(strMotor);
			return this.ReportCurrentSpeed();
		}
		/// <summary>
		/// Report the current stepping rate of a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Steps per second times 256.</returns>
		public int ReportCurrentSpeed(int fsMotor)
		{
			// The same times-256 scaling applies to the integer selector form.
			this.SelectMotor(fsMotor);
			return this.ReportCurrentSpeed();
		}

		/// <summary>
		/// Report the current step action code of a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>One of the defined step action codes.</returns>
		public int ReportCurrentStepAction(string strMotor)
		{
			// The code is returned as the board reports it, with no check against known step
			// action codes.
			this.SelectMotor(strMotor);
			return this.ReportCurrentStepAction();
		}
		/// <summary>
		/// Report the current step action code of a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor both, 'X' or 'Y'</param>
		/// <returns>One of the defined step action codes.</returns>
		public int ReportCurrentStepAction(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportCurrentStepAction();
		}
		/// <summary>
		/// Report the current ramp rate.
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Rate at which motor will accelerate or decelerate in steps per second squared times 256.</returns>
		public int ReportRampRate(string strMotor)
		{
			// Units are steps per second squared times 256. A reply of 12800 means 50 steps per
			// second squared.
			this.SelectMotor(strMotor);
			return this.ReportRampRate();
		}
		/// <summary>
		/// Report the current ramp rate.
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor both, 'X' or 'Y'</param>
		/// <returns>Rate at which motor will accelerate or decelerate in steps per second squared times 256.</returns>
		public int ReportRampRate(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportRampRate();
		}
		/// <summary>
		/// Report the current run rate of a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Rate at which the step action is cruising in steps per second times 256.</returns>
		public int ReportRunRate(string strMotor)
		{
			// A reply of 512 means a cruise rate of 2 steps per second.
			this.SelectMotor(strMotor);
			return this.ReportRunRate();
		}
		/// <summary>
		/// Report the current run rate of a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Rate at which the step action is cruising in steps per second times 256.</returns>
		public int ReportRunRate(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportRunRate();
		}
		/// <summary>
		/// Report the current stepping style for a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>1 or 0 where 1 means half step and zero means whole step.</returns>
		public int ReportStepStyle(string strMotor)
		{
			// Only 0 and 1 are documented, and the value is passed through unchecked.
			this.SelectMotor(strMotor);
			return this.ReportStepStyle();
		}
		/// <summary>
		/// Report the current stepping style for a specific motor
		/// Command sent: 'MotorSel1,?' or 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>1 or 0 where 1 means half step and zero means whole step.</returns>
		public int ReportStepStyle(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportStepStyle();
		}

		/// <summary>
		/// Report the current stop-ok rate of a specific motor
		/// Command sent: 'MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Rate below which it is safe to stop at the current location without losing steps.</returns>
		public int ReportStopOKRate(string strMotor)
		{
			// The stop-ok rate is returned exactly as the board reports it. No unit conversion is
			// applied here.
			this.SelectMotor(strMotor);
			return this.ReportStopOKRate();
		}
		/// <summary>
		/// Report the current stop-ok rate of a specific motor
		/// Command sent: 'MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor values idMotorX and idMotorY are legal</param>
		/// <returns>Rate below which it is safe to stop at the current location without losing steps.</returns>
		public int ReportStopOKRate(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportStopOKRate();
		}
		/// <summary>
		/// Report what the winding power state will be when the motor in stepping 'X' or 'Y' is: remote, not in motion.
		/// MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <returns>Power during motor stopped period.</returns>
		public int ReportStopWindingsState(string strMotor)
		{
			this.SelectMotor(strMotor);
			return this.ReportStopWindingsState();
		}
		/// <summary>
		/// Report what the winding power state will be when the motor in stepping 'X' or 'Y' is: remote, not in motion.
		/// MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <returns></returns>
		public int ReportStopWindingsState(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportStopWindingsState();
		}
		/// <summary>
		/// Report the current target location for a certain motor
		/// Command sent: 'MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Returned settling position, zero if motor stopped.</returns>
		public int ReportTargetPosition(string strMotor)
		{
			// A reply of 0 comes back for a stopped motor and also for a target of zero.
			this.SelectMotor(strMotor);
			return this.ReportTargetPosition();
		}
		/// <summary>
		/// Report the current target location for a certain motor
		/// Command sent: 'MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Returned settling position, zero if motor stopped.</returns>
		public int ReportTargetPosition(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportTargetPosition();
		}
		/// <summary>
		/// Report the current target speed of a certain motor
		/// Command sent: 'MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Returned rate in steps per second times 256.</returns>
		public int ReportTargetSpeed(string strMotor)
		{
			// The same times-256 scaling as ReportCurrentSpeed applies: 2560 means 10 steps per
			// second.
			this.SelectMotor(strMotor);
			return this.ReportTargetSpeed();
		}
		/// <summary>
		/// Report the current target speed of a certain motor
		/// Command sent: 'MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Returned rate in steps per second times 256.</returns>
		public int ReportTargetSpeed(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportTargetSpeed();
		}
		/// <summary>
		/// Report what the winding power state is if the motor stepping X or Y is: remote.
		/// MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Power during motor not stopped period.</returns>
		public int ReportWindingsState(string strMotor)
		{
			this.SelectMotor(strMotor);
			return this.ReportWindingsState();
		}
		/// <summary>
		/// Report what the winding power state is if the motor stepping X or Y is: remote.
		/// MotorSel1,?' and 'MotorSel2,?'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <returns>Power during motor not stopped period.</returns>
		public int ReportWindingsState(int fsMotor)
		{
			this.SelectMotor(fsMotor);
			return this.ReportWindingsState();
		}

		/// <summary>
		/// Force a complete reset of the board including forcing a reload.
		/// Command sent: <b>'!'</b>
		/// </summary>
		/// <param name="sMicrostepSize">Requested microstep size</param>
		public override void ResetBoard(int sMicrostepSize)
		{
			base.ResetBoard(sMicrostepSize);
			// This records both motors as selected. The next request for X or Y alone then sends
			// its selector, while a request for both sends nothing.
			this.fsCurrentMotorSelections = _TwoAxisBoard.idMotorXY;
		}

		/// <summary>
		/// Establish a step action that moves directly from where it is to the new location
		/// for a stepping motor 'X' or 'Y' (it may dip through the origin washing out marks if it crosses zero, but
		/// the marks will be restored before the motor finishes moving). Zero is a legal new location
		/// Command sent: 'MotorSel1,S' and 'MotorSel2,S'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <param name="lNewLocation">Final destination</param>
		public void SeekLocation(string strMotor, int lNewLocation)
		{
			// 'S' moves directly to the target. With AutoWaitOnMotionComplete set, this returns
			// only after a full stop.
			this.SelectMotor(strMotor);
			this.SeekLocation(lNewLocation);
		}
		/// <summary>
		/// Establish a step action that moves directly from where it is to the new location
		/// for a stepping motor 'X' or 'Y' (it may dip through the origin washing out marks if it crosses zero, but
		/// the marks will be restored before the motor finishes moving). Zero is a legal new location
		/// Command sent: 'MotorSel1,S' and 'MotorSel2,S'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor value idMotorX and idMotorY are legal</param>
		/// <param name="lNewLocation">Final destination</param>
		public void SeekLocation(int fsMotor, int lNewLocation)
		{
			// The integer form masks the selection the same way, so idMotorXY sends one 'S' that
			// both motors follow.
			this.SelectMotor(fsMotor);
			this.SeekLocation(lNewLocation);
		}

		/// <summary>
		/// Set a stepper motor driver current code when that motor is stopped.
		/// Command sent: 'MotorSel1,W' and 'MotorSel2,W'.
		/// </summary>
		/// <param name="strMotor">'X' or 'Y'</param>
		/// <param name="sCurrent">Current setting 0 is one-quarter, 1 is one-half, 2 is three-quarters, 3 is full, 4 is off</param>
		public void SetCurrentWhenMotorIdle(string strMotor, int sCurrent)
		{
			// sCurrent is passed to 'W' without a range check. The documented codes are 0 to 4.
			this.SelectMotor(strMotor);
			this.SetCurrentWhenMotorIdle(sCurrent);
		}
		/// <summary>
		/// Set a stepper motor driver current code when that motor is stopped.
		/// Command sent: 'MotorSel1,W' and 'MotorSel2,W'.
		/// </summary>
		/// <param name="fsMotor">idMotorX and/or idMotorY</param>
		/// <param name="sCurrent">Current setting 0 is one-quarter, 1 is one-half, 2 is three-quarters, 3 is full, 4 is off</param>
		public void SetCurrentWhenMotorIdle(int fsMotor, int sCurrent)
		{
			this.SelectMotor(fsMotor);
			this.SetCurrentWhenMotorIdle(sCurrent);
		}
		/// <summary>
		/// Set a stepper motor driver current code when that motor is stepping X or Y.
		/// Command sent: 'MotorSel1,H' and 'MotorSel2,H'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor</param>
		/// <param name="sCurrent">Current setting 0 is one-quarter, 1 is one-half, 3 is full, 4 is off</param>
		public void SetCurrentWhenMotorInMotion(string strMotor, int sCurrent)
		{
			// The 'H' current code is passed through without a range check.
			this.SelectMotor(strMotor);
			this.SetCurrentWhenMotorInMotion(sCurrent);
		}
		/// <summary>
		/// Set a stepper motor driver current code when that motor is stepping X or Y.
		/// Command sent: 'MotorSel1,H' and 'MotorSel2,H'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <param name="sCurrent">Current setting 0 is one-quarter, 1 is one-half, 3 is full, 4 is off</param>
		public void SetCurrentWhenMotorInMotion(int fsMotor, int sCurrent)
		{
			this.SelectMotor(fsMotor);
			this.SetCurrentWhenMotorInMotion(sCurrent);
		}

		/// <summary>
		/// Set the ramp rate of a stepper motor
		/// Command sent: 'MotorSel1,P'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <param name="lRampRate">Rate at which motor will accelerate or decelerate in steps per second squared times 256.</param>
		public void SetRampRate(string strMotor, int lRampRate)
		{
			// A ramp rate of 2560 means 10 steps per second squared.
			this.SelectMotor(strMotor);
			this.SetRampRate(lRampRate);
		}
		/// <summary>
		/// Set the ramp rate of a stepper motor
		/// Command sent: 'MotorSel1,P' and 'MotorSel2,P'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <param name="lRampRate">Rate at which motor will accelerate or decelerate in steps per second squared times 256.</param>
		public void SetRampRate(int fsMotor, int lRampRate)
		{
			this.SelectMotor(fsMotor);
			this.SetRampRate(lRampRate);
		}

		/// <summary>
		/// Set the present cruise rate of a stepper motor
		/// Command sent: 'MotorSel1,R' and 'MotorSel2,R'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <param name="lRunRate">Rate step action should sustain in steps per second times 256.</param>
		public void SetRunRate(string strMotor, int lRunRate)
		{
			// A selection of both motors gives both the same rate. To set a different rate for
			// each motor, call once per motor.
			this.SelectMotor(strMotor);
			this.SetRunRate(lRunRate);
		}
		/// <summary>
		/// Set the present cruise rate of a stepper motor X or Y without affecting the rate for a stepper motor
		/// Command sent: 'MotorSel1,R' and 'MotorSel2,R'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <param name="lRunRate">Rate step action should sustain in steps per second times 256.</param>
		public void SetRunRate(int fsMotor, int lRunRate)
		{
			this.SelectMotor(fsMotor);
			this.SetRunRate(lRunRate);
		}

		/// <summary>
		/// Set the present stop-ok rate for a stepper motor X or Y without affecting the rate for a stepper motor
		/// 'MotorSel1,K' and 'MotorSel2,K'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <param name="lStopOKRate">Rate below which it is safe to stop at the current location without losing steps.</param>
		public void SetStopOKRate(string strMotor, int lStopOKRate)
		{
			// The rate is sent with 'K' as given, with no scaling applied here.
			this.SelectMotor(strMotor);
			this.SetStopOKRate(lStopOKRate);
		}
		/// <summary>
		/// Set the present stop-ok rate for a stepper motor X or Y without affecting the rate for a stepper motor
		/// 'MotorSel1,K' and 'MotorSel2,K'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <param name="lStopOKRate">Rate below which it is safe to stop at the current location without losing steps.</param>
		public void SetStopOKRate(int fsMotor, int lStopOKRate)
		{
			this.SelectMotor(fsMotor);
			this.SetStopOKRate(lStopOKRate);
		}

		/// <summary>
		/// Set the updates for the windings on the motor. This command can provide
		/// immediate updates to the driver bits and/or may force the driver bits
		/// to a known value even when they are not being updated.
		/// Command send: 'MotorSel1,O' and 'MotorSel2,O'.
		/// </summary>
		/// <param name="strMotor">'X' or 'Y'</param>
		/// <param name="lUpdateMode">Winding state to write, 4 bits wide, following the
		/// normal winding ordering definitions</param>
		public void SetWindingUpdateMode(string strMotor, int lUpdateMode)
		{
			// Only the low four bits carry the winding state, and the value is sent unmasked.
			this.SelectMotor(strMotor);
			this.SetWindingUpdateMode(lUpdateMode);
		}
		/// <summary>
		/// Set the updates for the windings on the motor. This command can provide
		/// immediate updates to the driver bits and/or may force the driver bits
		/// to a known value even when they are not being updated.
		/// 'MotorSel1,O' and 'MotorSel2,O'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <param name="lUpdateMode">Winding state to write, 4 bits wide, following the
		/// normal winding ordering definitions</param>
		public void SetWindingUpdateMode(int fsMotor, int lUpdateMode)
		{
			this.SelectMotor(fsMotor);
			this.SetWindingUpdateMode(lUpdateMode);
		}

		/// <summary>
		/// Establish a step action that continued until one direction limit switch is asserted, the
		/// motor limit is reached or a stop command occurs. Slew will cross zero if it is in
		/// progress, forcing it to re-establish the position marks after zero on the next slew
		/// or motion command.
		/// Command sent: 'MotorSel1[+-]S' and 'MotorSel2[+-]S'.
		/// </summary>
		/// <param name="strMotor">Command sent to selet motor 'X' or 'Y'</param>
		/// <param name="lDirection">Greater than or less than zero means forward or backward respectively.</param>
		public void Slew(string strMotor, int lDirection)
		{
			// Any direction of zero or more slews forward, and only a negative value slews
			// backward. Slew never waits for motion to end, whatever AutoWaitOnMotionComplete is
			// set to.
			this.SelectMotor(strMotor);
			this.Slew(lDirection);
		}
		/// <summary>
		/// Establish a step action that continued until one direction limit switch is asserted, the
		/// motor limit is reached or a stop command occurs. Slew will cross zero if it is in
		/// progress, forcing it to re-establish the position marks after zero on the next slew
		/// or motion command.
		/// Command sent: 'MotorSel1[+-]S' and 'MotorSel2[+-]S'.
		/// </summary>
		/// <param name="fsMotor">Command sent to selet motor</param>
		/// <param name="lDirection">Greater than or less than zero means forward or backward respectively.</param>
		public void Slew(int fsMotor, int lDirection)
		{
			this.SelectMotor(fsMotor);
			this.Slew(lDirection);
		}

		/// <summary>
		/// Stop one motor
		/// Command sent: 'Z'.
		/// </summary>
		/// <param name="strMotor">'X' or 'Y'</param>
		/// <param name="fWaitForStopped">Flag to indicate stop should wait for motor halt or not.</param>
		public void StopMotor(string strMotor, bool fWaitForStopped)
		{
			// fWaitForStopped alone controls the wait. AutoWaitOnMotionComplete is not consulted.
			this.SelectMotor(strMotor);
			this.StopMotor(fWaitForStopped);
		}
		/// <summary>
		/// Stop one motor
		/// Command sent: 'Z'.
		/// </summary>
		/// <param name="fsMotor">idMotorX or idMotorY</param>
		/// <param name="fWaitForStopped">Flag to indicate stop should wait for motor halt or not.</param>
		public void StopMotor(int fsMotor, bool fWaitForStopped)
		{
			this.SelectMotor(fsMotor);
			this.StopMotor(fWaitForStopped);
		}
	}
}
