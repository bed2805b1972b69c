using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace LORROREL.StepperBoard
{
    /// <summary>
    /// StepperBoardIO is a variable length list of BoardRoute
    /// Boardroutes are objects which maintain the active route for
    /// stepper devices connected usually to a common serial bus.
    /// </summary>
    public class StepperBoardIO : List<_BoardRoute>
    {
        /// <summary>
        /// returns 0 if the board is reporting idle, and no response has been received yet
        /// </summary>
        public const int STP_IDLE_DONE = 0;
        /// <summary>
        /// returns -1 if the board has probably timed out
        /// </summary>
        public const int STP_IDLE_TIMED_OUT = -1;
        /// <summary>
        /// returns 1 if the board is reporting idle, and a command has already been interpretted
        /// </summary>
        public const int STP_ERR_READTODONE_PAUSED = 1;
        /// <summary>
        /// The default debug route is direct talk to the file.
        /// </summary>
        internal _BoardRoute bdrCurrent;
        /// <summary>
        /// The remote program's copyright details from the last time a COPYRIGHT string was received.
        /// </summary>
        internal string strCopyright;
        /// <summary>
        /// the last response from a board that was sent back as a response to a command
        /// </summary>
        internal string strLastCommaResult;
        /// <summary>
        /// the last full response string from a board that was sent back from the last command
        /// </summary>
        internal string strLastResponse;
        /// <summary>
        /// The last line ended with the board's final '>' or '$' which is usually a
        /// convenient place to extract a single line response or a final comment
        /// character array which holds the last received response
        /// </summary>
        internal string strLastLine;
        /// <summary>
        /// The last port which the serial io tried to open
        /// </summary>
        internal string strPortName;
        /// <summary>
        /// During debugging and other local testing, some items need very short times to minimize delays due to inevitable time-outs
        /// so this internal value is held and interpretted by the PollKeepSystemAwake function
        /// </summary>
        internal int i32FastIdleTime;
        /// <summary>
        /// if a logfile is opened, the swLogFile will not be null
        /// </summary>
        internal StreamWriter swLogFile;
        /// <summary>
        /// used by the logfile routines to decide if a new log header needs to put
        /// </summary>
        internal LOGFILE_TYPE idLogFileState;
        /// <summary>
        /// Flags which are used by the PollKeepSystemAwake
        /// to prevent unwanted shutdown modes and display fade
        /// </summary>
        internal uint f32AutoAwakeFlags;
        /// <summary>
        /// if a baudrate outside the range of acceptable serial port values from .NET was sent,
        /// the original requested value is stored into this extended form of baudrate.
        /// When the port is opened, the value is sent into the COMName in the same way as a setting would be done
        /// to allow user mode drivers (which more & more serial emulator makers use) for a standard
        /// </summary>
        internal int cBaudRateExtended;

        /// <summary>
        /// Read to detect auto-sleep and shutdown duration options.
        /// example : int res = PowerProf.SetThreadExecutionState( PowerProf.ES_SYSTEM_REQUIRED | PowerProf.ES_DISPLAY_REQUIRED | PowerProf.ES_CONTINUOUS );
        /// </summary>
        /// <returns>returns the previous state for any flags set</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// AutoAwakeFlags gets or sets
        /// </summary>
        public uint AutoAwakeFlags
        {
            // A value of 0 turns off the keep-awake calls in CharRead, CharWrite and
            // WaitForTransmitEmpty.
            get { return f32AutoAwakeFlags; }
            set { f32AutoAwakeFlags = value; }
        }

        /// <summary>
        /// BoardRouteCurrent property gets the current active debug route
        /// </summary>
        public _BoardRoute BoardRouteCurrent
        {
            // Reset to the default route by PortClose, and null after ReleaseAll.
            get { return bdrCurrent; }
        }

        /// <summary>
        /// Copyright gets or sets an a connected remote device's firmware copyright string
        /// The copyright of the firmware on the remote device is put in this property by
        /// Portopen and and by displaying a copyright in the ReadToDone which is readily available
        /// by issuing a "V," command on most firmware systems that support the copyright syntax
        /// </summary>
        public string Copyright
        {
            // Overwritten by PortOpen, by each PortOpenAndTest probe, and by ReadToDone whenever a
            // "-12" or "-C" result arrives.
            get { return strCopyright; }
            set { strCopyright = value; }
        }
        /// <summary>
        /// the last response from a board that was sent back as a response to a command
        /// This property gets the last comma response
        /// which is the standard syntax for returning information (as opposed to writing the number).  The
        /// ReadToDone method filters this string for the comma state and decodes the last comma result to
        /// this property.  By using a run-together numeric in this response, data can be returned to a calling
        /// app to control exection better.
        /// </summary>
        public string LastCommaResult
        {
            // Kept from an earlier response when the latest one has no comma or semicolon line.
            get { return strLastCommaResult; }
        }

        /// <summary>
        /// LastResponse property is expected to return the content of the last response printed by the
        /// firmware.  This property is probably the most useful unrestricted property
        /// </summary>
        public string LastResponse
        {
            // At most 256 characters, including the closing '*' or '~'.
            get { return strLastResponse; }
        }

        /// <summary>
        /// LastLine property would be the complete last with the trailing synch character removed
        /// </summary>
        public string LastLine
        {
            get { return strLastLine; }
        }

        /// <summary>
        /// FastIdleTime property
        /// </summary>
        public int FastIdleTime
        {
            // In milliseconds. It is the write timeout and the wait after commands not listed in
            // LongWaitCommands.
            get { return i32FastIdleTime; }
            set { i32FastIdleTime = value; }
        }

        /// <summary>
        /// PortName gets the most recent opened port's name
        /// </summary>
        public string PortName
        {
            // Set even when opening fails.
            get { return strPortName; }
        }

        #region HIDDEN Constructs

        /// <summary>
        /// achBuffer is the last string received
        /// </summary>
        internal char[] achBuffer = new char[256];
        /// <summary>
        /// achLastLine is the last line ending in '>' or '$'
        /// </summary>
        internal char[] achLastLine = new char[256];

        /// <summary>
        /// Default debug route handler
        /// </summary>
        internal _BoardRoute bdrDefault = new _BoardRoute();

        /// <summary>
        /// comport is the serial port communications class. It
        /// represents one serial bus interface.
        /// </summary>
        internal SerialPort comport = new SerialPort();

        /// <summary>
        /// CharWrite uses this for buffering the send commands
        /// </summary>
        internal byte[] arSendBytes = new byte[2];

        #endregion HIDDEN Constructs

        #region CONSTRUCTION AND DESTRUCTION

        /// <summary>
        /// constructor for the StepperBoardIO object. The default route is connected and defaults are set.
        /// </summary>
        public StepperBoardIO()
        {
            // Field initializers have already created bdrDefault and comport, and bdrCurrent is
            // still null, so the default route passes the change test and is added to the list.
            BoardConnect(bdrDefault);
            SetDefaults();
        }

        /// <summary>
        /// The UnknownBoard copyright is purged too.
        /// </summary>
        private void SetDefaults()
        {
            bdrCurrent = bdrDefault;

            strCopyright = string.Empty;
            strLastCommaResult = string.Empty;
            // The placeholder text shows in exception data when nothing has been read yet.
            strLastResponse = "This has never contacted remote";
            strPortName = string.Empty;

            i32FastIdleTime = 1000;

            idLogFileState = LOGFILE_TYPE.LOGFILE_CLOSED;

            f32AutoAwakeFlags = 1u;    // ES_SYSTEM_REQUIRED

            // 0 means PortOpenAndTest skips the extended rate.
            cBaudRateExtended = 0;
        }
        /// <summary>
        /// release all the stepper ios that have been created
        /// </summary>
        public void ReleaseAll()
        {
            // The port and log are closed while comport and the routes still exist. After the
            // nulling below, this instance can no longer do port I/O.
            PortClose();
            LogFileClose();
            SetDefaults();
            // Each route is detached from this io before the list is cleared.
            foreach (_BoardRoute stpio in this)
                stpio.StepperIO = null;
            this.Clear();

            bdrCurrent = null;
            bdrDefault = null;
            comport = null;
        }
        #endregion

        #region COMPORT PROPERTIES

        /// <summary>
        /// BaudRate property returns the board's current communication speed
        /// </summary>
        public int BaudRate
        {
            get { return comport.BaudRate; }
            set
            {
                // The port takes the value first, so a rate the SerialPort rejects throws before
                // cBaudRateExtended changes.
                comport.BaudRate = value;
                // the standard speeds are 2400, 4800, 9600, 19200; any other value is kept as the extended baudrate
                switch (value)
                {
                    // The four standard rates leave cBaudRateExtended as it was. Besides
                    // SetDefaults, only a non-standard rate changes it.
                    case 2400:
                        break;

                    case 4800:
                        break;

                    case 9600:
                        break;

                    case 19200:
                        break;

                    default:
                        cBaudRateExtended = value; // only one baudrate here for two highspeeds, this is how I get around it
                        break;
                }
            }
        }

        #endregion COMPORT PROPERTIES

        #region METHODS, ALPHABETICALLY ORDERED, BUT ASSOCIATED ROUGHLY IN ORDER
        /// <summary>
        /// BoardConnect makes bdrNew the current route, adds it to the list and attaches it to this io
        /// </summary>
        /// <param name="bdrNew"></param>
        public void BoardConnect(_BoardRoute bdrNew)
        {
            // when the boardroute was re-selected, an exception was raised for duplicate entries
            // when in fact the object was already in the list.  This changes the CONTAINS test first.
            if (bdrNew != bdrCurrent)
            {
                // bdrCurrent is assigned before MaySelectRoute because that method sends the route
                // held in bdrCurrent. Reconnecting the route that is already current does nothing
                // and does not resend it.
                bdrCurrent = bdrNew;
                if (!Contains(bdrNew))
                    Add(bdrNew);
                if (bdrNew.StepperIO != this)
                    bdrNew.StepperIO = this;
                MaySelectRoute();
            }
        }
        /// <summary>
        /// CharRead brings in one character with a time-out.
        /// A timeout returns -1, but other port failures will raise
        /// an exception.
        /// </summary>
        /// <returns></returns>
        public int CharRead(
            int cMSecMax   // maximum millisecond timeout for insert
            )
        {
            int chResult;
            // The timeout is set on every call because FlushInput, FlushRoute and ReadToDone each
            // pass a different limit.
            comport.ReadTimeout = cMSecMax;
            try
            {
                // Keep-awake runs before each byte, so a long transfer keeps resetting the system
                // idle timer.
                if (f32AutoAwakeFlags != 0)
                    PollKeepSystemAwake(f32AutoAwakeFlags);
                // ReadByte yields 0..255, leaving -1 free to mean a timeout here.
                chResult = comport.ReadByte();
                LogFileWrite(LOGFILE_TYPE.LOGFILE_READ, chResult);
            }
            catch (TimeoutException)
            {
                chResult = -1;
            }
            catch (Exception ex)
            {
                // ErrRaise does not return. Port errors other than a timeout leave this method as
                // StepperBoardPortIOException.
                ErrRaise(new StepperBoardPortIOException("StepperBoardIO.CharRead", "Unexpected error reading port data: see nested exception", ex));
                chResult = -1;
            }
            return chResult;
        }

        /// <summary>
        /// CharWrite spits out one character into the serial port
        /// </summary>
        /// <param name="chData"></param>
        public void CharWrite(int chData)
        {
            // Only the low 8 bits are sent: 0x141 goes out as 0x41.
            arSendBytes[0] = (byte)chData;
            // Writes use the fast idle time as their timeout, so PortOpenAndTest's 100 ms also
            // bounds writes.
            comport.WriteTimeout = i32FastIdleTime;
            try
            {
                if (f32AutoAwakeFlags != 0)
                    PollKeepSystemAwake(f32AutoAwakeFlags);
                comport.Write(arSendBytes, 0, 1); // writes the single character
            }
            catch (Exception ex)
            {
                ErrRaise(new StepperBoardPortIOException("StepperBoardIO.CharWrite", "Unexpected error writing port data: see nested exception", ex));

            }
            // Because ErrRaise throws, a character is logged as sent only after the write
            // succeeded.
            LogFileWrite(LOGFILE_TYPE.LOGFILE_WRITE, chData);
        }
        /// <summary>
        /// this function will raise and fill an exception if the copyright is inaccurate
        /// </summary>
        /// <param name="strFirmwareName">firmware copyright that is expected</param>
        /// <param name="strWhereFrom">a name usually given as object.method for the raised error</param>
        public void CheckCopyright(string strFirmwareName, string strWhereFrom)
        {
            if (WhichCopyright(strFirmwareName) == 0)
                ErrRaise(new StepperBoardFailedCopyrightException(strWhereFrom, "Detected incorrect firmware.\r\nExpected '" + strFirmwareName + "', saw copyright of:\r\n" + strCopyright));
        }

        /// <summary>
        /// ErrRaise is a single line exception builder that packages the current route's data and the io state
        /// into the exception and then throws it.
        /// </summary>
        /// <param name="ex"></param>
        public void ErrRaise(Exception ex)
        {
            // Route data is added first, then the io state. ErrRaise does not return.
            bdrCurrent.FillInExceptionData(ex);
            ErrRaiseWithNoBoardData(ex);
        }
        /// <summary>
        /// ErrRaiseWithNoBoardData is used in Open mode or when PortIo cannot connect to any firmware
        /// </summary>
        /// <param name="ex">exception created with all the nested data</param>
        public void ErrRaiseWithNoBoardData(Exception ex)
        {
            ex.Data["StepperBoardIO.Last.Board.Response"] = strLastResponse;
            ex.Data["StepperBoardIO.Last.Copyright.Seen"] = strCopyright;
            ex.Data["StepperBoardIO.Comport"] = strPortName;
            ex.Data["StepperBoardIO.Short.wait.idle.time"] = i32FastIdleTime;
            // With a log open, every raised exception is also written as an EVENT line before it
            // is thrown.
            if (swLogFile != null)
                LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, ex.ToString());
            throw ex;
        }

        /// <summary>
        /// This function delimits the firmware type and if a copyright is seen with a copyright of the type LIBRARY<.<.> EXTENDED\r\nREUSE, then
        /// the version number is extracted.
        /// </summary>
        /// <param name="idItemType"></param>
        /// <returns></returns>
        private string FirmwareCopyrightItem(
            int idItemType // 0 = FirmwareName, 1 = Firmware Version, 2 = Firmware Major Version, 3 =Minor Version
            )
        {
            // only valid for Extended firmware codes & present only if a copyright was found
            double fVersion;
            string strCopyrightText = strCopyright.ToUpper(); // this for the new versions
            strCopyrightText = strCopyrightText.Replace("@", "COPYRIGHT ");
            string[] astrItems = strCopyrightText.Split(achDelim, StringSplitOptions.RemoveEmptyEntries);
            if (astrItems.Length == 0)
                return "";
            if (idItemType == 0)
                return astrItems[0];
            foreach (string strItem in astrItems)
            {
                if (strItem.StartsWith("COPYRIGHT"))
                    break;
                if (double.TryParse(strItem, out fVersion))
                {
                    if (idItemType == 1)
                        return strItem;
                    astrItems = strItem.Split(achDotDelim); // further split the version number as major.minor
                    if (idItemType == 2)
                        return astrItems[0];       // major version string
                    // A version without a dot, e.g. "7", gives an empty minor part.
                    if (astrItems.Length > 1)  // who knows if this is ever valid?  it may be >x.0
                        return astrItems[1];     // minor version string
                    return string.Empty;
                }
            }
            return "BETA";
        }
        /// <summary>
        /// This function delimits the firmware type and if a copyright is seen with a copyright of the type LIBRARY<.<.> EXTENDED\r\nREUSE, then
        /// the version number is extracted.
        /// </summary>
        /// <returns></returns>
        public string FirmwareNameFromCopyright()
        {
            return FirmwareCopyrightItem(0);
        }
        /// <summary>
        /// This function returns the version number found in the copyright.  For example
        /// with a firmware that asserted a version number of 23.44 as a copyright, this function returns "23.44",
        /// FirmwareMajorVersionFromCopyright would return 23, and FirmwareMinorVersionFromCopyright would return 44;
        /// </summary>
        /// <returns>"", or a version number in the form "##.##"</returns>
        public string FirmwareVersionFromCopyright()
        {
            return FirmwareCopyrightItem(1);
        }
        /// <summary>
        /// This function returns the integer that would be detected as the left part of the top level version number as seen in the controller's copyright.
        /// EG, the full version number found in the copyright is 23.45 XPCI-32, so this function returns 23
        /// </summary>
        /// <returns>Integer value found from the copyright, or 0 for an illegal input</returns>
        public int FirmwareMajorVersionFromCopyright()
        {
            int i32Result;
            string str = FirmwareCopyrightItem(2);
            // "", "BETA" or any other non-integer text gives 0. Both "2.05" and "2.5" give major 2
            // and minor 5.
            if ((str != "") && (int.TryParse(str, out i32Result)))
                return i32Result;
            return 0;
        }
        /// <summary>
        /// This function returns the integer that would be detected as the right part of the top level version number as seen in the controller's copyright.
        /// EG, the full version number found in the copyright is 23.45 XPCI-32, so this function returns 45
        /// </summary>
        /// <returns>Integer value found from the copyright, or 0 for an illegal input</returns>
        public int FirmwareMinorVersionFromCopyright()
        {
            int i32Result;
            string str = FirmwareCopyrightItem(3);
            if ((str != "") && (int.TryParse(str, out i32Result)))
                return i32Result;
            return 0;
        }
        /// <summary>
        /// FlushCharacter property
        /// </summary>
        public char FlushCharacter
        {
            // FlushCharacter, LongIdleTime and LongWaitCommands act on the current route. They
            // change meaning whenever BoardConnect or PortClose swaps routes.
            get { return bdrCurrent.FlushCharacter; }
            set { bdrCurrent.FlushCharacter = value; }
        }

        /// <summary>
        /// the FlushInput method depends on the comport's discard buffer
        /// </summary>
        public void FlushInput()
        {
            // Transmission finishes before the discard. The loop then reads until a 1 ms read
            // times out, so bytes arriving after the discard are drained too. A device that keeps
            // sending keeps the loop running.
            WaitForTransmitEmpty();
            LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "FLUSHING SERIAL INPUT DATA");
            comport.DiscardInBuffer();
            // for cleanliness, this loop must be ended by the timeout and not by a received token
            while (CharRead(1) != -1) ; // modified in 28 may 2010 for faster response
        }

        /// <summary>
        /// This does an input cleanup after the route selection sequence is sent.
        /// </summary>
        public void FlushRoute()
        {
            int i = 0;
            CharWrite(bdrCurrent.chFlush); // start with cleanup char
            // At most 1000 characters are purged, each waited for up to the fast idle time. The
            // logged count is 1000 when that cap was hit.
            for (; i < 1000; i++)  // 24 may 2010
            {
                if (CharRead(i32FastIdleTime) == -1)
                    break;
            }
            LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "StepperBoard.FlushRoute purged " + i + " characters received...");
        }
        /// <summary>
        /// Not posted into the release, but sometimes this is useful
        /// to get a heads up on the serial port names
        /// </summary>
        public string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// LongIdleTime property is an amount of time to wait for responses after sending <CR> or
        /// a command from the Current Route's LongWaitCommands list
        /// </summary>
        public int LongIdleTime
        {
            get { return bdrCurrent.LongIdleTime; }
            set { bdrCurrent.LongIdleTime = value; }
        }

        /// <summary>
        /// InterpretSwitch performs a single user "/" command which may request port open, baudrate,
        /// long wait commands or long idle time
        /// </summary>
        /// <param name="strSwitch">example: "/B,19200" or "/P,COM3"</param>
        private void InterpretSwitch(string strSwitch)
        {
            // Switches have the form "/X,value": index 1 is the letter, and Substring(3) skips the
            // slash, the letter and one separator. A string shorter than three characters throws
            // ArgumentOutOfRangeException.
            string strOption = strSwitch.Substring(3);
            switch (strSwitch[1])
            {
                case 'B':
                case 'b':
                    // int.Parse throws FormatException on non-numeric text.
                    BaudRate = int.Parse(strOption);
                    break;

                case 'C':
                case 'c':
                    LongWaitCommands = strOption;
                    break;

                case 'I':
                case 'i':
                    LongIdleTime = int.Parse(strOption);
                    break;

                case 'P':
                case 'p':
                    // "/P," opens with an empty name, which starts the port search.
                    PortOpen(strOption);
                    break;

                default:
                    ErrRaise(new StepperBoardIllegalArgumentException("StepperBoardIO.InterpretSwitch", "Unknown command requested: Command was <" + strSwitch + ">"));
                    break;
            }
        }

        /// <summary>
        /// LogFileClose closes the open log file if any.
        /// </summary>
        public void LogFileClose()
        {
            if (swLogFile != null)
            {
                // The closing line is written while the stream is still open. The state is reset
                // even when no file was open.
                LogFileWriteTime(LOGFILE_TYPE.LOGFILE_CLOSED, "LOG FILE CLOSED");
                swLogFile.Close();
                swLogFile = null;
            }
            idLogFileState = LOGFILE_TYPE.LOGFILE_CLOSED;
        }
        /// <summary>
        /// LogFileFlush just flushes the state to the actual disk drive stream.
        /// </summary>
        public void LogFileFlush()
        {
            if (swLogFile != null)
                swLogFile.Flush();
        }

        /// <summary>
        /// LogFileOpen opens a log file for writing.  If there is an open logfile in the
        /// buffers, then the file is closed before the next file is opened.
        /// </summary>
        /// <param name="strFileName">name for output file</param>
        public void LogFileOpen(string strFileName)
        {
            LogFileClose();  // this guarantees valid output behavior for writedth and nonnull 
            // Append mode keeps earlier sessions. Encoding.ASCII writes non-ASCII characters in
            // logged strings as '?'.
            swLogFile = new StreamWriter(strFileName, true, Encoding.ASCII); // this will append one character at a time
            idLogFileState = LOGFILE_TYPE.LOGFILE_HEADER;
            LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "LOG File '" + strFileName + "' opened.");
        }

        /// <summary>
        /// LogFileWrite writes a single character to the logfile.  Characters outside
        /// the printable range are written as a hex code.
        /// </summary>
        /// <param name="idReqLogType">Event info about log file data being written</param>
        /// <param name="ch">character to log.</param>
        public void LogFileWrite(LOGFILE_TYPE idReqLogType, char ch)
        {
            if (swLogFile != null)
            {
                // A new timestamped line starts only when the kind of traffic changes, so
                // consecutive received bytes share one RCVD line.
                if (idReqLogType != idLogFileState)
                    LogFileWriteTime(idReqLogType, "");
                // Bytes outside ' '..'~' are logged in hex, e.g. CR as "(0x0D)". X2 is a minimum
                // width, so 0x141 logs as "(0x141)".
                if ((ch < ' ') || (ch > '~'))
                {
                    swLogFile.Write('(');
                    swLogFile.Write('0');
                    swLogFile.Write('x');
                    swLogFile.Write(((int)ch).ToString("X2"));
                    swLogFile.Write(')');
                    return;
                }
                swLogFile.Write(ch);
                return;
            }
        }
        /// <summary>
        /// LogFileWrite writes a single character to the logfile.  Characters outside
        /// the printable range are written as a hex code.
        /// </summary>
        /// <param name="idReqLogType">Event info about log file data being written</param>
        /// <param name="ch">character to log.</param>
        public void LogFileWrite(LOGFILE_TYPE idReqLogType, byte ch)
        {
            LogFileWrite(idReqLogType, (char)ch);
        }
        /// <summary>
        /// LogFileWrite writes a single character to the logfile.  Characters outside
        /// the printable range are written as a hex code.
        /// </summary>
        /// <param name="idReqLogType">Event info about log file data being written</param>
        /// <param name="ch">character to log.</param>
        public void LogFileWrite(LOGFILE_TYPE idReqLogType, int ch)
        {
            // The cast keeps the low 16 bits of the int.
            LogFileWrite(idReqLogType, (char)ch);
        }

        /// <summary>
        /// LogFileWrite writes an entire string to the logfile if it is open.
        /// </summary>
        /// <param name="idReqLogType">Event info about log file data being written</param>
        /// <param name="str">string to log</param>
        public void LogFileWrite(LOGFILE_TYPE idReqLogType, string str)
        {
            if (swLogFile != null)
            {
                if (idReqLogType != idLogFileState)
                    LogFileWriteTime(idReqLogType, "");
                swLogFile.Write(str);
            }
        }

        /// <summary>
        /// LogFileWriteTime writes a single timestamp group, which usually results in a date-stamp of the
        /// transition from set to set.
        /// </summary>
        /// <param name="idReqLogType">event details about the new log file wuality received</param>
        public void LogFileWriteTime(LOGFILE_TYPE idReqLogType, string strMessage)
        {
            if (swLogFile != null)
            {
                // The state is set before writing, so following LogFileWrite calls of the same
                // kind add no further header.
                idLogFileState = idReqLogType;
                swLogFile.WriteLine();
                swLogFile.Write(System.DateTime.Now.ToString("yyyyMMdd-HH:mm:ss.fff: "));
                switch (idLogFileState)
                {
                    case LOGFILE_TYPE.LOGFILE_CLOSED:
                        swLogFile.Write("LOG FILE CLOSING:");
                        break;

                    case LOGFILE_TYPE.LOGFILE_HEADER:
                        swLogFile.Write("EVENT:");
                        break;

                    case LOGFILE_TYPE.LOGFILE_READ:
                        swLogFile.Write("RCVD:");
                        break;

                    case LOGFILE_TYPE.LOGFILE_WRITE:
                        swLogFile.Write("SENT:");
                        break;

                    case LOGFILE_TYPE.LOGFILE_PROBLEM:
                        swLogFile.Write("PROBLEM:");
                        break;

                    default:
                        swLogFile.Write("UNKNOWN STATE (" + idReqLogType + "):");
                        break;
                }
                swLogFile.Write(strMessage);
                // Every header line is flushed to disk at once.
                LogFileFlush();
            }
        }

        /// <summary>
        /// LongWaitCommands property is a character group of commands to wait longer for serial responses than the idle time
        /// expected for single commands.
        /// </summary>
        public string LongWaitCommands
        {
            get { return bdrCurrent.LongWaitCommands; }
            set { bdrCurrent.LongWaitCommands = value; }
        }

        /// <summary>
        /// MaySelectRoute does nothing if no route is selected, or if the port is not open when the function is called
        /// </summary>
        public void MaySelectRoute()
        {
            // Route selection needs both a non-empty route and an open port. The reply it provokes
            // is discarded by FlushInput.
            if ((bdrCurrent.strRoute != String.Empty) && comport.IsOpen)
            {
                StringWrite(bdrCurrent.strRoute); // writes the route
                FlushInput();
            }
        }

        /// <summary>
        /// ParseCurrentResult is called by ReadToDone.  It extracts the last comma result from the last response,
        /// and collects the copyright lines that follow a "-12" or "-C" comma result.
        /// </summary>
        private void ParseCurrentResult()
        {
            // '*' is removed everywhere, but '~' only when it is not the first character, so a
            // response starting with '~' keeps it.
            string strLocalResult = strLastResponse.Replace("*", ""); // asterisk is only idle indicator not commonly removed
            if (strLocalResult.IndexOf('~') > 0)
                strLocalResult = strLocalResult.Replace("~", ""); // replaces the command start token
            string[] astrLocalCommaResults = strLocalResult.Split(achLineDelim, StringSplitOptions.RemoveEmptyEntries);
            bool bCopyright = false;
            foreach (string strLine in astrLocalCommaResults)
            {
                if (bCopyright)
                {
                    if (strLine != "")
                        if (strCopyright.Length > 0)
                            strCopyright += "\r\n" + strLine;
                        else
                            strCopyright = strLine;
                    continue;
                }
                string[] astrCommand = strLine.Split(achItemDelim); // isolate the comma response
                // Lines with fewer than two comma or semicolon items leave LastCommaResult
                // untouched. It then keeps the value from an earlier line or an earlier ReadToDone
                // call.
                if (astrCommand.Length >= 2)
                {
                    strLastCommaResult = astrCommand[1];
                    if ((strLastCommaResult == "-12") || (strLastCommaResult == "-C"))
                    {
                        bCopyright = true; // turns on the copyright display only state
                        strCopyright = "";
                        continue;
                    }
                    // For ordinary lines the result is the last item, e.g. "A,5,17" gives "17".
                    strLastCommaResult = astrCommand[astrCommand.Length - 1];
                    // Any ';' on the line makes the last item hex with an optional leading minus:
                    // "P;1F" becomes "31" and "P;-A" becomes "-10".
                    if (strLine.Contains(";"))
                    {
                        // ok this could look odd, but a decimal conversion must be done at this time to sort this number in 32bit two-complement form
                        int i32Val;
                        if (strLastCommaResult[0] == '-')
                            i32Val = -(int.Parse(strLastCommaResult.Substring(1), System.Globalization.NumberStyles.HexNumber));
                        else
                            i32Val = (int.Parse(strLastCommaResult, System.Globalization.NumberStyles.HexNumber));
                        strLastCommaResult = i32Val.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// PollKeepSystemAwake performs a kernel state poll for sleep and shutdown monitors.  While I cannot say this is 100%
        /// proof for any example, it is usually impossible to keep a monitor or desktop locked and available for pen events because
        /// of the aggressive Shutdown Failure Monitor on current .NET WinXP and Win2K compiled program executables.
        /// https://www.pinvoke.net/default.aspx/kernel32/SetThreadExecutionState.html
        /// </summary>
        /// <param name="f32AwakeFlags">constants or'ed together for system awake and display fade</param>
        /// <returns>flags retrieved in testing all requested flags can be cleared and only an invalid styles error fetched or a return with zero if all requested flags are already refreshed
        /// or a new flag was set that was already awake.</returns>
        public uint PollKeepSystemAwake(uint f32AwakeFlags)
        {
            // Without ES_CONTINUOUS the flags reset the idle timers only once, which is why the
            // I/O paths call this before each byte. The Win32 call returns the previous state, or
            // 0 on failure.
            return SetThreadExecutionState(f32AwakeFlags);
        }
        /// <summary>
        /// PortClose closes the port if it is open
        /// </summary>
        public void PortClose()
        {
            // Closing drops back to the default route even when the port was not open.
            bdrCurrent = bdrDefault;
            if (comport.IsOpen)
            {
                LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "Closed COM port");
                comport.Close();
            }
        }
        /// <summary>
        /// PortIsOpen method returns a positive number if the port is open.
        /// </summary>
        /// <returns>true if the port is open, false if it is closed.</returns>
        public bool PortIsOpen()
        {
            return comport.IsOpen;
        }
        /// <summary>
        /// PortFindAndOpen closes the active port and then searches the set of communications ports
        /// for a port with a stepper board that answers with a copyright
        /// </summary>
        /// <returns>true if a port with a valid endpoint was found</returns>
        public bool PortFindAndOpen()
        {
            // Ports are tried in the order GetPortNames returns them. A port that throws is
            // skipped, and the first one that passes is left open.
            PortClose();
            foreach (string strName in GetPortNames())
            {
                try
                {
                    PortOpenAndTest(strName);
                }
                catch
                {
                    continue; // test the next port name in the list
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// PortOpen property opens the port if it exists and if it is not already open, first closing it if it was already opened
        /// </summary>
        /// <param name="strReqPortName"></param>
        public void PortOpen(string strReqPortName)
        {
            // PortClose also resets the current route to the default, so a selected route must be
            // reconnected with BoardConnect after reopening.
            PortClose(); // purge the port stuff
            strCopyright = "";
            strLastCommaResult = "";
            strLastResponse = "This has never contacted remote since port open";
            if (strReqPortName == "")
            {
                // An empty name runs the port search instead of opening a named port. The search
                // opens each candidate through this method again.
                PortOpenAndTest(strReqPortName); //  this will try to find a matching endpoint or raise a port error
                return;
            }
            // open the port based on the requested name or number
            strPortName = strReqPortName;
            LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "Opening COM port " + strPortName);
            comport.PortName = strPortName;
            try
            {
                comport.Open();
            }
            catch (Exception ex)
            {
                // ErrRaise does not return, so a failed open leaves the port closed.
                ErrRaise(new StepperBoardPortOpenException("StepperBoardIO.PortOpen", "Requested port could not be opened: see nested exception for more information", ex));
            }
        }

        /// <summary>
        /// PortOpenAndTest property attempts to open the port and verify a correct .NET SerialPort connection with a valid stepper board endpoint
        /// by checking the copyright of the firmware
        /// </summary>
        /// <param name="strNewPortName">Default in which case the port will try to find an endpoint automatically</param>
        public void PortOpenAndTest(string strNewPortName)
        {
            // An empty name searches every port via PortFindAndOpen, which calls back here with
            // non-empty names. When none answers, ErrRaise throws, so control never reaches
            // PortOpen("").
            if (strNewPortName == "")
            {
                if (PortFindAndOpen())
                    return;
                ErrRaise(new StepperBoardPortOpenException("StepperBoardIO.PortOpenAndTest", "Failed to find communications port with valid StepperBoard product"));
            }
            PortOpen(strNewPortName);
            // Verbose mode is switched off for the probe so a reply without a line feed is not
            // raised as a synch error. Both it and the fast idle time are restored after the loop.
            bool fHolder = bdrCurrent.fVerboseResponse;
            bdrCurrent.fVerboseResponse = false;  // turned back to its original state after testing
            int errStep = 0;
            int tmpFastIdle = i32FastIdleTime;
            // 100 ms bounds each write, each FlushRoute read and each short-command wait while
            // probing.
            i32FastIdleTime = 100; // one second too long for just a copyrigthcheck...
            for (int loop = 0; loop < 5; loop++)
            {
                // experience has shown me that it is so useful to test at higher baud rates after using lower baud rates that I keep all 5 in the loop now
                int sBaudTest;
                switch (loop)
                {
                    case 0:
                        if (cBaudRateExtended <= 0)
                            continue;
                        sBaudTest = cBaudRateExtended;
                        break;

                    case 1:
                        sBaudTest = 19200;
                        break;

                    case 2:
                        sBaudTest = 9600;
                        break;

                    case 3:
                        sBaudTest = 4800;
                        break;

                    default:
                        sBaudTest = 2400;
                        break;
                }
                // Assigning a standard rate keeps cBaudRateExtended, so the extended value
                // survives the lower-rate attempts.
                BaudRate = sBaudTest;
                LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "Testing port at baud rate " + sBaudTest);
                strCopyright = "NO COPYRIGHT";
                // Any exception here, including a write timeout from FlushRoute, is caught so the
                // next rate is tried.
                try
                {
                    FlushRoute(); // flushes to detect port draining timeout
                    StringWriteCommandSequence("00{}-12?");
                    if (strCopyright == "NO COPYRIGHT")
                    {
                        errStep = 3; // raise a copyright error if none is found
                        LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "...Extract of copyright failed.  The last response from the board was \r\n" + strLastResponse);
                    }
                    else
                    {
                        errStep = 0;
                        LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "... Copyright found! " + strCopyright);
                        break;
                    }
                }
                catch
                {
                    // timeout opening the port waiting for a response from the device
                    LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "... timeout on send of copyright request");
                    errStep = 2; // set up flag for no port to be found, no hardware or nothing attached
                }
            }
            // restore VERBOSE Response flag back to requested setting prior to method.
            bdrCurrent.fVerboseResponse = fHolder;
            i32FastIdleTime = tmpFastIdle;
            if (errStep == 0)
                return;
            LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "...could not connect to StepperBoard product on " + strNewPortName);
            PortClose();
            if (errStep == 1)
                ErrRaise(new StepperBoardPortOpenException("StepperBoardIO.PortOpenAndTest", "Failed to open communications port <" + strNewPortName + ">"));
            ErrRaise(new StepperBoardFailedCopyrightException("StepperBoardIO.PortOpenAndTest", "Failed to detect a valid copyright on port <" + strNewPortName + ">.  Saw:\r\n" + strLastResponse));
        }
        /// <summary>
        /// ReadToDone is used by StringWriteCommandsequence to wait for an idle indicator in the response from the board, including handling all issues for verbose mode.
        /// Usually the verbosity is consigned to the board that is receiving it's route, and the literal responses are displayed if the board is receiving
        /// its route through another board.  This function is called by the various parameter query functions and the board operation functions
        /// </summary>
        /// <param name="cMSecMax">usually 1000 for operation or for many write and execute operations, and up to 2000 if the operation will likely default to complete the long
        /// operation and return an idle state.  </param>
        /// <returns></returns>
        public int ReadToDone(
            int cMSecMax   // maximum millisecond timeout for insert. default of maybe 250
            )
        {
            // ReadToDone returns -1 when a read times out, 0 (STP_IDLE_DONE) when '*' arrives and
            // 1 (STP_ERR_READTODONE_PAUSED) when '~' arrives. The closing '*' or '~' is stored in
            // both buffers before the loop breaks.
            int chRead = 0;
            strLastResponse = "";
            strLastLine = "";
            bool fElevateToVerbose;
            int i32Len = 0;
            int i32LineLen = 0;
            // In verbose mode a line feed must arrive before the response ends. Otherwise the flag
            // survives the loop and the synch exception is raised below.
            fElevateToVerbose = bdrCurrent.fVerboseResponse;
            while (chRead >= 0)
            {
                chRead = CharRead(cMSecMax);
                if (chRead < 0)
                    break;  // port timeout, device is not idle
                switch (chRead)
                {
                    case '\n':
                        i32LineLen = 0;
                        fElevateToVerbose = false;
                        break;

                    // A carriage return or line feed restarts the line without clearing it, so
                    // LastLine holds only the text after the last line break. For "A,1\r\nB*" it
                    // is "B*".
                    case '\r':
                        i32LineLen = 0;
                        break;

                    // NUL bytes reach neither the line buffer nor, because of the chRead > 0 test,
                    // the response buffer.
                    case 0:
                        break;

                    default:
                        // A 257th character on one line raises the synch exception, which ends the
                        // read.
                        if (i32LineLen < 256)
                            achLastLine[i32LineLen++] = (char)chRead;
                        else
                            ErrRaise(new StepperBoardFailedSynchException("StepperBoardIO.ReadToDone", "Failed to synchrononize with board - more than 255 characters received for a response."));
                        break;
                }
                // The response buffer keeps only the first 256 characters. Anything later is read
                // and dropped without error.
                if ((chRead > 0) && (i32Len < 256))
                    achBuffer[i32Len++] = (char)chRead; // builds last string
                if (chRead == '*')
                {
                    chRead = STP_IDLE_DONE;
                    break;  // break if we found an idle state on the command listener
                }
                else if (chRead == '~')
                {
                    chRead = STP_ERR_READTODONE_PAUSED;
                    break;  // flags a command has been issued already, break still needed here
                }
            }
            if (i32Len > 0)
                strLastResponse = new string(achBuffer, 0, i32Len);
            else
                strLastResponse = "";
            if (i32LineLen > 0)
                strLastLine = new string(achLastLine, 0, i32LineLen);
            else
                strLastLine = "";
            // The response strings are built before this check so the raised exception carries the
            // partial response. ParseCurrentResult is skipped when it throws.
            if (fElevateToVerbose)
                ErrRaise(new StepperBoardFailedSynchException("StepperBoardIO.ReadToDone", "Failed to synchrononize with board"));
            // Parsing also runs after a timeout, on whatever partial response arrived.
            ParseCurrentResult();
            LogFileFlush();
            return chRead;
        }

        /// <summary>
        /// all data strings written into the board MUST be sent out through this gateway.  Each character is
        /// written through CharWrite and the log is flushed at the end.
        /// </summary>
        /// <param name="strBuffer">console console data that will be written</param>
        public void StringWrite(string strBuffer)
        {
            // No responses are awaited here. Each character is written and logged through
            // CharWrite.
            foreach (char ch in strBuffer)
            {
                CharWrite(ch);
            }
            LogFileFlush();
        }
        /// <summary>
        /// StringWriteCommandSequence performs a single command string input event through the serial port.  A string starting
        /// with '/' is interpreted as a switch; otherwise each command character is followed by a wait for the board's idle response.
        /// </summary>
        /// <param name="strBuffer"></param>
        /// <returns>0 when all commands completed idle, otherwise the non zero ReadToDone result that stopped the sequence</returns>
        public int StringWriteCommandSequence(string strBuffer)
        {
            // A '/' switch is handled locally. Nothing is sent to the board and the returned value
            // is 0.
            if (strBuffer.StartsWith("/"))
            {
                InterpretSwitch(strBuffer); // port control and rapid stepper I/O selector switches - this uses the external C# constructions
                return 0;
            }
            // Each character is written and, unless excluded below, followed by a ReadToDone wait.
            // For "00{}-12?" only the final '?' waits.
            foreach (char chSingle in strBuffer)
            {
                // the controller will timeout from the wait for a response to the command
                // and ReadToDone returns -1 instead of hanging.
                CharWrite(chSingle);
                // This covers '{', '|', '}', '~' and every character above them.
                if (chSingle >= '{')
                {
                    // characters from '{' upward are sent without waiting for a response
                    continue;
                }
                // Digits, signs and separators are treated as data for the following command and
                // get no wait.
                if ("0123456789-+<>$.,;".IndexOf(chSingle) >= 0)
                    continue;
                int i32IdleTime = i32FastIdleTime;
                // The lookup upper-cases the command, so letters in LongWaitCommands match only
                // when stored in upper case.
                if ((bdrCurrent.strLongWaitCommands.IndexOf(char.ToUpper(chSingle)) >= 0))
                    i32IdleTime = bdrCurrent.i32LongIdleTime;
                int dwReadRes = ReadToDone(i32IdleTime);
                // A timeout (-1) or a '~' pause (1) stops the sequence, and the remaining
                // characters are not sent.
                if (dwReadRes != 0)
                {
                    LogFileFlush();
                    return dwReadRes; // no further keys can be processed since a command was issued
                }
            }
            LogFileFlush();
            return 0;
        }
        /// <summary>
        /// StringWriteData is the preferred form for an integer write into the firmware's data space
        /// </summary>
        /// <param name="lValue"></param>
        public void StringWriteData(int lValue)
        {
            // Decimal text is sent with no wait for a reply, e.g. -42 goes out as "-42".
            StringWrite(lValue.ToString());
        }
        /// <summary>
        /// StringWriteData is the preferred form for an unsigned integer write into the firmware's data space
        /// </summary>
        /// <param name="ulValue"></param>
        public void StringWriteData(uint ulValue)
        {
            StringWrite(ulValue.ToString());
        }
        /// <summary>
        /// StringWriteDataThenCommand writes an integer and then writes a command sequence
        /// </summary>
        /// <param name="lValue"></param>
        /// <param name="strCmd"></param>
        public int StringWriteDataThenCommand(int lValue, string strCmd)
        {
            // The digits go out unwaited, then the command sequence result (0, -1 or 1) is
            // returned.
            StringWriteData(lValue);
            return StringWriteCommandSequence(strCmd);
        }
        /// <summary>
        /// StringWriteDataThenCommand writes an integer and then writes a command sequence
        /// </summary>
        /// <param name="ulValue"></param>
        /// <param name="strCmd"></param>
        public int StringWriteDataThenCommand(uint ulValue, string strCmd)
        {
            StringWriteData(ulValue);
            return StringWriteCommandSequence(strCmd);
        }

        /// <summary>
        /// WaitForTransmitEmpty waits for the .NET serialport class to obtain a
        /// 0 character count transmit queue
        /// </summary>
        public void WaitForTransmitEmpty()
        {
            LogFileWriteTime(LOGFILE_TYPE.LOGFILE_HEADER, "WAITING FOR SERIAL OUTPUT DATA TO BE ALL SENT");
            do
            {
                // There is no time limit. The loop returns only when BytesToWrite reaches 0,
                // sleeping about 1 ms per poll.
                if (f32AutoAwakeFlags != 0)
                    PollKeepSystemAwake(f32AutoAwakeFlags);
                System.Threading.Thread.Sleep(1);
            }
            while (comport.BytesToWrite != 0);
        }

        /// <summary>
        /// WhichCopyright extracts a case insensitive copyright substring from the firmware that is detected to be seen as the last copyright string
        /// </summary>
        /// <param name="strFirmwareName">one or more spaces delimited firmware name token groups which contain a sufficient number of unique words to identify a specific firmware copyright, e.g. "RAMP HSSFSTEPPER"</param>
        /// <returns>1 based index of the first matching token, or 0 if none matched</returns>
        public int WhichCopyright(
            string strFirmwareName
        )
        {
            int i32Items = 0;
            // An empty separator array makes Split break on white space.
            string[] astrList = strFirmwareName.Split(new char[] {}, StringSplitOptions.RemoveEmptyEntries); // split on white space
            foreach (string str in astrList)
            {
                i32Items++;
                if (strCopyright.StartsWith(str, StringComparison.OrdinalIgnoreCase))
                    return i32Items;
            }
            return 0;
        }
        #endregion
        #region DATA TABLES
        /// <summary>
        /// strDelimiters parses errant cr,lf response and any comment getting into the copyright
        /// </summary>
        public static readonly char[] achDelim = new char[] { '\r', '\n', ':', '$', ' ' };
        /// <summary>
        /// strLineDelimiters parses errant cr,lf response and any comment getting into the copyright
        /// </summary>
        public static readonly char[] achLineDelim = new char[] { '\r', '\n' };
        /// <summary>
        /// parses response lines that are delimited by a comma or a semicolon
        /// </summary>
        public static readonly char[] achItemDelim = new char[] { ',', ';' };
        /// <summary>
        /// splits a version number into major and minor parts
        /// </summary>
        public static readonly char[] achDotDelim = new char[] { '.' };
        #endregion

        /// <summary>
        /// LOGFILE_TYPE
        /// </summary>
        public enum LOGFILE_TYPE
        {
            /// <summary>
            /// Each value is both the current log line's kind and its tag. LOGFILE_CLOSED doubles
            /// as the closing tag.
            /// </summary>
            LOGFILE_CLOSED = 0,
            LOGFILE_HEADER = 1,
            LOGFILE_READ = 2,
            LOGFILE_WRITE = 3,
            LOGFILE_PROBLEM = 4
        };
    }
}
