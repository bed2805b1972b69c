namespace LORROREL.StepperBoard
{
	/// <summary>
	/// General route to any stepper board which serves a two-motor stage
	/// </summary>
	public class _TwoAxisBoard : _OneAxisBoard
	{
		/// <summary>
		/// Selections are bit flags: X is 2, Y is 4, and both is 2 | 4 = 6. 0 means keep whatever
		/// is selected now.
		/// </summary>
		public const int idMotorCurrent = 0;
		public const int idMotorX = 2;
		public const int idMotorY = 4;
		public const int idMotorXY = 6;

		/// <summary>
		/// This is the last selection sent to the board. It starts at 0, so the first nonzero
		/// selection is always sent. A selector sent directly through SendCmd or SendString is not
		/// tracked here.
		/// </summary>
		protected int fsCurrentMotorSelections;

		/// <summary>
		/// Create a controller for a two-axis board, providing the route to the board and the name
		/// of at least one (the first) acceptable firmware name
		/// </summary>
		/// <param name="strReqRoute"></param>
		/// <param name="strReqLongWaitCommands"></param>
		/// <param name="strReqFirmwareNames"></param>
		public _TwoAxisBoard(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames)
			: base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
		{
		}
		/// <summary>
		/// Create a controller for a two-axis board, providing the name
		/// of at least one (the first) acceptable firmware name
		/// </summary>
		/// <param name="strReqFirmwareNames"></param>
		public _TwoAxisBoard(string strReqFirmwareNames)
			: base(strReqFirmwareNames)
		{
		}

//
//
//************************** Private methods ********************
//
//
		/// <summary>
		/// Issue an idle wait to everyone normally ahead of where the
		/// actual wait is occurring, and wait for board at that port to become 
		/// 'idle' again.
		/// Command sent: 'I'.
		/// </summary>
		/// <param name="strMotors">A or B are legal selections</param>
		/// <param name="cMaxWait">Maximum time in milliseconds to wait for response, a '0' value causes the object to use its default</param>
		private int IdleWait(string strMotors, int cMaxWait)
		{
			this.SelectMotor(strMotors);
			return this.IdleWait(cMaxWait);
		}
		/// <summary>
		/// Issue an idle wait to everyone normally ahead of where the
		/// actual wait is occurring, and wait for board at that port to become 
		/// 'idle' again.
		/// Command sent: 'I'.
		/// </summary>
		/// <param name="fsMotors">idMotorX and idMotorY are 
		/// legal selections</param>
		/// <param name="cMaxWait">Maximum time in milliseconds to wait for response, a '0' value causes the object to use its default</param>
		private int IdleWait(int fsMotors, int cMaxWait)
		{
			this.SelectMotor(fsMotors);
			return this.IdleWait(cMaxWait);
		}
		/// <summary>
		/// Repeatedly call IdleWait until a complete change of motor state without pause
		/// occurs, then return
		/// Command sent: 'I' until a successful wait completes.
		/// </summary>
		/// <param name="strMotors">'A' and 'B' are 
		/// legal selections</param>
		private void IdleWaitForFullyStopped(string strMotors)
		{
			this.SelectMotor(strMotors);
			this.IdleWaitForFullyStopped();
		}
		/// <summary>
		/// Repeatedly call IdleWait until a complete change of motor state without pause
		/// occurs, then return
		/// Command sent: 'I' until a successful wait completes.
		/// </summary>
		/// <param name="fsMotors">idMotorX and idMotorY are 
		/// legal selections</param>
		private void IdleWaitForFullyStopped(int fsMotors)
		{
			this.SelectMotor(fsMotors);
			this.IdleWaitForFullyStopped();
		}
//
//
//************************** Public methods ********************
//
//

		/// <summary>
		/// Select target motor for operation, exception if the motor doesn't exist or a syntax error occurs
		/// </summary>
		/// <param name="strMotors">Can be any motor assignment string</param>
		public virtual void SelectMotor(string strMotors)
		{
			// Letters are ORed together, so "XY" gives 6 and sends 'B'. "A" or "B" alone also
			// gives 6.
			int sMotorAssignments = 0;
			for (int i = 0; i < strMotors.Length; i++)
			{
				switch (strMotors[i])
				{
					case 'A':
					case 'B':
					case 'a':
					case 'b':
						sMotorAssignments |= idMotorXY;
						break;
					case 'X':
					case 'x':
						sMotorAssignments |= idMotorX;
						break;
					case 'Y':
					case 'y':
						sMotorAssignments |= idMotorY;
						break;
					default:
						// If ErrRaise returns, the bad character is skipped and the remaining
						// letters still decide the selection.
						this.ErrRaise(new StepperBoardIllegalArgumentException("_TwoAxisBoard.SelectMotor", "Could not parse requested motor selection. Only X, Y and B are supported, '" + strMotors + "' requested"));
						break;
				}
			}
			// An empty string gives 0, which sends nothing and keeps the current selection.
			this.SelectMotor(sMotorAssignments);
		}
		/// <summary>
		/// Select target motor for operation - exception if the motor doesn't exist or a syntax error occurs
		/// Command Sent: 'X', 'Y' or 'B'
		/// </summary>
		/// <param name="fsSelections">Can be any combination and/or multiple assignment of idMotorX and idMotorY</param>
		public virtual void SelectMotor(int fsSelections)
		{
			// Bits other than 2 and 4 are dropped, so 7 becomes 6 and 1 becomes 0.
			fsSelections = fsSelections & idMotorXY;
			// The selector is sent only on change, so repeated calls for the same motor send no
			// selector.
			if (fsSelections != 0 && fsSelections != this.fsCurrentMotorSelections)
			{
				// The cache is updated before the send, so it records the new selection even if
				// SendCmd fails.
				this.fsCurrentMotorSelections = fsSelections;
				switch (fsSelections) {
				case idMotorX: this.SendCmd("X"); break;
				case idMotorY: this.SendCmd("Y"); break;
				case idMotorXY: this.SendCmd("B"); break;
				}
			}
		}

		public void SelectMotorX()
		{
			this.SelectMotor(idMotorX);
		}
		public void SelectMotorXY()
		{
			this.SelectMotor(idMotorXY);
		}
		public void SelectMotorY()
		{
			this.SelectMotor(idMotorY);
		}

		public void SelectXMotor()
		{
			this.SelectMotor(idMotorX);
		}
		public void SelectYMotor()
		{
			this.SelectMotor(idMotorY);
		}

		/// <summary>
		/// Send a value and command pair to the controller
		/// Command Sent: Depends on user parameter strCmd
		/// </summary>
		/// <param name="strMotors">'A' or 'B', selects a motor for this operation</param>
		/// <param name="lValue">Value portion of the command</param>
		/// <param name="strCmd">Command to follow the value</param>
		public void SendValueAndCmd(string strMotors, int lValue, string strCmd)
		{
			this.SelectMotor(strMotors);
			this.SendValueAndCmd(lValue, strCmd);
		}
		/// <summary>
		/// Send a value and command pair to the controller
		/// </summary>
		/// <param name="fsMotors">Value which has 'idMotorX' and/or 'idMotorY' assignment, selects a motor for this operation</param>
		/// <param name="lValue">Value portion of the command</param>
		/// <param name="strCmd">Command to follow the value</param>
		public void SendValueAndCmd(int fsMotors, int lValue, string strCmd)
		{
			this.SelectMotor(fsMotors);
			this.SendValueAndCmd(lValue, strCmd);
		}

		/// <summary>
		/// Sense levels shift into bits 4 and up, so block 3 with levels 2 gives 3 | 32 = 35. Block
		/// bits at 16 or above share bits with the levels.
		/// </summary>
		public virtual void SetLimitSwitchEnables(int fsLimitSwitchesToBlock, int fsLimitSwitchSenseLevels)
		{
			// Disable limit switch notifications
			this.SetLimitSwitchEnables(fsLimitSwitchesToBlock | (fsLimitSwitchSenseLevels << 4));
		}
	}
}
