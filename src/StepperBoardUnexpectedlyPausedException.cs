using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Exception when a motor is in a paused state that was not
	/// expected.
	/// </summary>
	public class StepperBoardUnexpectedlyPausedException : StepperBoardException
	{
		/// <summary>
		/// Forwards both arguments unchanged; carries no motor or state details itself.
		/// </summary>
		public StepperBoardUnexpectedlyPausedException(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Also passes exInner to the base.
		/// </summary>
		public StepperBoardUnexpectedlyPausedException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
