/*
 * Drives a four-axis stepper board by sending one-letter commands through the base SendCmd and
 * SendValueAndCmd, while tracking the motor selection, the address mode and the board's wait
 * state. Motion commands go through SendGOrACommand, which parses the reply and then either waits
 * for a full stop or polls IdleWait. IdleWait sends "i", reads the reply through
 * PackedLastResponse, which rewrites some short replies, and maps the first character to an
 * NC_IDLE_xxx code. ParseLastWaitResponse does a similar mapping into idLastWaitType and
 * cLastQueueCount. fsCurrentMotorSelections caches the last mask sent with "M", so repeated
 * selects are skipped, and ResetBoard sets that cache to all four motors.
 */
namespace LORROREL.StepperBoard
{
    /// <summary>
    /// Demonstration firmware shell for an all in stepper C# class for StepperBoardIO class.
    /// Uses a device class defined in terms of a completely abstract I/O API, providing a local shell.
    /// </summary>
    public class _FourAxisBoardNC : _BaseFirmware
    {
        /// <summary>
        /// Motor ids are single-bit flags combined with |, for example X|Y = 6; idMotorCurrent is
        /// 0, and SelectMotor ignores a zero mask, so it keeps the existing selection.
        /// </summary>
        public const int idMotorCurrent = 0;
        public const int idMotorW = 1;
        public const int idMotorX = 2;
        public const int idMotorY = 4;
        public const int idMotorZ = 8;
        public const int idMotorXY = idMotorX | idMotorY;
        public const int idMotorWXYZ = idMotorW | idMotorX | idMotorY | idMotorZ;
        /// <summary>
        /// IdleWait returns every code here except TIMED_OUT; ParseLastWaitResponse returns
        /// TIMED_OUT for an empty or unrecognised reply.
        /// </summary>
        public const int NC_IDLE_TIMED_OUT = -1;  // Some error like missing response to idle query
        public const int NC_IDLE_DONE = 0;
        public const int NC_IDLE_WAITING_ON_GOTO = 1;  // Board reports that the platform is moving to a position
        public const int NC_IDLE_WAITING_ON_QUEUE_SPACE = 2; // Command queue still full, perhaps slow communications...
        public const int NC_IDLE_WAITING_ON_PAUSE = 3; // Paused drive coils and moving towards stopped
        public const int NC_IDLE_INSTANT_STOP = 4;  // Instant stop commands

        protected int idLastWaitType; // See NC_IDLE_xxx constants
        protected int cLastQueueCount; // How many commands are in board queue, if data is enabled
        protected int idWaitType;		// Derived classes fill this in to say what ID response to check for waits
        /// <summary>
        /// Holds the last mask sent with "M" and starts at 0, so the first nonzero SelectMotor
        /// always sends.
        /// </summary>
        protected int fsCurrentMotorSelections;
        protected internal bool fAutoWaitOnMotionComplete;
        protected bool fUpdateModeIsAbsolute;
        protected int sMaxRate;   // -1, means not yet valid
        /// <summary>
        /// PackedLastResponse puts this in front of a two-character reply that starts with a digit
        /// when idWaitType is 0.
        /// </summary>
        protected string strLastCmdSent;

        public _FourAxisBoardNC(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames)
            : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            // While this is true, SendGOrACommand and WaitOrTrap block in IdleWaitForFullyStopped
            // instead of doing a single poll.
            AutoWaitOnMotionComplete = true; // Note - this default has to match the board system defaults...
            fUpdateModeIsAbsolute = true;
            strLastCmdSent = "I"; // Whatever -- this limits what bytes from 0 to '9' are eaten in PackedLastResponse
        }

        public bool AutoWaitOnMotionComplete
        {
            get { return fAutoWaitOnMotionComplete; }
            set { fAutoWaitOnMotionComplete = value; }
        }

        public int LastQueueCount
        {
            get { return cLastQueueCount; }
        }
        public int LastWaitType
        {
            get { return idLastWaitType; }
        }
        public virtual int MaxRate
        {
            get { return sMaxRate; }
        }

        public bool UpdateModeIsAbsolute  // Replaces fsUpdateModeIsRelative from 4D boards
        {
            get { return fUpdateModeIsAbsolute; }
            // The setter goes through the virtual SetAddressMode, so an override can also talk to
            // the board; here the flag only picks uppercase (absolute) or lowercase (relative)
            // letters in the SetRequestedxLocation methods.
            set { SetAddressMode(value); }
        }

