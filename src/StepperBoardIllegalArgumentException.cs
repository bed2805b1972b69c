using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Error for when an input argument doesn't make sense.
	/// </summary>
	public class StepperBoardIllegalArgumentException : StepperBoardException
	{
		/// <summary>
		/// Arguments go unchanged to StepperBoardException; no validation happens here.
		/// </summary>
		public StepperBoardIllegalArgumentException(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Also forwards exInner to the base.
		/// </summary>
		public StepperBoardIllegalArgumentException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
