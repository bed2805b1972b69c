/*
 * Declares a command-timeout error that derives from StepperBoardException, so a handler catching
 * the base type also catches it.
 */
using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Signals a command timed out.
	/// </summary>
	public class StepperBoardCommandTimeoutException : StepperBoardException
	{
		public StepperBoardCommandTimeoutException(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Passes the underlying cause on to the base as the inner exception.
		/// </summary>
		public StepperBoardCommandTimeoutException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