        public virtual void SetAddressMode(bool fNewUpdateModeIsAbsolute)
        {
           fUpdateModeIsAbsolute = fNewUpdateModeIsAbsolute;
        }

        /// <summary>
        /// Sends the mask with "T" with no sense-level bits.
        /// </summary>
        public void BlockLimitSwitches(int fsLimitSwitchesToBlock)
        {
            SetLimitSwitchEnables(fsLimitSwitchesToBlock);
        }

        /// <summary>
        /// The begin angle, step count and step size go out as "B", "C" and "D", then the radius,
        /// all before the "A" command that SendGOrACommand sends and waits on.
        /// </summary>
        public void DrawArc(int lRadius, int lBeginAngleInDegroids, int cSteps, int cStepSize)
        {
            SendValueAndCmd(lBeginAngleInDegroids, "B");
            SendValueAndCmd(cSteps, "C");
            SendValueAndCmd(cStepSize, "D");
            SendValueAndCmd(lRadius, string.Empty); // Not really empty, this redirects to board select
            SendGOrACommand("A"); // Parse out the CR responses
        }

        public void DrawArc(int lRadius, int lBeginAngleInDegroids, int cSteps, int cStepSize, int cStopSteps)
        {
            // The stop-step count goes out as lowercase "c" ahead of the regular arc sequence.
            SendValueAndCmd(cStopSteps, "c");
            DrawArc(lRadius, lBeginAngleInDegroids, cSteps, cStepSize);
        }

        private void SendGOrACommand(string strCmd)
        {
            // Go to a point and draw an arc have the same response as well...
            int lStatus = SendCmd(strCmd);
            // Recorded so PackedLastResponse can prefix a digit-first two-character reply with "G"
            // or "A".
            strLastCmdSent = strCmd;
            // A -1 status flushes the route and skips parsing; otherwise the reply updates
            // idLastWaitType and cLastQueueCount.
            if (lStatus == -1)
            {
                hStepperIO.FlushRoute();
            }
            else
            {
                ParseLastWaitResponse();
            }

            // In auto-wait mode the call blocks until IdleWait reports done, and raises on pause
            // or instant stop.
            if (fAutoWaitOnMotionComplete)
            {
                IdleWaitForFullyStopped();
                return;
            }

            // Otherwise IdleWait is polled with a 1000 ms cap, and the loop returns once the board
            // is done or reports a goto in progress, so it does not wait for the motion to end.
            // Queue-space codes poll again. If SendCmd returned 0 the loop is skipped entirely.
            while (lStatus != NC_IDLE_DONE)
            {
                lStatus = IdleWait(1000); // Sanity check length...

                switch (lStatus)
                {
                    case NC_IDLE_DONE:
                    case NC_IDLE_WAITING_ON_GOTO:
                        return;
                    case NC_IDLE_WAITING_ON_PAUSE:
                    case NC_IDLE_INSTANT_STOP:
                        this.ErrRaise(new StepperBoardUnexpectedlyPausedException("_FourAxisBoardNC.SendGOrACommand", "Controller is paused during command '" + strCmd + "'"));
                        break;
                }
            }
        }


        public void GoToLocation(int lW, int lX, int lY, int lZ)
        {
            // The four targets use absolute or relative letters according to UpdateModeIsAbsolute,
            // and then "G" starts the move.
            SetRequestedLocation(lW, lX, lY, lZ);
            SendGOrACommand("G");
        }

