// BoardStandIn: a stand-in for a stepper-motor controller board, so that the library can run where no board exists.
// It rebuilds no firmware: it opens a pseudo-terminal, hands out the terminal's path as the port name and answers the
// bytes the library writes in the shapes that the library's parsers read, keeping the values it was sent.
//   program:    dotnet run --project stubs/BoardStandIn -- "<copyright>" [N=value ...]   (prints the port, then serves)
//   in-process: using var board = new BoardStandIn("<copyright>", "N=value", ...); io.PortOpen(board.PortName);
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace LORROREL.StepperBoard.StandIn
{
    public class BoardStandIn : IDisposable
    {
        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd pfd, uint nfds, int timeout);

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int fd; public short events; public short revents; }

        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        /// <summary>
        /// the registers that a letter's value is written into, as the library's doc comments pair them
        /// </summary>
        private static readonly Dictionary<char, string[]> dictLetterRegisters = new Dictionary<char, string[]>
        {
            { 'G', new[] { "-1", "-4" } }, { 'S', new[] { "-1", "-4" } }, { '=', new[] { "-1", "-4" } },
            { 'X', new[] { "-1" } }, { 'Y', new[] { "-2" } }, { 'P', new[] { "-3" } }, { 'H', new[] { "-6" } },
            { 'W', new[] { "-7" } }, { 'R', new[] { "-10" } }, { 'K', new[] { "-11" } }
        };

        private readonly string strCopyright;
        private readonly Dictionary<string, string> dictPresets = new Dictionary<string, string>();
        private Dictionary<string, string> dictRegisters;
        private Dictionary<char, string> dictValues;
        private readonly StringBuilder sbReceived = new StringBuilder();
        private readonly StringBuilder sbParameter = new StringBuilder();
        private StringBuilder sbText;   // not null while a '[' text field is read
        private bool fPaused;
        private readonly FileStream fsMaster;
        private readonly Thread thrServe;
        private volatile bool fStop;
        private PollFd pfdMaster;

        /// <summary>
        /// the path of the terminal's slave side, which the library opens as its port
        /// </summary>
        public string PortName { get; }

        /// <summary>
        /// every byte received so far
        /// </summary>
        public string Received
        {
            get { lock (sbReceived) return sbReceived.ToString(); }
        }

        /// <summary>
        /// when set, each command received (parameter and letter) is written to it
        /// </summary>
        public TextWriter CommandLog { get; set; }

        public BoardStandIn(string strReqCopyright, params string[] astrPresets)
        {
            strCopyright = strReqCopyright;
            foreach (string strPreset in astrPresets)
            {
                string[] astr = strPreset.Split('=', 2);
                dictPresets[astr[0]] = astr[1];
            }
            Reset();
            int fd = posix_openpt(O_RDWR | O_NOCTTY);
            if ((fd < 0) || (grantpt(fd) != 0) || (unlockpt(fd) != 0))
                throw new IOException("BoardStandIn: no pseudo-terminal could be opened, errno " + Marshal.GetLastWin32Error());
            PortName = Marshal.PtrToStringAnsi(ptsname(fd));
            pfdMaster = new PollFd { fd = fd, events = POLLIN };
            fsMaster = new FileStream(new SafeFileHandle((IntPtr)fd, true), FileAccess.ReadWrite, 1);
            thrServe = new Thread(Serve) { IsBackground = true };
            thrServe.Start();
        }

        public void Dispose()
        {
            fStop = true;
            thrServe.Join();
            fsMaster.Dispose();
        }

        private void Reset()
        {
            dictRegisters = new Dictionary<string, string>(dictPresets);
            dictValues = new Dictionary<char, string>();
        }

        private void Serve()
        {
            byte[] abBuffer = new byte[256];
            while (!fStop)
            {
                int cRead;
                try
                {
                    if (poll(ref pfdMaster, 1, 100) <= 0)
                        continue;
                    cRead = fsMaster.Read(abBuffer, 0, abBuffer.Length);
                }
                catch (IOException)
                {
                    Thread.Sleep(10); // no one holds the slave side open yet, or any more
                    continue;
                }
                for (int i = 0; i < cRead; i++)
                    Answer((char)abBuffer[i]);
            }
        }

        private void Answer(char ch)
        {
            lock (sbReceived)
                sbReceived.Append(ch);
            if (sbText != null)
            {
                if (ch != '\r')
                    sbText.Append(ch);
                else
                {
                    Reply("\r\n" + sbText + "\r\n*");
                    sbText = null;
                }
                return;
            }
            if ("0123456789-+.,;$".IndexOf(ch) >= 0)
            {
                sbParameter.Append(ch);
                return;
            }
            if ((ch < ' ') || (ch >= '{') || (ch == '<') || (ch == '>'))
            {
                sbParameter.Clear(); // route or flush bytes
                return;
            }
            if (ch == '[')
            {
                sbParameter.Clear(); // the field's number
                sbText = new StringBuilder();
                return;
            }
            string strParameter = sbParameter.ToString();
            sbParameter.Clear();
            CommandLog?.WriteLine(strParameter + ch);
            string strValue = strParameter.Substring(strParameter.LastIndexOfAny(new char[] { ',', ';' }) + 1).Replace("$", "");
            bool fCarried = (strValue.IndexOfAny("0123456789".ToCharArray()) >= 0); // a bare '-' or '+' is no number
            if (fCarried)
                dictValues[ch] = strValue;
            else
                strValue = LetterValue(ch);
            bool fNegative = strValue.StartsWith("-");
            string[] astrRegisters;
            if (fCarried && !(ch == 'P' && fNegative) && dictLetterRegisters.TryGetValue(ch, out astrRegisters))
                foreach (string strRegister in astrRegisters)
                    dictRegisters[strRegister] = strValue;
            string strReply = "\r\n," + strValue + "\r\n*";
            switch (ch)
            {
                case '?':
                    if (strValue == "-12")
                        strReply = "\r\n,-12\r\n" + strCopyright + "\r\n*";
                    else
                        strReply = "\r\n," + (dictRegisters.TryGetValue(strValue, out string strRegister) ? strRegister : "0") + "\r\n*";
                    break;

                case 'I':
                    strReply = fPaused ? "\r\n~" : "\r\n," + strValue + "\r\nI*";
                    break;

                case 'i':
                case 'h':
                    strReply = "\r\n," + strValue + "\r\n" + (fPaused ? "P0*" : "I0*");
                    break;

                case 'P':
                    if (fNegative)
                        strReply = "\r\n," + strValue + "\r\n" + LetterValue('W') + "," + LetterValue('w') + "*";
                    break;

                case 'q':
                    fPaused = true;
                    break;

                case 'r':
                    fPaused = false;
                    break;

                case '!':
                    Reset();
                    break;
            }
            Reply(strReply);
        }

        private string LetterValue(char ch)
        {
            return dictValues.TryGetValue(ch, out string strValue) ? strValue : "0";
        }

        private void Reply(string strReply)
        {
            byte[] ab = Encoding.ASCII.GetBytes(strReply);
            fsMaster.Write(ab, 0, ab.Length);
            fsMaster.Flush();
        }

        public static void Main(string[] astrArgs)
        {
            BoardStandIn board = new BoardStandIn(astrArgs[0], astrArgs[1..]);
            board.CommandLog = Console.Error;
            Console.WriteLine(board.PortName);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
