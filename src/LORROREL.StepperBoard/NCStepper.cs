using System;

namespace LORROREL
{
	namespace StepperBoard
	{
		/// <exclude/>
		public class NCStepper: LORROREL.StepperBoard._BaseFirmware
		{
			/// <exclude/>
			public const int NC_IDLE_TIMED_OUT = -1;

			/// <exclude/>
			public const int NC_IDLE_DONE = 0;

			/// <exclude/>
			public const int NC_IDLE_WAITING_ON_GOTO = 1;

			/// <exclude/>
			public const int NC_IDLE_WAITING_ON_QUEUE_SPACE = 2;

			/// <exclude/>
			public const int NC_IDLE_WAITING_ON_PAUSE = 3;
	
			/// <exclude/>
			protected internal bool fAutoWaitOnMotionComplete;
	
			/// <exclude/>
			protected internal bool fXYUpdateModeIsAbsolute;
			/// <exclude/>
			protected int sMaxRate;
	
			/// <exclude/>
			protected NCStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
				// Defaults are auto-wait on, absolute XY addressing, and the pulse rate that
				// MaxRate reports. Derived constructors run after this one and overwrite sMaxRate
				// with their own board value.
				AutoWaitOnMotionComplete = true;
				fXYUpdateModeIsAbsolute = true;
				sMaxRate = 62500;
			}
	
			/// <exclude/>
			public NCStepper(string strRoute):
				base(strRoute, "AGKPR", "NCStepper")
			{
				// These are the same defaults as the protected constructor; keep all three
				// constructors in step.
				AutoWaitOnMotionComplete = true;
				fXYUpdateModeIsAbsolute = true;
				sMaxRate = 62500;
			}
	
			/// <exclude/>
			public NCStepper():
				base(String.Empty, "AGKPR", "NCStepper")
			{
				// These are the same defaults as the protected constructor; keep all three
				// constructors in step.
				AutoWaitOnMotionComplete = true;
				fXYUpdateModeIsAbsolute = true;
				sMaxRate = 62500;
			}
	
			/// <summary>
			/// Determines whether or not the control framework will wait automatically for
			/// motion to complete when a "get" method is called.
			/// </summary>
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

			/// <summary>
			/// Reports the maximum pulse rate for this board -- in Hz
			/// </summary>
			public virtual int MaxRate
			{
				get
				{
					return sMaxRate;
				}
			}
	
	
			/// <summary>
			/// Commands the board to trace an arc around a specified center point
			/// </summary>
			/// <remarks>
			/// This method will draw an arc circling described by a Center on the x/y axes,
			/// the radius, a beginning angle, a number of steps to take and a "step size".
			/// The step size is roughly equal to the interval period at which to draw the
			/// arc, in pulses versus the radius.
			/// The starting point of the arc is calculated, and it goes to that point, and
			/// begins the arc.
			/// In this way it draws a nice, shaped circular arc starting at each point.  You
			/// can use this to make fairly nice looking circles if desired.
			/// 
			/// If AutoWaitOnMotionComplete is set, this call waits for motion to complete
			/// after this command.  Otherwise it continues and you can use the IdleWait calls
			/// to monitor the actual progress on the NCStepper board.
			/// </remarks>
			public void DrawArc(int lXCenter, int lYCenter, int lRadius, int lBeginAngleInDegroids, int cSteps, int cStepSize)
			{
				// With auto-wait off, this only checks that the board is done or waiting on a goto
				// before any arc parameter is sent. SetXY below repeats the same check.
				WaitOrTrap("NCStepper.DrawArc");
				// The center is staged through the X and Y values, so SetXY must come before the
				// 'A' command.
				SetXY(lXCenter, lYCenter);
				SendValueAndCmd(lBeginAngleInDegroids, "B");
				SendValueAndCmd(cSteps, "C");
				SendValueAndCmd(cStepSize, "D");
				// The radius goes out with an empty command letter just before 'A'. Keep the two
				// adjacent so nothing else is sent between them.
				SendValueAndCmd(lRadius, "");
				int r = SendCmd("A");
				if(r != 0)
					// we sent via a flushable route, so stop looking
					hStepperIO.FlushRoute();
	
				// When AutoWaitOnMotionComplete is off this returns at once, and callers poll with
				// IdleWait instead.
				MayWaitForFullyStopped();
			}

