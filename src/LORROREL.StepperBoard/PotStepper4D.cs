using System;

namespace LORROREL
{
	namespace StepperBoard
	{
		/// <exclude/>
		public class PotStepper4D: LORROREL.StepperBoard._FourAxisBoardNonNC
		{
			/// <exclude/>
			public PotStepper4D(string strReqRoute):
				base(strReqRoute, "I", "PotStepper4D")
			{
				// This is the pulse rate MaxRate reports. 'I' is passed as the long-wait command
				// list.
				sMaxRate = 38422;
			}
	
			/// <exclude/>
			public PotStepper4D():
				base(String.Empty, "I", "PotStepper4D")
			{
				sMaxRate = 38422;
			}
	
			/// <exclude/>
			protected PotStepper4D(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
				sMaxRate = 38422;
			}
		
			/// <summary>
			/// Sets the continuous estimated power move rate. This method accepts strings that specify motors.
			///</summary>
			/// <remarks>
			/// Boards using software calculated power when drives are in motion can use this rate to
			/// prevent actual changes in power except when the move is at or above the rate. This mode
			/// is disabled by default on affected boards, and by providing a specific rate to this
			/// it is enabled.
			/// </remarks>
			public void SetAutoFullPowerRate(string strMotors, int lRate)
			{
				// SelectMotor comes first because the single-argument SetAutoFullPowerRate acts on
				// whichever motors are selected.
				SelectMotor(strMotors);
 				SetAutoFullPowerRate(lRate);
			}

			/// <summary>
			/// Sets the continuous estimated power move rate. This method accepts bitsets that specify motors.
			///</summary>
			/// <remarks>
			/// Boards using software calculated power when drives are in motion can use this rate to
			/// prevent actual changes in power except when the move is at or above the rate. This mode
			/// is disabled by default on affected boards, and by providing a specific rate to this
			/// it is enabled.
			/// </remarks>
			public void SetAutoFullPowerRate(int fsMotors, int lRate)
			{
				// SelectMotor comes first because the single-argument SetAutoFullPowerRate acts on
				// whichever motors are selected.
				SelectMotor(fsMotors);
 				SetAutoFullPowerRate(lRate);
			}
		
			/// <summary>
			/// Handles setting of idle winding power modes. You should generally not use this routine.
			/// </summary>
			protected void SetIdleWindingsMode(int sWindings, int sMode)
			{
				// Windings go in bits 4-7 and the mode in bits 0-3. Windings above 15 are masked
				// off, but sMode is added, not masked, so it must stay within 0-15. For example,
				// windings 5 and mode 0x0b give 0x50 + 0x0b = 0x5B.
				sWindings = ((sWindings & 15) << 4) + sMode;
				SendValueAndCmd(sWindings, "W");
			}
		
			/// <summary>
			/// Handles setting of idle winding power modes, for string motor designations. You should generally not use this routine.
			/// </summary>
			protected void SetIdleWindingsMode(string strWhichMotor, int sWindings, int sMode)
			{
				// The motor selection is sent before the 'W' value and applies to it.
				SelectMotor(strWhichMotor);
				SetIdleWindingsMode(sWindings, sMode);
			}
		
			/// <summary>
			/// Handles setting of idle winding power modes for bitset motor designations. You should generally not use this routine.
			/// </summary>
			protected void SetIdleWindingsMode(int fsWhichMotor, int sWindings, int sMode)
			{
				// The motor selection is sent before the 'W' value and applies to it.
				SelectMotor(fsWhichMotor);
				SetIdleWindingsMode(sWindings, sMode);
			}
		
			/// <summary>
			/// Sets the idle winding mode to full power.
			/// </summary>
			/// <remarks>
			/// This method sets the windings to a mode where winding power is driven at
			/// the fullest setting available, when the motors are not moving. This method takes a motor specification as a string.
			/// </remarks>
			public void SetIdleWindingsHigh(string strWhichMotor, int sWindings)
			{
				// High uses mode 0x07, Low uses 0x0b, Invert uses 15 and SetIdleWindings uses 3.
				// Keep the string and bitset overloads on the same code.
				SetIdleWindingsMode(strWhichMotor, sWindings, 0x07);
			}
		
			/// <summary>
			/// Sets the idle winding mode to full power.
			/// </summary>
			/// <remarks>
			/// This method sets the windings to a mode where winding power is driven at
			/// the fullest setting available, when the motors are not moving. This method takes a motor
			/// specification as a bitset.
			/// </remarks>
			public void SetIdleWindingsHigh(int fsWhichMotor, int sWindings)
			{
				SetIdleWindingsMode(fsWhichMotor, sWindings, 0x07);
			}

