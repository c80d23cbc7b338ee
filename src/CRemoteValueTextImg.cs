/*
 * Extends the image value control so that input signals from the whiteboard can step the value as
 * if a button were held. Whenever input data changes, or the connection comes online, each
 * direction's configured input is compared with its trigger value. The matching timer is enabled
 * while the condition holds and disabled otherwise. An enabled timer steps BitValue every 200 ms
 * through the base setter, so the value is sent and shown as for a local press, except while
 * Pushed is set.
 */
using System;

namespace JalnoNia
{
    public class CRemoteValueTextImg : CValueTextImg
    {
        /// <summary>
        /// ID 1..25 and port 1..8 select the input that drives stepping down. An ID or port of 0,
        /// or any value outside those ranges, leaves this direction inactive.
        /// </summary>
        public byte RemoteDEC_ID;
        public byte RemoteDEC_Port;
        /// <summary>
        /// The input is compared with this value, using the operator chosen in RemoteDEC_TriggVal.
        /// </summary>
        public byte RemoteDEC_TriggValue;
        public ETriggVal RemoteDEC_TriggVal;

        /// <summary>
        /// The same settings, for stepping up.
        /// </summary>
        public byte RemoteINC_ID;
        public byte RemoteINC_Port;
        public byte RemoteINC_TriggValue;
        public ETriggVal RemoteINC_TriggVal;

        /// <summary>
        /// Remote repeat timers with a fixed 200 ms interval; TimerStep1 and TimerStep2 do not
        /// apply to them.
        /// </summary>
        private System.Windows.Forms.Timer ClickTimerINC;
        private System.Windows.Forms.Timer ClickTimerDEC;

        public CRemoteValueTextImg() : base ()
        {
            try
            {
                //Registrerar sen hr klassen till dom olika sndningarna
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);

                // On coming online, every input is treated as changed, so the timers match the
                // current input levels.
                WB.COM.Online += new EventOnline(COM_Online);

                ClickTimerINC = new System.Windows.Forms.Timer();
                ClickTimerINC.Tick += new EventHandler(this.ClickTimerINC_Tick);
                ClickTimerINC.Interval = 200;

                ClickTimerDEC = new System.Windows.Forms.Timer();
                ClickTimerDEC.Tick += new EventHandler(this.ClickTimerDEC_Tick);
                ClickTimerDEC.Interval = 200;
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("RVTImg.RemoteValueTextImage", error.Message);
            }
        }

        private void COM_Online(Object sender, EventArgs e)
        {
            // Flags all 25 IDs. WB_InChanged does not read the flags, so this amounts to a full
            // re-evaluation.
            bool[] nyaDataID = new bool[25];
            for (byte i = 0; i < 25; i++) nyaDataID[i] = true;
            this.WB_InChanged(nyaDataID);
        }

        /// <summary>
        /// Both directions are re-evaluated on every call, whatever the changed-ID flags say. A
        /// timer keeps its state if its trigger operator matches none of the cases.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // Times the evaluation under the name RemoteVTImg.
                Utvecklarsupport.StopWatch sw = new Utvecklarsupport.StopWatch("RemoteVTImg");
                sw.Start();

                // Because of this range check, fields left at their default 0 keep this direction
                // off.
                if (RemoteDEC_ID > 0 & RemoteDEC_ID < 26 & RemoteDEC_Port > 0 & RemoteDEC_Port < 9)
                {
                    switch (RemoteDEC_TriggVal)
                    {
                        case ETriggVal.EQUALS:
                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) == RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        // Example: GREATER_THEN with trigger 100 enables the timer at input 120
                        // and disables it again when the input falls to 100.
                        case ETriggVal.GREATER_THEN:

                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) > RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) < RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) != RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                    }
                }

                // Evaluated independently of the decrease side. If both conditions hold, both
                // timers run and step in opposite directions.
                if (RemoteINC_ID > 0 & RemoteINC_ID < 26 & RemoteINC_Port > 0 & RemoteINC_Port < 9)
                {
                    switch (RemoteINC_TriggVal)
                    {
                        case ETriggVal.EQUALS:
                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) == RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.GREATER_THEN:

                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) > RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.LESS_THEN:

                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) < RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) != RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                    }
                }

                sw.Stop();
                sw = null;
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("RVTImg.WB_InChanged", error.Message);
            }
        }

        /// <summary>
        /// Steps down once per tick unless a local press has set Pushed, clamping at BitMin or
        /// wrapping to BitMax as cDec_Click does.
        /// </summary>
        private void ClickTimerDEC_Tick(Object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (!Pushed)
                {
                    if (Overflow)
                    {
                        if (BitValue - BitStep < BitMin)
                        {
                            BitValue = Convert.ToByte(BitMax);
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitValue - BitStep);
                        }
                    }
                    else
                    {
                        if (BitValue - BitStep >= BitMin)
                        {
                            BitValue = Convert.ToByte(BitValue - BitStep);
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitMin);
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("RVTImg.ClickTimerDEC_Tick", error.Message);
            }
        }

        /// <summary>
        /// The upward counterpart, clamping at BitMax or wrapping to BitMin as cInc_Click does.
        /// </summary>
        private void ClickTimerINC_Tick(Object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (!Pushed)
                {
                    if (Overflow)
                    {
                        if (BitValue + BitStep > BitMax)
                        {
                            // Wrap example: BitMax 10, BitStep 3 and BitValue 9 give 12, so the
                            // value returns to BitMin.
                            BitValue = Convert.ToByte(BitMin);
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitValue + BitStep);
                        }
                    }
                    else
                    {
                        if (BitValue + BitStep <= BitMax)
                        {
                            BitValue = Convert.ToByte(BitValue + BitStep);
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitMax);
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("RVTImg.ClickTimerINC_Tick", error.Message);
            }
        }
    }
}