			/// <summary>
			/// Goes to a specific x/y location
			/// </summary>
			/// <remarks>
			/// This routine will request that the stepper board go to a particular absolute x/y
			/// position.  If XYAddressMode is absolute, these are absolute coordinates.  If
			/// XYAddressMode is relative, these are relative coordinates (relative to the
			/// current absolute position).
			/// 
			/// If AutoWaitOnMotionComplete is set, this call waits for motion to complete
			/// after the command has been sent.
			/// </remarks>
			public void GoToLocation(int lX, int lY)
			{
				// SetXY performs the WaitOrTrap check, so none is needed here before the target is
				// staged.
				SetXY(lX, lY);
				int r = SendCmd("G");
				if(r != 0)
					// we sent via a flushable route, so stop looking
					hStepperIO.FlushRoute();
					
				MayWaitForFullyStopped();
			}
	
			/// <summary>
			/// Waits for an NCStepper board to become idle or pass below a "safe" queue threshold
			/// </summary>
			/// <remarks>
			/// This method instructs the board to wait until it is "idle", or has dropped below
			/// a threshold where it "safe" to add more motion ones.  It may throw an error and
			/// kill the ongoing program if a fault occurs while waiting.
			/// 
			/// In order to calculate a reasonable lMaxWait value, you can take the maximum queue
			/// time for the board (see the UserGuide for the time it would take to fill the queue)
			/// then add additional time for each command that occupies queue space ahead of your
			/// new command.  The margin beyond that is safety.
			/// </remarks>
			/// <returns>
			/// Reports the reason for stopping -- possible values are: NC_IDLE_DONE, NC_IDLE_WAITING_ON_GOTO
			/// or NC_IDLE_WAITING_ON_QUEUE_SPACE.
			/// </returns>
			public virtual int IdleWait(int lMaxWait)
			{
				// Zero or negative selects the default wait of 1000. The loop also passes this
				// value to ReadToDone.
				if(lMaxWait <= 0)
					lMaxWait = 1000; // 1 second max
				// This is set before the 'I' command goes out, so it is in place for that send.
				LongIdleTime = lMaxWait;
				SelectThisBoard();
				int cbLastResponse;
				// r is the send result. A nonzero r leads to a route flush, and then only the last
				// character received is judged.
				int r = SendCmd("I");
				while(true)
				{
					string strReturnCode = hStepperIO.LastResponse;
					cbLastResponse = strReturnCode.Length;
					if(r != 0)
					{
						hStepperIO.FlushRoute();
						if(cbLastResponse > 0)
						{
							// On this path the status letter is the final character. The normal
							// path below reads the character before the final one.
							char ch = strReturnCode[cbLastResponse - 1];
							if(ch == 'I')
								return NC_IDLE_WAITING_ON_GOTO; // it *will* idle after this, so we wait internally
							if(ch == 'A' || ch == 'G')
								return NC_IDLE_WAITING_ON_QUEUE_SPACE;
							ErrRaise(new StepperBoardFailedSynchException("NCStepper.IdleWait", "Failed idle synch with board -- expected 'I', 'G' or 'A', saw " + strReturnCode));
						}
					}

					// A single character means the reply is not complete yet. Read until done with
					// the same wait, then examine the new response on the next pass.
					if(cbLastResponse == 1)
						r = hStepperIO.ReadToDone(lMaxWait);
					else
					{
						// The status letter sits just before the final character, as in 'I*'. 'I'
						// means done, 'G' means waiting on a goto, 'A' means waiting on queue
						// space.
						switch(strReturnCode[cbLastResponse - 2])
						{
						case 'I':
							return NC_IDLE_DONE;
						case 'G':
							return NC_IDLE_WAITING_ON_GOTO;
						case 'A':
							return NC_IDLE_WAITING_ON_QUEUE_SPACE;
						}
						ErrRaise(new StepperBoardFailedSynchException("NCStepper.IdleWait", "Failed idle synch with board -- expected 'I*', 'G*' or 'A*', saw " + strReturnCode));
					}
				}
			}
	
			/// <summary>
			/// Waits until an NCStepper board is idle
			/// </summary>
			/// <remarks>
			/// This method instructs the board to wait until it is "idle", where it
			/// is ready to accept more commands.  It may throw an error and
			/// kill the ongoing program if a fault occurs while waiting.
			/// </remarks>
			/// <exception cref="StepperBoardUnexpectedlyPausedException">Thrown if the board reports 
			/// that it is in a paused state at a time when "WaitForFullyStopped" would ordinarily be expected.</exception>
			public void IdleWaitForFullyStopped()
			{
				int l;
				// Each pass uses the default wait from IdleWait(0), so this keeps polling through
				// goto and queue-space results until the board reports done.
				while((l = IdleWait(0)) != NC_IDLE_DONE)
				{
					// A pause result is raised as an error instead of being polled again.
					if(l == NC_IDLE_WAITING_ON_PAUSE)
						ErrRaise(new StepperBoardUnexpectedlyPausedException("NCStepper.IdleWaitForFullyStopped",
						  "The board has reported that it is in a 'pause' state when a normal wait for fully stopped is being requested."));
				}
			}
	
