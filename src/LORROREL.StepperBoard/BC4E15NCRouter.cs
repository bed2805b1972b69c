using System;

namespace LORROREL
{
	namespace StepperBoard
	{
		/// <exclude/>
		public class BC4E15NCRouter: LORROREL.StepperBoard._FourAxisCurrentBasedNC
		{
			/// <exclude/>
			protected int idBCFirmwareType;
	
			/// <exclude/>
			public BC4E15NCRouter(string strReqRoute):
				base(strReqRoute, "I", "BC4D15NCRouter BC4E15NCRouter")
			{
				PrivInit();
			}
	
			/// <exclude/>
			public BC4E15NCRouter():
				base(String.Empty, "I", "BC4D15NCRouter BC4E15NCRouter")
			{
				PrivInit();
			}
	
			/// <exclude/>
			protected BC4E15NCRouter(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames):
				base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
			{
				PrivInit();
			}
			
			/// <exclude/>
			private void PrivInit()
			{
				sCurrentOff = 0;
				sCurrentMax = 255;
				sMaxRate = 32000;
				zScaleCurrent = 170;
				// Stays 0 until CheckCopyright runs. Until then, BoardType returns 0 and
				// ReportIOPorts uses the register A layout.
				idBCFirmwareType = 0;
			}
		
			/// <summary>
			/// Reports back the actual Board Type the class was initialized with.
			/// </summary>
			/// <remarks>
			/// The value returned can be tested against the constants published for this
			/// class to see if what the class thinks is happening (via the Route) -actually-
			/// matches what test routines may have discovered by pinging the board.
			/// </remarks>
			public int BoardType
			{
				get
				{
					return idBCFirmwareType;
				}
			}
		
			/// <summary>
			/// Automatically calls the parent CheckCopyright, but then also records which
			/// firmware copyright the board reported as the board type.
			/// </summary>
			public override void CheckCopyright()
			{
				base.CheckCopyright();
				// Stored after the base check. ReportIOPorts treats a value of 2 as the split
				// register D/E layout.
				idBCFirmwareType = WhichCopyright();
			}
		
			/// <summary>
			/// This is not supported by an NCRouter class.
			/// </summary>
			public void DrawArc(int lRadius, int lBeginAngleInDegroids, int cSteps, int cStepSize, int cStopSteps)
			{
				// All arguments are ignored; every call ends in ErrRaise.
				ErrRaise(new StepperBoardUnimplementedFeature("BC4E15NCRouter.DrawArc", "BC4E15NCRouter does not support the use of the cStopSteps parameter in DrawArc"));
			}
		
			/// <summary>
			/// Waits for a stepper board to become idle (completes all motion).
			/// </summary>
			/// <remarks>
			/// This method instructs the board to wait until it is "idle", where it
			/// is ready to accept more commands.  It may throw an error and
			/// kill the ongoing program if a fault occurs while waiting.
			/// </remarks>
			public override int IdleWait(int lMaxWait)
			{
				if(lMaxWait <= 0)
					lMaxWait = 1000; // 1 second max
				// The chosen wait also becomes LongIdleTime before the board is addressed.
				LongIdleTime = lMaxWait;
				SelectThisBoard();
				int cbLastResponse;
				// Flushed first so LastResponse holds only the reply to this "I".
				hStepperIO.FlushRoute();
				int r = SendCmd("I");
				while(true)
				{
					string strReturnCode = hStepperIO.LastResponse;
					cbLastResponse = strReturnCode.Length;
					// With a nonzero send result and a non-empty reply, the last character alone
					// decides the result.
					if(r != 0 && cbLastResponse > 0)
					{
						char ch = strReturnCode[cbLastResponse - 1];
						if(ch == 'I')
							return NC_IDLE_WAITING_ON_GOTO; // it *will* idle after this, so we wait internally
						if(ch == 'A' || ch == 'G')
							return NC_IDLE_WAITING_ON_QUEUE_SPACE;
						ErrRaise(new StepperBoardFailedSynchException("BC4E15NCRouter.IdleWait", "Failed idle synch with board -- expected 'I', 'G' or 'A', saw " + strReturnCode));
					}

					// A single character means the reply is incomplete. ReadToDone waits up to
					// lMaxWait, and its result replaces r before the reply is examined again.
					if(cbLastResponse == 1)
						r = hStepperIO.ReadToDone(lMaxWait);
					else
					{
						// With two or more characters, the one before the last carries the state;
						// the last is not examined on this path.
						switch(strReturnCode[cbLastResponse - 2])
						{
						case 'I':
							return NC_IDLE_DONE;
						case 'G':
							return NC_IDLE_WAITING_ON_GOTO;
						case 'A':
							return NC_IDLE_WAITING_ON_QUEUE_SPACE;
						}
						ErrRaise(new StepperBoardFailedSynchException("BC4E15NCRouter.IdleWait", "Failed idle synch with board -- expected 'I*', 'G*' or 'A*', saw " + strReturnCode));
					}
				}
			}
		