        public virtual int IdleWait(int lMaxWait)
        {
            // Zero or a negative value means 1000; IdleWaitForFullyStopped, StopMotors and
            // WaitOrTrap pass 0 to get this default.
            if (lMaxWait <= 0) lMaxWait = 1000;

            LongIdleTime = lMaxWait;

            SelectThisBoard();
            int lStatus = SendCmd("i"); // Usual shell: call host explicit level command set...
            // The query is lowercase "i", but "I" is recorded, so with idWaitType 0 a reply of
            // "4*" is read as "I4*".
            strLastCmdSent = "I"; // Changes minimum response length...

            // Each pass classifies the latest reply; the loop only repeats when the reply is
            // shorter than three characters and the status was not -1.
            while (true)
            {
                string strResponse = PackedLastResponse();
                int nResponseLength = strResponse.Length;
                ParseLastWaitResponse();

                // A status of 1 from SendCmd or ReadToDone is reported as paused without looking
                // at the reply.
                if (lStatus == 1) return NC_IDLE_WAITING_ON_PAUSE;

                // Only with wait type 1, which both public NCStepper4D constructors set, a -1
                // status gets one more try with "h" after flushing, and its reply is read again.
                if (lStatus == -1 && idWaitType == 1 /* ie, waiting for Idle monitor? */)
                {
                    hStepperIO.FlushRoute();
                    lStatus = SendCmd ("h");
                    strResponse = PackedLastResponse();
                    nResponseLength = strResponse.Length;
                    ParseLastWaitResponse();
                    if (lStatus == 1) return NC_IDLE_WAITING_ON_PAUSE;
                }


                // When the status is still -1, only the first character is used, and it maps
                // differently from a full reply: 'I' gives WAITING_ON_GOTO rather than DONE, and
                // 'G' gives queue space.
                if (lStatus == -1)
                {
                    hStepperIO.FlushRoute(); // Prevent command queue overflow...
                    if (nResponseLength >= 1)
                    {
                        switch (strResponse[0])
                        {
                            case 'I':
                                return NC_IDLE_WAITING_ON_GOTO;

                            case 'G':
                                return NC_IDLE_WAITING_ON_QUEUE_SPACE;

                            case 'A':
                                return NC_IDLE_WAITING_ON_QUEUE_SPACE;

                            case 'P':
                                return NC_IDLE_WAITING_ON_PAUSE;

                            case 'S':
                                return NC_IDLE_INSTANT_STOP;
                        }
                    }

                    // Logical error if we didn't match anything above...
                    this.ErrRaise(new StepperBoardFailedSynchException("_FourAxisBoardNC.IdleWait", "Failed idle synch with board -- expected 'I', 'P', 'G' or 'A', saw " + strResponse));
                }

                // With three or more characters, the second character splits 'G': "G2*" gives
                // WAITING_ON_GOTO and "G0*" gives WAITING_ON_QUEUE_SPACE, while "I" followed by
                // anything means done.
                if (nResponseLength >= 3)
                {
                    switch (strResponse[0])
                    {
                        case 'I':
                            return NC_IDLE_DONE ;
                        case 'G':
                            if (strResponse[1] != '0') // Nonzero count is queued goto's...
                                return NC_IDLE_WAITING_ON_GOTO;
                            return NC_IDLE_WAITING_ON_QUEUE_SPACE;
                        case 'A':
                            return NC_IDLE_WAITING_ON_QUEUE_SPACE;
                        case 'P':
                            return NC_IDLE_WAITING_ON_PAUSE;
                        case 'S':
                            return NC_IDLE_INSTANT_STOP;
                        default:
                            // Reading random acks - probably stale motion commands piling up
                            break;
                    }
                    // Logical error if we didn't match anything above...
                    this.ErrRaise(new StepperBoardFailedSynchException("_FourAxisBoardNC.IdleWait", "Failed idle synch with board -- expected 'I', 'P', 'S', 'G' or 'A', saw '" + strResponse + "'"));
                }

                // A short reply is logged, then ReadToDone waits up to lMaxWait again and its
                // status drives the next pass.
                hStepperIO.LogFileWriteTime(StepperBoardIO.LOGFILE_TYPE.LOGFILE_PROBLEM, "_FourAxisBoardNC:IdleWait -- saw only " + nResponseLength + " character response (" + strResponse + "); waiting on '*' and trying again");
                lStatus = hStepperIO.ReadToDone(lMaxWait);
            }
        }

        public void IdleWaitForFullyStopped()
        {
            int lStatus;

            // Goto and queue-space codes just poll again with the default 1000 ms; pause or
            // instant stop raises each time it is seen, and there is no limit on the number of
            // polls.
            while ((lStatus = IdleWait(0)) != NC_IDLE_DONE)
            {
                if (lStatus == NC_IDLE_WAITING_ON_PAUSE || lStatus == NC_IDLE_INSTANT_STOP)
                {
                    ErrRaise(new StepperBoardUnexpectedlyPausedException("_FourAxisBoardNC.IdleWaitForFullyStopped", "The board has reported that it is in a 'pause' or 'instant stop' state when a normal wait for fully stopped is being requested."));
                }
            }
        }