			/// <exclude/>
			public void MayWaitForFullyStopped()
			{
				// This runs after every motion command and does nothing when auto-wait is off.
				if(fAutoWaitOnMotionComplete)
					IdleWaitForFullyStopped();
			}
	
			/// <summary>
			/// Returns the current X coordinate stored in the board
			/// </summary>
			/// <remarks>
			/// This returns the current X coordinate that the board firmware is using.
			/// This may not be exactly the same as the target location -- depending on
			/// if motion has completed or not.
			/// It also may be different from X,Y coordinates you have supplied the
			/// board since the firmware does *not* track in "real" units.  Instead,
			/// whatever was provided in your program to the firmware was used as a "best guess"
			/// of what the current X and Y location ought to be -- even if the board could not
			/// actually go to that location or some steps were missed.
			/// </remarks>
			public int ReportCurrentX()
			{
				// The ids -1 to -4 select current X, current Y, target X and target Y. Keep them
				// matched to these four methods.
				return ReportNumericSingleValue(-1);
			}
	
			/// <summary>
			/// Returns the current Y coordinate stored in the board
			/// </summary>
			/// <remarks>
			/// This returns the current Y coordinate that the board firmware is using.
			/// This may not be exactly the same as the target location -- depending on
			/// if motion has completed or not.
			/// It also may be different from X,Y coordinates you have supplied the
			/// board since the firmware does *not* track in "real" units.  Instead,
			/// whatever was provided in your program to the firmware was used as a "best guess"
			/// of what the current X and Y location ought to be -- even if the board could not
			/// actually go to that location or some steps were missed.
			/// </remarks>
			public int ReportCurrentY()
			{
				return ReportNumericSingleValue(-2);
			}
			
			/// <summary>
			/// Retrieves the most recently inserted latched input data
			/// </summary>
			/// <remarks>
			/// This function will retrieve the most recently inserted latched input data
			/// as a hex integer and return it.  It will also *erase* the data on the
			/// board so you can only ask for it once.  Typically this is useful in the
			/// case where you want to wait for "some event" and the board is able to reliably
			/// latch the necessary data -- and you can compute and wait for a likely time for
			/// the latch to be tripped, so you can do other things while waiting.
			/// </remarks>
			public int ReportLatchedData()
			{
				// This reads through ReportNumericResponse, not the override below, so no
				// WaitOrTrap is done first. The board clears the latch when it is read.
				return ReportNumericResponse("L");
			}
			
			
			/// <exclude/>
			public override int ReportNumericSingleValue(int lidWhich)
			{
				// Every single-value report first waits or traps, so with auto-wait on the
				// position is read after motion completes.
				WaitOrTrap("NCStepper.ReportNumericSingleValue");
				return base.ReportNumericSingleValue(lidWhich);
			}
	
			/// <summary>
			/// Returns the current target X coordinate stored in the board
			/// </summary>
			/// <remarks>
			/// This returns the X coordinate that the board firmware is using as the target
			/// for the X axis.  The physical device may not have gotten there, but it was
			/// (most recently) told to do so.
			/// It also may be different from X,Y coordinates you have supplied the
			/// board since the firmware does *not* track in "real" units.  Instead,
			/// whatever was provided in your program to the firmware was used as a "best guess"
			/// of what the current X and Y location ought to be -- even if the board could not
			/// actually go to that location or some steps were missed.
			/// </remarks>
			public int ReportTargetX()
			{
				return ReportNumericSingleValue(-3);
			}
	
