using System;

namespace LORROREL
{
	namespace StepperBoard
	{
		/// <exclude/>
		public class RelayStepper: LORROREL.StepperBoard._OneAxisBoard
		{
			/// <exclude/>
			public RelayStepper(string strReqRoute):
				base(strReqRoute, "QI", "RelayStepper")
			{
			}
	
			/// <exclude/>
			public RelayStepper():
				base(String.Empty, "QI", "RelayStepper")
			{
			}
	
			/// <summary>
			/// Reads the current number of pulses coming back from the motor.
			/// 
			/// <b>Double Caution!</b> 
			/// This function is easy to misuse -- it was neat to do
			/// once, but it may never be as smooth and nice as
			/// you'd like it to be.  An alternate function that
			/// uses threads or timers is recommended although
			/// it is far more complicated to do.
			/// </summary>
			public int ReadPulseCount(int cMillisecondsForRead)
			{
				// Saved here so that the finally block can put the caller's idle time back even
				// when the read throws.
				int lOldIdleTime = LongIdleTime;
				/* A read time of zero or less is replaced by 10 milliseconds, and the
					 * read time is limited to 65535 milliseconds.
					 */
				if(cMillisecondsForRead <= 0)
					cMillisecondsForRead = 10;
				else if(cMillisecondsForRead > 65535)
					cMillisecondsForRead = 65535;
				/* We have to figure out how long we really want to wait *locally* once the pulse sensor halts, and tell
					 * the PC how long to wait, which must be a full second higher.
					 */
				LongIdleTime = cMillisecondsForRead + 1000; // 1000 milliseconds is 1 full second higher than the requested displacement
				int lBoardResponse = 0;
				try
				{
					// The board gets the clamped read time and the local wait is one second
					// longer, so the reply can still arrive after the board stops counting. A
					// request of 0 runs as 10 ms with a 1010 ms local wait; a request of 70000
					// runs as 65535 ms with a 66535 ms wait.
					lBoardResponse = ReportNumericResponse(cMillisecondsForRead, "Q");
				}
				finally
				{
					LongIdleTime = lOldIdleTime; // always restore this...
				}
				return lBoardResponse;
			}
	
			/// <summary>
			/// Configures a Relay Stepper Board to close relays as denoted by a bitsetted integer
			/// </summary>
			/// <remarks>
			/// If a bit is on, the result is a "1" closing that relay.  Otherwise, it is a "0" and
			/// the relay is opened.
			/// </remarks>
			public void RelayClose(int lRelayBits)
			{
				// This class closes relays with C and sets them with D, where SD4DNCRouter uses J
				// and E. Both classes open relays with U.
				SendValueAndCmd(lRelayBits, "C");
			}
	
			/// <summary>
			/// Configures a Relay Stepper Board to open relays as denoted by a bitsetted integer
			/// </summary>
			/// <remarks>
			/// If a bit is on, the result is a "0" opening that relay.  Otherwise, it is a "1" and
			/// the relay is closed.
			/// </remarks>
			public void RelayOpen(int lRelayBits)
			{
				SendValueAndCmd(lRelayBits, "U");
			}
	
			/// <summary>
			/// Configures a Relay Stepper Board to close and open relays as denoted by a bitsetted
			/// integer, where each bit simply denotes a 0 or a 1.
			/// </summary>
			/// <remarks>
			/// You should only use this if you are configured as a 20 bit router, since Relay Stepper Boards
			/// use only 20 relays.
			/// </remarks>
			public void RelaySet(int lRelayBits)
			{
				SendValueAndCmd(lRelayBits, "D");
			}
		}
	}
}
