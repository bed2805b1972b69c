namespace LORROREL.StepperBoard
{

	using System;

	/// <summary>
	/// The SerRoute class provides support for accessing generic boards using the 'SR'
	/// firmware. This firmware provides support for basic board control functions
	/// over the serial port, plus supports external pulse measurement.
	/// </summary>
	public class SerRoute : _BaseFirmware
	{

#region "Firmware type enumeration"
//
//
//
//************************** Firmware types ********************
//
//

		public enum SRFirmwareType
		{
			/// <summary>
			/// Feature checks compare these values with &lt; and &gt;=, so the order PRE114 &lt;
			/// PRE117 &lt; PRE200 &lt; POST200 &lt; the two GENIO types must be kept.
			/// </summary>
			SRF_PRE114 = 0,      // Firmware earlier than V1.14
			SRF_PRE117 = 1,     // Firmware V1.14, 1.15 or 1.16
			SRF_PRE200 = 2,     // Firmware earlier than V2.00
			SRF_POST200 = 3,    // Firmware V2.0 or newer
			SRF_SD4DPGENIO = 4, // DP_GEN_IO
			SRF_SD4DGENIO = 5 // D_GEN_IO
		}

#endregion

//
//
//************************** Protected members ********************
//
//

		protected int idSRFirmwareType;
		/// <summary>
		/// Data read from last pulse measured
		/// </summary>
		protected int lLastPulseWidthLow;
		/// <summary>
		/// Data read from last pulse measured
		/// </summary>
		protected int lLastPulseWidthHigh;

//
//
//************************** Public Properties ********************
//
//

		public int FirmwareType
		{
			get
			{
				return this.idSRFirmwareType;
			}
		}
		public int LastPulseWidthLow
		{
			get
			{
				return this.lLastPulseWidthLow;
			}
		}
		public int LastPulseWidthHigh
		{
			get
			{
				return this.lLastPulseWidthHigh;
			}
		}

//
//
//************************** Public methods ********************
//
//

		/// <summary>
		/// Create an object - the presence of a stepper board will not be 
		/// established by the constructor
		/// </summary>
		/// <param name="strReqRoute">Serial port route to the board</param>

		public SerRoute(string strReqRoute)
			: base(strReqRoute, "P", "SerRoute")
		{
		}
		/// <summary>
		/// Create an object - the presence of a stepper board will not be 
		/// established by the constructor
		/// </summary>
		public SerRoute()
			: base(string.Empty, "P", "SerRoute")
		{
		}
		/// <summary>
		/// Create an object - the presence of a stepper board will not be 
		/// established by the constructor
		/// </summary>
		/// <param name="strReqRoute">Serial port route to the board</param>
		/// <param name="strFirmwareName">Our firmware name, used to uniquely identify the type of board we control</param>
		protected SerRoute(string strReqRoute, string strLongCommands, string strFirmwareName)
			: base(strReqRoute, strLongCommands, strFirmwareName)
		{
		}
		/// <summary>
		/// Internal processing to establish the presence of a stepper board in the
		/// port table
		/// </summary>
		public override void CheckCopyright()
		{
			int i;

			base.CheckCopyright();
			// The field starts at 0, and this method raises it to 4 or more only inside this
			// branch. The branch is therefore reached only when a derived class has set a GENIO
			// type.
			if (this.idSRFirmwareType >= (int)SRFirmwareType.SRF_SD4DPGENIO)
			{
				// WhichCopyright index 1 gives 4 (SRF_SD4DPGENIO) and index 2 gives 5
				// (SRF_SD4DGENIO), so the order of names in strLegalFirmwareNames decides the
				// type.
				this.idSRFirmwareType = (int)SRFirmwareType.SRF_SD4DPGENIO + this.WhichCopyright() - 1;
				return;
			}
			i = this.hStepperIO.FirmwareMajorVersionFromCopyright();
			// A major version of 0 is treated the same as a major version of 2 or more.
			if (i == 0 || i >= 2)
			{
				this.idSRFirmwareType = (int)SRFirmwareType.SRF_POST200;
			}
			else
			{
				int iFWM = this.hStepperIO.FirmwareMinorVersionFromCopyright();
				// With major version 1, minor 13 or less gives SRF_PRE114, minor 14 to 16 gives
				// SRF_PRE117, and minor 17 or more gives SRF_PRE200.
				if (iFWM < 14)
				{
					this.idSRFirmwareType = (int)SRFirmwareType.SRF_PRE114;
				}
				else
				{
					if (iFWM < 17)
					{
						this.idSRFirmwareType = (int)SRFirmwareType.SRF_PRE117;
					}
					else
					{
						this.idSRFirmwareType = (int)SRFirmwareType.SRF_PRE200;
					}
				}
			}
		}

		/// <summary>
		/// Report the number of reference pulses seen in a specified number of milliseconds,
		/// if any assuming the number of milliseconds is less than a few seconds,
		/// the value returned will always be either 0 or 1
		/// Command sent: T,P
		/// </summary>
		/// <param name="cMillisecondsForRead">Milliseconds to use as basis for frequency</param>
		/// <returns>The number of pulses seen or -1 for an 'I' response</returns>
		public int ReadPulseCount(int cMillisecondsForRead)
		{
			int iOldWTimeout;
			int iPCount;

			// Zero or negative durations fall back to 10 ms.
			if (cMillisecondsForRead <= 0) cMillisecondsForRead = 10;
			iOldWTimeout = this.LongIdleTime;
			// The wait limit is the sampling time plus one second, so 500 ms waits up to 1500 ms.
			// The limit is put back right after the read.
			this.LongIdleTime = cMillisecondsForRead + 1000;
			iPCount = this.ReportNumericResponse(cMillisecondsForRead, "P");
			this.LongIdleTime = iOldWTimeout;
			return iPCount;
		}

		/// <summary>
		/// Measure the pulse width in units of microseconds and sixteenths
		/// Command sent: O or N followed by ,P
		/// If the measurement is called for while a measurement is in progress
		/// the command will throw an exception - console error 8 will
		/// appear on the stepper board
		/// If no measurement is made we eventually throw an exception because
		/// we talk over top of the normal ID reply - this is a firmware bug
		/// We now check for this condition and returned a zeroed pulse width.
		/// We use a 3 second delay to avoid
		/// dead time from interfering with our measurement
		/// </summary>
		/// <param name="idStartAtEdge">StartOnLow vs StartOnHigh</param>
		/// <returns>Microseconds</returns>
		public int ReadPulseWidths(int idStartAtEdge)
		{
			int iWTimeSave, rc;
			string strResult;
			string[] sResultElems;

			// 0 becomes -2 and any other value becomes -1. The remapped value is tested again
			// before returning, so callers passing nonzero get the high width.
			if (idStartAtEdge == 0)
			{
				idStartAtEdge = -2;
			}
			else
			{
				idStartAtEdge = -1;
			}
			// Both widths are cleared up front so that every early exit leaves them at 0.
			lLastPulseWidthLow = 0;
			lLastPulseWidthHigh = 0;
			// Only SRF_PRE114 is rejected here. Every later type, including both GENIO types,
			// passes.
			if (idSRFirmwareType < (int)SRFirmwareType.SRF_PRE117)
			{
				this.ErrRaise(new StepperBoardUnimplementedFeature("SerRoute.ReadPulseWidths", "The Firmware on the current board does not support the ReadPulseWidths command"));
			}
			else
			{
				// Adjust timeout
				iWTimeSave = this.LongIdleTime;
				// Make timeout 3 seconds 
				this.LongIdleTime = 3000;
				// The 3 second limit covers the measurement, and the saved limit is restored as
				// soon as the send returns.
				rc = this.SendValueAndCmd(idStartAtEdge, "P");
				// Restore timeout
				this.LongIdleTime = iWTimeSave;
				// If saw a low-level comm failure, return with an error indication
				if (rc != 0) return 0;
				// The reply line still holds a leading asterisk, which is removed before
				// splitting.
				strResult = this.hStepperIO.LastLine;
				// Strip off the asterisk
				strResult = strResult.Replace("*", "");
				// Extract low and high pulses into numeric fields
				sResultElems = strResult.Split(StepperBoardIO.achItemDelim);
				// Exactly two fields are expected: the low width first, then the high width.
				if (sResultElems.Length != 2)
				{
					this.ErrRaise(new StepperBoardFailedSynchException("SerRoute.ReadPulseWidths",
										"Expected 2 parameters report on 'P' (pulse width) command, got " + sResultElems.Length.ToString()));
				}
				// int.Parse throws FormatException on a field that is not a whole number. Example:
				// fields 120 and 340 give low 120 and high 340.
				lLastPulseWidthLow = Int32.Parse(sResultElems[0]);
				lLastPulseWidthHigh = Int32.Parse(sResultElems[1]);
				// A zero or negative value in either field counts as no measurement, so both
				// widths are reported as 0.
				if (lLastPulseWidthLow <= 0 || lLastPulseWidthHigh <= 0)
				{
					lLastPulseWidthLow = 0;
					lLastPulseWidthHigh = 0;
				}
			}
			// -1 here means the caller passed a nonzero idStartAtEdge.
			if (idStartAtEdge == -1)
			{
				return this.lLastPulseWidthHigh;
			}
			return this.lLastPulseWidthLow;
		}
		/// <summary>
		/// Turn on relays using a binary mask.
		/// Command sent: "C".
		/// Returns -1 for an "I" response
		/// </summary>
		/// <param name="lRelayBits">Relay mask</param>
		public int RelayClose(int lRelayBits)
		{
			// The return value is the send status from SendValueAndCmd, not the relay state.
			// ReportRelaySettings reads the relay state.
			return this.SendValueAndCmd(lRelayBits, "C");
		}
		/// <summary>
		/// Turn off relays using a binary mask.
		/// Command sent: "O".
		/// Returns -1 for an "I" response
		/// </summary>
		/// <param name="lRelayBits">Relay mask</param>
		public int RelayOpen(int lRelayBits)
		{
			return this.SendValueAndCmd(lRelayBits, "O");
		}
		/// <summary>
		/// Set relays using a binary mask.
		/// Command sent: "R".
		/// Returns -1 for an "I" response
		/// </summary>
		/// <param name="lRelayBits">Relay mask</param>
		public int RelaySet(int lRelayBits)
		{
			return this.SendValueAndCmd(lRelayBits, "R");
		}

		/// <summary>
		/// Report a encoder location
		/// Command sent: '?'
		/// </summary>
		/// <param name="lidWhich">Which encoder to query (0, 1 and 2 are supported, but not all boards)</param>
		/// <returns>The location</returns>
		public int ReportEncoderLocation(int lidWhich)
		{
			// Types 0 and 1 have no encoder query. When ErrRaise returns instead of throwing, 0 is
			// reported.
			if (idSRFirmwareType < (int)SRFirmwareType.SRF_PRE200)
			{
				this.ErrRaise(new StepperBoardIllegalArgumentException("SerRoute.ReportEncoderLocation",
									"The Firmware on the current board does not support the ReportEncoderLocation command"));
			}
			else
			{
				// The allowed encoder range depends on firmware: 0-1 for SRF_PRE200, 0-7 for
				// SRF_POST200 and SRF_SD4DGENIO, and 0-6 for SRF_SD4DPGENIO.
				switch (this.idSRFirmwareType)
				{
					case (int)SRFirmwareType.SRF_PRE200:
						if (lidWhich < 0 || lidWhich > 1)
						{
							this.ErrRaise(new StepperBoardIllegalArgumentException("SerRoute.ReportEncoderLocation",
												"The Firmware on the current board only supports encoders 0 and 1, it does not support Encoder " + lidWhich.ToString()));
							return 0;
						}
						break;
					case (int)SRFirmwareType.SRF_POST200:
					case (int)SRFirmwareType.SRF_SD4DGENIO:
						if (lidWhich < 0 || lidWhich > 7)
						{
							this.ErrRaise(new StepperBoardIllegalArgumentException("SerRoute.ReportEncoderLocation",
												"The Firmware on the current board only supports encoders 0 through 7, it does not support Encoder " + lidWhich.ToString()));
							return 0;
						}
						break;
					case (int)SRFirmwareType.SRF_SD4DPGENIO:
						if (lidWhich < 0 || lidWhich > 6)
						{
							this.ErrRaise(new StepperBoardIllegalArgumentException("SerRoute.ReportEncoderLocation",
												"The Firmware on the current board only supports encoders 0 through 6, it does not support Encoder " + lidWhich.ToString()));
							return 0;
						}
						break;
				}
				// Encoder n is read as value -4 - n, so encoder 0 is -4 and encoder 7 is -11.
				return this.ReportNumericSingleValue(-4 - lidWhich);
			}
			return 0;
		}
		/// <summary>
		/// Report a board features bits
		/// Command sent: '?'
		/// </summary>
		/// <returns>The board features</returns>
		public int ReportFeatures()
		{
			return this.ReportNumericSingleValue(-3);
		}

		public int ReportLatchedData()
		{
			return this.ReportNumericResponse("L");
		}
		/// <summary>
		/// Report latched events occurring on the stepper board
		/// Command sent: 'I'
		/// </summary>
		/// <returns>
		/// Interface bits with each bit idRemoteSlewSwitch, idHandSlewSwitch, idAutoSlewLine,
		/// idTTLInput, idRelayLine, idEncoderLatched or idEncoderOverflow indicating what happened
		/// since the last latch command.
		///
		/// The latched bits change to show about the most recent event. Note that a
		/// latched slew-line event will override the latched event for that switch.
		/// </returns>
		public int ReportLatchedIOEvents()
		{
			return this.ReportLatchedIOEvents2(1);
		}
		/// <summary>
		/// Report latched events occurring on the stepper board
		/// Command sent: 'l port'
		/// </summary>
		/// <returns>
		/// Interface bits with each bit idRemoteSlewSwitch, idHandSlewSwitch, idAutoSlewLine,
		/// idTTLInput, idRelayLine, idEncoderLatched or idEncoderOverflow indicating what happened
		/// since the last latch command.
		///
		/// The latched bits change to show about the most recent event. Note that a
		/// latched slew-line event will override the latched event for that switch.
		/// </returns>
		public int ReportLatchedIOEvents2(int lidPort)
		{
			int lResult = 0;
			// Only SRF_SD4DGENIO uses lidPort. Every other type that is not rejected sends a plain
			// 'I' and ignores lidPort.
			switch (this.idSRFirmwareType)
			{
				case (int)SRFirmwareType.SRF_SD4DGENIO:
					lResult = this.ReportNumericResponse(lidPort, "l");
					break;
				case (int)SRFirmwareType.SRF_SD4DPGENIO:
					// If ErrRaise returns, 0 is reported.
					this.ErrRaise(new StepperBoardIllegalArgumentException("SerRoute.ReportEncoderLocation",
										"The SD4DPGenIO firmware on the current board does not support the ReportLatchedIOEvents2 command"));
					break;
				default:
					lResult = this.ReportNumericResponse("I");
					break;
			}
			return lResult;
		}
		/// <summary>
		/// Report the pulse units in seconds * 1000000000
		/// Command sent: '?'
		/// </summary>
		/// <returns>The units in seconds * 1000000000</returns>
		public int ReportPulseUnits()
		{
			// SRF_SD4DPGENIO and every type older than SRF_POST200 return the fixed 8000 without
			// asking the board.
			if (idSRFirmwareType >= (int)SRFirmwareType.SRF_POST200 && idSRFirmwareType != (int)SRFirmwareType.SRF_SD4DPGENIO)
			{
				if (idSRFirmwareType == (int)SRFirmwareType.SRF_SD4DGENIO)
				{
					// Example: a value of 150 gives 1000 * 150 / 75 = 2000. The cast truncates any
					// fraction toward zero.
					return (int)(1000.0 * this.ReportNumericSingleValue(-15) / 75.0);
				}
				// Example: a value of 156 gives (256 - 156) * 80 = 8000, the same as the fixed
				// fallback.
				return ((256 - this.ReportNumericSingleValue(10)) * 80);
			}
			return 8000;
		}
		/// <summary>
		/// Report the relay value
		/// Command sent: '?'
		/// </summary>
		/// <returns>The relay value</returns>
		public int ReportRelaySettings()
		{
			return this.ReportNumericSingleValue(-1);
		}
		/// <summary>
		/// Force a complete reset of the board including forcing a reload
		/// Command sent: '!'
		/// </summary>
		public void ResetBoard()
		{
			this.SelectThisBoard();
			// Buffered replies are discarded and the verbose flag is set before '!', so the reply
			// from the reset is read in verbose mode.
			this.hStepperIO.FlushRoute(); this.VerboseResponse = true;
			this.SendCmd("!");
			this.CheckCopyright();
		}
		/// <summary>
		/// Switch pulse point to connect to new external source
		/// Command sent: 'S'
		/// </summary>
		/// <param name="idNewPort">New port to be sampled</param>
		public virtual void SelectPulsePort(int idNewPort)
		{
			// Only SRF_PRE114 is refused. All later types, including both GENIO types, send 'S'.
			if (idSRFirmwareType < (int)SRFirmwareType.SRF_PRE117)
			{
				this.ErrRaise(new StepperBoardUnimplementedFeature("SerRoute.SelectPulsePort", "The Firmware on the current board does not support the SelectPulsePort command"));
			}
			else
			{
				this.SendValueAndCmd(idNewPort, "S");
			}
		}

		/// <summary>
		/// Define any encoder current location.
		/// Command sent: 'E','=' 
		/// The location is a signed integer, the range is -2147483647 to +21474733647,
		/// Currently the range is unused
		/// </summary>
		/// <param name="fsEncoders">Encoder selectors</param>
		/// <param name="lNewLocation">New location</param>
		public void SetCurrentEncoderLocation(int fsEncoders, int lNewLocation)
		{
			if (idSRFirmwareType < (int)SRFirmwareType.SRF_PRE200)
			{
				this.ErrRaise(new StepperBoardUnimplementedFeature("SerRoute.SetCurrentEncoderLocation",
									"The Firmware on the current board does not support the SetCurrentEncoderLocation command"));
			}
			else
			{
				// The encoder selection must go out before '=', so that '=' applies the location
				// to the encoders just selected.
				this.SendValueAndCmd(fsEncoders, "E");
				this.SendValueAndCmd(lNewLocation, "=");
			}
		}
		/// <summary>
		/// Set board feature bits
		/// Command sent: 'F' plus value to set
		/// </summary>
		public void SetFeatures(int lFeatures)
		{
			int rc;
			bool fCandidateVerbose;

			rc = this.SendValueAndCmd(lFeatures, "F");
			// Follow special verbosity rules to detect glitches
			if (rc == 0 && this.idSRFirmwareType != (int)SRFirmwareType.SRF_SD4DPGENIO)
			{
				// On success, except on SRF_SD4DPGENIO, the verbose flag follows feature bit 3
				// (value 8): 9 turns it off and 1 leaves it on. A failed send leaves the flag
				// unchanged.
				fCandidateVerbose = true;
				if ((lFeatures & 8) != 0)
				{
					fCandidateVerbose = false;
				}
				this.VerboseResponse = fCandidateVerbose;
			}
		}
		/// <summary>
		/// Select the response mode for the controller
		/// Command sent: 'V'
		/// Use this value to select immediate, verbose or long response
		/// </summary>
		/// <param name="sVerboseMode">Verbose or long mode</param>
		public void SetVerboseMode(int sVerboseMode)
		{
			int rc;

			rc = this.SendValueAndCmd(sVerboseMode, "V");
			// Follow special verbosity rules to detect glitches
			if (rc == 0)
			{
				// Bit 0 alone decides verbosity, so 3 is verbose and 2 is not. Unlike
				// _OneAxisBoard.SetVerboseMode, the flag changes only when the send succeeded.
				if ((sVerboseMode & 1) != 0)
				{
					this.VerboseResponse = true;
				}
				else
				{
					this.VerboseResponse = false;
				}
			}
		}
	}
}