			/// <summary>
			/// Returns the current target Y coordinate stored in the board
			/// </summary>
			/// <remarks>
			/// This returns the Y coordinate that the board firmware is using as the target
			/// for the Y axis.  The physical device may not have gotten there, but it was
			/// (most recently) told to do so.
			/// It also may be different from X,Y coordinates you have supplied the
			/// board since the firmware does *not* track in "real" units.  Instead,
			/// whatever was provided in your program to the firmware was used as a "best guess"
			/// of what the current X and Y location ought to be -- even if the board could not
			/// actually go to that location or some steps were missed.
			/// </remarks>
			public int ReportTargetY()
			{
				return ReportNumericSingleValue(-4);
			}
			
			
			/// <summary>
			/// Resets a NCStepper board that might be hung after a crash
			/// </summary>
			/// <remarks>
			/// This method flushes the stepper route and resets state in the player for this board.
			/// </remarks>
			/// <param name="sMicrostepSize">The microstep size (1, 2, 4, 8 or 16) to initialize the board to.</param>
			public void ResetBoard(int sMicrostepSize)
			{
				// There is no WaitOrTrap here: a hung board is selected and its route flushed
				// without being polled first.
				SelectThisBoard();
				hStepperIO.FlushRoute();
				// Verbose responses are switched on locally before the reset, whatever
				// SetVerboseMode last stored.
				VerboseResponse = true;
				SendValueAndCmd(sMicrostepSize, "!");
				CheckCopyright();
			}
	
			/// <summary>
			/// Set the DAC values which set the winding currents when the motors are idle
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are idle.  The
			/// actual drive currents increment/decrement up to this value during motion.
			/// </remarks>
			public void SetCurrentWhenMotorIdle(int sCurrent)
			{
				WaitOrTrap("NCStepper.SetCurrentWhenMotorIdle");
				SendValueAndCmd(sCurrent, "W");
			}
	
			/// <summary>
			/// Set the DAC values which set the winding currents when the motors are in motion
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are moving.  The
			/// actual drive currents increment/decrement up to this value during idle time.
			/// </remarks>
			public void SetCurrentWhenMotorInMotion(int sCurrent)
			{
				WaitOrTrap("NCStepper.SetCurrentWhenMotorInMotion");
				SendValueAndCmd(sCurrent, "H");
			}
	
			/// <summary>
			/// Sets the current (assumed) XY coordinates in the firmware
			/// </summary>
			/// <remarks>
			/// This method is most useful when first setting up coordinates, because
			/// there is rarely a mechanical way to position a pair of motors to the
			/// same "zero location", but you quickly need to insure that the client drawings
			/// and the board coordinates are in the same system.
			/// 
			/// This method will set the "current" location on the board
			/// and then move it to be in the desired location, thus effectively
			/// "calibrating" it.  Since the client side of this system has no real
			/// unit awareness, it is necessary to update the two to be synchorinous,
			/// however initially so there are no variances.
			/// </remarks>
			public void SetCurrentXYCoordinates(int lX, int lY)
			{
				WaitOrTrap("NCStepper.SetCurrentXYCoordinates");
				// The prefix follows the cached address mode, which only SetXYAddressMode and the
				// constructors change.
				if(fXYUpdateModeIsAbsolute)
					SendCmd("2=");
				else
					SendCmd("3=");
				// GoToLocation then sends the target, and with auto-wait on it waits for the move
				// to finish.
				GoToLocation(lX, lY);
			}
	
			/// <summary>
			/// Sets the ramp rates sent to the board
			/// </summary>
			/// <remarks>
			/// Not all boards support variable ramp rates. These ramp rates specify how long a ramp up
			/// or ramp down process is to take. Ramp processes cause the motor to speed up or slow down
			/// and are used primarily to avoid moving too fast or "bumping into" a stop.
			/// </remarks>
			public void SetRampRate(int lRampRate)
			{
				WaitOrTrap("NCStepper.SetRampRate");
				SendValueAndCmd(lRampRate, "P");
			}
	
			/// <summary>
			/// Sets the run rate sent to the board
			/// </summary>
			/// <remarks>
			/// This is the fastest rate at which the board will drive its motors.
			/// The default is the maximum rate for a given motor.
			/// </remarks>
			public void SetRunRate(int lRunRate)
			{
				WaitOrTrap("NCStepper.SetRunRate");
				SendValueAndCmd(lRunRate, "R");
			}
	
			/// <summary>
			/// Sets the stop OK rate to the board
			/// </summary>
			/// <remarks>
			/// The default is zero.  The stop OK rate prevents motors from being reversed "fast"
			/// and from being stopped "fast".  This is to prevent momentum from messing up the
			/// settling properties of mechanical motor drive systems.
			/// </remarks>
			public void SetStopOKRate(int lStopOKRate)
			{
				WaitOrTrap("NCStepper.SetStopOKRate");
				SendValueAndCmd(lStopOKRate, "K");
			}
	
