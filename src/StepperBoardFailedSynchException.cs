/*
 * Declares a failure-to-synch error deriving from StepperBoardException; both constructors hand
 * their arguments unchanged to the base.
 */
using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Signal a failure to synch.
	/// </summary>
	public class StepperBoardFailedSynchException : StepperBoardException
	{
		public StepperBoardFailedSynchException(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Carries the lower-level exception as the inner cause.
		/// </summary>
		public StepperBoardFailedSynchException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