			/// <summary>
			/// Sets the idle winding mode to reduced power.
			/// </summary>
			/// <remarks>
			/// This method sets the windings to a mode where winding power is driven at
			/// a reduced level, when the motors are not moving. This method takes a motor specification as a string.
			/// </remarks>
			public void SetIdleWindingsLow(string strWhichMotor, int sWindings)
			{
				SetIdleWindingsMode(strWhichMotor, sWindings, 0x0b);
			}
		
			/// <summary>
			/// Sets the idle winding mode to reduced power.
			/// </summary>
			/// <remarks>
			/// This method sets the windings to a mode where winding power is driven at
			/// a reduced level, when the motors are not moving. This method takes a motor
			/// specification as a bitset.
			/// </remarks>
			public void SetIdleWindingsLow(int fsWhichMotor, int sWindings)
			{
				SetIdleWindingsMode(fsWhichMotor, sWindings, 0x0b);
			}
		
			/// <summary>
			/// Sets the idle winding mode to full power, but inverts the windings.
			/// </summary>
			/// <remarks>
			/// This method sets the windings to a mode where winding power is driven at
			/// the fullest setting available, when the motors are not moving, and
			/// with the winding directions inverted. This method takes a motor specification as a string.
			/// </remarks>
			public void SetIdleWindingsInvert(string strWhichMotor, int sWindings)
			{
				SetIdleWindingsMode(strWhichMotor, sWindings, 15);
			}
		
			/// <summary>
			/// Sets the idle winding mode to full power, but inverts the windings.
			/// </summary>
			/// <remarks>
			/// This method sets the windings to a mode where winding power is driven at
			/// the fullest setting available, when the motors are not moving, and
			/// with the winding directions inverted. This method takes a motor
			/// specification as a bitset.
			/// </remarks>
			public void SetIdleWindingsInvert(int fsWhichMotor, int sWindings)
			{
				SetIdleWindingsMode(fsWhichMotor, sWindings, 15);
			}
		
			/// <summary>
			/// Sets the idle winding power for one or more motors
			/// </summary>
			/// <remarks>
			/// Sets the idle winding power level for one or more motors, when the motors are not in motion.
			/// This method accepts bitsets that specify motors. The target
			/// values are DAC values.
			/// </remarks>
			public void SetIdleWindings(int fsWhichMotor, int sWindings)
			{
				SetIdleWindingsMode(fsWhichMotor, sWindings, 3);
			}
		
			/// <summary>
			/// Sets the idle winding power for one or more motors
			/// </summary>
			/// <remarks>
			/// Sets the idle winding power level for one or more motors, when the motors are not in motion.
			/// This method accepts strings that specify motors. The target
			/// values are DAC values.
			/// </remarks>
			public void SetIdleWindings(string strWhichMotor, int sWindings)
			{
				SetIdleWindingsMode(strWhichMotor, sWindings, 3);
			}
		
			/// <summary>
			/// Sets the backlash range for the target motor
			/// </summary>
			/// <remarks>
			/// Backlash is a mechanical amount of translations that does not affect the motor.
			/// This command allows the user to estimate backlash, and the board will not
			/// notice the difference between high and low backlash until after a target
			/// position offset starting above/below the backlash threshold has been crossed.
			/// After this, when a target is set that is above (or below) the backlash threshold and
			/// below the previous position at the close of the estimated position calculations,
			/// the motor position will remain at the minimum or maximum non-backlashed point.
			/// Position timeouts are not affected by this command.  Backlash notation is optimized
			/// when Backlash is discarded during idle by setting it to zero.
			/// This method takes a motor specification as a string.
			/// </remarks>
			public void SetMotorBacklash(string strWhichMotor, int lBacklash)
			{
				// The motor specification travels with the value in one call rather than through
				// SelectMotor.
				SendValueAndCmd(strWhichMotor, lBacklash, "F");
			}
		
			/// <summary>
			/// Sets the backlash range for the target motor
			/// </summary>
			/// <remarks>
			/// Backlash is a mechanical amount of movement that does not affect the motor.
			/// This command allows the user to estimate backlash, and the board will not
			/// notice the difference between high and low backlash until after a target
			/// position offset starting above/below the backlash threshold has been crossed.
			/// After this, when a target is set that is above (or below) the backlash threshold and
			/// below the previous position at the close of the estimated position calculations,
			/// the motor position will remain at the minimum or maximum non-backlashed point.
			/// Position timeouts are not affected by this command.  Backlash notation is optimized
			/// when Backlash is discarded during idle by setting it to zero.
			/// This method takes a motor specification as a bitset.
			/// </remarks>
			public void SetMotorBacklash(int fsWhichMotor, int lBacklash)
			{
				// The motor specification travels with the value in one call rather than through
				// SelectMotor.
				SendValueAndCmd(fsWhichMotor, lBacklash, "F");
			}
		}
	}
}