			/// <summary>
			/// Sets verbose response reporting mode
			/// </summary>
			/// <remarks>
			/// Only the lowest order bit is defined at this time.  If set to "1" the board
			/// firmware will echo the parameters associated with a motion request when it is
			/// actually put in the motion queue, in addition to the normal response.
			/// The default (so it can talk to other similar boards) is turned off (just a "done" response).
			/// 
			/// For a full description of how this setting works, see the user guide for the
			/// firmware itself.
			/// </remarks>
			public void SetVerboseMode(int sVerboseMode)
			{
				WaitOrTrap("NCStepper.SetVerboseMode");
				int r = SendValueAndCmd(sVerboseMode, "V");
				// The local VerboseResponse flag changes only when the board accepted the command,
				// and only bit 0 is looked at. For example, 3 turns it on and 2 turns it off.
				if(r == 0)
				{
					if((sVerboseMode & 1) != 0)
						VerboseResponse = true;
					else
						VerboseResponse = false;
				}
			}
	
			/// <summary>
			/// Sets the update mode for the motors.
			/// </summary>
			/// <remarks>
			/// There are two bits of update mode (in the LSB) that are defined at this time:
			///   Bit 0:  Winding 1 difference energize - (If set, then when a new coil must be selected
			///            for a given winding, the "other" winding for that motor drive coordinate set
			///            is de-energized)
			///   Bit 1:  Winding 2 difference energize - (If set, then when a new coil must be selected
			///            for a given winding, the "other" winding for that motor drive coordinate set
			///            is de-energized)
			/// </remarks>
			public void SetWindingUpdateMode(int lUpdateMode)
			{
				WaitOrTrap("NCStepper.SetWindingUpdateMode");

				SendValueAndCmd(lUpdateMode, "O");
			}
	
			/// <summary>
			/// Sets the target address for a motion without actually starting the motors
			/// </summary>
			/// <remarks>
			/// This method only inserts the address into memory, and does not actually
			/// command motion.
			/// </remarks>
			public void SetXY(int lX, int lY)
			{
				WaitOrTrap("NCStepper.SetXY");
				// X is sent before Y. Both are only staged; no motion command is sent.
				SendValueAndCmd(lX, "X");
				SendValueAndCmd(lY, "Y");
			}
	
			/// <summary>
			/// Sets the address mode of the X and Y amounts provided in subsequent commands.
			/// </summary>
			/// <remarks>
			/// XY motion update address mode can be set to absolute (fXYIsAbsolute = 1)
			/// or relative (fXYIsAbsolute = 0) for motion requests.  This effects motion
			/// requests made using the "X" and "Y" commands, but does not effect motion/position
			/// requests that use the W, X, Y, Z (cartesian coordinate system) commands.
			/// It also does not affect SetXY, since "stuffing" data is not effected by the
			/// address mode.
			/// 
			/// The default is absolute coordinates for any X and Y commands passed to the firmware.
			/// </remarks>
			public void SetXYAddressMode(bool fXYIsAbsolute)
			{
				WaitOrTrap("NCStepper.SetXYAddressMode");
				// '0=' selects absolute addressing and '1=' selects relative.
				if(fXYIsAbsolute)
					SendCmd("0=");
				else
					SendCmd("1=");
				// The cached mode is updated whatever the send returned. SetCurrentXYCoordinates
				// picks its prefix from this value.
				fXYUpdateModeIsAbsolute = fXYIsAbsolute;
			}
	
			/// <summary>
			/// Stops the motors currently attached to an NCStepper board
			/// </summary>
			/// <remarks>
			/// This method stops pulsing the signal lines to the stepper motors.  The
			/// motors could continue to move if they are of a "self sustaining" design
			/// (uncommon but possible), or if "signal stretching" (filters, triggers)
			/// are present on the lines to or from the motors.
			/// 
			/// Specifying the fWaitForStopped flag will wait after this call to ensure
			/// that the NCStepper board has completed stopping the motors.
			/// </remarks>
			public void StopMotors(bool fWaitForStopped)
			{
				// The stop is sent at once, with no WaitOrTrap first. With auto-wait on, waiting
				// first would hold the stop back until motion had finished.
				SendCmd("Z");
				if(fWaitForStopped)
					IdleWaitForFullyStopped();
			}
	