			/// <summary>
			/// Not supported by an NCRouter class since the board never tells anything about queue depth.
			/// </summary>
			public int LastQueueCount
			{
				get
				{
					ErrRaise(new StepperBoardUnimplementedFeature("BC4E15NCRouter.LastQueueCount", "BC4E15NCRouter does not support the use of the LastQueueCount property"));
					// Reached only if ErrRaise returns; 0 is not a real queue count.
					return 0;
				}
			}

			/// <summary>
			/// Not supported by an NCRouter class since it never stops prior to moving.
			/// </summary>
			public int LastWaitType
			{
				get
				{
					ErrRaise(new StepperBoardUnimplementedFeature("BC4E15NCRouter.LastWaitType", "BC4E15NCRouter does not support the use of the LastWaitType property"));
					return 0;
				}
			}

			/// <summary>
			/// Not supported by an NCRouter class.
			/// </summary>
			public void PauseMotors()
			{
				ErrRaise(new StepperBoardUnimplementedFeature("BC4E15NCRouter.PauseMotors", "BC4E15NCRouter does not support the use of the PauseMotors command"));
			}
		
			/*! Retrieves the current direction (input or output) and value of data for the I/O ports
				\remarks
				This functions return an integer -- this integer is the physical layout of the
				data read from the port in the same positions that a port writer would OR them into
				the port outputs.  Please check with the firmware documents in detail to understand
				if you need to shift the results of this method before continuing.
			 */
			public int ReportIOPorts()
			{
				int r;
				// Type 2 packs register D bit 7 into bit 2 and register E bit 7 into bit 3,
				// leaving bits 0-1 at 0. Example: D = 0x80, E = 0x80 gives 0x0C. Other types
				// return register A bits 4-7 as bits 0-3.
				if(idBCFirmwareType == 2)
				{
					int lOldRegisterD = ReportRegisterD();
					int lOldRegisterE = ReportRegisterE();
					r = (lOldRegisterD >> 5) & 4;
					r |= (lOldRegisterE >> 4) & 8;
				}
				else
					r = (ReportRegisterA() >> 4) & 0xf;
				return r;
			}
		
			/// <exclude/>
			protected void SendSPIData(int cDataBits, int idCSPort, int lData)
			{
				ErrRaise(new StepperBoardUnimplementedFeature("BC4E15NCRouter.SendSPIData", "BC4E15NCRouter does not support the use of the SendSPIData command"));
			}
	
			/// <summary>
			/// Set position update mode to relative or absolute for motion requests.
			/// </summary>
			/// <remarks>
			/// This sets the update mode for the *non* "W", "X", "Y", "Z" commands to either be
			/// absolute, or relative.
			/// 
			/// An argument of TRUE means that subsequent calls to move coordinates will be absolute,
			/// while FALSE means the requested coordinates are relative to the current coordinates.
			/// 
			/// When the mode is set to relative using this routine, all *non* "W", "X", "Y", "Z" commands will
			/// take arguments that are relative to the current position.  Absolute coordinates (W, X, Y and Z) are not
			/// affected by this command.
			/// </remarks>
			public override void SetAddressMode(bool fUpdateIsAbsolute)
			{
				// "0=" is sent for absolute and "1=" for relative, and the same flag is then
				// passed to the base implementation.
				WaitOrTrap("BC4E15NCRouter.SetAddressMode");
				if(fUpdateIsAbsolute)
					SendCmd("0=");
				else
					SendCmd("1=");
				base.SetAddressMode(fUpdateIsAbsolute);
			}
		
			/// <summary>
			/// Assumes new coordinates to be at the inputted coordinates.
			/// </summary>
			/// <remarks>
			/// As part of the initialization process or for starting up, this method may be useful
			/// since it assumes that the physical device state is set at the coordinates you provide
			/// into this routine.  After calling this routine, this system will assume that the stepper
			/// it is controlling is *exactly* at these coordinates.  All subsequent motion requests
			/// are made from this control point.
			/// 
			/// This does not change the relative or absolute address mode, since different sorts of
			/// calibration techniques and application startup code may want that to work differently.
			/// You may still call SetAddressMode() to change the addressing if you need to.
			/// </remarks>
			public override void SetCurrentCoordinates(int lW, int lX, int lY, int lZ)
			{
				WaitOrTrap("BC4E15NCRouter.SetCurrentCoordinates");
				// The prefix is chosen from the current address mode and sent directly before
				// GoToLocation, which carries the coordinates.
				if(fUpdateModeIsAbsolute)
					SendCmd("2=");
				else
					SendCmd("3=");
				GoToLocation(lW, lX, lY, lZ);
			}

