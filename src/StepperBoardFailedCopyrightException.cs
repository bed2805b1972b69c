using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// An error thrown when the copyright notice doesn't match.
	/// </summary>
	public class StepperBoardFailedCopyrightException : StepperBoardException
	{
		/// <summary>
		/// Carries no extra data; strWhereFrom and strMessage go straight to the base.
		/// </summary>
		public StepperBoardFailedCopyrightException(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Also forwards exInner.
		/// </summary>
		public StepperBoardFailedCopyrightException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
