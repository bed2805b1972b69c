// The library's example: opens a board's port, checks its firmware, moves motor X and reports where it is.
//   dotnet run --project example -- <port> [logfile]
using System;
using LORROREL.StepperBoard;

namespace LORROREL.StepperBoard.Example
{
    public class Program
    {
        public static void Main(string[] astrArgs)
        {
            StepperBoardIOClassBuilder io = new StepperBoardIOClassBuilder();
            if (astrArgs.Length > 1)
                io.LogFileOpen(astrArgs[1]);
            io.PortOpenAndTest(astrArgs[0]);
            Console.WriteLine("Firmware " + io.FirmwareNameFromCopyright() + ", version " + io.FirmwareVersionFromCopyright());
            PotStepper potStepper = io.CreatePotStepperRef();
            potStepper.CheckCopyright();
            potStepper.SetRunRate("X", 2000);
            potStepper.GoToLocation("X", 1200);
            Console.WriteLine("Motor X is at " + potStepper.ReportCurrentLocation("X"));
            io.PortClose();
        }
    }
}