			/// <summary>
			/// Configures the I/O ports on PortA bits 4 to 7 with special-form data.
			/// 
			/// Allows writing arbitrary data to a board output.  The low 4 bits of the first value select
			/// the I/O lines, and the low 8 bits of the second value are written above them as slew rate
			/// bits.
			/// </summary>
			/// <remarks>
			/// Normally, the IO ports are used to trigger external one shots to build a variable pulse width
			/// variable repetition rate pulse generator system. For this reason you can write both
			/// a 4 bit I/O mask and a corresponding I/O slew bits mask to the chip. The I/O mask selects
			/// the I/O lines that you are changing.
			/// </remarks>
			public void SetIOPorts(int fsNewBitsIO4to7, int fsNewSlewBits)
			{
				fsNewBitsIO4to7 &= 0xf;
				fsNewSlewBits = (fsNewSlewBits & 0xff) << 4;
				fsNewBitsIO4to7 |= fsNewSlewBits; // put the new bits into the value we are inputing
				SetIOPorts(fsNewBitsIO4to7);
			}
		
			/// <summary>
			/// Configures the I/O ports on PortA bits 4 to 7 to be "high" with special-form data.
			/// 
			/// Allows writing arbitrary data to a board output.  The low 4 bits of the first value select
			/// the I/O lines, and the low 8 bits of the second value are written above them as slew rate
			/// bits.
			/// </summary>
			/// <remarks>
			/// Normally, the IO ports are used to trigger external one shots to build a variable pulse width
			/// variable repetition rate pulse generator system. For this reason you can write both
			/// a 4 bit I/O mask and a corresponding I/O slew bits mask to the chip. The I/O mask selects
			/// the I/O lines that you are changing.
			/// </remarks>
			public void SetIOPortsHigh(int fsNewBitsIO4to7, int fsNewSlewBits)
			{
				fsNewBitsIO4to7 &= 0xf;
				fsNewSlewBits = (fsNewSlewBits & 0xff) << 4;
				fsNewBitsIO4to7 |= fsNewSlewBits; // put the new bits into the value we are inputing
				SetIOPortsHigh(fsNewBitsIO4to7);
			}
		
			/// <summary>
			/// Configures the I/O ports on PortA bits 4 to 7 to be "low" with special-form data.
			/// 
			/// Allows writing arbitrary data to a board output.  The low 4 bits of the first value select
			/// the I/O lines, and the low 8 bits of the second value are written above them as slew rate
			/// bits.
			/// </summary>
			/// <remarks>
			/// Normally, the IO ports are used to trigger external one shots to build a variable pulse width
			/// variable repetition rate pulse generator system. For this reason you can write both
			/// a 4 bit I/O mask and a corresponding I/O slew bits mask to the chip. The I/O mask selects
			/// the I/O lines that you are changing.
			/// </remarks>
			public void SetIOPortsLow(int fsNewBitsIO4to7, int fsNewSlewBits)
			{
				// Same packing as SetIOPorts; bits above the low 4 of the first argument and the
				// low 8 of the second are dropped.
				fsNewBitsIO4to7 &= 0xf;
				fsNewSlewBits = (fsNewSlewBits & 0xff) << 4;
				fsNewBitsIO4to7 |= fsNewSlewBits; // put the new bits into the value we are inputing
				SetIOPortsLow(fsNewBitsIO4to7);
			}

			/// <summary>
			/// Configures the I/O ports on PortA bits 4 to 7 to be a direction mask with special-form data.
			/// 
			/// Allows writing arbitrary data to a board output.  The low 4 bits of the first value select
			/// the I/O line directions, and the low 8 bits of the second value are written above them as
			/// slew direction bits.
			/// </summary>
			/// <remarks>
			/// Normally, the IO ports are used to trigger external one shots to build a variable pulse width
			/// variable repetition rate pulse generator system. For this reason you can write both
			/// a 4 bit I/O mask and a corresponding I/O slew bits mask to the chip. The I/O mask selects
			/// the I/O lines that you are changing.
			/// </remarks>
			public void SetIOPortDirections(int fsNewBitsIO4to7Directions, int fsNewSlewDirections)
			{
				// Direction bits go in 0-3 and slew directions in 4-11; higher bits of either
				// argument are dropped.
				fsNewBitsIO4to7Directions &= 0xf;
				fsNewSlewDirections &= 0xff;
				fsNewSlewDirections <<= 4;
				fsNewBitsIO4to7Directions |= fsNewSlewDirections; // put the new bits into the value we are inputing
				SetIOPortDirections(fsNewBitsIO4to7Directions);
			}
		
			/// <summary>
			/// This is not applicable anymore with the new NCStepper boards.
			/// </summary>
			public override void RequestMotorRestart()
			{
				ErrRaise(new StepperBoardUnimplementedFeature("BC4E15NCRouter.RequestMotorRestart", "BC4E15NCRouter does not support the use of the RequestMotorRestart function"));
			}
		}
	}
}
