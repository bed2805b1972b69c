namespace LORROREL.StepperBoard
{
    // Class for a WELSATRO XEC-type 4-axis motion/IO board.
    public class SD4DPotRouter : _FourAxisBoardNonNC
    {
        public SD4DPotRouter(string strReqRoute) : base(strReqRoute, "I", "SD4DPotRouter")
        {
            // SetDacRaw sends only on type-2 firmware or when sMaxRate is exactly 50000, so this
            // value also leaves the DAC inactive on other firmware.
            sMaxRate = 38462;
        }
        public SD4DPotRouter() : base(string.Empty, "I", "SD4DPotRouter")
        {
            sMaxRate = 38462;
        }
        /// <summary>
        /// Subclass constructor bodies run after this one, so the 50000 set by SD4DFifoStepper
        /// replaces the 38462 set here.
        /// </summary>
        protected SD4DPotRouter(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            sMaxRate = 38462;
        }

        protected void SetAutoFullPowerRate(int lRate)
        {
        }

        protected void CheckPreVersion5Firmware(string strFailedCommand)
        {
            // Raises only on firmware type 2, the version 5 firmware. For any other type nothing
            // happens here.
            if (CheckFirmwareType() == 2)
            {
                ErrRaise(new StepperBoardUnimplementedFeature("GenStepper" + strFailedCommand,
                    "The Firmware on the current board does not support the " + strFailedCommand + " command: requires firmware version before 5.0"));
            }
        }

        // Return the state of the IO Ports as read from register E: 0 if port read
        // low, 1 if port read high.
        public int ReportIOPorts()
        {
            return ReportRegisterE();
        }

        // On version 5 firmware the value is read directly from the board; otherwise the
        // IO ports, slew switches and pulse polarities are combined into one value, a byte each.
        public int ReportAllIOPorts()
        {
            if (CheckFirmwareType() == 2)
            {
                return ReportNumericSingleValue(11);
            }
            else
            {
                // Each part is cut to one byte so the parts cannot overlap. IO 0x12, slew 0x03 and
                // polarities 0x01 give 0x010312, and bits 24-31 are always zero.
                int fsIOPorts = (ReportIOPorts() & 0xff);
                int fsSlewSwitchesLow = (ReportSlewSwitches() & 0xff);
                int fsPulsePolaritiesHigh = (ReportPulsePolarities() & 0xff);
                return fsIOPorts | (fsSlewSwitchesLow << 8) | (fsPulsePolaritiesHigh << 16);
            }
        }

        // Returns the latched IO event bits.
        public int ReportLatchedIOEvents()
        {
            return ReportNumericResponse("l");
        }

        public int ReportPulsePolarities()
        {
            return ReportNumericSingleValue(-7);
        }

        public int ReportPulseWidth()
        {
            return ReportNumericSingleValue(-6);
        }

        protected int ReportStopWindingsState()
        {
            return 0;
        }

        protected int ReportWindingsState()
        {
            return 0;
        }

        // Reset board, clearing all registers (not the same as
        // generic Reset which just clears counts).
        public void ResetBoard()
        {
            SelectThisBoard();
            // flush data in input and output FIFO's
            hStepperIO.FlushRoute();
            VerboseResponse = true;
            // The flush above keeps stale bytes from mixing with the reply to "!", which
            // CheckCopyright reads next.
            SendCmd("!");
            CheckCopyright();
        }


        // Sends SPI data: the lower 5 bits of cDataBits give the number of data bits,
        // the lower 3 bits of idCSPort the chip select port, and the data is placed
        // in the upper 24 bits. Not supported by version 5 firmware.
        public void SendSPIData(int cDataBits, int idCSPort, int lData)
        {
            CheckPreVersion5Firmware("SendSPIData");
            cDataBits &= 0x1f;
            // The port is kept to 3 bits and the data is shifted above bit 7. So 8 bits, port 2
            // and data 0x1234 send 0x123448, and data bits above bit 23 are lost.
            idCSPort = (idCSPort & 7) << 0x5;
            lData = (int)((lData << 8) & 0xffffff00);
            int lSPIData;
            lSPIData = cDataBits | idCSPort | lData;
            SendValueAndCmd(lSPIData, "F");
        }

        // SetDAC -- Set DAC value
        // zDac is in volts, 0 - 5.00 with about 51 counts per volt expected for this 8 bit dac.
        // Values greater than 5.00 and less than 0.00 are clipped to 5.00 and 0.00.
        public void SetDacRaw(int idWhichDac, int lDacRaw)
        {
            lDacRaw &= 0xff;
            if (idWhichDac < 0)
            {
                idWhichDac = 0;
            }
            // Sends nothing unless the firmware type is 2 or sMaxRate is 50000, as SD4DFifoStepper
            // sets it. DAC 1 with raw 200 sends (1 << 8) + 200 = 456. Raw values keep only their
            // low byte.
            if (CheckFirmwareType() == 2 || sMaxRate == 50000)
            {
                SendValueAndCmd((idWhichDac << 8)+lDacRaw, "A");
            }
        }
        public void SetDac(int idWhichDac, double zDac)
        {
            if (zDac < 0.0)
            {
                zDac = 0.0;
            }
            else if (zDac > 5.0)
            {
                zDac = 5.0;
            }
            // The clamped 0-5 V range times 51 spans 0-255. The cast truncates, so 2.5 V gives
            // 127.
            int lDac = (int)(zDac * 51.0);
            SetDacRaw(idWhichDac, lDac);
        }

        // Force high on the ports selected by the bits of the parameter.
        public void SetSelectedPortsHigh(int lRelayBits)
        {
            SendValueAndCmd(lRelayBits, "J");
        }

        // Force low on the ports selected by the bits of the parameter.
        public void SetSelectedPortsLow(int lRelayBits)
        {
            SendValueAndCmd(lRelayBits, "N");
        }

        // Set all port bits (value 1 if high, 0 if low)
        public void SetSelectedPorts(int lRelayBits)
        {
            SendValueAndCmd(lRelayBits, "C");
        }

        // Sets IO0 - IO7, slew, SD and extended bits in one command, a byte each
        public void SetIOAndSDPorts(int fsNewBitsIO0to7, int fsNewSlewBits, int fsNewSDBits, int fsExtendedBits)
        {
            // Each byte is masked before it is shifted, so the sum acts as a bitwise OR. IO 0x01,
            // slew 0x02, SD 0x04 and extended 0 give 0x040201. An extended byte of 0x80 or more
            // makes the packed value negative.
            fsExtendedBits &= 0xff;
            fsNewBitsIO0to7 &= 255;
            fsNewSlewBits = (fsNewSlewBits & 255) << 0x8;
            fsNewSDBits = (fsNewSDBits & 255) << 0x10;
            fsExtendedBits <<= 0x18;
            fsNewBitsIO0to7 = fsNewBitsIO0to7 + fsNewSlewBits + fsNewSDBits + fsExtendedBits;
            SetSelectedPorts(fsNewBitsIO0to7);
        }

        public void SetIOAndSDPorts(int fsNewBitsIO0to7, int fsNewSlewBits, int fsNewSDBits)
        {
            SetIOAndSDPorts(fsNewBitsIO0to7, fsNewSlewBits, fsNewSDBits, 0);
        }

        // As previously; low output on selected bits
        public void SetIOAndSDPortsLow(int fsNewBitsIO0to7, int fsNewSlewBits, int fsNewSDBits, int fsExtendedBits)
        {
            // Same packing as SetIOAndSDPorts, sent with N so that the chosen bits are driven low.
            fsExtendedBits &= 0xff;
            fsNewBitsIO0to7 &= 255;
            fsNewSlewBits = (fsNewSlewBits & 255) << 0x8;
            fsNewSDBits = (fsNewSDBits & 255) << 0x10;
            fsExtendedBits <<= 0x18;
            fsNewBitsIO0to7 = fsNewBitsIO0to7 + fsNewSlewBits + fsNewSDBits + fsExtendedBits;
            SetSelectedPortsLow(fsNewBitsIO0to7);
        }

        public void SetIOAndSDPortsLow(int fsNewBitsIO0to7, int fsNewSlewBits, int fsNewSDBits)
        {
            SetIOAndSDPortsLow(fsNewBitsIO0to7, fsNewSlewBits, fsNewSDBits, 0);
        }
        // As previously, high output on selected bits
        public void SetIOAndSDPortsHigh(int fsNewBitsIO0to7, int fsNewSlewBits, int fsNewSDBits, int fsExtendedBits)
        {
            fsExtendedBits &= 0xff; 
            fsNewBitsIO0to7 &= 255;
            fsNewSlewBits = (fsNewSlewBits & 255) << 0x8;
            fsNewSDBits = (fsNewSDBits & 255) << 0x10;
            fsExtendedBits <<= 0x18;
            fsNewBitsIO0to7 = fsNewBitsIO0to7 + fsNewSlewBits + fsNewSDBits + fsExtendedBits;
            SetSelectedPortsHigh(fsNewBitsIO0to7);
        }

        public void SetIOAndSDPortsHigh(int fsNewBitsIO0to7, int fsNewSlewBits, int fsNewSDBits)
        {
            SetIOAndSDPortsHigh(fsNewBitsIO0to7, fsNewSlewBits, fsNewSDBits, 0);
        }


        public void SetIOPorts(int fsNewBitsIO0to7, int fsNewSlewBits)
        {
            // Passes zero SD and extended bytes. Since C sets every bit, those ports are set low
            // as well.
            SetIOAndSDPorts(fsNewBitsIO0to7, fsNewSlewBits, 0);
        }
        public void SetIOPortsLow(int fsNewBitsIO0to7, int fsNewSlewBits)
        {
            // Here zero SD and extended bytes select no ports, so only the IO and slew bits go
            // low.
            SetIOAndSDPortsLow(fsNewBitsIO0to7, fsNewSlewBits, 0);
        }
        public void SetIOPortsHigh(int fsNewBitsIO0to7, int fsNewSlewBits)
        {
            SetIOAndSDPortsHigh(fsNewBitsIO0to7, fsNewSlewBits, 0);
        }


        // Sets the directions of the IO0 - IO7 bits, the slew bits and the extended bits
        // with one command.
        public void SetIOPortDirections(int fsNewBitsIO0to7, int fsNewSlewBits, int fsExtendedBits)
        {
            // fsNewSlewBits isn't part of IO0 - IO7 bits per se, and need to be shifted up
            fsNewBitsIO0to7 &= 0xff;
            // The SD byte slot, bits 16-23, is always left zero here. Extended bits still go to
            // bits 24-31.
            fsNewSlewBits = (fsNewSlewBits & 0xff) << 0x8;
            fsExtendedBits = (fsExtendedBits & 0xff) << 0x18;
            fsNewBitsIO0to7 = fsNewBitsIO0to7 + fsNewSlewBits + fsExtendedBits;
            SendValueAndCmd(fsNewBitsIO0to7, "D");
        }

        public void SetIOPortDirections(int fsNewBitsIO0to7, int fsNewSlewBits)
        {
            SetIOPortDirections(fsNewBitsIO0to7, fsNewSlewBits, 0);
        }

        public void SetMotorBacklash(string strWhichMotor, int lBacklash)
        {
            SendValueAndCmd(strWhichMotor, lBacklash, "H");
        }
        public void SetMotorBacklash(int fsWhichMotor, int lBacklash)
        {
            SendValueAndCmd(fsWhichMotor, lBacklash, "H");
        }

        public void SetPulsePolarities(int lPulsePolarities)
        {
            SendValueAndCmd(lPulsePolarities, "O");
        }

        public void SetPulseWidth(int lPulseWidth)
        {
            SendValueAndCmd(lPulseWidth, "W");
        }
    }
    public class SD4DFifoStepper : SD4DPotRouter
    {
        public SD4DFifoStepper(string strReqRoute) : base(strReqRoute, "I", "SD4DFifoStepper")
        {
            sMaxRate = 50000;
        }
        public SD4DFifoStepper() : base(string.Empty, "I", "SD4DFifoStepper")
        {
            sMaxRate = 50000;
        }
        protected SD4DFifoStepper(string strReqRoute, string strReqLongWaitCommands, string strReqFirmwareNames) : base(strReqRoute, strReqLongWaitCommands, strReqFirmwareNames)
        {
            sMaxRate = 50000;
        }
    }
}