			/// <summary>
			/// Allows the NCStepper function calls to wait for motion.
			/// </summary>
			/// <remarks>
			/// This routine is used internally by the NCStepper class calls
			/// to detect if it needs to wait for motion to complete
			/// prior to executing.  This calls the IdleWait routine when
			/// auto-waiting is disabled, just so that it can be sure of
			/// enough space in the queue to execute the subsequent command.
			/// </remarks>
			protected void WaitOrTrap(string strWhereFrom)
			{
				// With auto-wait on, every guarded call waits for a full stop. With it off, a
				// single IdleWait pass must report done or waiting on a goto.
				if(fAutoWaitOnMotionComplete)
					IdleWaitForFullyStopped();
				else
				{
					int r = IdleWait(0);
					switch(r)
					{
					case NC_IDLE_DONE:
					case NC_IDLE_WAITING_ON_GOTO:
						// this is as good as we can ever get...
						break;
					// Waiting on queue space, or any other value an override returns, is treated
					// as a timeout.
					default:
						ErrRaise(new StepperBoardCommandTimeoutException("NCStepper.WaitOrTrap", "Timed out on pre-testing for NCStepper ready for call from " + strWhereFrom));
						break;
					}
				}
			}
		}

		/// <exclude/>
		public class _TwoAxisCurrentBasedNC: LORROREL.StepperBoard.NCStepper
		{
			/// <exclude/>
			protected internal bool fSingleCurrentOnly;
			/// <exclude/>
			protected int sCurrentOff;
			/// <exclude/>
			protected int sCurrentMax;
			/// <exclude/>
			protected double zScaleCurrent;
		
			/// <exclude/>
			protected _TwoAxisCurrentBasedNC(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
				fSingleCurrentOnly = false; // assume true dual current until we determine different on the next copyright check
			}
		
			/// <exclude/>
			public int CalculateDacFromMotorCurrent(double zCurrent)
			{
				// Zero or negative current returns the off code. On UCNCStepper that code is 255,
				// above sCurrentMax, so off is not the low end of the scale.
				if(zCurrent <= 0)
					return sCurrentOff;
				zCurrent *= zScaleCurrent;
				if(zCurrent > sCurrentMax)
					return sCurrentMax;
				// A small positive current is raised to 1 so it never lands on an off code of 0.
				if(zCurrent < 1)
					return 1;
				// The value is truncated. For BC2D15NCStepper the scale is 170: 0.75 A gives
				// 127.5, which becomes 127; 2 A gives 340, which is clamped to 255; 0.001 A gives
				// 0.17, which becomes 1.
				return (int)zCurrent;
			}
		
			/// <summary>
			/// Sets the DAC values which set the winding currents when the motors are idle. If two different currents are specified,
			/// the X axis is assumed to have the high current.
			/// </summary>
			/// <remarks>
			/// These settings apply to the winding currents when the motors are idle. The actual drive currents
			/// increment/decrement up to this value during motion.
			/// 
			/// Not all NCStepper boards allow two different current settings, so sometimes only zXCurrent is
			/// honored, even if two current values are specified.
			/// </remarks>
			public void SetCurrentWhenMotorIdle(double zXCurrent, double zYCurrent)
			{
				// Each call through the int overload below runs WaitOrTrap again.
				WaitOrTrap("_TwoAxisCurrentBasedNC.SetCurrentWhenMotorIdle");
				int sXCurrent = CalculateDacFromMotorCurrent(zXCurrent);
				int sYCurrent = CalculateDacFromMotorCurrent(zYCurrent);
				// On single-current boards, or when both currents scale to the same code, only the
				// X value is sent and zYCurrent has no effect.
				if(fSingleCurrentOnly || sXCurrent == sYCurrent)
					SetCurrentWhenMotorIdle(sXCurrent);
				else
				{
					// X is tagged with 512 (bit 9) and Y with 256 (bit 8). Codes up to 255 fit in
					// bits 0-7, so a tag never overlaps the value.
					SetCurrentWhenMotorIdle(sXCurrent | 512);
					SetCurrentWhenMotorIdle(sYCurrent | 256);
				}
			}
		
			/// <summary>
			/// Current settings that are used when the motors are in motion. If two different currents are specified,
			/// the X axis is assumed to have the high current.
			/// </summary>
			/// <remarks>
			/// These settings apply to the winding currents when the motors are moving.
			/// The actual drive currents increment/decrement up to this value during idle time.
			/// Not all NCStepper boards allow two different current settings, so sometimes only zXCurrent is
			/// honored, even if two current values are specified.
			/// </remarks>
			public void SetCurrentWhenMotorInMotion(double zXCurrent, double zYCurrent)
			{
				WaitOrTrap("_TwoAxisCurrentBasedNC.SetCurrentWhenMotorInMotion");
				int sXCurrent = CalculateDacFromMotorCurrent(zXCurrent);
				int sYCurrent = CalculateDacFromMotorCurrent(zYCurrent);
				// This uses the same packing as the idle setter: a single value when possible,
				// otherwise X with 512 and Y with 256.
				if(fSingleCurrentOnly || sXCurrent == sYCurrent)
					SetCurrentWhenMotorInMotion(sXCurrent);
				else
				{
					SetCurrentWhenMotorInMotion(sXCurrent | 512);
					SetCurrentWhenMotorInMotion(sYCurrent | 256);
				}
			}
		}
		