        public string PackedLastResponse()
        {
            // The raw reply is the last line read on the route.
            string strResponse = hStepperIO.LastLine;

            // This only applies when idWaitType is 0, which the public NCStepper4D constructors
            // never leave in place: with "G" last sent, a reply of "3*" becomes "G3*".
            if (idWaitType == 0 /* 4D type */ && strResponse.Length == 2)
            {
                char schResponse = strResponse[0];
                if (schResponse >= '0' && schResponse <= '9')
                {
                    strResponse = strLastCmdSent + strResponse;
                }
            }
            // Both parsers then read this as idle: IdleWait returns DONE, and
            // ParseLastWaitResponse sets DONE with a queue count of 4.
            if (strResponse == "G4*") // Not sure just to G this belongs... "4" might be some sort of global count...
            {
                strResponse = "I4*"; // Just say "idle" since I need a WaitType and I *think* 4 is some sort of error id;
            }
            return strResponse;
        }

        public int ParseLastWaitResponse()
        {
            // Actually returns the response type as per the NC_IDLE_xxx above 
            string strResponse = PackedLastResponse();
            int nResponseLength = strResponse.Length;

            // The queue count comes from the middle character only for exactly three characters,
            // for example "A5*" gives 5; every other shape gives 0.
            if (nResponseLength == 3)
            {
                char schQueueCount = strResponse[1];
                if (schQueueCount >= '0' && schQueueCount <= '9')
                {
                    cLastQueueCount = schQueueCount - '0'; /* This makes a C++ guy cringe, assuming ASCII. I just know better in this domain's case */
                }
                else
                {
                    cLastQueueCount = 0;
                }
            }
            else
            {
                cLastQueueCount = 0;
            }

            // An empty reply counts as a timeout.
            if (nResponseLength < 1)
            {
                idLastWaitType = NC_IDLE_TIMED_OUT;
                cLastQueueCount = 0;
                return idLastWaitType;
            }
            // Here 'G' always means a goto in progress, whatever the count, unlike in IdleWait.
            switch (strResponse[0])
            {
                case 'I':
                    idLastWaitType = NC_IDLE_DONE;
                    return idLastWaitType;

                case 'G':
                    idLastWaitType = NC_IDLE_WAITING_ON_GOTO;
                    return idLastWaitType;

                case 'A':
                    idLastWaitType = NC_IDLE_WAITING_ON_QUEUE_SPACE;
                    return idLastWaitType;

                case 'P':
                    idLastWaitType = NC_IDLE_WAITING_ON_PAUSE;
                    return idLastWaitType;

                case 'S':
                    idLastWaitType = NC_IDLE_INSTANT_STOP;
                    return idLastWaitType;
            }
            // An unknown first character also counts as a timeout and clears any count parsed
            // above.
            idLastWaitType = NC_IDLE_TIMED_OUT;
            cLastQueueCount = 0;
            return idLastWaitType;
        }

        public void PauseMotors()
        {
            // This sends the same "q" as RequestMotorPause.
            SendCmd("q"); // Yes, call, not request - this sets a priority interrupt for a very responsive pause
        }

