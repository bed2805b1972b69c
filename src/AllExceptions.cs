/*
 * Defines the exception types the stepper board library raises, grouped by which .NET base each
 * extends so callers can catch broadly or narrowly. StepperBoardIOException, an IOException, is
 * the root for the file-log, access, command-status, hard-fail, flags and firmware errors. The two
 * format exceptions extend FormatException and the timeout exception extends TimeoutException, so
 * those three sit outside that root. Every type offers the same pair of constructors: one takes a
 * causing exception and one takes extra text, and both build a single message string from the
 * location text plus that detail. None adds fields or behaviour, so only the type tells them
 * apart.
 */
using System;

namespace LORROREL.StepperBoard
{
	/// <summary>
	/// Catching this type also catches every class below that derives from it. It does not catch
	/// the format or timeout exceptions, which have other bases.
	/// </summary>
	public class StepperBoardIOException:System.IO.IOException
	{
  	/// <summary>
  	/// The cause is folded into the message as "&lt;where&gt;: Caused by:
  	/// &lt;cause.ToString()&gt;", which carries its type, text and stack trace. The cause reaches
  	/// the base only as text, so InnerException stays unset and a handler finds it only in Message.
  	/// A null excCausedThis makes the ToString call throw NullReferenceException while the message
  	/// is being built.
  	/// </summary>
  	public StepperBoardIOException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected+": Caused by: "+excCausedThis.ToString())
    {
    }

    /// <summary>
    /// The message is "&lt;where&gt;: &lt;more&gt;"; for example, "Init" and "port closed" give
    /// "Init: port closed".
    /// </summary>
    public StepperBoardIOException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected+": "+strMore)
    {
    }
	}
	
	/// <summary>
	/// Passes both arguments straight up, so its message has the same shape as the base's.
	/// </summary>
	public class StepperBoardFileLogException:StepperBoardIOException
	{
		public StepperBoardFileLogException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }

    public StepperBoardFileLogException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardAccessException:StepperBoardIOException
	{
		public StepperBoardAccessException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }

    public StepperBoardAccessException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	/// <summary>
	/// Extends FormatException rather than StepperBoardIOException, so a handler for the IO root
	/// misses it. It builds its message the same way itself.
	/// </summary>
	public class StepperBoardResponseFormatException:FormatException
	{
		public StepperBoardResponseFormatException(string strWhereErrorIsExpected,Exception excCausedThis):
			base(strWhereErrorIsExpected+": Caused by: "+excCausedThis.ToString())
		{
  	}

  	public StepperBoardResponseFormatException(string strWhereErrorIsExpected,string strMore):
			base(strWhereErrorIsExpected+": "+strMore)
  	{
		}
	}
	
	/// <summary>
	/// Uses the same message rules as the response format exception, but as a separate type, so a
	/// handler can catch the two apart.
	/// </summary>
	public class StepperBoardParameterFormatException:FormatException
	{
		public StepperBoardParameterFormatException (string strWhereErrorIsExpected,Exception excCausedThis):
			base(strWhereErrorIsExpected+": Caused by: "+excCausedThis.ToString())
		{
  	}

  	public StepperBoardParameterFormatException(string strWhereErrorIsExpected,string strMore):
			base(strWhereErrorIsExpected+": "+strMore)
  	{
		}
	}
	
	/// <summary>
	/// Extends System.TimeoutException, so handlers for IOException or FormatException do not catch
	/// it.
	/// </summary>
	public class StepperBoardIOTimeoutException:System.TimeoutException
	{
  	public StepperBoardIOTimeoutException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected+": Caused by: "+excCausedThis.ToString())
    {
    }
    
    public StepperBoardIOTimeoutException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected+": "+strMore)
    {
    }
	}
	
  /// <summary>
  /// Besides its two constructors, it carries bit flags for callers to combine.
  /// </summary>
  public class StepperBoardCommandAckException:StepperBoardIOException
	{
  	/// <summary>
  	/// Each flag is a distinct single bit, so flags combine with |. For example, EXIT_ON_CRC_ERROR
  	/// | EXIT_ON_RANGE_ERROR is 0x0010 | 0x0080 = 0x0090, and one flag is tested with &amp; against
  	/// the combined value.
  	/// </summary>
  	public const int ABORT_ON_STATUS_ERROR	                = 0x0001;
  	public const int EXIT_ON_GENERIC_STATUS_ERROR	          = 0x0002;
  	public const int EXIT_ON_STATUS_2_ERROR	                = 0x0004;
  	public const int EXIT_ON_VERSION_ERROR	                = 0x0008;
  	public const int EXIT_ON_CRC_ERROR	                    = 0x0010;
  	public const int EXIT_ON_UNRECOGNIZED_COMMAND_ERROR	    = 0x0020;
  	public const int EXIT_ON_PARSE_ERROR	                  = 0x0040;
  	public const int EXIT_ON_RANGE_ERROR	                  = 0x0080;
  	public const int EXIT_ON_OPTION_UNAVAILABLE_ERROR	      = 0x0100;
  	public const int EXIT_ON_DATA_CORRUPT_ERROR	            = 0x0200;

  	public StepperBoardCommandAckException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandAckException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
  /// <summary>
  /// This and every per-status command exception after it derive directly from
  /// StepperBoardIOException, not from StepperBoardCommandAckException, so catching the ack type
  /// does not catch them.
  /// </summary>
  public class StepperBoardCommandStatus2ErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandStatus2ErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandStatus2ErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandGeneralErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandGeneralErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandGeneralErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandVersionErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandVersionErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandVersionErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandParseErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandParseErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandParseErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandCRCErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandCRCErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandCRCErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandRangeErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandRangeErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandRangeErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandDataCorruptErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandDataCorruptErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandDataCorruptErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandOptionUnavailableErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandOptionUnavailableErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandOptionUnavailableErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandUnrecognizedErrorException:StepperBoardIOException
	{
  	public StepperBoardCommandUnrecognizedErrorException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandUnrecognizedErrorException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandAbortException:StepperBoardIOException
	{
  	public StepperBoardCommandAbortException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandAbortException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	/// <summary>
	/// Like the command exceptions, this is a direct child of the IO root, and a
	/// StepperBoardIOException handler catches it.
	/// </summary>
	public class StepperBoardHardFailException:StepperBoardIOException
	{
  	public StepperBoardHardFailException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardHardFailException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardCommandFlagsException:StepperBoardIOException
	{
  	public StepperBoardCommandFlagsException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardCommandFlagsException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
	
	public class StepperBoardUnsupportedFirmwareException:StepperBoardIOException
	{
  	public StepperBoardUnsupportedFirmwareException(string strWhereErrorIsExpected,Exception excCausedThis):
  	  base(strWhereErrorIsExpected,excCausedThis)
    {
    }
    
    public StepperBoardUnsupportedFirmwareException(string strWhereErrorIsExpected,string strMore):
  	  base(strWhereErrorIsExpected,strMore)
    {
    }
	}
}
