/*
 * Drives a battery inverter/charger over a 2400-baud serial port by polling. Every 100 ms a timer
 * sends an LED-status request and a state frame carrying the operating state, the shore-current
 * limit and the maximum current. It then drains the bytes that have arrived into L and runs a set
 * of frame parsers over them. Each parser looks for its own length and command bytes, checks a
 * modulo-256 checksum and updates the cached LED, version or DC fields, after which a single
 * VictronDataChanged event is raised. Polling begins with Start, which WB.COM going online also
 * triggers. Stop sends a final frame and releases the port.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JalnoNia
{
    #region "Victron Support"
    public class CVictron
    {
        /// <summary>
        /// Shared WhiteBoard singleton; only its COM Online/Offline events are used here, to start
        /// polling when the link comes up.
        /// </summary>
        WhiteBoard WB;
        /// <summary>
        /// Polling timer (100 ms). A tick disables it while it works and re-enables it only while
        /// running is true, so ticks never overlap and Stop ends polling.
        /// </summary>
        private System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
        /// <summary>
        /// LED watchdog (2000 ms). Every valid LED frame restarts it; if it elapses, all eight LEDs
        /// are forced off.
        /// </summary>
        private System.Windows.Forms.Timer LedTimeout = new System.Windows.Forms.Timer();

        /// <summary>
        /// Set by Start and cleared by Stop or a failed Start. It decides whether timer1 is
        /// re-armed after a tick and whether COM_Online calls Start.
        /// </summary>
        bool running;

        public event EventVictronDataChanged VictronDataChanged;
        
        private System.IO.Ports.SerialPort serialPort1;
        /// <summary>
        /// Receive buffer holding only the bytes read in one tick. Every parser scans it from index
        /// 0, and parseIncomingData clears it afterwards.
        /// </summary>
        public List<byte> L = new List<byte>();

        /// <summary>
        /// Filled by parseVersionProtocols from a 'V' frame: version is the 32-bit value as decimal
        /// text and status is the byte after it.
        /// </summary>
        string version;
        char status;
        byte PhaseInfo;
        /// <summary>
        /// Values taken from the DC info frame and returned by the matching getters.
        /// </summary>
        decimal DcVolage;
        decimal DcCurrentUsed;
        decimal DcCurrentFromCharger;
        /// <summary>
        /// maxAmp and shoreAmp go out in every state frame. shoreAmp/maxAmp, capped at 1 and scaled
        /// to 255, becomes the AC input limit byte.
        /// </summary>
        byte maxAmp;
        byte shoreAmp;

        /// <summary>
        /// Operating state sent as byte 3 of every state frame and of the final frame in Stop. It
        /// starts as OFF.
        /// </summary>
        E_VictronState state = E_VictronState.OFF;
        /// <summary>
        /// One entry per bit of the LED frames, indexed by E_LedType values 0-7.
        /// </summary>
        E_LED_status[] LED = new E_LED_status[8];

        /// <summary>
        /// Sets up the port and both timers without opening the port. Polling begins only when
        /// Start runs, either called directly or through COM_Online.
        /// </summary>
        public CVictron(string PortName)
        {
    		serialPort1 = new System.IO.Ports.SerialPort();
            WB = WhiteBoard.GetInstance();

            serialPort1.PortName = PortName;
            // 2400 baud, 8 data bits, no parity, one stop bit. The 500 ms timeouts cap how long a
            // write in a tick can block the UI thread.
            serialPort1.BaudRate = 2400;
            serialPort1.DtrEnable = true;                   //Needed to power the device
            serialPort1.RtsEnable = true;                   //Needed to power the device
            serialPort1.DataBits = 8;
            serialPort1.StopBits = System.IO.Ports.StopBits.One;
            serialPort1.Parity = System.IO.Ports.Parity.None;
            serialPort1.WriteTimeout = 500;
            serialPort1.ReadTimeout = 500;

            // Start every LED as off so getLed returns a defined value before the first LED frame
            // arrives.
            for(int i = 0; i < 8; i++)
                LED[i] = E_LED_status.LED_OFF;
            

            // timer1 is only configured here; Start enables it.
            timer1.Interval = 100;
            timer1.Tick += new EventHandler(timer1_Tick);

            LedTimeout.Interval = 2000;
            LedTimeout.Tick += new EventHandler(LedTimeout_Tick);
            // The watchdog runs from construction, so until LED frames arrive it keeps clearing
            // the LEDs and raising VictronDataChanged every 2 s, even before Start.
            LedTimeout.Enabled = true;
            
            // Starting on Online ties the serial polling to the main communication link coming up.
            WB.COM.Online += new EventOnline(COM_Online);
            WB.COM.Offline += new EventOffline(COM_Offline); 
        }

        /// <summary>
        /// Runs only when no valid LED frame restarted the watchdog for 2 s. It keeps firing every
        /// 2 s, so listeners get a change event each time while frames are missing.
        /// </summary>
        private void LedTimeout_Tick(object sender, EventArgs e)
        {//set Victron led:s to OFF
            for (int i = 0; i < 8; i++)
                LED[i] = E_LED_status.LED_OFF;
            OnVictronDataChanged();
        }

        void COM_Offline(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The running check keeps repeated Online events from calling Start again while polling is
        /// active.
        /// </summary>
        void COM_Online(object sender, EventArgs e)
        {
            if (!running)
                Start();
        }

        /// <summary>
        /// The null check covers having no subscribers. Callers include the Forms timers and the
        /// setters, so the event is raised on the thread that owns those timers.
        /// </summary>
        public virtual void OnVictronDataChanged()
        {
            if (VictronDataChanged != null)
                VictronDataChanged();
        }

        /// <summary>
        /// Returns true when polling is active. If the port is already open, only the flags and
        /// timers are set.
        /// </summary>
        public bool Start()
        {
            try
            {
                if (!serialPort1.IsOpen)
                {
                    // One-second pause before opening. It happens only when the port is closed,
                    // and it blocks the calling thread.
                    System.Threading.Thread.Sleep(1000);
                    serialPort1.Open();

                    // Both buffers are cleared so the first parse sees only bytes received after
                    // the port opened.
                    serialPort1.DiscardInBuffer();
                    serialPort1.DiscardOutBuffer();
                }
                running = true;
                timer1.Enabled = true;
                LedTimeout.Enabled = true;
                return true;
            }
            catch (Exception ex)
            {
                // On failure the message box is shown, running stays false and timer1 stays off,
                // so a later Online event will try Start again.
                MessageBox.Show("Error in Victron:" + ex.Message);
                running = false;
                timer1.Enabled = false;
                return false;
            }
        }

        /// <summary>
        /// Ends polling, sends one last state frame, cuts the port's DTR line and disposes the
        /// port. Any exception is shown in a message box rather than thrown.
        /// </summary>
        public void Stop()
        {
            try
            {
                // running is cleared before anything else, so a tick already under way does not
                // re-arm timer1.
                running = false;
                timer1.Enabled = false;

                // The final frame carries the current state, maxAmp and shoreAmp; it differs from
                // the polling frame only in byte 7.
                StopMessage(state, maxAmp, shoreAmp);
                
                // One-second pause after the final write, before the port is closed and disposed.
                System.Threading.Thread.Sleep(1000);

                // Unsubscribing means a later Online event cannot restart this instance. Removing
                // with a new delegate works because delegate equality compares target and method.
                WB.COM.Online -= new EventOnline(COM_Online);
                WB.COM.Offline -= new EventOffline(COM_Offline);
                
                // DTR is dropped; the constructor's comment says DTR and RTS power the device.
                serialPort1.DtrEnable = false;
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.Close();
                serialPort1.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Victron.Stop ERROR:" + ex.Message);
            }
        }

        public void setPortName(string newPortName)
        {
            serialPort1.PortName = newPortName;
        }

        public string getPortName(string newPortName)
        {
            return serialPort1.PortName;
        }

        public decimal getDcVolage()
        {
            return DcVolage;
        }

        public decimal getDcCurrentUsed()
        {
            return DcCurrentUsed;
        }

        public decimal getDcCurrentFromCharger()
        {
            return DcCurrentFromCharger;
        }

        /// <summary>
        /// Enum values above 7 have no LED slot and are reported as off.
        /// </summary>
        public E_LED_status getLed(E_LedType LedType)
        {
            if (Convert.ToInt32(LedType) > 7)
                return E_LED_status.LED_OFF;
 
            return LED[Convert.ToInt32(LedType)];
        }
       
        /// <summary>
        /// Always raises the change event, even if the state is unchanged. The device receives the
        /// new state on the next tick's state frame.
        /// </summary>
        public void setState(E_VictronState newState)
        {
            state = newState;
            OnVictronDataChanged();
        }
       
        public E_VictronState getState()
        {
            return state;
        }

        /// <summary>
        /// Raises the change event only when the value really changes; setShoreAmp behaves the same
        /// way.
        /// </summary>
        public void setMaxAmp(byte newMaxAmp)
        {
            bool raiseEvent = false;
            if (newMaxAmp != maxAmp)
                raiseEvent = true;

            maxAmp = newMaxAmp;
            
            if(raiseEvent)
                OnVictronDataChanged();
        }

        public byte getMaxAmp()
        {
            return maxAmp;
        }

        public void setShoreAmp(byte newShoreAmp)
        {
            bool raiseEvent = false;
            if (newShoreAmp != shoreAmp)
                raiseEvent = true;

            shoreAmp = newShoreAmp;

            if (raiseEvent)
                OnVictronDataChanged();
        }

        public byte getShoreAmp()
        {
            return shoreAmp;
        }

        /// <summary>
        /// One polling cycle: send both requests, read the bytes available now, parse them, then
        /// re-arm the timer.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so a slow serial write or read cannot let a second tick start
                // over this one.
                timer1.Enabled = false;
                RequestLedStatus();
                // The state frame is resent every tick, so the device keeps receiving the current
                // state, limit and maximum whether or not they changed.
                RequestState(state ,maxAmp, shoreAmp);
                if (serialPort1.IsOpen)
                {
                    // Only the bytes already buffered are read. Bytes arriving later are read on a
                    // later tick, but L is cleared after each parse, so a frame split across two
                    // ticks is not put back together.
                    int Nr = serialPort1.BytesToRead;
                    if (Nr > 0)
                    {
                        for (int i = 0; i < Nr; i++)
                            L.Add(Convert.ToByte(serialPort1.ReadByte()));
                        parseIncomingData();
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // Re-armed whether or not anything above threw, so polling goes on.
                if (running)
                    timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Builds and sends the 9-byte 'S' frame. Both the limit calculation and the write swallow
        /// their exceptions, so a failed send only loses this tick's frame.
        /// </summary>
        private void RequestState(E_VictronState newState, byte newMaxAmp, byte shoreAmp)
        {
            byte[] sendMessage = new byte[16];
            decimal pst = 0;
            byte ACInLimit = 0;
            long sum = 0;

            try
            {
                // With newMaxAmp 0 the limit stays 0, which avoids dividing by zero. Example:
                // shoreAmp 16 and maxAmp 32 give 0.5 × 255 = 127.5; shoreAmp 40 and maxAmp 32 are
                // capped at 1, giving 255.
                if (newMaxAmp > 0)
                {
                    pst = (decimal)shoreAmp / (decimal)newMaxAmp;
                    if (pst > 1)
                        pst = 1;
                    // Convert.ToByte rounds a decimal to the nearest integer with ties to even, so
                    // 127.5 becomes 128.
                    ACInLimit = Convert.ToByte(pst * 255);
                }
            }
            catch (Exception) { }

            try
            {
                // The checksum loop below uses byte 0 as its last index, so the value 7 makes the
                // checksum cover bytes 0-7.
                sendMessage[0] = 7;                         //x destination
                sendMessage[1] = 255;                       //x source
                sendMessage[2] = Convert.ToByte('S');       //x command ID
                sendMessage[3] = Convert.ToByte(newState);
                sendMessage[4] = ACInLimit;                 //ACinlimit = "Set current limit as percentage of max current, where 255 is 100%"
                sendMessage[5] = newMaxAmp;                    //full 0-255
                sendMessage[6] = 1;                         //x DigitalirnputFunction on POWER, see table
                sendMessage[7] = 1;                         //x unKnown
                
                // The checksum makes all nine bytes sum to 0 mod 256. Example: if bytes 0-7 sum to
                // 712, then 712 % 256 = 200 and 256 - 200 = 56. The outer % 256 turns a remainder
                // of 0 into 0 instead of 256, which would overflow the byte.
                for (int i = 0; i <= sendMessage[0]; i++)
                    sum += sendMessage[i];
                sendMessage[8] = Convert.ToByte(((256 - (sum % 256)) % 256));       //control

                // Only the first 9 bytes of the 16-byte array are written.
                serialPort1.Write(sendMessage, 0, 0 + 9);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same layout and checksum as RequestState, but byte 7 is 0x16. A write failure is
        /// swallowed, so Stop still closes the port.
        /// </summary>
        private void StopMessage(E_VictronState state, byte maxAmp, byte shoreAmp)
        {
            byte[] sendMessage = new byte[16];
            decimal pst = 0;
            byte ACInLimit = 0;
            long sum = 0;

            try
            {
                if (maxAmp > 0)
                {
                    pst = (decimal)shoreAmp / (decimal)maxAmp;
                    if (pst > 1)
                        pst = 1;
                    ACInLimit = Convert.ToByte(pst * 255);
                }
            }
            catch (Exception) { }


            sendMessage[0] = 7;                         //x destination
            sendMessage[1] = 255;                       //x source
            sendMessage[2] = Convert.ToByte('S');       //x mode
            sendMessage[3] = Convert.ToByte(state);
            sendMessage[4] = ACInLimit;                 //ACinlimit = "Set current limit as percentage of max current, where 255 is 100%"
            sendMessage[5] = maxAmp;                    //full 0-255
            sendMessage[6] = 1;                         //x DigitalirnputFunction on POWER, see table
            sendMessage[7] = 0x16;                      //x unKnown
            
            for (int i = 0; i <= sendMessage[0]; i++)
                sum += sendMessage[i];
            sendMessage[8] = Convert.ToByte(((256 - (sum % 256)) % 256));       //control

            try
            {
                serialPort1.Write(sendMessage, 0, 0 + 9);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fixed 4-byte 'L' request. Its last byte completes the sum: 2 + 255 + 76 + 179 = 512,
        /// which is 0 mod 256.
        /// </summary>
        private void RequestLedStatus()
        {
            byte[] sendMessage = new byte[4];
            
            sendMessage[0] = 2;                         //destination
            sendMessage[1] = 255;                       //source
            sendMessage[2] = Convert.ToByte('L');
            sendMessage[3] = 179;                       //control

            serialPort1.Write(sendMessage, 0, 0 + 4);
        }

        /// <summary>
        /// Fixed 4-byte frame using the same checksum rule: 2 + 255 + 70 + 185 = 512, which is 0
        /// mod 256.
        /// </summary>
        private void RequestMasterMultiLed()
        {
            byte[] sendMessage = new byte[4];
            
            sendMessage[0] = 2;         //x destination
            sendMessage[1] = 255;       //x source
            sendMessage[2] = 70;                       //x command (48 = Get, 70 = Set)
            sendMessage[3] = 185;                      //x control
            
            serialPort1.Write(sendMessage, 0, 0 + 4);
        }

        /// <summary>
        /// Combines an LED's on bit and blink bit: on+blink gives BLINK_FASE, on alone gives ON,
        /// blink alone gives BLINK_OFF_FASE, neither gives OFF.
        /// </summary>
        private E_LED_status getLedStatus(bool on, bool blinking)
        {
            if (on)
                if (blinking)
                    return E_LED_status.LED_BLINK_FASE;
                else
                    return E_LED_status.LED_ON;
            else
                if (blinking)
                    return E_LED_status.LED_BLINK_OFF_FASE;
                else
                    return E_LED_status.LED_OFF;
        }

        /// <summary>
        /// Runs every parser over the same buffer, since one tick's bytes can hold several frame
        /// types. Any parser that matches a checksum-valid frame leads to a single change event.
        /// </summary>
        private void parseIncomingData()
        {
            bool raiseEvent = false;

            if (parseLEDProtocols()) raiseEvent = true;
            if (parseLEDProtocolsVer2()) raiseEvent = true;
            if (parseLEDProtocolsVer3()) raiseEvent = true;
            if (parseVersionProtocols()) raiseEvent = true;
            if (parseDcInfoProtocols()) raiseEvent = true;

            if (raiseEvent)
                OnVictronDataChanged();

            if (parseMasterMultiLedProtocols()) raiseEvent = true;
               
            // The buffer is emptied whatever matched; unmatched bytes are discarded.
            L.Clear();
        }

        /// <summary>
        /// 7-byte LED frame: length 5, source 255, 'L', an on-bits byte, a blink-bits byte and a
        /// checksum. A later match in the same buffer overwrites an earlier one.
        /// </summary>
        private bool parseLEDProtocols()
        {
            bool retValue = false;
           try
            {
                if (L.Count >= 7)
                {
                    // The upper bound keeps i + 6 inside the buffer, so a frame must be complete
                    // within L to be seen.
                    for (int i = 0; i < L.Count - 6; i++)
                    {
                        // The nested checks test the length byte, the source and the command, then
                        // require the last byte to make the frame's total 0 mod 256.
                        if (L[i] == 5)       //Message length
                            if (L[i + 1] == 255)     //source = 255
                                if (L[i + 2] == Convert.ToByte('L'))  //LedStatus
                                    if (L[i + 6] == Convert.ToByte((256 - (Convert.ToByte((L[i] + L[i + 1] + L[i + 2] + L[i + 3] + L[i + 4] + L[i + 5]) % 256))) & 255))//Control
                                    {
                                        // Bit n of byte 3 means on and bit n of byte 4 means
                                        // blinking. Example: 0x05 and 0x04 give LED[0] ON, LED[2]
                                        // BLINK_FASE and the rest OFF.
                                        LED[0] = getLedStatus(GetBit(L[i + 3], 0),GetBit(L[i + 4], 0));
                                        LED[1] = getLedStatus(GetBit(L[i + 3], 1), GetBit(L[i + 4], 1));
                                        LED[2] = getLedStatus(GetBit(L[i + 3], 2), GetBit(L[i + 4], 2));
                                        LED[3] = getLedStatus(GetBit(L[i + 3], 3), GetBit(L[i + 4], 3));
                                        LED[4] = getLedStatus(GetBit(L[i + 3], 4), GetBit(L[i + 4], 4));
                                        LED[5] = getLedStatus(GetBit(L[i + 3], 5), GetBit(L[i + 4], 5));
                                        LED[6] = getLedStatus(GetBit(L[i + 3], 6), GetBit(L[i + 4], 6));
                                        LED[7] = getLedStatus(GetBit(L[i + 3], 7), GetBit(L[i + 4], 7));

                                        retValue = true;
                                        // Disabling and re-enabling restarts the 2-second watchdog
                                        // from zero.
                                        LedTimeout.Enabled = false;
                                        LedTimeout.Enabled = true;
                                    }
                    }
                }
                return retValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 6-byte LED frame: length 4, source 255, 'L', on byte, blink byte, checksum at +5.
        /// </summary>
        private bool parseLEDProtocolsVer2()
        {
            bool retValue = false;
           try
            {
                    if (L.Count >= 6)
                    {
                        for (int i = 0; i < L.Count - 5; i++)
                        {
                            if (L[i] == 4)       //Message length
                                if (L[i + 1] == 255)     //source = 255
                                    if (L[i + 2] == Convert.ToByte('L'))  //LedStatus
                                        if (L[i + 5] == Convert.ToByte((256 - (Convert.ToByte((L[i] + L[i + 1] + L[i + 2] + L[i + 3] + L[i + 4]) % 256))) & 255))//Control
                                        {
                                            LED[0] = getLedStatus(GetBit(L[i + 3], 0), GetBit(L[i + 4], 0));
                                            LED[1] = getLedStatus(GetBit(L[i + 3], 1), GetBit(L[i + 4], 1));
                                            LED[2] = getLedStatus(GetBit(L[i + 3], 2), GetBit(L[i + 4], 2));
                                            LED[3] = getLedStatus(GetBit(L[i + 3], 3), GetBit(L[i + 4], 3));
                                            LED[4] = getLedStatus(GetBit(L[i + 3], 4), GetBit(L[i + 4], 4));
                                            LED[5] = getLedStatus(GetBit(L[i + 3], 5), GetBit(L[i + 4], 5));
                                            LED[6] = getLedStatus(GetBit(L[i + 3], 6), GetBit(L[i + 4], 6));
                                            LED[7] = getLedStatus(GetBit(L[i + 3], 7), GetBit(L[i + 4], 7));

                                            retValue = true;
                                            LedTimeout.Enabled = false;
                                            LedTimeout.Enabled = true;
                                        }
                        }
                    }
                return retValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 12-byte LED frame: length 10, source 255, 'L', checksum at +11. The on bits are in byte
        /// 3 and the blink bits in byte 7. The loop bound means nothing is scanned unless L holds
        /// at least 12 bytes.
        /// </summary>
        private bool parseLEDProtocolsVer3()
        {
            bool retValue = false;
            try
            {
                if (L.Count >= 7)
                {
                    for (int i = 0; i < L.Count - 11; i++)
                    {
                        if (L[i] == 10)       //Message length
                            if (L[i + 1] == 255)     //source = 255
                                if (L[i + 2] == Convert.ToByte('L'))  //LedStatus
                                    if (L[i + 11] == Convert.ToByte((256 - (Convert.ToByte((L[i] + L[i + 1] + L[i + 2] + L[i + 3] + L[i + 4] + L[i + 5] + L[i + 6] + L[i + 7] + L[i + 8] + L[i + 9] + L[i + 10]) % 256))) & 255))//Control
                                    {
                                        LED[0] = getLedStatus(GetBit(L[i + 3], 0), GetBit(L[i + 7], 0));
                                        LED[1] = getLedStatus(GetBit(L[i + 3], 1), GetBit(L[i + 7], 1));
                                        LED[2] = getLedStatus(GetBit(L[i + 3], 2), GetBit(L[i + 7], 2));
                                        LED[3] = getLedStatus(GetBit(L[i + 3], 3), GetBit(L[i + 7], 3));
                                        LED[4] = getLedStatus(GetBit(L[i + 3], 4), GetBit(L[i + 7], 4));
                                        LED[5] = getLedStatus(GetBit(L[i + 3], 5), GetBit(L[i + 7], 5));
                                        LED[6] = getLedStatus(GetBit(L[i + 3], 6), GetBit(L[i + 7], 6));
                                        LED[7] = getLedStatus(GetBit(L[i + 3], 7), GetBit(L[i + 7], 7));

                                        retValue = true;
                                        LedTimeout.Enabled = false;
                                        LedTimeout.Enabled = true;
                                    }
                    }
                }
                return retValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 17-byte DC frame, recognised by length 15 and byte 1 equal to 32 rather than a source of
        /// 255, with the checksum at +16.
        /// </summary>
        private bool parseDcInfoProtocols()
        {
            bool retValue = false;
            try
            {
                if (L.Count >= 17)
                {
                    uint total;
                    UInt16 DC_Volt;
                    UInt32 DC_amp;
                    UInt32 DC_amp_charger;
                    for (int i = 0; i < L.Count - 16; i++)
                    {
                        if (L[i] == 15)       //Message length
                            if (L[i + 1] == 32)     //command = 32
                                if (L[i + 16] == Convert.ToByte((256 - (Convert.ToByte((L[i] + L[i + 1] + L[i + 2] + L[i + 3] + L[i + 4] + L[i + 5] + L[i + 6] + L[i + 7] + L[i + 8] + L[i + 9] + L[i + 10] + L[i + 11] + L[i + 12] + L[i + 13] + L[i + 14] + L[i + 15]) % 256))) & 255))//Control
                                {
                                    total = System.Convert.ToUInt32(L[i + 6]) << 24;
                                    total += System.Convert.ToUInt32(L[i + 5]) << 16;
                                    total += System.Convert.ToUInt32(L[i + 4]) << 8;
                                    total += System.Convert.ToUInt32(L[i + 3]);
                                    // PhaseInfo is byte 6 of the frame.
                                    PhaseInfo = L[i + 6];

                                    // Bytes 7 and 8 form a little-endian 16-bit raw voltage.
                                    // Example: 0x10 and 0x05 give 16 + 1280 = 1296.
                                    DC_Volt = System.Convert.ToUInt16(L[i + 7]);
                                    DC_Volt += System.Convert.ToUInt16(L[i + 8] << 8); 
                                    DcVolage = DC_Volt/100m;

                                    // Bytes 9-11 and bytes 12-14 are each read as little-endian
                                    // 24-bit raw currents, lowest byte first.
                                    DC_amp = System.Convert.ToUInt32(L[i + 9]);
                                    DC_amp += System.Convert.ToUInt32(L[i + 10] << 8);
                                    DC_amp += System.Convert.ToUInt32(L[i + 11] << 16);
                                    DcCurrentUsed = DC_amp /100m;
                                    DC_amp_charger = System.Convert.ToUInt32(L[i + 12]);
                                    DC_amp_charger += System.Convert.ToUInt32(L[i + 13] << 8);
                                    DC_amp_charger += System.Convert.ToUInt32(L[i + 14] << 16);
                                    DcCurrentFromCharger = DC_amp_charger / 100m;
                                    retValue = true;    
                                }
                    }
                }
                return retValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 9-byte 'V' frame: length 7, source 255, 32-bit version in bytes 3-6, status in byte 7,
        /// checksum at +8.
        /// </summary>
        private bool parseVersionProtocols()
        {
            bool retValue = false;
            try
            {
                if (L.Count >= 8)
                {
                    UInt32 total = 0;
                    for (int i = 0; i < L.Count - 8; i++)
                    {
                        if (L[i] == 7)       //Message length
                            if (L[i + 1] == 255)     //source = 255
                                if (L[i + 2] == Convert.ToByte('V'))  //Version_Inquiry
                                    if (L[i + 8] == Convert.ToByte((256 - (Convert.ToByte((L[i] + L[i + 1] + L[i + 2] + L[i + 3] + L[i + 4] + L[i + 5] + L[i + 6] + L[i + 7]) % 256))) & 255))//Control
                                    {
                                        // The version is assembled little-endian. Example: bytes
                                        // 3-6 of 0x10, 0x27, 0x00, 0x00 give 0x2710 = 10000,
                                        // stored as "10000".
                                        total = System.Convert.ToUInt32(L[i + 6]) << 24;
                                        total += System.Convert.ToUInt32(L[i + 5]) << 16;
                                        total += System.Convert.ToUInt32(L[i + 4]) << 8;
                                        total += System.Convert.ToUInt32(L[i + 3]);
                                        version = total.ToString();
                                        status = Convert.ToChar(L[i + 7]);    
                                        retValue = true;
                                    }
                    }
                }
                return retValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 14-byte frame recognised by length 12, byte 1 equal to 65 and the checksum at +13. It
        /// returns true on a valid match.
        /// </summary>
        private bool parseMasterMultiLedProtocols()
        {
            bool retValue = false;
            try
            {
                if (L.Count >= 14)
                {
                    int MasterProgress;
                    int SlaveProgress;
                    int LowestSlaveProgress;

                    for (int i = 0; i < L.Count - 13; i++)
                    {
                        if (L[i] == 12)       //Message length
                            if (L[i + 1] == 65)     //command = 65
                                if (L[i + 13] == Convert.ToByte((256 - (Convert.ToByte((L[i] + L[i + 1] + L[i + 2] + L[i + 3] + L[i + 4] + L[i + 5] + L[i + 6] + L[i + 7] + L[i + 8] + L[i + 9] + L[i + 10] + L[i + 11] + L[i + 12]) % 256))) & 255))//Control
                                {
                                    // Each counter is a big-endian 16-bit pair taken from bytes
                                    // 7-8, 9-10 and 11-12. Example: 0x01 and 0x2C give 256 + 44 =
                                    // 300.
                                    MasterProgress = L[i + 7] << 8;
                                    MasterProgress += L[i + 8];

                                    SlaveProgress = L[i + 9] << 8;
                                    SlaveProgress += L[i + 10];

                                    LowestSlaveProgress = L[i + 11] << 8;
                                    LowestSlaveProgress += L[i + 12];

                                    retValue = true;
                                }
                    }
                }
                return retValue;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Bit 0 is the least significant bit. Example: GetBit(0x05, 2) is true and GetBit(0x05, 1)
        /// is false.
        /// </summary>
        private bool GetBit(byte b, int bitNumber)
        {
            return (b & (1 << bitNumber)) != 0;
        }
    }

    #endregion
}
