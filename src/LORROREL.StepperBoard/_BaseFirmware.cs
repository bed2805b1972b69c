namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Base class for all stepper board objects - implements those commands
	/// acceptable to all known versions of stepper board firmware
	/// </summary>
	public class _BaseFirmware : LORROREL.StepperBoard._BoardRoute
	{
//
//
//************************** Protected internal members ********************
//
//

		/// <summary>
		/// List of copyright strings to use to verify board presence. Should be a descendant of 
		/// the 'fallback card type' in all cases, the last item in the list may be a fallback card
		/// </summary>
		protected internal string strLegalFirmwareNames;

//
//
//************************** Constructors ********************
//
//

		/// <summary>
		/// Set up to use a passed serial port, a known list of long wait commands and a known long idle time
		/// </summary>
		/// <param name="strReqRoute">Serial port with a stepper board</param>
		/// <param name="strReqLongWaitCommands">Commands are that known to take a very long time to execute</param>
		/// <param name="strReqFirmwareNames">List of legal stepper board copyright strings</param>
		public _BaseFirmware(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames)
			: base(strReqRoute, strReqLongWaitCommands, 60000, '~', false)
		{
			// This constructor always starts with a 60000 ms idle limit, '~' as flush character
			// and verbose off. The single-argument constructor inherits _BoardRoute's defaults
			// instead, which have verbose on and 'I' as the only long wait command.
			this.strLegalFirmwareNames = strReqFirmwareNames;
		}
		/// <summary>
		/// Default Constructor
		/// </summary>
		public _BaseFirmware(string strReqFirmwareNames)
			: base()
		{
			this.strLegalFirmwareNames = strReqFirmwareNames;
		}

//
//
//************************** Public Properties ********************
//
//

		public string LegalFirmwareNames
		{
			get
			{
				return this.strLegalFirmwareNames;
			}
			set
			{
				this.strLegalFirmwareNames = value;
			}
		}

//
//
//************************** Private methods ********************
//
//

		/// <summary>
		/// Internal processing to establish the presence of a stepper board in the
		/// port table
		/// </summary>
		public virtual void CheckCopyright()
		{
			// Delete the copyright we have saved - it might change, especially
			// at start-up
			this.SelectThisBoard();
			this.hStepperIO.Copyright = "NO VALID COPYRIGHT";
			// Request the copyright
			this.hStepperIO.StringWriteCommandSequence("-12?");
			// strLegalFirmwareNames is passed as the list of acceptable names. Its order also
			// fixes the indexes WhichCopyright returns.
			this.hStepperIO.CheckCopyright(this.strLegalFirmwareNames, "_BaseFirmware.CheckCopyright");
		}
		/// <summary>
		/// Comand a read back of the copyright
		/// </summary>
		/// <returns></returns>
		public string ReportCopyrightText()
		{
			this.CheckCopyright();
			return this.hStepperIO.Copyright;
		}
		/// <summary>
		/// Comand a read back of the firmware identifier
		/// </summary>
		/// <returns></returns>
		public string ReportFirmwareName()
		{
			this.CheckCopyright();
			return this.hStepperIO.FirmwareNameFromCopyright();
		}
		/// <summary>
		/// Comand a read back of the firmware version
		/// </summary>
		/// <returns></returns>
		public string ReportFirmwareVersion()
		{
			this.CheckCopyright();
			return this.hStepperIO.FirmwareVersionFromCopyright();
		}
		/// <summary>
		/// Return the limit switch status
		/// </summary>
		/// <returns>Limit switch status</returns>
		public virtual int ReportLimitSwitches()
		{
			return this.ReportRegisterA();
		}
		public double ReportNumericDoubleResponse(string strCmd)
		{
			this.SendCmd(strCmd);
			// double.Parse uses the current culture, so the decimal separator in the reply must
			// match it.
			return double.Parse(this.hStepperIO.LastCommaResult);
		}

		public double ReportNumericDoubleResponse(int lValue, string strCmd)
		{
			this.SendValueAndCmd(lValue, strCmd);
			return double.Parse(this.hStepperIO.LastCommaResult);
		}
		public int ReportNumericResponse(string strCmd)
		{
			this.SendCmd(strCmd);
			// int.Parse throws FormatException for a reply that is not a whole number, and
			// OverflowException for one outside the int range.
			return int.Parse(this.hStepperIO.LastCommaResult);
		}

		public int ReportNumericResponse(int lValue, string strCmd)
		{
			this.SendValueAndCmd(lValue, strCmd);
			return int.Parse(this.hStepperIO.LastCommaResult);
		}
		/// <summary>
		/// Report a signed numeric response to a command that takes no data.
		/// Command sent is '?n'
		/// </summary>
		/// <param name="lidWhich">Which numeric to query for</param>
		/// <returns>The response</returns>
		public virtual int ReportNumericSingleValue(int lidWhich)
		{
			// lidWhich is sent as the value and '?' as the command. Negative values select motion
			// reports and small positive values select registers.
			return this.ReportNumericResponse(lidWhich, "?");
		}
		/// <summary>
		/// Report a general stepper register value, 0k to 255ok
		/// Command sent is ?A
		/// </summary>
		/// <returns>Register A value</returns>
		public int ReportRegisterA()
		{
			// Registers A, B and C are read as values 5, 6 and 7.
			return this.ReportNumericSingleValue(5);
		}
		/// <summary>
		/// Report a general stepper register value, 0k to 255ok
		/// Command sent is ?B
		/// </summary>
		/// <returns>Register B value</returns>
		public int ReportRegisterB()
		{
			return this.ReportNumericSingleValue(6);
		}
		/// <summary>
		/// Report a general stepper register value, 0k to 255ok
		/// Command sent is ?C
		/// </summary>
		/// <returns>Register C value</returns>
		public int ReportRegisterC()
		{
			return this.ReportNumericSingleValue(7);
		}
		/// <summary>
		/// Return the slew switch status
		/// </summary>
		/// <returns>Slew switch status</returns>
		public virtual int ReportSlewSwitches()
		{
			// Slew switches and TTL inputs are both read from register B unless a derived class
			// overrides these methods.
			return this.ReportRegisterB();
		}
		/// <summary>
		/// Return the TTL input value
		/// </summary>
		/// <returns>TTL input value</returns>
		public virtual int ReportTTLValues()
		{
			return this.ReportRegisterB();
		}
		/// <summary>
		/// Send a string to the board. This string may contain as many command chars
		/// as desired, as long as they are separated by commas. The data (if any)
		/// preceeds the commas.
		/// Example:
		/// <pre>
		///	void PotStepper::GoToN()
		///		{
		///		SendCmd("1M,G,100=,");
		///		}
		/// Will tell the board to set location 1 to mark 100 and seek to mark 1
		/// </pre>
		/// </summary>
		/// <param name="strCmd">Form of the string is data-number-hex comma</param>
		public int SendCmd(string strCmd)
		{
			// Every send first reconnects StepperIO to this board, so the command goes to this
			// board even when the connection was last used for another.
			this.SelectThisBoard();
			return this.hStepperIO.StringWriteCommandSequence(strCmd);
		}
		/// <summary>
		/// Send a raw string to the board. This is a special feature to allow
		/// unimplemented features to be sent to the board. The allows the 
		/// user to perform complex commget commands such as "10=,5F,20M,GZ,
		/// </summary>
		/// <param name="strCmd"></param>
		public void SendString(string strCmd)
		{
			this.SelectThisBoard();
			this.hStepperIO.StringWrite(strCmd);
		}
		/// <summary>
		/// Send a data value to the board
		/// </summary>
		/// <param name="lValue">Value to be sent</param>
		public void SendValue(int lValue)
		{
			this.SelectThisBoard();
			this.hStepperIO.StringWriteData(lValue);
		}
		public void SendValue(uint ulValue)
		{
			this.SelectThisBoard();
			this.hStepperIO.StringWriteData(ulValue);
		}
		/// <summary>
		/// Send a value and command pair to the controller
		/// </summary>
		/// <param name="lValue">Value portion of the command</param>
		/// <param name="strCmd">Command to follow the value</param>
		public int SendValueAndCmd(int lValue, string strCmd)
		{
			this.SelectThisBoard();
			return this.hStepperIO.StringWriteDataThenCommand(lValue, strCmd);
		}
		public int SendValueAndCmd(uint ulValue, string strCmd)
		{
			this.SelectThisBoard();
			return this.hStepperIO.StringWriteDataThenCommand(ulValue, strCmd);
		}
		/// <summary>
		/// Find a copyright in the link table
		/// </summary>
		/// <returns>-1 if not found, otherwise index that matched</returns>
		public int WhichCopyright()
		{
			return this.hStepperIO.WhichCopyright(this.strLegalFirmwareNames);
		}
	}
}
