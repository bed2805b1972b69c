namespace LORROREL
{
	namespace StepperBoard
	{
		/// <exclude/>
		public class _FourAxisCurrentBasedNC: _FourAxisBoardNC
		{
			/// <exclude/>
			protected int sCurrentOff;
			
			/// <exclude/>
			protected int sCurrentMax;

			/// <exclude/>
			protected double zScaleCurrent;
		
			/// <exclude/>
			protected _FourAxisCurrentBasedNC(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
			}
		
			/// <exclude/>
			public int CalculateDacFromMotorCurrent(double zCurrent)
			{
				// This is the same mapping as the two-axis class. zScaleCurrent stays 0 unless a
				// subclass sets it, and then every positive current maps to 1.
				if(zCurrent <= 0)
					return sCurrentOff;
				zCurrent *= zScaleCurrent;
				if(zCurrent > sCurrentMax)
					return sCurrentMax;
				// Raising the value to 1 keeps a small positive current off the sCurrentOff code
				// when that code is 0.
				if(zCurrent < 1)
					return 1;
				return (int)zCurrent;
			}
		
			/// <summary>
			/// Sets the DAC values which set the winding currents when the motors are idle.
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are idle.  The
			/// actual drive currents increment/decrement up to this value during motion.
			/// This method accepts a double precision value that contains the motor current in amps.
			/// </remarks>
			public void SetCurrentWhenMotorIdle(double zCurrent)
			{
				// The idle current uses 'N' here, and no WaitOrTrap call is made before it is
				// sent.
				SendValueAndCmd(CalculateDacFromMotorCurrent(zCurrent), "N");
			}

			/// <summary>
			/// Sets the DAC values which set the winding currents when the motors are idle.
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are idle.  The
			/// actual drive currents increment/decrement up to this value during motion.
			/// This method accepts a single string-specified motor (for example "V") to modify,
			/// and the second parameter is a double precision value that contains the motor current in amps.
			/// </remarks>
			public void SetCurrentWhenMotorIdle(string strMotor, double zCurrent)
			{
				// The selection comes first and applies to the 'N' value sent next.
				SelectMotor(strMotor);
				SetCurrentWhenMotorIdle(zCurrent);
			}

			/// <summary>
			/// Sets the DAC values which set the winding currents when the motors are idle.
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are idle.  The
			/// actual drive currents increment/decrement up to this value during motion.
			/// This method accepts a single bitset-specified motor (for example iasPR_MOTOR_V) to modify,
			/// and the second parameter is a double precision value that contains the motor current in amps.
			/// </remarks>
			public void SetCurrentWhenMotorIdle(int fsMotor, double zCurrent)
			{
				SelectMotor(fsMotor);
				SetCurrentWhenMotorIdle(zCurrent);
			}

			/// <summary>
			/// Sets the DAC values which set the winding currents when the motors are in motion.
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are moving.  The
			/// actual drive currents increment/decrement up to this value during idle.
			/// This method accepts a double precision value that contains the motor current in amps.
			/// </remarks>
			public void SetCurrentWhenMotorInMotion(double zCurrent)
			{
				// The in-motion current uses 'H', with the same clamping as the idle setter.
				SendValueAndCmd(CalculateDacFromMotorCurrent(zCurrent), "H");
			}

			/// <summary>
			/// Sets the DAC values which set the winding currents when the motors are in motion.
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are moving.  The
			/// actual drive currents increment/decrement up to this value during idle.
			/// This method accepts a single string-specified motor (for example "V") to modify,
			/// and the second parameter is a double precision value that contains the motor current in amps.
			/// </remarks>
			public void SetCurrentWhenMotorInMotion(string strMotor, double zCurrent)
			{
				// The selection comes first and applies to the 'H' value sent next.
				SelectMotor(strMotor);
				SetCurrentWhenMotorInMotion(zCurrent);
			}

			/// <summary>
			/// Sets the DAC values which set the winding currents when the motors are in motion.
			/// </summary>
			/// <remarks>
			/// These endpoints  apply to the winding currents when the motors are moving.  The
			/// actual drive currents increment/decrement up to this value during idle.
			/// This method accepts a single bitset-specified motor (for example iasPR_MOTOR_V) to modify,
			/// and the second parameter is a double precision value that contains the motor current in amps.
			/// </remarks>
			public void SetCurrentWhenMotorInMotion(int fsMotor, double zCurrent)
			{
				SelectMotor(fsMotor);
				SetCurrentWhenMotorInMotion(zCurrent);
			}
		}
	}
}
