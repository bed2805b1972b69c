using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// A feature that hasn't been implemented yet.
	/// </summary>
	public class StepperBoardUnimplementedFeature : StepperBoardException
	{
		/// <summary>
		/// Derives from StepperBoardException, so handlers catching that base also catch this.
		/// </summary>
		public StepperBoardUnimplementedFeature(string strWhereFrom,string strMessage) : base(strWhereFrom,strMessage)
		{
		}
		/// <summary>
		/// Also forwards exInner.
		/// </summary>
		public StepperBoardUnimplementedFeature(string strWhereFrom,string strMessage,Exception exInner) : base(strWhereFrom,strMessage,exInner)
		{
		}
	}
}
