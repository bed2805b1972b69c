/*
 * Declares a port communication error deriving from StepperBoardException, built from strWhereFrom
 * and a message.
 */
using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// An error communicating with the port.
	/// </summary>
	public class StepperBoardPortIOException : StepperBoardException
	{
		public StepperBoardPortIOException(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Adds the underlying exception as the inner cause.
		/// </summary>
		public StepperBoardPortIOException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