		/// <exclude/>
		public class BC2D15NCStepper: LORROREL.StepperBoard._TwoAxisCurrentBasedNC
		{
			/// <exclude/>
			protected BC2D15NCStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
				sCurrentOff = 0;
				sCurrentMax = 255;
				sMaxRate = 44801;
				// The scale is 255 / 1.5 = 170 codes per amp.
				zScaleCurrent = sCurrentMax /1.5; // 1.5 amps is our max winding drive current
				// This is set after the base constructor has set it false. CheckCopyright later
				// overwrites it from WhichCopyright().
				fSingleCurrentOnly = true;
			}
	
			/// <exclude/>
			public BC2D15NCStepper(string strRoute):
				base(strRoute, "AGKPR", "BC2DNCE BC2DNC")
			{
				sCurrentOff = 0;
				sCurrentMax = 255;
				sMaxRate = 44801;
				zScaleCurrent = sCurrentMax /1.5; // 1.5 amps is our max winding drive current
				fSingleCurrentOnly = true;
			}
	
			/// <exclude/>
			public BC2D15NCStepper():
				base(String.Empty, "AGKPR", "BC2DNCE BC2DNC")
			{
				sCurrentOff = 0;
				sCurrentMax = 255;
				sMaxRate = 44801;
				zScaleCurrent = sCurrentMax /1.5; // 1.5 amps is our max winding drive current
				fSingleCurrentOnly = true;
			}
	
			/// <summary>
			/// Figure out characteristics firmware may have
			/// </summary>
			/// <remarks>
			/// Once firmware copyright has been verified, this method can be used to determine
			/// if it has characteristics different than the usual.
			/// </remarks>
			public override void CheckCopyright()
			{
				base.CheckCopyright();
				int idCopyright = WhichCopyright();
				if(idCopyright == 1)
					fSingleCurrentOnly = true;
				else
					fSingleCurrentOnly = false;
			}
	
			
			/// <summary>
			/// Allows the clients to know what sort of port protection is active.
			/// </summary>
			/// <remarks>
			/// When the SetIO6and7 method is called, the ports are actually enabled by writing
			/// a value from Port C.  When one must turn off the protection for a product application,
			/// the result this returns can be used to know if it is okay to do so.
			/// </remarks>
			public bool EnablePortCIO
			{
				get
				{
					// This is the same flag that gates SetIO6And7 and selects the single-value
					// current path.
					return fSingleCurrentOnly;
				}
			}
	
			/// <summary>
			/// Retrieves the current direction (input or output) and value of data for I/O 6 and 7
			/// </summary>
			/// <remarks>
			/// When the board is setup for a default or OEM BC driver, you can use these pins
			/// in any arbitrary manner. These registers are not protected.
			/// 
			/// This command cannot be accessed for the STD version of the BC2D NCStepper router, since
			/// those control lines are being used as motor current select lines.
			/// </remarks>
			public int ReportIO6And7()
			{
				// Bits 6 and 7 of register C become bits 0 and 1. For example, 0xC0 gives 3 and
				// 0x80 gives 2.
				int r = ReportRegisterC() >> 6;
				r &= 3;
				return r;
			}
	