        public int ReportCurrentLocation(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            // Location reports select the given motors first; a string selection goes through the
            // letter parser.
            return ReportNumericSingleValue(-1);
        }
        public int ReportCurrentLocation(int fsWhichMotor)
        {
            SelectMotor(fsWhichMotor);
            return ReportNumericSingleValue(-1);
        }
        public int ReportCurrentSpeed()
        {
            // Several reports select motor X alone before reading, which sends "M" when X was not
            // already the only selection and changes the cached selection for later calls.
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-2);
        }
        public int ReportCurrentStepAction()
        {
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-8);
        }
        public int ReportCurrentW()
        {
            return ReportCurrentLocation(idMotorW);
        }
        public int ReportCurrentX()
        {
            return ReportCurrentLocation(idMotorX);
        }

        public int ReportCurrentY()
        {
            return ReportCurrentLocation(idMotorY);
        }

        public int ReportCurrentZ()
        {
            return ReportCurrentLocation(idMotorZ);
        }

        public int ReportLatchedData()
        {
            // This is read through ReportNumericResponse with "L" rather than a numbered single
            // value, and no motor is selected first.
            return ReportNumericResponse("L");
        }

        public override int ReportLimitSwitches()
        {
            // Limit switches come from register B, while slew switches and TTL values both come
            // from register C.
            return this.ReportRegisterB();
        }

        public int ReportMotorBacklash()
        {
            // Expects an address already selected
            return ReportNumericSingleValue(-18);
        }

        public int ReportMotorBacklash(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            return ReportMotorBacklash();
        }

        public int ReportMotorBacklash(int fsWhichMotor)
        {
            SelectMotor(fsWhichMotor);
            return ReportMotorBacklash();
        }

        public int ReportRampRate()
        {
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-3);
        }
        
        public int ReportRegisterD()
        {
            // Registers D and E use the positive codes 8 and 9 and do not change the motor
            // selection.
            return this.ReportNumericSingleValue(8);
        }
        public int ReportRegisterE()
        {
            return this.ReportNumericSingleValue(9);
        }

        public int ReportRunRate()
        {
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-10);
        }

        public override int ReportSlewSwitches()
        {
            return this.ReportRegisterC();
        }

        public int ReportStepStyle()
        {
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-9);
        }

        public int ReportStopOKRate()
        {
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-11);
        }

        public int ReportStopWindingsState()
        {
            // Doesn't actually drive windings - just a "saved snap" of what windings are on motor X
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-7);
        }

        public override int ReportTTLValues()
        {
            return ReportRegisterC();
        }

        public int ReportTargetPosition(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            return ReportNumericSingleValue(-4);
        }

        public int ReportTargetPosition(int fsWhichMotor)
        {
            SelectMotor(fsWhichMotor);
            return ReportNumericSingleValue(-4);
        }

        public int ReportTargetSpeed()
        {
            SelectMotor(idMotorX);
            return ReportNumericSingleValue(-5);
        }

        public int ReportWindingsState()
        {
            // Call after using SelectMotor explicitly (no multi-select)
            return ReportNumericSingleValue(-6);
        }

        public int ReportWindingsState(string strWhichMotor)
        {
            SelectMotor(strWhichMotor);
            return ReportWindingsState();
        }

        public int ReportWindingsState(int fsWhichMotor)
        {
            SelectMotor(fsWhichMotor);
            return ReportWindingsState();
        }

        public void ResetBoard(int sMicrostepSize)
        {
            SelectThisBoard(); // Should already be done, just set it now to be safe
            hStepperIO.FlushRoute(); // Clear out board of any other messages
            VerboseResponse = true;
            SendValueAndCmd(sMicrostepSize, "!");
            CheckCopyright();
            fsCurrentMotorSelections = idMotorWXYZ;
        }

        public void ResumeMotors()
        {
            // This differs from RequestMotorRestart only by selecting the board before sending
            // "r".
            SelectThisBoard();
            SendCmd("r");
        }

        public void RequestMotorPause()
        {
            SendCmd("q");
        }

        public void RequestMotorQuit()
        {
            SendCmd("Q");
        }

        public virtual void RequestMotorRestart()
        {
            SendCmd("r");
        }

        /// <summary>
        /// Letters are ORed into a mask, and 'A' or 'B' adds all four motors; for example "xz"
        /// gives 2|8 = 10. An empty string gives 0, which SelectMotor ignores.
        /// </summary>
        public void SelectMotor(string strMotors)
        {
            int fsMotorSelections = 0;

            foreach (char schMotor in strMotors)
            {
                switch (schMotor)
                    {
                        case 'W':
                        case 'w':
                            fsMotorSelections |= idMotorW;
                            break;
                        case 'X':
                        case 'x':
                            fsMotorSelections |= idMotorX;
                            break;
                        case 'Y':
                        case 'y':
                            fsMotorSelections |= idMotorY;
                            break;
                        case 'Z':
                        case 'z':
                            fsMotorSelections |= idMotorZ;
                            break;
                        case 'B':
                        case 'b':
                        case 'A':
                        case 'a':
                            fsMotorSelections |= idMotorWXYZ;
                            break;
                        default:
                            // Also for CR, comma and other illegal chars...
                            ErrRaise(new StepperBoardIllegalArgumentException("_FourAxisBoardNonNC.SelectMotor",
                                                                              "Could not parse requested motor selection. Only W, X, Y, Z and B are supported, '" +
                                                                              strMotors + "' requested"));
                            break;
                    }
            }
            SelectMotor(fsMotorSelections);
        }



        public void SelectMotor(int fsSelections)
        {
            // Bits above the four motors are dropped, for example 0x12 becomes 0x2. Nothing is
            // sent for a zero mask or for a mask equal to the cached one, so the cache must match
            // the board for the skip to be correct.
            fsSelections = fsSelections & (idMotorWXYZ);
            if (fsSelections != 0 && fsSelections != fsCurrentMotorSelections)
            {
                fsCurrentMotorSelections = fsSelections;
                SendValueAndCmd(fsSelections, "M");
            }
        }
        /// <summary>
        /// Each helper below is a fixed-mask shortcut, and the XMotor, YMotor, WMotor and ZMotor
        /// names duplicate the MotorX style ones.
        /// </summary>
        public void SelectMotorX()
        {
            SelectMotor(idMotorX);
        }
        public void SelectMotorXY()
        {
            SelectMotor(idMotorX | idMotorY);
        }
        public void SelectMotorY()
        {
            SelectMotor(idMotorY);
        }
        public void SelectXMotor()
        {
            SelectMotor(idMotorX);
        }
        public void SelectYMotor()
        {
            SelectMotor(idMotorY);
        }
        public void SelectMotorW()
        {
            SelectMotor(idMotorW);
        }
        public void SelectMotorWXYZ()
        {
            SelectMotor(idMotorWXYZ);
        }

        public void SelectMotorZ()
        {
            SelectMotor(idMotorZ);
        }
        public void SelectWMotor()
        {
            SelectMotor(idMotorW);
        }
        public void SelectZMotor()
        {
            SelectMotor(idMotorZ);
        }

        protected virtual void SendSPICommand(int lValue)
        {
            SendValueAndCmd(lValue, "s");
        }


        /// <summary>
        /// The word holds the bit count in bits 0 to 4, the port in bits 5 to 7 and the data in
        /// bits 8 to 31. For example, 8 bits, port 2 and data 0xAB give 0x08 | 0x40 | 0xAB00 =
        /// 0xAB48, and the top byte of lData is shifted out.
        /// </summary>
        public void SendSPIData(int cDataBits, int idCSPort, int lData)
        {
            cDataBits = cDataBits & 31;
            idCSPort = (idCSPort & 7) << 5;
            lData = (int)((lData << 8) & 0xffffff00); // Transparent to host above this byte...
            int lSPIWord = cDataBits | idCSPort | lData;
            SendSPICommand(lSPIWord);
        }

        public void SendValueAndCmd(string strMotors, int lValue, string strCmd)
        {
            SelectMotor(strMotors);
            SendValueAndCmd(lValue, strCmd);
        }
        public void SendValueAndCmd(int fsMotors, int lValue, string strCmd)
        {
            SelectMotor(fsMotors);
            SendValueAndCmd(lValue, strCmd);
        }

        public virtual void SetCurrentCoordinates(int lW, int lX, int lY, int lZ)
        {
            // The board must be idle or only moving to a goto before the location letters and "="
            // are sent.
            WaitOrTrap("_FourAxisBoardNC.SetCurrentCoordinates");
            SetRequestedLocation(lW, lX, lY, lZ);
            SendCmd("=");

        }

        public void SetIOPorts(int fsNewSlewBits)
        {
            SendValueAndCmd(fsNewSlewBits, "E");
        }
        public void SetIOPortsHigh(int fsNewSlewBits)
        {
            SendValueAndCmd(fsNewSlewBits, "J");
        }
        public void SetIOPortsLow(int fsNewSlewBits)
        {
            SendValueAndCmd(fsNewSlewBits, "U");
        }
        public void SetIOPortDirections(int fsNewSlewDirections)
        {
            SendValueAndCmd(fsNewSlewDirections, "F");
        }

        public void SetLimitSwitchEnables(int fsLimitSwitchesToBlock, int fsLimitSwitchSenseLevels)
        {
            // The sense levels go to bit 8 and up, so blocking 0x3 with levels 0x1 sends 0x103.
            SetLimitSwitchEnables(fsLimitSwitchesToBlock | (fsLimitSwitchSenseLevels << 8));

        }
        public void SetLimitSwitchEnables(int fsLimitSwitchesToBlock)
        {
            SendValueAndCmd(fsLimitSwitchesToBlock, "T");
        }

        public virtual void SetMotorBacklash(int lBacklash)
        {
            // The virtual single-value form neither waits nor selects; the overloads below wait,
            // then select, then call it.
            SendValueAndCmd(lBacklash, "S");
        }

        public void SetMotorBacklash(string strWhichMotor, int lBacklash)
        {
            WaitOrTrap("_FourAxisBoardNC.SetMotorBacklash");
            SelectMotor(strWhichMotor);
            SetMotorBacklash(lBacklash);
        }

        public void SetMotorBacklash(int fsWhichMotor, int lBacklash)
        {
            WaitOrTrap("_FourAxisBoardNC.SetMotorBacklash");
            SelectMotor(fsWhichMotor);
            SetMotorBacklash(lBacklash);
        }

        public void SetRampRate(int lRampRate)
        {
            SendValueAndCmd(lRampRate, "P");
        }

        public void SetRequestedLocation(int lW, int lX, int lY, int lZ)
        {
            SetRequestedWLocation(lW);
            SetRequestedXLocation(lX);
            SetRequestedYLocation(lY);
            SetRequestedZLocation(lZ);
        }

        public void SetRequestedWLocation(int lW)
        {
            // An uppercase letter sets an absolute target and a lowercase letter a relative one,
            // chosen by the current address mode.
            SendValueAndCmd(lW, fUpdateModeIsAbsolute ? "W" : "w");
        }
        public void SetRequestedXLocation(int lX)
        {
            SendValueAndCmd(lX, fUpdateModeIsAbsolute ? "X" : "x");
        }
        public void SetRequestedYLocation(int lY)
        {
            SendValueAndCmd(lY, fUpdateModeIsAbsolute ? "Y" : "y");
        }
        public void SetRequestedZLocation(int lZ)
        {
            SendValueAndCmd(lZ, fUpdateModeIsAbsolute ? "Z" : "z");
        }

        public void SetRunRate(int lRunRate)
        {
            SendValueAndCmd(lRunRate, "R");
        }

        public void SetStopOKRate(int lStopOKRate)
        {
            SendValueAndCmd(lStopOKRate, "K");
        }

        public void SetVerboseMode(int sVerboseMode)
        {
            SendValueAndCmd(sVerboseMode, "V");
            // Only the low bit of the mode decides the local flag, so 3 turns it on and 2 turns it
            // off.
            VerboseResponse = (sVerboseMode & 1) != 0; // TimedReturn reports is odd bit set...
        }

        public void SetWindingUpdateMode(int lUpdateMode)
        {
            SendValueAndCmd(lUpdateMode, "O");
        }

        public void StopMotors()
        {
            // Without waiting, this is just the "Q" quit command.
            RequestMotorQuit();
        }

        public void StopMotors(bool fWaitForStopped)
        {
            if (fWaitForStopped)
            {
                int lStatus;

                // The board is paused first, then IdleWait(0) is polled until it reports paused,
                // done or instant stop; goto and queue-space codes keep the loop going, and "Q" is
                // sent afterwards.
                RequestMotorPause();
                while ((lStatus = IdleWait(0)) != NC_IDLE_WAITING_ON_PAUSE && lStatus != NC_IDLE_DONE && lStatus != NC_IDLE_INSTANT_STOP)
                {
                } // a paused board has stopped its motors
            }
            RequestMotorQuit();
        }

        protected void WaitOrTrap(string strWhereFrom)
        {
            // In auto-wait mode this blocks until the board is fully stopped. Otherwise a single
            // poll accepts done or goto in progress, and any other code raises a timeout that
            // names strWhereFrom.
            if (fAutoWaitOnMotionComplete)
            {
                IdleWaitForFullyStopped();
                return;
            }

            int lStatus = IdleWait(0);
            switch (lStatus)
            {
                case NC_IDLE_DONE:
                case NC_IDLE_WAITING_ON_GOTO:
                    return;
                default:
                    ErrRaise(new StepperBoardCommandTimeoutException("_FourAxisBoardNC.WaitOrTrap", "Timed out on pre-testing for ready for call from " + strWhereFrom));
                    return;
            }
        }
    }
}
