using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Error thrown when the port didn't open properly.
	/// </summary>
	public class StepperBoardPortOpenException : StepperBoardException
	{
		/// <summary>
		/// No state of its own; catch by type to tell this case apart.
		/// </summary>
		public StepperBoardPortOpenException(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Also forwards exInner.
		/// </summary>
		public StepperBoardPortOpenException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