			/// <summary>
			/// Controls the I/O ports attached to two bits of the register B.
			/// 
			/// Allows writing arbitrary data to a board output.  These values
			/// must be port value integers, since Port C can also control motor current
			/// while in motion.
			/// </summary>
			/// <remarks>
			/// We name these ports this way because they are the "Port C" ports on the board,
			/// and these are the I/O lines they are controlled by.
			/// 
			/// Bit 7 is I/O 7 and bit 6 is I/O 6.  A bit that is a "1" means that a pin is to be
			/// configured for input when the SetIO6and7 function is enabled, while a bit that is
			/// set to a "0" means output mode.  Once these lines are set to a mode,
			/// any values for these pins is the "currently latched" value until the host
			/// sends a new value and/or toggles the mode.
			/// 
			/// Especially while running a BC NC Stepper board in a setup, generally these
			/// lines are used to control motor currents.  However, as a feature the pins can theoretically
			/// be used as general purpose I/O for other host control functions.
			/// </remarks>
			public void SetIO6And7(int fsNewBits)
			{
				WaitOrTrap("BC2D15NCStepper.SetIO6And7");
				// Only single-current firmware takes this command; on dual-current firmware the
				// call is raised as unimplemented.
				if(fSingleCurrentOnly)
				{
					// Only the two low bits are kept, and they are moved to bits 6 and 7. For
					// example, 2 is sent as 0x80 and 7 as 0xC0.
					fsNewBits &= 3;
					fsNewBits <<= 6;
					SendValueAndCmd(fsNewBits, "E");
				}
				else
					ErrRaise(new StepperBoardUnimplementedFeature("BC2D15NCStepper.SetIO6And7", "The firmware on the board does not support the 'SetIO6And7' function"));
			}
		}

		/// <exclude/>
		public class SD4DFifoNCStepper: LORROREL.StepperBoard.SD4DNCRouter
		{
			/// <exclude/>
			public SD4DFifoNCStepper(string strReqRoute):
				base(strReqRoute, "AGKPRWXYZ", "SD4DFifoNCStepper")
			{
			}
	
			/// <exclude/>
			public SD4DFifoNCStepper():
				base(String.Empty, "AGKPRWXYZ", "SD4DFifoNCStepper")
			{
			}
	
			/// <exclude/>
			protected SD4DFifoNCStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
			}
		}
		
		/// <exclude/>
		public class UCNCStepper: LORROREL.StepperBoard._TwoAxisCurrentBasedNC
		{
			/// <exclude/>
			public const int UC_BOARD_UNKNOWN = 0;
			
			/// <exclude/>
			public const int UC_BOARD_UCC3005 = 1;
			
			/// <exclude/>
			public const int UC_BOARD_UCC3015 = 2;
	
			/// <exclude/>
			public const int UC_BOARD_UCC3030 = 3;
	
			/// <exclude/>
			protected int idUCCBoardType;
	
			/// <exclude/>
			protected UCNCStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
				// The off code of 255 is above the maximum of 115. A scale of 1 means currents are
				// taken as raw DAC codes until UCCBoardType is set.
				sCurrentOff = 255;
				sCurrentMax = 115;
				sMaxRate = 41667;
				zScaleCurrent = 1;
			}
	
			/// <exclude/>
			public UCNCStepper(string strRoute):
				base(strRoute, "AGKPR", "UCNCStepper")
			{
				sCurrentOff = 255;
				sCurrentMax = 115;
				sMaxRate = 41667;
				zScaleCurrent = 1;
			}
	
			/// <exclude/>
			public UCNCStepper():
				base(String.Empty, "AGKPR", "UCNCStepper")
			{
				sCurrentOff = 255;
				sCurrentMax = 115;
				sMaxRate = 41667;
				zScaleCurrent = 1;
			}
		
			/// <summary>
			/// Gets or sets the UCC board type, which determines how motor currents are scaled.
			/// Unknown values reset the type to UC_BOARD_UNKNOWN.
			/// </summary>
			public int UCCBoardType
			{
				get
				{
					return idUCCBoardType;
				}
				
				set
				{
					// The value is stored before it is checked, and an unknown value is then
					// replaced by UC_BOARD_UNKNOWN.
					idUCCBoardType = value;
					switch(idUCCBoardType)
					{
					case UC_BOARD_UCC3005:
						// 115 / 0.5 = 230 codes per amp, so 0.25 A gives 57.
						zScaleCurrent = sCurrentMax / .5; // max is .5 amps
						break;
					case UC_BOARD_UCC3015:
						// 115 / 1.5 is about 76.7 codes per amp, so 1.0 A gives 76.
						zScaleCurrent = sCurrentMax / 1.5; // max is 1.5 amps
						break;
					case UC_BOARD_UCC3030:
						// 115 / 3.0 is about 38.3 codes per amp. 3.0 A gives 115, and 4 A is
						// clamped to 115.
						zScaleCurrent = sCurrentMax / 3.0; // max is 3.0 amps
						break;
					default:
						idUCCBoardType = UC_BOARD_UNKNOWN;
						// This goes back to raw codes: 50 gives 50, and 0.5 is raised to 1.
						zScaleCurrent = 1;
						break;
					}
				}
			}
		}
	}
}
