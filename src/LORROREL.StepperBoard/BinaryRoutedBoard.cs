using System;

namespace LORROREL
{
	namespace StepperBoard
	{
		/// <summary>
		/// Provides methods for commanding, communication and control of Stepper boards with routes.
		/// </summary>
		/// <remarks>
		/// Note that each instance of this class can deal with a physical board named
		/// by the object initialization, or later by a call to SelectRoute.  The
		/// client can also dismantle routes and look up various information about one
		/// or more boards.  This class is designed so that client code can have multiple
		/// instances and operate the boards more or less in parallel, by maintaining
		/// one "BinaryRoutedBoard" object (instance) for each individual board to be
		/// asserted by client code.
		/// </remarks>
		public class BinaryRoutedBoard: LORROREL.StepperBoard._BoardRoute
		{
			/// <exclude/>
			private string strEscapeStream;

			/// <exclude/>
			public BinaryRoutedBoard(string strReqRoute, string strReqLongWaitCommands, int lReqIdleTime, char chReqFlush, bool fReqVerboseResponse):
				base(strReqRoute, strReqLongWaitCommands, lReqIdleTime, chReqFlush, fReqVerboseResponse)
			{
			}
	
			/// <exclude/>
			public BinaryRoutedBoard()
			{
			}
	
			/// <exclude/>
			public BinaryRoutedBoard(string strNewRoute)
			{
				DefineRoute(strNewRoute);
			}

			/// <summary>
			/// Reads the (receive) buffer of the specified stepper board
			/// </summary>
			/// <param name="cbMaxBuffer">Read from buffer until either this much is read, or the timeout occurs.</param>
			/// <param name="cMaxCharWait">The maximum amount of wait per character read</param>
			/// <remarks>
			/// This method will read data from the specified board and will not stop until it has
			/// either (a) read the specified character count, or (b) timed out due to not receiving
			/// data in the time set for the timeout.  If no characters are read, a zero length string
			/// is returned as a response.
			/// </remarks>
			/// <returns>The data actually read from the target's buffer. If no characters are read, a zero length string is returned.</returns>
			public string BufferRead(int cbMaxBuffer, int cMaxCharWait)
			{
				/* We'll read until we finish, or hit a timeout */
				System.Text.StringBuilder szBufferedRead = new System.Text.StringBuilder(cbMaxBuffer);
				SelectThisBoard();
				// A zero or negative count returns an empty string without touching the port.
				while(cbMaxBuffer > 0)
				{
					int ctThis = hStepperIO.CharRead(cMaxCharWait);
					// A negative value from CharRead means no character arrived within
					// cMaxCharWait, so the result can be shorter than cbMaxBuffer.
					if(ctThis < 0)
						break;
					szBufferedRead.Append((char)ctThis);
					cbMaxBuffer--;
				}
				return szBufferedRead.ToString();
			}
	
			/// <summary>
			/// Transmits bytes to the buffer of the specified stepper board
			/// </summary>
			/// <param name="strBuffer">A single character, or a string of characters that are to be transmitted to the target board.</param>
			/// <remarks>
			/// This method will transmit string data to the specified board, escaping the route control characters
			/// with the escape stream of the current route.
			/// Note that the string may actually get there in one or more packets, but is guaranteed to arrive in the same order
			/// as sent by the host if it gets to the target.
			/// </remarks>
			public void BufferWrite(string strBuffer)
			{
				SelectThisBoard();
				foreach(char ch in strBuffer)
				{
					// The characters {}<>\ steer the route. Each one is preceded by the escape
					// stream so that it reaches the board as data. With an empty route the stream
					// is empty and nothing is prefixed.
					if("{}<>\\".IndexOf(ch) >= 0)
						hStepperIO.StringWrite(strEscapeStream);
					hStepperIO.CharWrite(ch);
				}
			}
		
			/// <exclude/>
			public override void DefineRoute(string strNewRoute)
			{
				// The route is stored before it is checked, so strRoute holds the new value even
				// when it is rejected below.
				strRoute = strNewRoute;
				
				/* Figure out how big the descriptor is */
				if(strRoute.Length == 0)
				{
					// An empty route means no routing, so nothing needs escaping.
					strEscapeStream = "";
					return;
				}
				int r = strRoute.IndexOf('}');
				if(r < 0)
					ErrRaise(new StepperBoardIllegalArgumentException("BinaryRoutedBoard.DefineRoute", "Rejected the route as being incorrectly formed -- missing '}'\r\nMinimum route = '{}<', Maximum route = '{000}8<', your route = '" + strRoute + "'"));
				Int32 cEscapeChars = 1;
				// The index of '}' gives the descriptor length, and the escape count is 2^r - 1.
				// For example, "{00}8<" has '}' at index 3, which gives 7 backslashes.
				switch(r)
				{
				case 2:
					cEscapeChars = 3;
					break;
				case 3:
					cEscapeChars = 7;
					break;
				case 4:
					cEscapeChars = 15;
					break;
				case 1: // do not change the escape chars size
					break;
				default:
					ErrRaise(new StepperBoardIllegalArgumentException("BinaryRoutedBoard.DefineRoute", "Rejected the route as being an invalid length.\r\nMinimum route = '{}<', Maximum route = '{000}8<', your route = '" + strRoute + "'"));
					break;
				}
				strEscapeStream = new string('\\', cEscapeChars);
			}
		}
	}
}
