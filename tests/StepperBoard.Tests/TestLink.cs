using System;
using System.Runtime.InteropServices;
using System.Threading;
using LORROREL.StepperBoard.StandIn;

// the tests answer the library's timeouts through pseudo-terminals: one at a time keeps them in time on a busy machine
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LORROREL.StepperBoard.Tests
{
    /// <summary>
    /// opens the library's link on a board stand-in as a program does, with a two-second idle time: a wait that a busy machine still answers in time
    /// </summary>
    internal static class TestLink
    {
        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);

        /// <summary>
        /// a port with nothing attached: a pseudo-terminal (O_RDWR | O_NOCTTY) that no one answers, kept while the tests run
        /// </summary>
        internal static string SilentPortName()
        {
            int fd = posix_openpt(0x102);
            grantpt(fd);
            // the other end can only be opened once the pseudo-terminal is unlocked.
            unlockpt(fd);
            return Marshal.PtrToStringAnsi(ptsname(fd));
        }

        internal static StepperBoardIOClassBuilder Open(BoardStandIn board)
        {
            StepperBoardIOClassBuilder io = new StepperBoardIOClassBuilder();
            io.FastIdleTime = 2000;
            io.PortOpen(board.PortName);
            return io;
        }

        /// <summary>
        /// what the stand-in received since the last call (from cStart on), for calls that wait for the board's reply
        /// </summary>
        internal static string Sent(BoardStandIn board, ref int cStart)
        {
            // cStart must not exceed the length of Received, or Substring throws.
            string strSent = board.Received.Substring(cStart);
            // advancing cStart past what was returned makes the next call give only bytes received
            // after this one.
            cStart += strSent.Length;
            return strSent;
        }

        /// <summary>
        /// what the stand-in received from cStart on, once it holds at least cCount bytes more (bytes written with no reply to wait for)
        /// </summary>
        internal static string ReceivedFrom(BoardStandIn board, int cStart, int cCount)
        {
            // waits at most 200 times 10 ms, about the two-second idle time, and returns whatever
            // has arrived by then, even if it is still short of cCount bytes.
            for (int i = 0; (i < 200) && (board.Received.Length < cStart + cCount); i++)
                Thread.Sleep(10);
            return board.Received.Substring(cStart);
        }
    }
}
