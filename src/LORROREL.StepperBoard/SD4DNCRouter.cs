/*
 * Drives a four-axis stepper controller through the inherited _BaseFirmware command channel,
 * turning method calls into value-plus-letter commands and reading numeric replies back. The board
 * kind and idle protocol are learned lazily: MayCheckBoardType calls CheckCopyright on first need,
 * which sets idBoardType, idWaitType and sMaxRate. Many methods then either act or send nothing
 * and return 0, depending on whether the board is an SD4DX. Motion commands go through
 * SendQueuedCommand, which reads the acknowledgement, parses the queue reply into cLastQueueCount
 * and idLastWaitType, then either waits for a full stop or polls IdleWait. Motor selection is
 * cached in fsCurrentMotorSelections, so an 'M' command goes out only when the selection changes.
 */
using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Holds the board-kind, wait-protocol and selection state that the command methods below read
	/// and update.
	/// </summary>
	public class SD4DNCRouter:_BaseFirmware 
	{
		/// <summary>
		/// Axis ids are single bits, so a selection is an OR of them; idMotorXY is 6 and
		/// idMotorWXYZ is 15. A value of 0 selects nothing, and SelectMotor sends no command for
		/// it.
		/// </summary>
		public const int idMotorCurrent   =  0;
		public const int idMotorW   =  1;
		public const int idMotorX   =  2;
		public const int idMotorY   =  4;
		public const int idMotorZ   =  8;
		public const int idMotorXY        =  2 | 4;
		public const int idMotorWXYZ     = 1 | 2 | 4 | 8;

		/// <summary>
		/// These are the codes IdleWait returns and idLastWaitType holds. ParseLastWaitResponse
		/// also stores -2 for an empty reply line, a value with no constant here.
		/// </summary>
		public const int NC_IDLE_TIMED_OUT          = -1;
		public const int NC_IDLE_DONE               = 0;
		public const int NC_IDLE_WAITING_ON_GOTO    = 1;
		public const int NC_IDLE_WAITING_ON_QUEUE_SPACE = 2;
    public const int NC_IDLE_WAITING_ON_PAUSE   = 3;
    public const int NC_IDLE_INSTANT_STOP       = 4;
    
    public const int NC_BOARDTYPE_UNDEFINED     = 0;
    public const int NC_BOARDTYPE_SD4DG         = 1;
    public const int NC_BOARDTYPE_SD4DP         = 2;
    public const int NC_BOARDTYPE_SD4DX         = 3;
    
    /// <summary>
    /// Used as sMaxRate for every board type except SD4DP and SD4DX, which query the board instead.
    /// </summary>
    public const int SD4D_MAX_RATE          = 46012;	// Max execution rate (response is in steps/second)

    protected int   idBoardType;

    /// <summary>
    /// Written only by ParseLastWaitResponse; IdleWait reads it to decide whether to keep polling,
    /// and LastWaitType exposes it.
    /// </summary>
    protected int idLastWaitType;   // internal use only idle/ waiting on ok to go/ waiting on queue ready
    protected int cLastQueueCount;  // internal use only -- number of commands in queue at last wait
    
    /// <summary>
    /// A value of 0 selects the older 'i' poll in PrivIdleWaitOldStyle and the reply repair in
    /// PackedLastResponse; any other value uses the 'h' poll. Only CheckCopyright sets it, so until
    /// then it holds the default 0.
    /// </summary>
    protected int       idWaitType; // internal use only -- which idle protocol we are using
    
    /// <summary>
    /// Caches the last selection sent with 'M'. It starts at 0 so the first real selection always
    /// goes out, and ResetBoard sets it to all four axes.
    /// </summary>
    protected int       fsCurrentMotorSelections;
    
    /// <summary>
    /// While true, every queued command and WaitOrTrap block until IdleWait reports done.
    /// </summary>
    protected internal bool fAutoWaitOnMotionComplete;
    protected bool fUpdateModeIsAbsolute;  //self explanatory -- honored only by "GoTo" commands

    /// <summary>
    /// Cached result of MaxRate. CheckCopyright refreshes it, and on SD4DX so does every MaxRate
    /// read.
    /// </summary>
    protected int sMaxRate;
    
    /// <summary>
    /// PackedLastResponse puts this prefix in front of a bare two-character reply that starts with
    /// a digit. PrivIdleWaitOldStyle sets it to "I" after sending 'i'.
    /// </summary>
    protected string strLastCmdSent;


    /// <summary>
    /// The base setup runs first with the route and names, then ClassInitialize sets this class's
    /// defaults; ClassInitialize itself sends nothing to the board.
    /// </summary>
    public  SD4DNCRouter     (string strReqRoute,string strReqLongWaitCommands,string strReqFirmwareNames):
      base(strReqRoute,strReqLongWaitCommands,strReqFirmwareNames)
    {
      ClassInitialize();  //	Constructor
    }
    
    /// <summary>
    /// Uses the same long-wait command letters and firmware name as the parameterless form, with
    /// the given route.
    /// </summary>
    public  SD4DNCRouter     (string strReqRoute):
      this(strReqRoute,"AGKPRWXYZ","SD4DNCRouter")
    {
    }

    public  SD4DNCRouter     ():
      this(string.Empty,"AGKPRWXYZ","SD4DNCRouter")
    {
    }

    /// <summary>
    /// Board type starts UNDEFINED, so the first call that needs it triggers CheckCopyright through
    /// MayCheckBoardType.
    /// </summary>
    private void ClassInitialize() // initialize the NC-ish features
    {
    	AutoWaitOnMotionComplete    = true;
      fUpdateModeIsAbsolute   = true;  //	default for self explanatory here

      strLastCmdSent  = "I";

      sMaxRate        = SD4DNCRouter.SD4D_MAX_RATE;
      
      idBoardType     = NC_BOARDTYPE_UNDEFINED;
      

		  idLastWaitType  = 0;  // default for self explanatory here
		  cLastQueueCount = 0;  // default for self explanatory here
      fsCurrentMotorSelections = 0;
    }
    
    //  CheckCopyright will also handle board specific protocol setup
    //   notably it will set which idle protocol is being followed
    public bool AutoWaitOnMotionComplete
    {
      // Plain field access; SendQueuedCommand, MayWaitForFullyStopped and WaitOrTrap read the
      // flag.
      get {return fAutoWaitOnMotionComplete;}
      set {fAutoWaitOnMotionComplete=value;}
    }

    public int BoardType {get {return idBoardType;}}

    public override void CheckCopyright()
    {
      base.CheckCopyright();
      
      idBoardType = hStepperIO.WhichCopyright("SD4DNCRouter SD4DFifoNCStepper");

      // Versions above 2 use the 'h' poll (wait type 1), versions 1 and 2 use the older 'i' poll
      // (0), and 0 or less also uses 'h'. For example, version 3 gives wait type 1 and keeps the
      // matched board type, while version 6 gives wait type 1 and SD4DX.
      int     hwBoardVersion = hStepperIO.FirmwareMajorVersionFromCopyright();
      if (hwBoardVersion > 0)
      {
          if (hwBoardVersion > 2)
          {
              idWaitType = 1;
              
              if (hwBoardVersion >= 5) idBoardType = NC_BOARDTYPE_SD4DX;
          }
          else
          {
              idWaitType = 0;
          }
      }
      else
      {
        idWaitType = 1;
      }

      // SD4DP and SD4DX ask the board for the rate, using report codes -20 and -15; every other
      // type takes SD4D_MAX_RATE.
      switch (idBoardType)
      {
        default: sMaxRate = SD4D_MAX_RATE; break;
        case NC_BOARDTYPE_SD4DP:
          sMaxRate = ReportNumericSingleValue (-20);
        break;
        case NC_BOARDTYPE_SD4DX:
          sMaxRate = ReportNumericSingleValue (-15);
        break;
      }
    }
    
    public int LastQueueCount{get {return cLastQueueCount;}}
    
    public int LastWaitType{get {return idLastWaitType;}}

    /// <summary>
    /// On SD4DX, every read re-queries the board with code -15 and stores the result; other boards
    /// return the value CheckCopyright cached. A read can trigger CheckCopyright while the type is
    /// still unknown.
    /// </summary>
    public virtual int MaxRate{get { if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX) sMaxRate = ReportNumericSingleValue(-15); return sMaxRate;}}

    public bool UpdateModeIsAbsolute
    {
      get {return fUpdateModeIsAbsolute;}
      // The setter goes through the virtual SetAddressMode, so an override can act on a change;
      // the getter reads the field directly.
      set {SetAddressMode(value);}
    }

		public virtual void SetAddressMode (bool fNewUpdateModeIsAbsolute)
		{
		  fUpdateModeIsAbsolute=fNewUpdateModeIsAbsolute; //	direct assignment for this "case"
		}

    public void BlockLimitSwitches (int fsLimitSwitchesToBlock)
    {
      // Sends the mask with 'T', exactly as the one-argument SetLimitSwitchEnables does.
      SetLimitSwitchEnables(fsLimitSwitchesToBlock);
    }

    public void DrawArc(int lRadius,int lBeginAngleInDegroids, int cSteps, int cStepSize)
    {
      // The start angle ('B'), step count ('C') and step size ('D') go out first as plain value
      // commands. Only the radius with 'A' goes through SendQueuedCommand, so the wait and reply
      // parsing happen once, after all parameters are set.
      SendValueAndCmd(lBeginAngleInDegroids,"B");
      SendValueAndCmd(cSteps,"C");
      SendValueAndCmd(cStepSize,"D");
      SendQueuedCommandWithParameter(lRadius,"A");  // A is queued
    }

    //	SD4D is different from SD2D or SD4C
    public void DrawArc(int lRadius,int lBeginAngleInDegroids, int cSteps, int cStepSize,int cStopSteps)
    {
      // On boards other than SD4DX, the stop-step count is sent with 'c' before the arc
      // parameters. On SD4DX, cStopSteps is ignored and the call matches the four-argument
      // DrawArc.
      if (MayCheckBoardType() != NC_BOARDTYPE_SD4DX)  // fifobuff known to be 0 if SD4DX
      {
        SendValueAndCmd(cStopSteps,"c");
      }
      
      DrawArc(lRadius,lBeginAngleInDegroids,cSteps,cStepSize);
    }


    //  DrawArcD() draw arc with angles supplied in degrees instead of degroids
    
    public void DrawArcD (int lRadius,double zBeginAngleInDerees,double zDeltaAngleInDegrees,int cSteps)
    {
      // Degrees are scaled by 1,000,000 and truncated toward zero, so 45.5 becomes 45500000; only
      // angles within about ±2147 degrees fit in an int. The delta is passed as DrawArc's
      // step-size argument, and boards other than SD4DX receive nothing.
      int     lBeginAngleInDegroids = (int)(zBeginAngleInDerees*1000000);
      int     lDeltaAngleInDegroids = (int)(zDeltaAngleInDegrees*1000000);
      
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        DrawArc (lRadius,lBeginAngleInDegroids,cSteps,lDeltaAngleInDegroids);
      }
    }
    
    public int EEPromReadData (int idWhichElement)
    {
      int   lValue = 0;
      
      // Boards other than SD4DX return 0 without a query. On SD4DX the element number is added to
      // 0x4000 to form the report code, so element 3 reads code 0x4003.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        lValue = ReportNumericSingleValue(0x4000+idWhichElement);
      }
      
      return (lValue);
    }
    
    

    public void EEPromReset()
    {
      // Sends a fixed digit string with 'e' only on SD4DX; other boards receive nothing.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendCmd( "987654321e" );
      }
    }
    
    public void EEPromSaveCurrentSettings()
    {
      // Same form as EEPromReset with a different fixed digit string, and also sent only on SD4DX.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendCmd( "123456789e" );
      }
    }
    
    public void EEPromWriteData (int idWhichElement, int lValue )
    {
      // Sends two 'e' commands back to back in this order: first 0x10000 plus the element number
      // (element 2 gives 65538), then the value itself.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendValueAndCmd(0x10000+idWhichElement,"e");
        SendValueAndCmd(lValue,"e");
      }
    }

    public  void    GoToCurrentRequestedLocationWithVectorLength(int lVectorLength)
    {
      // The vector length goes with 'G' through SendQueuedCommand, so this blocks or polls like
      // any queued move; the target must already be set with SetRequestedLocation.
      SendQueuedCommandWithParameter(lVectorLength,"G");
    }

    public void    GoToLocation(int lW,int lX,int lY,int lZ)
    {
      // The four axis values go out first, each absolute or relative per UpdateModeIsAbsolute,
      // then 'G' is sent as a queued command with no value.
      SetRequestedLocation(lW,lX,lY,lZ);
      SendQueuedCommand("G");
    }

    public  void    GoToLocationWithVectorLength(int lW,int lX,int lY,int lZ,int lVectorLength)
    {
      SetRequestedLocation(lW,lX,lY,lZ);

      GoToCurrentRequestedLocationWithVectorLength(lVectorLength);  // initiates immediate move to NEW coordinates
    }

    public virtual int IdleWait(int lMaxWait)  //returns immediately if all motors are idle. If a motor is moving, this status reports ShutDown until the motors stop moving or until time
    {
      // Wait type 0 hands off to the older 'i' poll; any other value uses the 'h' poll below.
      if (idWaitType == 0) return PrivIdleWaitOldStyle(lMaxWait);
      
      SelectThisBoard();  // only applicable if using multiple SD4DNCRouter objects
      
      // ticks0 marks the start for the elapsed-time check at the end of each pass, and a
      // non-positive lMaxWait becomes 1000.
      int     rc,ticks0 = GetTickCount();
      
      if (lMaxWait <= 0)
      {
        lMaxWait = 1000;
      }
      
      // LongIdleTime is saved and replaced by lMaxWait for the polls, and every return path below
      // restores the saved value.
      int     lTimeoutAsWillBeSeen=0,lCachedLongIdleTime=LongIdleTime;

      LongIdleTime  = lMaxWait;
      
      while (lTimeoutAsWillBeSeen <= lMaxWait)
      {
        // An rc of 1 means paused and returns at once. Any other non-zero rc flushes the route and
        // retries at once with elapsed forced to 1, but only while no elapsed time has yet been
        // recorded. A failure after that restores the idle time and raises a synch error.
        rc = SendCmd ("h"); //  send  cmd w/ NO  delimiter, set for NC protocol  --  idle
        
        // Parsing runs before the rc checks, so LastWaitType and LastQueueCount reflect this reply
        // even when an early return follows.
        ParseLastWaitResponse();

        if (rc == 1)
        {
          LongIdleTime  = lCachedLongIdleTime;
          return (NC_IDLE_WAITING_ON_PAUSE);
        }
        
        if (rc != NC_IDLE_DONE)
        {
          hStepperIO.FlushRoute();
          if (lTimeoutAsWillBeSeen == 0)
          {
            lTimeoutAsWillBeSeen = 1;
            continue;
          }
          LongIdleTime = lCachedLongIdleTime;
          ErrRaise (new StepperBoardFailedSynchException("SD4DNCRouter.IdleWait","Failed idle synch with board -- expected 'Ix*', 'Px*', 'Sx', 'Gx*', 'Dx*' or 'Ax*', saw "+hStepperIO.LastResponse));
        }
        
        // A non-zero queue count returns the wait type at once. For example, "G3*" parses to GOTO
        // with count 3 and returns 1 here, while "G0*" gives GOTO with count 0 and goes on
        // polling.
        if ((cLastQueueCount!=0)) // IMPORTANT -- the board knows cLastQueueCount to be 0 in the A "errata" case
        {
          LongIdleTime = lCachedLongIdleTime;
          return (idLastWaitType);
        }
        
        // With a zero count, only GOTO and QUEUE_SPACE keep the loop going. DONE, PAUSE,
        // INSTANT_STOP, -1 and -2 are all returned as they are.
        if ((idLastWaitType != NC_IDLE_WAITING_ON_QUEUE_SPACE))
        {
          if (idLastWaitType != NC_IDLE_WAITING_ON_GOTO)
          {
            LongIdleTime = lCachedLongIdleTime;
            return (idLastWaitType);
          }
        }
        
        // Elapsed time is measured from ticks0 only here, so the loop ends once a poll finishes
        // past lMaxWait and then returns NC_IDLE_TIMED_OUT.
        lTimeoutAsWillBeSeen = GetTickCount()-ticks0;
      }
      
      LongIdleTime = lCachedLongIdleTime;
      return (NC_IDLE_TIMED_OUT);
    }
    
    protected int PrivIdleWaitOldStyle(int lMaxWait)  //returns immediately if all motors are idle. If a motor is moving, this status reports ShutDown until the motors stop moving or until time
    {
      if (lMaxWait <= 0)
      {
        lMaxWait = 1000;
      }
      
      // Unlike IdleWait, this path neither saves nor restores LongIdleTime, so it stays at
      // lMaxWait after return.
      LongIdleTime  = lMaxWait;
      
      SelectThisBoard();  // only applicable if using multiple SD4DNCRouter objects
      
      // strLastCmdSent is set to "I" so PackedLastResponse can turn a bare digit reply such as
      // "4*" into "I4*".
      int     rc = SendCmd ("i");
      strLastCmdSent = "I";
      
      for (;;)
      {
        // The reply is read through PackedLastResponse, which repairs short replies from older
        // boards, while ParseLastWaitResponse still reads the raw LastLine.
        string  strLastResponse = PackedLastResponse();
        
        int     cLastResponseLength = strLastResponse.Length;

        ParseLastWaitResponse();

        if (rc == 1)
        {
          return (NC_IDLE_WAITING_ON_PAUSE);
        }
        
        // On rc -1 the route is flushed and the first character is mapped. 'A' and 'G' mean queue
        // space, 'I' means waiting on goto rather than done, 'P' means paused and 'S' means
        // instant stop. An empty or unknown reply raises a synch error.
        if (rc == -1)
        {
          hStepperIO.FlushRoute();

          if (cLastResponseLength >= 1)
          {
            switch (strLastResponse[0])
            {
              case 'A':{return (NC_IDLE_WAITING_ON_QUEUE_SPACE);}
              case 'G':{return (NC_IDLE_WAITING_ON_QUEUE_SPACE);}
              case 'I':{return (NC_IDLE_WAITING_ON_GOTO);}
              case 'P':{return (NC_IDLE_WAITING_ON_PAUSE);}
              case 'S':{return (NC_IDLE_INSTANT_STOP);}
            }
          }
          
          ErrRaise (new StepperBoardFailedSynchException("SD4DNCRouter.IdleWait","Failed idle synch with board -- expected 'I', 'P', 'G' or 'A', saw "+strLastResponse));
        }

        // For complete replies of three or more characters, 'G' followed by '0' means queue space
        // and any other second character means goto, so "G0*" gives 2 and "G3*" gives 1; a reply
        // starting with 'I' means done.
        if (cLastResponseLength >= 3)
        {
          switch (strLastResponse[0])
          {
            case 'A':{return (NC_IDLE_WAITING_ON_QUEUE_SPACE);}
            case 'G':
            {
              if (strLastResponse[1] == '0')
              {
                return (NC_IDLE_WAITING_ON_QUEUE_SPACE);
              }
              else
              {
                return (NC_IDLE_WAITING_ON_GOTO);
              }
            }
            case 'I':{return (NC_IDLE_DONE);}
            case 'P':{return (NC_IDLE_WAITING_ON_PAUSE);}
            case 'S':{return (NC_IDLE_INSTANT_STOP);}
          }
          
          ErrRaise (new StepperBoardFailedSynchException("SD4DNCRouter.IdleWait","Failed idle synch with board -- expected 'I', 'P', 'S', 'G' or 'A', saw '"+strLastResponse+"'"));
        }

        // A reply shorter than three characters is logged, then ReadToDone waits up to lMaxWait
        // for the rest, and the loop re-examines the new rc and reply.
        hStepperIO.LogFileWriteTime(StepperBoardIO.LOGFILE_TYPE.LOGFILE_PROBLEM,"SD4DNCRouter:IdleWait -- saw only "+cLastResponseLength+" character response ("+strLastResponse+"); waiting on '*' and trying again");
        
        rc = hStepperIO.ReadToDone(lMaxWait);  // wait for '*'
      }
    }

    public void IdleWaitForFullyStopped()
    {
      int     idWait;
      
      // Each pass calls IdleWait(0), which uses its 1000 default, so this loops with no overall
      // limit until done. Timeouts and queue or goto states just poll again, while pause and
      // instant stop are raised.
      while ((idWait = IdleWait(0)) != NC_IDLE_DONE)
      {
        if (idWait == NC_IDLE_WAITING_ON_PAUSE)
        {
          ErrRaise(new StepperBoardUnexpectedlyPausedException("SD4DNCRouter.IdleWaitForFullyStopped","The board has reported that it is in a 'pause' state when a normal wait for fully stopped is being requested."));
        }
        
        if (idWait == NC_IDLE_INSTANT_STOP)
        {
          ErrRaise(new StepperBoardUnexpectedlyPausedException("SD4DNCRouter.IdleWaitForFullyStopped","The board has reported that it is in an 'instant stopped' state when a normal wait for fully stopped is being requested."));
        }
      }
    }
    
    protected int MayCheckBoardType()
    {
      SelectThisBoard();
      
      if (idBoardType == NC_BOARDTYPE_UNDEFINED)
      {
        CheckCopyright();
      }
      
      return (idBoardType);
    }
    
    public void   MayWaitForFullyStopped()
    {
      // Does nothing while auto-wait is off, so callers can call it after every move either way.
      if (fAutoWaitOnMotionComplete)
      {
        IdleWaitForFullyStopped();
      }
    }
    
    public string PackedLastResponse()
    {
      // Only boards other than SD4DX on wait type 0 are changed. A two-character reply starting
      // with a digit gets strLastCmdSent in front, so "4*" after an 'i' becomes "I4*", and "G4*"
      // is rewritten as "I4*". Every other reply comes back unchanged.
      string  strToReturn = hStepperIO.LastLine;
      
      if (MayCheckBoardType() != NC_BOARDTYPE_SD4DX)
      {
        if (idWaitType == 0)
        {
          if (strToReturn.Length == 2)
          {
            char  chFirst = strToReturn[0];
            
            if ((chFirst >= '0') && (chFirst <= '9'))
            {
              strToReturn = strLastCmdSent + strToReturn;  // concate
            }
          }
          
          if (strToReturn=="G4*")
          {
            strToReturn="I4*";
          }
        }
      }
      
      return (strToReturn);
    }
    
    // ParseLastWaitResponse();
    // Returns:  cLastQueueCount; cLastQueueCount and idLastWaitType are set
    public int ParseLastWaitResponse ()
    {
      string  strToParse = hStepperIO.LastLine;  // "LastLine" is ALL characters up to (but not including) either CR or LF

      // The count is reset first, so any path that does not parse a number leaves 0.
      cLastQueueCount = 0;
      // With '*' removed, "G12*" becomes "G12": the first letter sets the wait type and the rest,
      // "12", the count. Text that does not parse as an int gives a count of 0.
      strToParse = strToParse.Replace("*","");  // remove '*' char regardless of which way it came in from board
      
      if (strToParse == "")
      {
        // An empty line gives -2, which matches no NC_IDLE constant; IdleWait returns it as it is
        // when the count is 0.
        idLastWaitType = -2;
      }
      else
      {
        string  strRest = strToParse.Substring(1);
        
        if (!int.TryParse(strRest,out cLastQueueCount)) cLastQueueCount = 0;
        
        switch (strToParse[0])
        {
          case 'A': {idLastWaitType = NC_IDLE_WAITING_ON_QUEUE_SPACE;break;}
          // 'D' is treated the same as 'G'.
          case 'D':
          case 'G':
          {
            idLastWaitType = NC_IDLE_WAITING_ON_GOTO;
            break;
          }
          case 'I':{idLastWaitType = NC_IDLE_DONE;break;}
          case 'P':{idLastWaitType = NC_IDLE_WAITING_ON_PAUSE;break;}
          case 'S':{idLastWaitType = NC_IDLE_INSTANT_STOP;break;}
          // Any other first letter counts as timed out and clears the count, even if digits
          // followed.
          default:
          {
            idLastWaitType = NC_IDLE_TIMED_OUT;
            cLastQueueCount= 0;
            break;
          }
        }
      }      

      return (cLastQueueCount);
    }

    //  This just instructs the "scheduler" to follow instructions
    //  to restart when something sets a scheduler I/O pin
    public virtual void RequestMotorRestart ()
    {
      // Sends 'r' without first selecting this board, whereas ResumeMotors sends the same letter
      // after SelectThisBoard.
      SendCmd ("r");
    }

    public void PauseMotors ()
    {
      // Same letter as RequestMotorPause.
      SendCmd ("q");    // doesn't wait for '*' so doesn't call ReadAndExitOnFatals()
    }
    public void PauseMotorsWithTTLRestart (int lTTLRestartOptions,int lidTTLPort)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // Options and port share one value as options + 8 × port, so options 3 on port 2 gives 19;
        // the two stay apart only while options stay below 8. Only SD4DX sends it.
        SendValueAndCmd (lTTLRestartOptions+8*lidTTLPort,"q");
      }
    }
    
    public void PauseNow (int lPauseInMicroseconds)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // Sent as a plain value command with 'p' on SD4DX; QueuePause sends the same letter in the
        // queued, '-'-prefixed form.
        SendValueAndCmd (lPauseInMicroseconds,"p");
      }      
    }
    
    public void QueuePause (int lPauseInMicroseconds)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // The queued forms write '-' and then send the value and letter through SendQueuedCommand,
        // so each goes out as "-<value><letter>" and waits like a move. Only SD4DX sends them.
        SendNegativeQueuedCommandWithParameter (lPauseInMicroseconds,"p");
      }
    }
    
    public void   QueuePauseMotorsWithTTLRestart (int lTTLRestartOptions,int lidTTLPort)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendNegativeQueuedCommandWithParameter (lTTLRestartOptions+8*lidTTLPort,"q");
      }
    }
    
    public void   QueueRateSet  (int lQueuedRate)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // On SD4DX the rate is queued and waited on; other boards get a plain 'k' value command
        // with no queue wait.
        SendQueuedCommandWithParameter (lQueuedRate,"k");
      }
      else SendValueAndCmd(lQueuedRate,"k");
    }
    
    public void   QueueRelayClose (int lRelayBits)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendNegativeQueuedCommandWithParameter (lRelayBits,"J");
      }
    }
    
    public void   QueueRelayOpen (int lRelayBits)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendNegativeQueuedCommandWithParameter (lRelayBits,"U");
      }
    }
    
    public void   QueueRelaySet  (int lRelayBits)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendNegativeQueuedCommandWithParameter (lRelayBits,"E");
      }
    }
    
    public void   QueueSetIOPorts       (int fsNewSlewBits)
    {
      // These three forward to the queued relay methods ('E', 'J', 'U'), so they too send nothing
      // on boards other than SD4DX.
      QueueRelaySet (fsNewSlewBits);
    }
    public void   QueueSetIOPortsHigh   (int fsNewSlewBits)
    {
      QueueRelayClose (fsNewSlewBits);
    }
    public void   QueueSetIOPortsLow    (int fsNewSlewBits)
    {
      QueueRelayOpen (fsNewSlewBits);
    }
    
    public void QueueSetIOAndSDPorts (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits,int fsExtendedBits)
    {
      // Each of the four inputs keeps its low byte and lands in its own byte of one int: IO in
      // bits 0-7, slew in 8-15, SD in 16-23 and extended in 24-31. For example, 0x12, 0x34, 0x56
      // and 0x78 give 0x78563412. An extended byte of 0x80 or more makes the int negative with the
      // same bit pattern.
      fsNewBitsIO0to7   &= 0xff;
      fsNewSlewBits     &= 0xff;
      fsNewSDBits       &= 0xff;
      fsExtendedBits    &= 0xff;
      
      fsNewSlewBits     <<= 8;
      fsNewSDBits       <<= 16;
      fsExtendedBits    <<= 24;
      
      fsNewBitsIO0to7 += (fsNewSlewBits + fsNewSDBits + fsExtendedBits);

      QueueSetIOPorts (fsNewBitsIO0to7);
    }

    
    public void QueueSetIOAndSDPorts (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits)
    {
      // The three-argument forms pass 0 for the top byte.
      QueueSetIOAndSDPorts (fsNewBitsIO0to7,fsNewSlewBits,fsNewSDBits,0x00000000);
    }
    
    public void QueueSetIOAndSDPortsLow (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits,int fsExtendedBits)
    {
      // Same packing as QueueSetIOAndSDPorts, sent in the queued 'U' form.
      fsNewBitsIO0to7   &= 0xff;
      fsNewSlewBits     &= 0xff;
      fsNewSDBits       &= 0xff;
      fsExtendedBits    &= 0xff;
      
      fsNewSlewBits     <<= 8;
      fsNewSDBits       <<= 16;
      fsExtendedBits    <<= 24;
      
      fsNewBitsIO0to7 += (fsNewSlewBits + fsNewSDBits + fsExtendedBits);

      QueueSetIOPortsLow   (fsNewBitsIO0to7);
    }
    
    public void QueueSetIOAndSDPortsLow (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits)
    {
      QueueSetIOAndSDPortsLow (fsNewBitsIO0to7,fsNewSlewBits,fsNewSDBits,0x00000000);
    }
    
    public void QueueSetIOAndSDPortsHigh (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits,int fsExtendedBits)
    {
      // Same packing again, sent in the queued 'J' form.
      fsNewBitsIO0to7   &= 0xff;
      fsNewSlewBits     &= 0xff;
      fsNewSDBits       &= 0xff;
      fsExtendedBits    &= 0xff;
      
      fsNewSlewBits     <<= 8;
      fsNewSDBits       <<= 16;
      fsExtendedBits    <<= 24;
      
      fsNewBitsIO0to7 += (fsNewSlewBits + fsNewSDBits + fsExtendedBits);

      QueueSetIOPortsHigh (fsNewBitsIO0to7);
    }
    
    public void QueueSetIOAndSDPortsHigh (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits)
    {
      QueueSetIOAndSDPortsHigh (fsNewBitsIO0to7,fsNewSlewBits,fsNewSDBits,0x00000000);
    }
    
    public void   RelayClose      (int lRelayBits)
    {
      // The immediate relay commands are sent on any board type, unlike the queued ones.
      SendValueAndCmd (lRelayBits,"J");
    }
    
    public int    RelayOpen       (int lRelayBits)
    {
      return (SendValueAndCmd (lRelayBits,"U"));
    }
    
    public int    RelaySet        (int lRelayBits)
    {
      return (SendValueAndCmd (lRelayBits,"E"));
    }
    
    public  int    ReportAToDValue(int lIdChannel)
    {
      int     lToReturn;
      
      if (MayCheckBoardType() != NC_BOARDTYPE_SD4DX)
      {
        lToReturn = 0;
      }
      else
      {
        // Only SD4DX reads the channel with 'a'; other boards get 0 without a query.
        lToReturn = ReportNumericResponse (lIdChannel,"a");
      }
      
      return (lToReturn);
    }

    public  int    ReportCurrentEncoderLocation (int idWhichMotor)
    {
      // Encoder and location reports select the motor first, then read codes -11 and -1
      // respectively.
      return (ReportNumericSingleValueForMotor (idWhichMotor,-11));
    }
    public  int    ReportCurrentEncoderLocation (string strWhichMotor)
    {
      return (ReportNumericSingleValueForMotor (strWhichMotor,-11));
    }
    
    public  int     ReportCurrentLocation (string strWhichMotor)
    {
      return (ReportNumericSingleValueForMotor (strWhichMotor,-1));
    }

    public  int     ReportCurrentLocation (int fsWhichMotor)
    {
      // If the motor is already selected, SelectMotor's cache check means nothing is sent before
      // the read.
      SelectMotor (fsWhichMotor);
      return (ReportNumericSingleValue (-1));
    }

    public  int    ReportCurrentSpeed ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // On SD4DX the speed comes from queue element -1, chosen with 's', whose word parameter
        // (code -5) is then read. Other boards select X and read code -2.
        SetReportQueueElementSnapshot (-1);
        iToReturn = ReportQueueElementWordParameter();
      }
      else
      {
        SelectMotor (idMotorX);
        iToReturn = ReportNumericSingleValue (-2);
      }

      return (iToReturn);
    }

    public  int    ReportCurrentStepAction ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // This and the other X-only reports below return 0 on SD4DX without a query; otherwise
        // they select motor X and read a board code.
        iToReturn = 0;
      }
      else
      {
        SelectMotor (idMotorX);
        iToReturn = ReportNumericSingleValue (-8);
      }

      return (iToReturn);
    }

    public  int     ReportCurrentW(){return(ReportCurrentLocation(idMotorW));}
    public  int     ReportCurrentX(){return(ReportCurrentLocation(idMotorX));}
    public  int     ReportCurrentY(){return(ReportCurrentLocation(idMotorY));}
    public  int     ReportCurrentZ(){return(ReportCurrentLocation(idMotorZ));}

    public int      ReportIOConfig ()
    {
      int     lToReturn;

      // The reverse of the X-only reports: only SD4DX reads the I/O config, and other boards
      // return 0.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        lToReturn = ReportNumericSingleValue (-13);
      }
      else
      {
        lToReturn = 0;
      }

      return (lToReturn);
    }

    public  int     ReportIOPorts()
    {
      // Reads code 9, the same code ReportSlewSwitches reads.
      return (ReportRegisterE());
    }
    
    public int ReportLatchedData()
    {
      int   lToReturn = ReportNumericResponse("L");
      
      return (lToReturn);
    }
    
    public int ReportLatchedIOEvents()
    {
      int   lToReturn = ReportNumericResponse("l");
      
      return (lToReturn);
    }
    
    //  Inputs:    none
    //  Outputs:   3 digit ascii 0 to 007
    //  Purpose:   switch closures  X=7 Y=6  Z=5  Limit status=4,3,2,1,0 (w Xray counter enable)

    public override int ReportLimitSwitches()
    {
      return (ReportRegisterB());
    }

    //  Inputs:   none
    //  Outputs:  5  digit ascii max 64000*256th steps
    //  Purpose:  Amount of backlash in motor steps and axis

    public  int     ReportMotorBacklash()
    {
      // SD4DX and other boards use different report codes. The motor must already be selected,
      // which the two overloads below do first.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        return (ReportNumericSingleValue (-28));
      }

      return (ReportNumericSingleValue (-18));
    }

    public  int     ReportMotorBacklash( string strWhichMotor )
    {
      SelectMotor(strWhichMotor);
      return (ReportMotorBacklash());
    }

    public  int     ReportMotorBacklash(int fsWhichMotor)
    {
      SelectMotor(fsWhichMotor);
      return (ReportMotorBacklash());
    }

    public int      ReportPendingLocation ()
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // Returns 0 on SD4DX without a query.
        return (0);
      }
      return (ReportNumericSingleValue (-7));
    }

    public int ReportQueueElementCurrentExecutionID()
    {
      // Reads code -2, as ReportCurrentSpeed does on boards other than SD4DX, but with no motor
      // selection and no board check.
      return (ReportNumericSingleValue (-2));
    }

    //  Inputs:   none
    //  Outputs:  200 msec factor
    //  Purpose:  returns ramp rate


    //	SD4DNCRouter.SelectMotorX(); first
    public int      ReportRampRate ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        iToReturn = 0;
      }
      else
      {
        SelectMotor (idMotorX);
        iToReturn = ReportNumericSingleValue (-3);
      }
      return (iToReturn);
    }

    public  int     ReportRegisterD(){return(ReportNumericSingleValue(8));}
    public  int     ReportRegisterE(){return(ReportNumericSingleValue(9));}

    public  int     ReportRequestScratchPad ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        iToReturn = 0;
      }
      else
      {
        iToReturn = ReportNumericSingleValue (-6);
      }
      return (iToReturn);
    }

    //	SD4DNCRouter.SelectMotorX() first
    public int      ReportRunRate ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        iToReturn = 0;
      }
      else
      {
        SelectMotor (idMotorX);
        iToReturn = ReportNumericSingleValue (-10);
      }
      return (iToReturn);
    }

    // Purpose:   Generic report value method (w motor selection)
    //   Returns a value based on an -int or +int, but also selects
    //      a motor --
    
    public int      ReportNumericSingleValueForMotor (string strMotor,int lValue)
    {
      SelectMotor (strMotor);
      return (ReportNumericSingleValue (lValue));
    }

    public int      ReportNumericSingleValueForMotor (int idMotor,int lValue)
    {
      SelectMotor (idMotor);
      return (ReportNumericSingleValue (lValue));
    }

    public int      ReportQueueElementID()
    {
      return (ReportSD4DXItem(-3));
    }
    
    public int      ReportQueueElementCommand()
    {
      return (ReportSD4DXItem(-4));
    }
    
    public int      ReportQueueElementWordParameter()
    {
      return (ReportSD4DXItem(-5));
    }
    
    public int      ReportQueueElementLongParameter1()
    {
      return (ReportSD4DXItem(-6));
    }
    
    public int      ReportQueueElementLongParameter2()
    {
      return (ReportSD4DXItem(-7));
    }
    
    public int      ReportQueueElementLongParameter3()
    {
      return (ReportSD4DXItem(-8));
    }
    
    public int      ReportQueueElementLongParameter4()
    {
      return (ReportSD4DXItem(-9));
    }
    
    public int      ReportSD4DXItem (int idItem)
    {
      // All the queue-element reports come through here. On SD4DX it selects X and reads the given
      // code, so ID, command, word and long parameters 1-4 read codes -3 through -9; other boards
      // give 0.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SelectMotor(idMotorX);
        return (ReportNumericSingleValue (idItem));
      }

      return (0);
    }
    
    public  override int     ReportSlewSwitches ()
    {
      return (ReportNumericSingleValue (9));
    }

    public  int    ReportStepStyle ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        iToReturn = 0;
      }
      else
      {
        SelectMotor (idMotorX);
        iToReturn = ReportNumericSingleValue (-9);
      }
      return (iToReturn);
    }

    public int      ReportStopOKRate ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        iToReturn = 0;
      }
      else
      {
        SelectMotor (idMotorX);
        iToReturn = ReportNumericSingleValue (-11);
      }

      return (iToReturn);
    }

    //  Inputs:    none
    //  Outputs:   3 digit ascii 000 to 255
    //  Purpose:   switch closures 0=7, 1=6 (actually north...)

    public override int     ReportTTLValues ()
    {
      // SD4DX reads code 0x0b; other boards fall back to the slew switch report.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        return (ReportNumericSingleValue (0x0b));
      }
      return (ReportSlewSwitches());
    }
    
    public int ReportTargetPosition (string strWhichMotor)
    {
      // Returns 0 on SD4DX without selecting a motor.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        return (0);
      }
      
      SelectMotor(strWhichMotor);
      return (ReportNumericSingleValue (-4));
    }
    
    public int ReportTargetPosition (int fsWhichMotor)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        return (0);
      }
      
      SelectMotor(fsWhichMotor);
      return (ReportNumericSingleValue (-4));
    }
    
    public  int    ReportTargetSpeed ()
    {
      int     iToReturn;

      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        iToReturn =0;
      }
      else
      {
        SelectMotorX();
        iToReturn = ReportNumericSingleValue (-5);
      }
      return (iToReturn);
    }

    public void   ResetBoard(int sMicrostepSize)  // resets to power-up login
    {
      SelectThisBoard();          // only applicable if using multiple Sd4DNCRouter objects

      hStepperIO.FlushRoute();    // junk in buffer bad
      VerboseResponse = true;     // board should be power-on up 00000* verbose
      SendCmd("!");               // reset
      CheckCopyright();           // time to get fresh copyright and resulting I/O protocol
      fsCurrentMotorSelections = idMotorWXYZ; // no selective motor in this case
    }
    
    public void ResumeMotors ()
    {
      SelectThisBoard();  // only applicable if using multiple SD4DNCRouter objects
      
      SendCmd ("r");  // doesn't wait for '*' so doesn't call ReadAndExitOnFatals()
    }
    
    public void RequestMotorPause ()
    {
      SendCmd ("q");  // doesn't wait for '*' so doesn't call ReadAndExitOnFatals()
    }
    
    public void RequestMotorQuit ()
    {
      SendCmd ("Q");  // doesn't wait for '*' so doesn't call ReadAndExitOnFatals()
    }

    //	SelectMotor(int idWhichMotor) calls SendValueAndCmd(idWhichMotor,"M");
    public  void SelectMotor (string strMotors)
    {
      int   idWhichMotor = 0;
      int   nC;
      char  cM;
      
      // Each letter ORs in its axis bit regardless of case, and 'A' or 'B' selects all four, so
      // "xz" gives 2|8 = 10 and "xa" gives 15. Any other character, including a space, raises an
      // argument error. An empty string gives 0, for which the int overload sends nothing.
      for (nC=0;nC < strMotors.Length;nC++)
      {
        cM=strMotors[nC];
        
        switch (cM)
        {
          case 'W':
          case 'w':
            idWhichMotor |= idMotorW;
          break;
          case 'X':
          case 'x':
            idWhichMotor |= idMotorX;
          break;
          case 'Y':
          case 'y':
            idWhichMotor |= idMotorY;
          break;
          case 'Z':
          case 'z':
            idWhichMotor |= idMotorZ;
          break;
          case 'A':
          case 'a':
          case 'B':
          case 'b':
            idWhichMotor |= idMotorWXYZ;
          break;
          default:
            ErrRaise (new StepperBoardIllegalArgumentException("_FourAxisBoardNonNC.SelectMotor","Could not parse requested motor selection. Only W, X, Y, Z and B are supported, '"+strMotors+"' requested"));
          break;
        }
      }
      
      SelectMotor (idWhichMotor);  // same as next library item
    }
    
    public  void SelectMotor (int fsSelections)
    {
      // Bits above the four axes are dropped, so 0x12 becomes 2 (X). A zero result, or a selection
      // equal to the cache, sends nothing, so the board sees 'M' only when the choice changes.
      fsSelections &= idMotorWXYZ;

      if (fsSelections != 0)
      {
        if (fsSelections != fsCurrentMotorSelections)
        {
          fsCurrentMotorSelections = fsSelections;
          
          SendValueAndCmd (fsSelections,"M");
        }
      }
    }

    public void SelectMotorX()            // single char 'X' only routine for NC boards (normal motor w encoder ) --- select motor
    {
      SelectMotor(idMotorX);
    }

    public void SelectMotorXY()           // double char 'X' 'Y' routine for NC boards (normal motor w encoder ) --- select motor
    {
      SelectMotor(idMotorXY);
    }
    
    public void SelectMotorY()            // single char 'Y' only routine for NC boards (normal motor w encoder ) --- select motor
    {
      SelectMotor(idMotorY);
    }

    public void SelectXMotor()            // single char 'X' only routine for NC boards (normal motor w encoder ) --- select motor
    {
      SelectMotor(idMotorX);
    }

    public void SelectYMotor()            // single char 'Y' only routine for NC boards (normal motor w encoder ) --- select motor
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

    public void SelectMotorZ()            // single char 'Z' only routine for NC boards (special) --- select Z channel
    {
      SelectMotor(idMotorZ);
    }

    public void SelectWMotor()            // single char 'W' only routine for NC boards (normal motor w encoder ) --- select motor
    {
      SelectMotor(idMotorW);
    }
    
    public void SelectZMotor()            // single char 'Z' only routine for NC boards (special) --- select Z channel
    {
      SelectMotor(idMotorZ);
    }
    
    private void SendQueuedCommand(string strCmd)
    {
      SendString(strCmd);
      
      // The acknowledgement is read with the fast idle time. A non-zero rc flushes the route and
      // skips parsing; a zero rc records the queue reply.
      int   rc = hStepperIO.ReadToDone(hStepperIO.FastIdleTime);

      if (rc != 0)
      {
        hStepperIO.FlushRoute();
      }
      else
      {
        ParseLastWaitResponse();
      }
      
      // With auto-wait on, the call always blocks until the board reports done, whatever rc was.
      if (fAutoWaitOnMotionComplete)
      {
        IdleWaitForFullyStopped();
        return;
      }
      
      // Otherwise polling runs only when the first read failed. Done, goto and queue space end it,
      // pause and stop are raised, and a timeout or any other code polls again with a 1000 limit.
      while (rc != 0)
      {
        rc = IdleWait(1000);
		    switch (rc)
		    {
		      case NC_IDLE_DONE:
          case NC_IDLE_WAITING_ON_GOTO:
          case NC_IDLE_WAITING_ON_QUEUE_SPACE:
            return;
          case NC_IDLE_WAITING_ON_PAUSE:
            ErrRaise(new StepperBoardUnexpectedlyPausedException("SD4DNCRouter.SendQueuedCommand","Controller is paused during command '"+strCmd+"'"));
          break;
          case NC_IDLE_INSTANT_STOP:
            ErrRaise(new StepperBoardUnexpectedlyPausedException("SD4DNCRouter.SendQueuedCommand","Controller is stopped during command '"+strCmd+"'"));
          break;
		    }
      }
    }
    
    private void SendQueuedCommandWithParameter(int lParam,string strCmd)
    {
      SendValue(lParam);  //handy local
      SendQueuedCommand(strCmd);
    }
    
    private void SendNegativeQueuedCommandWithParameter(int lParam,string strCmd)
    {
      // The '-' is written before the value, so the board receives '-', the value and then the
      // command letter as one queued command.
      SendString("-");
      SendQueuedCommandWithParameter(lParam,strCmd);
    }
    
    protected virtual void SendSPICommand(int lValue)
    {
      // SPI data goes out with 's' only on boards other than SD4DX. On SD4DX, 's' is used by
      // SetReportQueueElementSnapshot instead, and SPI calls send nothing.
      if (MayCheckBoardType() != NC_BOARDTYPE_SD4DX)
      {
        SendValueAndCmd(lValue,"s");
      }
    }
    
    public void SendSPIData (int cDataBits,int idCSPort,int lData)
    {
      // Packs the bit count into bits 0-4, the chip-select port into bits 5-7 and the data from
      // bit 8 up. For example, 16 bits, port 2 and data 0xABCD give 0x10 | 0x40 | 0xABCD00 =
      // 0xABCD50. The data's top byte falls off the 32-bit value.
      cDataBits   &= 0x1f;
      idCSPort    &= 0x07;
      lData       = (int)(((long)lData << 8)&0xffffff00);
      
      idCSPort <<= 5;
      
      int     lValue = cDataBits | idCSPort | lData;
      SendSPICommand (lValue);
    }

    //  ==============================================================================
    //      
    //  SendValueAndCmd: sends cmd with parameter and selects motor before sending
    //
    //  Warning:
    //  This functions selects a motor before setting parameters. If you are using a
    //    command like backlash that is NOT motor specific, then you are like to
    //    have oddball results
    
    public void SendValueAndCmd(string strMotors,int lValue,string strCmd)
    {
      // The selection goes out before the value and is skipped when it matches the cache.
      SelectMotor(strMotors);
      SendValueAndCmd (lValue,strCmd);
    }
    
    public void SendValueAndCmd(int fsMotors,int lValue,string strCmd)
    {
      SelectMotor(fsMotors);
      SendValueAndCmd (lValue,strCmd);
    }

    //  Input:    Some rate (1..9600)
    //  Output:   ok response
    //  Purpose:  Set serial comm baud rate of this particular board

    public  void SetBoardBaudRate (int lRate)
    {
      // The board is asked to set the rate with 'b', and its reply sets the host port's BaudRate.
      // The host therefore follows whatever rate the board reports, which is not necessarily
      // lRate.
      int   lApprovedRate = ReportNumericResponse (lRate,"b");
      
      hStepperIO.BaudRate = lApprovedRate;
    }
    
    public virtual void    SetCurrentCoordinates (int lW,int lX,int lY,int lZ)
    {
	    // Motion must be finished, or trapped, before the four axis values go out in the current
	    // address mode, followed by '='.
	    WaitOrTrap("SD4DNCRouter.SetCurrentCoordinates");
      SetRequestedLocation(lW,lX,lY,lZ);
      SendCmd("=");
    }
    
    public void	 SetEncoderCoordinate(string strWhichMotor,int lValue)
    {
      // Encoder coordinates are set only on SD4DX, each as a queued '#' after selecting the motor;
      // other boards receive nothing.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SelectMotor (strWhichMotor);
        SendQueuedCommandWithParameter (lValue,"#");
      }
    }
    
    public void	 SetEncoderCoordinate(int idWhichMotor,int lValue)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SelectMotor (idWhichMotor);
        SendQueuedCommandWithParameter (lValue,"#");
      }
    }
    
    public void SetEncoderCoordinates(int lW,int lX,int lY,int lZ)
    {
      // Sends four separate queued commands in W, X, Y, Z order, each of which may wait on its
      // own.
      SetEncoderCoordinate (idMotorW,lW);
      SetEncoderCoordinate (idMotorX,lX);
      SetEncoderCoordinate (idMotorY,lY);
      SetEncoderCoordinate (idMotorZ,lZ);
    }
    
    public void SetDacRaw (int idWhichDac, int lDacRaw)
    {
      int     tempBoardType = MayCheckBoardType();
      
      // Only SD4DX and SD4DP act. The raw value keeps 8 bits, a negative DAC index becomes 0, and
      // the two are packed as index × 256 + raw, so DAC 1 with 200 sends 456.
      if ((tempBoardType == NC_BOARDTYPE_SD4DX) || (tempBoardType == NC_BOARDTYPE_SD4DP))
      {
        lDacRaw   &= 0xff;
        if (idWhichDac < 0) idWhichDac = 0;
        
        SendValueAndCmd(((idWhichDac <<8)|lDacRaw),"d");
      }
    }

    public void SetDac (int idWhichDac, double zDac)
    {
      int   lDacRaw;
      
      // Maps 0.0 to 5.0 onto 0 to 255 with truncation, so 2.5 gives (int)127.5 = 127. Values below
      // 0.0 give 0, and 5.0 or more gives 255.
      if (zDac < 0.0)
      {
        lDacRaw = 0;
      }
      else if (zDac >= 5.0)
      {
        lDacRaw = 255;
      }
      else
      {
        lDacRaw = (int)(zDac *(255.0/5.00));
      }
      
      SetDacRaw (idWhichDac,lDacRaw);
    }
    
    public void    SetInstantStopSensor (int fsNewMode)
    {
      // Uses the same letter 't' as SetIOConfig, but sends on every board type, while SetIOConfig
      // sends only on SD4DX.
      SendValueAndCmd (fsNewMode,"t");
    }


    public void SetIOConfig (int lIOConfig)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendValueAndCmd (lIOConfig,"t");
      }
    }
    
    public void SetIOAndSDPorts (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits,int fsExtendedBits)
    {
      // Same byte packing as the queued forms, sent immediately through SetIOPorts with 'E'; the
      // Low and High variants use 'U' and 'J'.
      fsNewBitsIO0to7   &= 0xff;
      fsNewSlewBits     &= 0xff;
      fsNewSDBits       &= 0xff;
      fsExtendedBits    &= 0xff;
      
      fsNewSlewBits     <<= 8;
      fsNewSDBits       <<= 16;
      fsExtendedBits    <<= 24;
      
      fsNewBitsIO0to7 += (fsNewSlewBits + fsNewSDBits + fsExtendedBits);

      SetIOPorts (fsNewBitsIO0to7);
    }

    
    public void SetIOAndSDPorts (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits)
    {
      SetIOAndSDPorts (fsNewBitsIO0to7,fsNewSlewBits,fsNewSDBits,0x00000000);
    }
    
    public void SetIOAndSDPortsLow (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits,int fsExtendedBits)
    {
      fsNewBitsIO0to7   &= 0xff;
      fsNewSlewBits     &= 0xff;
      fsNewSDBits       &= 0xff;
      fsExtendedBits    &= 0xff;
      
      fsNewSlewBits     <<= 8;
      fsNewSDBits       <<= 16;
      fsExtendedBits    <<= 24;
      
      fsNewBitsIO0to7 += (fsNewSlewBits + fsNewSDBits + fsExtendedBits);

      SetIOPortsLow   (fsNewBitsIO0to7);
    }
    
    public void SetIOAndSDPortsLow (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits)
    {
      SetIOAndSDPortsLow (fsNewBitsIO0to7,fsNewSlewBits,fsNewSDBits,0x00000000);
    }
    
    public void SetIOAndSDPortsHigh (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits,int fsExtendedBits)
    {
      fsNewBitsIO0to7   &= 0xff;
      fsNewSlewBits     &= 0xff;
      fsNewSDBits       &= 0xff;
      fsExtendedBits    &= 0xff;
      
      fsNewSlewBits     <<= 8;
      fsNewSDBits       <<= 16;
      fsExtendedBits    <<= 24;
      
      fsNewBitsIO0to7 += (fsNewSlewBits + fsNewSDBits + fsExtendedBits);

      SetIOPortsHigh (fsNewBitsIO0to7);
    }
    
    public void SetIOAndSDPortsHigh (int fsNewBitsIO0to7,int fsNewSlewBits,int fsNewSDBits)
    {
      SetIOAndSDPortsHigh (fsNewBitsIO0to7,fsNewSlewBits,fsNewSDBits,0x00000000);
    }
    
    public void SetIOPorts (int fsNewSlewBits)
    {
      SendValueAndCmd (fsNewSlewBits,"E");
    }
    
    public void SetIOPortsHigh (int fsNewSlewBits)
    {
      SendValueAndCmd (fsNewSlewBits,"J");
    }
    
    public void SetIOPortsLow (int fsNewSlewBits)
    {
      SendValueAndCmd (fsNewSlewBits,"U");
    }
    
    public void SetIOPortDirections (int fsNewSlewDirections)
    {
      SendValueAndCmd (fsNewSlewDirections,"F");
    }
    
    public void SetLimitSwitchEnables (int fsLimitSwitchesToBlock, int fsLimitSwitchSenseLevels)
    {
      // The sense levels move to bits 8 and up, so block 0x05 with levels 0x03 sends 0x305.
      SetLimitSwitchEnables (fsLimitSwitchesToBlock|(fsLimitSwitchSenseLevels<<8));
    }
    
    public void SetLimitSwitchEnables (int fsLimitSwitchesToBlock)
    {
      SendValueAndCmd (fsLimitSwitchesToBlock,"T");
    }

    public virtual void		SetMotorBacklash (int lBacklash)
    {
		  // Applies to whichever motor is currently selected; the overloads below run WaitOrTrap
		  // and select a motor first.
		  SendValueAndCmd(lBacklash,"H");
    }
    
    public  void    SetMotorBacklash (string strWhichMotor,int lBacklash)
    {
	    // Motion is checked with WaitOrTrap before the selection changes.
	    WaitOrTrap("SD4DNCRouter.SetMotorBacklash");
      SelectMotor(strWhichMotor);
      SetMotorBacklash(lBacklash);
    }

    public  void    SetMotorBacklash (int fsWhichMotor,int lBacklash)
    {
	    WaitOrTrap("SD4DNCRouter.SetMotorBacklash");
      SelectMotor(fsWhichMotor);
      SetMotorBacklash(lBacklash);
    }

    public void SetNextQueueElementLongID (int lidNew)
    {
      SendValueAndCmd (lidNew,"n");
    }
    
    public void SetPulsePolarities (int lPulsePolarities)
    {
      SendValueAndCmd (lPulsePolarities,"O");
    }
    public void SetPulseWidth (int lPulseWidth)
    {
      SendValueAndCmd (lPulseWidth,"N");
    }

    public void SetRampRate (int lRampRate)
    {
      SendValueAndCmd (lRampRate,"P");
    }
    
    public void SetRateScaleFactor (int lRateScaleFactor)
    {
      // Sent only on SD4DX; other boards receive nothing.
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        SendValueAndCmd (lRateScaleFactor,"f");
      }
    }
    
    public void SetReportQueueElementSnapshot (int lQueueElement)
    {
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // Only SD4DX sends it; SendSPICommand uses the same letter on the other boards.
        SendValueAndCmd (lQueueElement,"s");
      }
    }
    
	  public void	  SetRequestedLocation(int lW,int lX,int lY,int lZ)
    {
      SetRequestedWLocation(lW);
      SetRequestedXLocation(lX);
      SetRequestedYLocation(lY);
      SetRequestedZLocation(lZ);
    }
    
	  public void	  SetRequestedWLocation(int lW)
    {
      // Each axis has its own letter, uppercase in absolute mode and lowercase in relative mode,
      // so in relative mode an X value goes out with 'x'.
      SendValueAndCmd (lW,fUpdateModeIsAbsolute?"W":"w");
    }
    
	  public void	  SetRequestedXLocation(int lX)
    {
      SendValueAndCmd (lX,fUpdateModeIsAbsolute?"X":"x");
    }
    
	  public void	  SetRequestedYLocation(int lY)
    {
      SendValueAndCmd (lY,fUpdateModeIsAbsolute?"Y":"y");
    }
    
	  public void	  SetRequestedZLocation(int lZ)
    {
      SendValueAndCmd (lZ,fUpdateModeIsAbsolute?"Z":"z");
    }

	public void		SetWXYZ(int lW,int lX,int lY,int lZ)
	{
		SetRequestedLocation (lW,lX,lY,lZ);
	}

    public void    SetRunRate (int lRunRate)
    {
      SendValueAndCmd (lRunRate,"R");
    }

    public void SetStopOKRate (int lStopOKRate)
    {
      SendValueAndCmd (lStopOKRate,"K");
    }
		
		public void SetVerboseMode(int sVerboseMode)
		{
			SendValueAndCmd (sVerboseMode,"V");
      
      // Bit 0 alone decides VerboseResponse: modes 1 and 3 turn it on, and 0 and 2 turn it off.
      VerboseResponse = ((sVerboseMode&0x01) != 0);
		}
		
		public void StartMultiVectorSequence(int lTotalLength)
		{
      if (MayCheckBoardType() == NC_BOARDTYPE_SD4DX)
      {
        // Sent only on SD4DX, as a queued command.
        SendQueuedCommandWithParameter (lTotalLength,"m");
      }
		}
		
		public void StopMotors()
		{
      // Sends 'Q' immediately, with no wait.
      RequestMotorQuit();  // recall NO '*' (ack response) for this command
		}


		public void StopMotors(bool fWaitForStopped)
		{
      if (fWaitForStopped)
      {
        int     idWait;
        
        // Pauses first, then polls until the board is paused, done or instantly stopped. Timeouts
        // and queue or goto states keep polling with no overall limit, and 'Q' is sent afterwards
        // either way.
        RequestMotorPause();
        while (((idWait = IdleWait(0)) != NC_IDLE_WAITING_ON_PAUSE) && (idWait != NC_IDLE_DONE) && (idWait != NC_IDLE_INSTANT_STOP))
        {
        }  // a paused board has stopped its motors
      }
      
      RequestMotorQuit();
		}

	  //  Protected Methods

    protected void   WaitOrTrap (string strWhereFrom)
	  {
      // With auto-wait on, a full stop is awaited, and any pause raises from there. Otherwise a
      // single IdleWait, using its 1000 default, must report done or waiting on goto; anything
      // else, including a timeout, raises a command timeout naming strWhereFrom.
      if (fAutoWaitOnMotionComplete)
      {
        IdleWaitForFullyStopped();
        return;
      }
      
		  int   rc = IdleWait (0);

		  switch (rc)
		  {
		    case NC_IDLE_DONE:
        case NC_IDLE_WAITING_ON_GOTO:
        break;
        default:
          ErrRaise (new StepperBoardCommandTimeoutException("SD4DNCRouter.WaitOrTrap","Timed out on pre-testing for ready for call from "+strWhereFrom));
        break;
		  }
	  }
	}
}
