using System;
using System.IO.Ports;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// The general exception for the I/O thingy.
	/// </summary>
	public class StepperBoardException : Exception
	{
		public StepperBoardException(string strWhereFrom,string strMessage) : base(strWhereFrom+":"+strMessage)
		{
		}
		public StepperBoardException(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom+":"+strMessage,exInner)
		{
		}
	}
}
