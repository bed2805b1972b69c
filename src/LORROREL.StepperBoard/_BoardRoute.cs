namespace LORROREL.StepperBoard
{

	using System;

	/// <summary>
	/// This class holds the serial port name to use when communicating with a stepper-motor control board and
	/// also defines some of the basic communication parameters that are needed by most stepper-motor
	/// control board commands.
	/// 
	/// This class is normally not directly instantiated
	/// </summary>
	public class _BoardRoute
	{

//
//
//************************** Protected internal members ********************
//
//

		/// <summary>
		/// Commands that are known to take a very long time to execute
		/// </summary>
		protected internal string strLongWaitCommands;
		/// <summary>
		/// Name of the port to use to communicate with this device.
		/// </summary>
		protected internal string strRoute;
		/// <summary>
		/// Our connection to a stepper board
		/// </summary>
		protected internal StepperBoardIO hStepperIO;
		/// <summary>
		/// Long time in milliseconds to wait for idle
		/// </summary>
		protected internal int i32LongIdleTime;
		/// <summary>
		/// Flush character
		/// </summary>
		protected internal char chFlush;
		/// <summary>
		/// Current verbosity state
		/// </summary>
		protected internal bool fVerboseResponse;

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
		/// <param name="lReqIdleTime">Default maximum idle time in milliseconds for long running commands</param>
		/// <param name="chReqFlush">Flush character for aborting commands</param>
		/// <param name="fReqVerboseResponse">Status of verbosity on the device</param>
		public _BoardRoute(string strReqRoute, string strReqLongWaitCommands, int lReqIdleTime, char chReqFlush, bool fReqVerboseResponse)
		{
			// Route goes through the virtual DefineRoute, so an override runs here before the
			// derived constructor body has set its own fields.
			Route = strReqRoute;
			// The setter upper-cases the list and appends 'I' when absent, so "gz" becomes "GZI".
			// A null list makes ToUpper throw.
			LongWaitCommands = strReqLongWaitCommands;
			LongIdleTime = lReqIdleTime;
			FlushCharacter = chReqFlush;
			VerboseResponse = fReqVerboseResponse;
		}
		/// <summary>
		/// Default Constructor
		/// </summary>
		public _BoardRoute()
			: this(string.Empty, "I", 60000, '~', true)
		{
		}

//
//
//************************** Public Properties ********************
//
//

		public string LongWaitCommands
		{
			get
			{
				return this.strLongWaitCommands;
			}
			set
			{
				this.strLongWaitCommands = value.ToUpper();
				if (strLongWaitCommands.IndexOf('I') < 0)
				{
					strLongWaitCommands = strLongWaitCommands + "I";
				}
			}
		}
		public string Route
		{
			get
			{
				return this.strRoute;
			}
			set
			{
				this.DefineRoute(value);
			}
		}
		/// <summary>
		/// Our connection to a stepper board - null implies we are not talking to any stepper board
		/// </summary>
		public StepperBoardIO StepperIO
		{
			get
			{
				return this.hStepperIO;
			}
			set
			{
				this.hStepperIO = value;
			}
		}
		/// <summary>
		/// Default maximum idle time in milliseconds for long running commands
		/// </summary>
		public int LongIdleTime
		{
			get
			{
				return this.i32LongIdleTime;
			}
			set
			{
				this.i32LongIdleTime = value;
			}
		}
		/// <summary>
		/// Flush character for aborting commands
		/// </summary>
		public char FlushCharacter
		{
			get
			{
				return this.chFlush;
			}
			set
			{
				this.chFlush = value;
			}
		}
		/// <summary>
		/// Status of verbosity on the device
		/// </summary>
		public bool VerboseResponse
		{
			get
			{
				return this.fVerboseResponse;
			}
			set
			{
				this.fVerboseResponse = value;
			}
		}

//
//
//************************** General methods ********************
//
//

		/// <summary>
		/// Create a connection to a stepper board
		/// </summary>
		/// <returns></returns>
		public StepperBoardIO CreateStepperBoardConnection()
		{
			// An existing connection is reused and rebound to this board rather than replaced.
			if (this.hStepperIO == null)
			{
				this.hStepperIO = new StepperBoardIO();
			}
			this.hStepperIO.BoardConnect(this);
			return this.hStepperIO;
		}

		/// <summary>
		/// Changes the serial route used by this object to an indicated
		/// serial port
		/// </summary>
		/// <param name="strNewRoute">New route for output</param>
		public virtual void DefineRoute(string strNewRoute)
		{
			strRoute = strNewRoute;
		}

		/// <summary>
		/// Fills in extra data about the current state of the object for error logging purposes,
		/// then forwards the exception up to our associated StepperBoardIO object
		/// </summary>
		/// <param name="ex">Exception catch that triggered the need for this error call</param>
		public void ErrRaise(Exception ex)
		{
			// Route, timing and verbosity data are attached before deciding where the exception
			// goes.
			FillInExceptionData(ex);
			// Pass up to our dad
			if (hStepperIO == null)
			{
				// No dad available - fire over the wall
				throw ex;
			}
			// With a connection present, whether the exception is thrown is left to
			// StepperBoardIO. Callers therefore follow ErrRaise with their own return value.
			this.hStepperIO.ErrRaiseWithNoBoardData(ex);
		}

		/// <summary>
		/// Fills in extra data about the current state of the object for error logging purposes
		/// </summary>
		/// <param name="ex">Exception to receive data</param>
		public void FillInExceptionData(Exception ex)
		{
			// Provide the serial port name
			ex.Data["StepperBoardIO.Board.Route"] = strRoute;
			// Provide the flush char
			ex.Data["StepperBoardIO.Board.Flush.Character"] = chFlush;
			// Provide the verbosity state
			ex.Data["StepperBoardIO.Board.Verbose.Response.State"] = fVerboseResponse;
			// Provide the long expected response time
			ex.Data["StepperBoardIO.Board.Long.Idle.Time"] = i32LongIdleTime;
			// Provide the list of known long wait commands
			ex.Data["StepperBoardIO.Board.Long.Wait.Commands"] = strLongWaitCommands;
			// Provide the time of error
			ex.Data["StepperBoardIO.Board.Error.Date"] = System.DateTime.Now;
		}

		public int GetTickCount()
		{
			// Environment.TickCount wraps to negative after about 24.9 days of uptime, so compare
			// tick values by subtraction.
			return Environment.TickCount;
		}

		/// <summary>
		/// Internal processing to force the staff of StepperIO to this stepper board
		/// </summary>
		public void SelectThisBoard()
		{
			// This throws NullReferenceException until CreateStepperBoardConnection or the
			// StepperIO setter has supplied a connection.
			this.hStepperIO.BoardConnect(this);
		}
	}
}
