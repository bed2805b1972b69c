/* Stand-in for Windows' kernel32.dll, which does not exist on Linux: only SetThreadExecutionState,
 * which StepperBoardIO.PollKeepSystemAwake calls through DllImport on every serial read and write.
 * There is no power manager to tell: it keeps the thread's new flags and returns the previous ones.
 * kernel32.targets builds it as libkernel32.dll.so into the output folder of each program that uses the library. */

static _Thread_local unsigned int uiExecutionState = 0;

unsigned int SetThreadExecutionState(unsigned int esFlags)
{
    unsigned int uiPrevious = uiExecutionState;
    uiExecutionState = esFlags;
    return uiPrevious;
}
