/*
 * Runs timed automatic in and out sequences for the implement selected on the bus, driven by
 * operator button codes and a top-position input. WB_InChanged is called on every bus input
 * change: it decodes the button code, applies the long-press and short-press rules, calls RUN or
 * STOP, and debounces the top-position input through TopplägesTimer. RUN sets SequenceStatus and
 * SequenceStep and calls SequenceStepper, which reports status and step on the bus and hands off
 * to one step method per implement and direction. Each step method sets the outputs for the
 * current step and starts SequenceTimer, whose tick increments SequenceStep and calls
 * SequenceStepper again. Steps that start no timer wait for the debounced top-position tick to
 * move SequenceStep on, and the last step of most sequences calls STOP, which cancels the timers
 * and clears every output.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValdatorAutomatik
    {
        /// <summary>
        /// Button codes compared with the byte read from getUtData(1, 1) in WB_InChanged; an event
        /// carries one code, so at most one of these matches per call.
        /// </summary>
        private const byte BUTTON_AUTO_IN = 24;
        private const byte BUTTON_AUTO_OUT = 23;
        private const byte BUTTON_AUTO_OFF = 20;

        /// <summary>
        /// Hold time in milliseconds that separates a long press from a short one, used for both
        /// the in button and the out button.
        /// </summary>
        private const int LONG_CLICK = 2000;

        /// <summary>
        /// Debounce time in milliseconds: input (19, 5) must stay at 1 this long, with no event
        /// showing it cleared, before TopplägesTimer_Tick acts on it.
        /// </summary>
        private const int TOPPLÄGE_FILTERTID_MS = 2000;

        /// <summary>
        /// STOPPED when idle, otherwise the direction of the running sequence, which picks the
        /// branch in SequenceStepper; RUN sets it and STOP puts it back to STOPPED.
        /// </summary>
        private SequenceStatus_t SequenceStatus;
        /// <summary>
        /// Cached implement choice, re-read from input (21, 3) before each use, so a changed
        /// selection takes effect at the next step or event.
        /// </summary>
        private Redskap_t Redskap;
        /// <summary>
        /// Edge flag for input (19, 5): set when the input is first seen at 1 so the debounce timer
        /// is armed only once, cleared when the input leaves 1.
        /// </summary>
        private bool toppläge;

        /// <summary>
        /// True while the in button is held on an implement that uses long-press detection and the
        /// press has not yet been resolved as long or short.
        /// </summary>
        private bool startButtonPressed = false;

        private WhiteBoard WB;
        private CTimeoutTimer SequenceTimer;
        private CTimeoutTimer TopplägesTimer;

        private CTimeoutTimer LongClickTimer;
        private CTimeoutTimer FördelareTimeout;

        private CTimeoutTimer LongClickAutoUtTimer;

        private CTimeoutTimer SJM_UT_RampNerTimer;
        private CTimeoutTimer BOMECH_UT_RampNerTimer;
        
        /// <summary>
        /// Current step of the running sequence: 0 after RUN and STOP, incremented by
        /// SequenceTimer_Tick, and set directly by TopplägesTimer_Tick and by some step methods.
        /// </summary>
        private int SequenceStep = 0;

        /// <summary>
        /// Starts idle with no implement selected, sets the two lamp outputs, creates one
        /// CTimeoutTimer per timed function and hooks WB_InChanged to bus input changes; nothing
        /// runs until an input change arrives.
        /// </summary>
        public CValdatorAutomatik()
        {
            WB = WhiteBoard.GetInstance();

            SequenceStep = 0;
            SequenceStatus = SequenceStatus_t.STOPPED;
            Redskap = Redskap_t.TANKVAGN;

            // Automatiklampans signatur
            WB.setAktivaUt(5, true);
            WB.setAktivaUt(6, true);

            // SequenceTimer drives every timed step: each step method arms it once, and its tick
            // moves the sequence to the next step.
            SequenceTimer = new CTimeoutTimer(50);
            SequenceTimer.Timeout += new CTimeoutTimer.TimeoutHandler(SequenceTimer_Tick);

            // Debounce timer for the top-position input; it is armed in WB_InChanged and cancelled
            // there when the input drops.
            TopplägesTimer = new CTimeoutTimer(50);
            TopplägesTimer.Timeout += new CTimeoutTimer.TimeoutHandler(TopplägesTimer_Tick);

            // Measures how long the in button is held on the injector implements.
            LongClickTimer = new CTimeoutTimer(50);
            LongClickTimer.Timeout += new CTimeoutTimer.TimeoutHandler(LongClickTimer_Tick);

            // Measures how long the out button is held on the ramp implements.
            LongClickAutoUtTimer = new CTimeoutTimer(50);
            LongClickAutoUtTimer.Timeout += new CTimeoutTimer.TimeoutHandler(LongClickAutoUtTimer_Tick);

            // Shared by both distributor pulse outputs; its single tick clears both of them.
            FördelareTimeout = new CTimeoutTimer(50);
            FördelareTimeout.Timeout += new CTimeoutTimer.TimeoutHandler(FördelareTimeout_Tick);

            SJM_UT_RampNerTimer = new CTimeoutTimer(50);
            SJM_UT_RampNerTimer.Timeout += new CTimeoutTimer.TimeoutHandler(SJM_UT_RampNerTimer_Timeout);

            // Armed at step 0 of SequenceStepper_BOMECH_Ut so ramp-down ends after its own delay
            // while SequenceTimer keeps the step timing.
            BOMECH_UT_RampNerTimer = new CTimeoutTimer(50);
            BOMECH_UT_RampNerTimer.Timeout += new CTimeoutTimer.TimeoutHandler(BOMECH_UT_RampNerTimer_Timeout);

            // Anropa WB_InChanged när indata ändras
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        /// <summary>
        /// Fires once the out button has been held for LONG_CLICK on a ramp implement; any event
        /// without the out code cancels it first in WB_InChanged. The out-sequence starts only from
        /// STOPPED, so a hold during a running sequence does nothing.
        /// </summary>
        private void LongClickAutoUtTimer_Tick(object sender, EventArgs e)
        {
            LongClickAutoUtTimer.Stop();

            if (SequenceStatus == SequenceStatus_t.STOPPED)
            {
                RUN(SequenceStatus_t.RUNNING_OUT);
            }
        }

        /// <summary>
        /// Fires when the in button has been held for LONG_CLICK. The flag is checked again because
        /// a release in the meantime clears it, and that release has already started the short
        /// sequence.
        /// </summary>
        private void LongClickTimer_Tick(object sender, EventArgs e)
        {
            LongClickTimer.Stop();

            if (startButtonPressed) // kontrollera att knappen är inne ännu efter 2 sekunder
            {
                startButtonPressed = false; // indikera "startknapp ur" för att inte tolka som korttryck

                // kontrollera att sekvensen inte redan körs in
                if (SequenceStatus != SequenceStatus_t.RUNNING_IN && SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT)
                {
                    // STOP first clears the outputs and timers of an out-run, as on the short
                    // path in WB_InChanged.
                    STOP();
                    RUN(SequenceStatus_t.RUNNING_IN);  // start in i lastning                     
                }
            }
        }
        /// <summary>
        /// Ends a distributor pulse by clearing both pulse outputs 1000 ms after the most recent
        /// setToggleFördelareON(true) or setToggleFördelareOFF(true).
        /// </summary>
        private void FördelareTimeout_Tick(object sender, EventArgs e)
        {
            // De Pulse:at fördelarkommanda efter 1 sekund, för att undvika störningar
            setToggleFördelareOFF(false);
            setToggleFördelareON(false);
        }

        /// <summary>
        /// Runs after the top-position input has stayed at 1 for TOPPLÄGE_FILTERTID_MS and advances
        /// the sequences that wait for the top position. The ramp cases also check the step, so a
        /// late tick cannot move a ramp sequence that is at another step; the injector and ramp XL
        /// cases act on an in-sequence at any step. Only RUNNING_IN and RUNNING_OUT are handled, so
        /// short in-runs end by time alone.
        /// </summary>
        private void TopplägesTimer_Tick(object sender, EventArgs e)
        {
            toppläge = true;

            TopplägesTimer.Stop();
            Redskap = getRedskapsval();
            switch (Redskap)
            {
                case Redskap_t.RAMP:
                    // Ramp in waits at step 1 with the lift on; step 2 stops the lift and starts
                    // pulling in.
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN && SequenceStep == 1)
                    {
                        SequenceStep = 2;
                        SequenceStepper();
                    }

                    // Ramp out waits at step 0 while lifting; step 1 stops the lift and starts
                    // moving out.
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT && SequenceStep == 0)
                    {
                        SequenceStep = 1;
                        SequenceStepper();
                    }
                    break;

                case Redskap_t.SVARTJORDSMYLLARE:
                    // Jumps straight to step 4, which ends the in-sequence with STOP whatever step
                    // it was at.
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        SequenceStep = 4;
                        SequenceStepper();
                    }
                    break;

                // BOMECH in also waits at step 3 with the lift on; its step 4 pulses the
                // distributor and stops 1000 ms later.
                case Redskap_t.BOMECH:
                case Redskap_t.SKIVMYLLARE:
                    // Jumps to step 4, the spring-pack stabilisation, which then runs on fixed
                    // timers of 1000 ms and 3000 ms to STOP.
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        SequenceStep = 4;
                        SequenceStepper();
                    }
                    break;

                case Redskap_t.RAMP_XL:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        // Step 2 of the ramp XL in-sequence calls STOP.
                        SequenceStep = 2;
                        SequenceStepper();
                    }
                    break;
            }
        }

        private void SequenceTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps the timer from ticking again before the next step method arms
            // it with its own delay.
            SequenceTimer.Stop();
            SequenceStep++;
            SequenceStepper();
        }

        /// <summary>
        /// Sends the step number to (5, 2) and a status code to (5, 1), then calls the step method
        /// for the implement selected now and the running direction. The step sent is its value on
        /// entry, so a step method that moves SequenceStep on itself does so after this write. With
        /// TANKVAGN selected, or with a status that has no branch here, only the step number is
        /// sent and no timer is started, so the sequence does not advance.
        /// </summary>
        private void SequenceStepper()
        {
            WB.SetDataToSend(5, 2, Convert.ToByte(SequenceStep));

            Redskap = getRedskapsval();
            switch (Redskap)
            {
                case Redskap_t.RAMP:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 1); // status är "ramp ut" 
                        SequenceStepper_RampUt();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 2); // status är "ramp in"
                        SequenceStepper_RampIn();
                    }
                    break;

                case Redskap_t.SVARTJORDSMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 3); // status är "svartjordsmyllare ut"
                        SequenceStepper_SvartjordUt();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 4); // status är "svartjordsmyllare in"
                        SequenceStepper_SvartjordIn();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                    {
                        WB.SetDataToSend(5, 1, 5); //status är "svartjordsmyllare in - kort"
                        SequenceStepper_SvartjordIn_SHORT();
                    }
                    break;
                case Redskap_t.BOMECH:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 11); // status är "BOMECH ut"
                        SequenceStepper_BOMECH_Ut();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 12); // status är "BOMECH in"
                        SequenceStepper_BOMECH_In();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                    {
                        WB.SetDataToSend(5, 1, 13); //status är "BOMECH in - kort"
                        SequenceStepper_BOMECH_IN_SHORT();
                    }
                    break;

                case Redskap_t.SKIVMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 6); // status är "skivmyllare ut"
                        SequenceStepper_SkivmyllareUt();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 7); // status är "skivmyllare in"
                        SequenceStepper_SkivmyllareIn();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                    {
                        WB.SetDataToSend(5, 1, 8); // status är "skivmyllare in - kort"
                        SequenceStepper_SkivmyllareIn_SHORT();
                    }
                    break;

                case Redskap_t.RAMP_XL:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 9); // status är "ramp XL ut" 
                        SequenceStepper_RampXLUt();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 10); // status är "ramp XL in"
                        SequenceStepper_RampXLIn();
                    }
                    break;
            }
        }

        private void SJM_UT_RampNerTimer_Timeout(object sender, EventArgs e)
        {
            setRampNer(false);
        }

        private void BOMECH_UT_RampNerTimer_Timeout(object sender, EventArgs e)
        {
            // Ends only the ramp-down output; the sequence step and SequenceTimer are left alone.
            setRampNer(false);
        }
        
        /// <summary>
        /// Starts a sequence at step 0 and runs that step at once, so its outputs and first timer
        /// are set in this call. Any other status, STOPPED included, is ignored. Timers and outputs
        /// of an earlier run are not reset here, which is why WB_InChanged calls STOP before most
        /// starts.
        /// </summary>
        private void RUN(SequenceStatus_t status)
        {
            if(status == SequenceStatus_t.RUNNING_IN || status == SequenceStatus_t.RUNNING_OUT || status == SequenceStatus_t.RUNNING_IN_SHORT)
            {
                SequenceStep = 0;
                SequenceStatus = status;
                SequenceStepper();
            }
        }

        /// <summary>
        /// Cancels the sequence, long-press, top-position and ramp-down timers, resets step and
        /// status, switches off every sequence output and sends 0 as status and step. Step methods
        /// call it as their last step; WB_InChanged calls it for the off button and before starting
        /// a new in-run. FördelareTimeout is not stopped, so a pending distributor pulse is still
        /// cleared by its own tick.
        /// </summary>
        public void STOP()
        {
            TopplägesTimer.Stop();
            LongClickTimer.Stop();
            LongClickAutoUtTimer.Stop();
            SequenceTimer.Stop();
            SJM_UT_RampNerTimer.Stop();
            BOMECH_UT_RampNerTimer.Stop();

            SequenceStep = 0;
            SequenceStatus = SequenceStatus_t.STOPPED;

            // Stäng av alla givare / reläer
            setLastning(false);
            setSnabbkör(false);
            setRampUpp(false);
            setSlavcylinder(false);
            set3Punktslyft(false);
            setRampUt(false);
            setRampNer(false);
            setLossning(false);
            setRampIn(false);

            WB.SetDataToSend(5, 1, 0);
            WB.SetDataToSend(5, 2, 0);
            SequenceStatus = SequenceStatus_t.STOPPED;
        }

        /// <summary>
        /// Each set method writes 1 or 0 to one fixed bus output; these addresses are the only
        /// mapping the sequences use.
        /// </summary>
        public void setSnabbkör(bool status)
        {
            if (status) WB.SetDataToSend(5, 3, 1);
            else WB.SetDataToSend(5, 3, 0); 
        }

        public void setRampUpp(bool status)
        {
            if (status) WB.SetDataToSend(5, 4, 1);
            else WB.SetDataToSend(5, 4, 0);
        }

        public void setSlavcylinder(bool status)
        {
            if (status) WB.SetDataToSend(5, 5, 1);
            else WB.SetDataToSend(5, 5, 0);
        }

        public void set3Punktslyft(bool status)
        {
            if (status) WB.SetDataToSend(5, 6, 1);
            else WB.SetDataToSend(5, 6, 0);
        }

        public void setRampUt(bool status)
        {
            if (status) WB.SetDataToSend(5, 7, 1);
            else WB.SetDataToSend(5, 7, 0);
        }

        public void setRampNer(bool status)
        {
            if (status) WB.SetDataToSend(5, 8, 1);
            else WB.SetDataToSend(5, 8, 0);
        }

        public void setLossning(bool status)
        {
            if (status) WB.SetDataToSend(6, 1, 1);
            else WB.SetDataToSend(6, 1, 0);
        }

        public void setRampIn(bool status)
        {
            if (status) WB.SetDataToSend(6, 2, 1);
            else WB.SetDataToSend(6, 2, 0);
        }

        public void setLastning(bool status)
        {
            if (status) WB.SetDataToSend(6, 6, 1);
            else WB.SetDataToSend(6, 6, 0);
        }
        
        /// <summary>
        /// Sends a pulse rather than a level: true sets output (6, 4) and restarts the shared 1000
        /// ms timer, whose tick clears it again. false clears the output at once without touching
        /// the timer.
        /// </summary>
        public void setToggleFördelareON(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(6, 4, 1);
                FördelareTimeout.Stop();
                FördelareTimeout.Start(1000);
            }
            else WB.SetDataToSend(6, 4, 0);
        }

        /// <summary>
        /// Same pulse scheme on output (6, 5). Because the timer is shared, an ON pulse at 0 ms
        /// followed by an OFF pulse at 500 ms leaves both outputs at 1 until 1500 ms, when the tick
        /// clears both.
        /// </summary>
        public void setToggleFördelareOFF(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(6, 5, 1);
                FördelareTimeout.Stop();
                FördelareTimeout.Start(1000); 
            }
            else WB.SetDataToSend(6, 5, 0); 
        }


        //********************************************************************************
        // Rutin som stegar ut en sekvens. Den anropas av SequenceStepper
        private void SequenceStepper_RampUt()
        {
            // Inputs (1, 2), (1, 4) and (1, 6) are read as whole seconds (×1000) and (1, 5) as
            // tenths (×100); a byte limits them to 255 s and 25.5 s.
            int lyftUpp_ms = WB.getInData(1, 2) * 1000;            
            int extensionTillPlan_ms = WB.getInData(1, 4) * 1000;
            int lyftlastning_ms = WB.getInData(1, 5) * 100;
            int lossFördröjning_ms = WB.getInData(1, 6) * 1000;


            // Step 1 - Forma lasten
            if (SequenceStep == 0)
            {
                // Lifts until the top position is reached. If the top is already reached, step 1
                // runs in this same call, because the step blocks are separate ifs and not
                // else-ifs; otherwise no timer is started and TopplägesTimer_Tick sets step 1
                // later.
                if (!getToppläge())
                    setRampUpp(true);
                else SequenceStep = 1;
            }
            
            // Step 2 - Ramp ut
            if (SequenceStep == 1)
            {
                setRampUpp(false);
                setRampUt(true);

                // Math.Max keeps every delay at 100 ms or more, so a zero parameter still advances
                // the sequence: lyftUpp 0 gives a 100 ms step.
                SequenceTimer.Start(Math.Max(lyftUpp_ms, 100));
            }

            // Step 3 - Ramp ner och styr av i korrekt ögonblick
            if (SequenceStep == 2)
            {
                setRampUt(false);
                setRampNer(true);
                setToggleFördelareON(true);

                // Ramp-down first runs for the shorter of the two times. Example:
                // extensionTillPlan 2 s (2000 ms) and lyftlastning 30 (3000 ms) give a 2000 ms
                // timer.
                if (lyftlastning_ms > extensionTillPlan_ms)
                {
                    SequenceTimer.Start(Math.Max(extensionTillPlan_ms, 100));
                }
                else
                {
                    SequenceTimer.Start(Math.Max(lyftlastning_ms, 100));
                }
            }

            // Step 4 - Ramp ner och öppna lucka vid rätt tidpunkt - Aggregerat läge
            if (SequenceStep == 3)
            {
                // Continuing the example, 2000 <= 3000, so ramp-down stops and the remaining 1000
                // ms run before step 4. When the extension time is the longer one, ramp-down keeps
                // going and unloading is switched on here if its delay is above 0.
                if (extensionTillPlan_ms <= lyftlastning_ms)
                {
                    setRampNer(false);
                    SequenceTimer.Start(Math.Max(lyftlastning_ms - extensionTillPlan_ms, 100));                
                }
                else
                {
                    if (lossFördröjning_ms + lyftlastning_ms < extensionTillPlan_ms)
                    {
                        if(lossFördröjning_ms > 0)
                            setLossning(true);
                        
                        SequenceTimer.Start(Math.Max(lossFördröjning_ms, 100));                        
                    }
                    else
                    {
                        if (lossFördröjning_ms > 0)
                            setLossning(true);

                        SequenceTimer.Start(Math.Max(extensionTillPlan_ms - lyftlastning_ms, 100));
                    }
                }
            }

            // Step 5 - Ramp ner och öppna lucka vid rätt tidpunkt i Expanderat läge
            if (SequenceStep == 4)
            {                
                // With the example values, step 4 opens unloading for lossFördröjning (floored at
                // 100 ms) and step 5 then switches everything off.
                if (extensionTillPlan_ms <= lyftlastning_ms)
                {
                    if (lossFördröjning_ms > 0)
                        setLossning(true);
                    SequenceTimer.Start(Math.Max(lossFördröjning_ms, 100));
                }
                else
                {                    
                    if (lyftlastning_ms + lossFördröjning_ms < extensionTillPlan_ms)
                    {
                        setLossning(false);                        
                        SequenceTimer.Start(Math.Max(extensionTillPlan_ms - lyftlastning_ms - lossFördröjning_ms, 100));                        
                    }
                    else
                    {
                        setRampNer(false);
                        SequenceTimer.Start(Math.Max(lyftlastning_ms + lossFördröjning_ms - extensionTillPlan_ms, 100));
                    }
                }
            }

            // Step 6 - Stäng av alla givare / reläer
            if (SequenceStep >= 5)
            {
                // The last out step clears these three outputs and starts no timer, so no further
                // step follows.
                setLossning(false);
                setRampNer(false);
                setRampUt(false);
            }          
        }
        

        //********************************************************************************
        // Rutin som stegar in en sekvens. Den anropas av SequenceStepper               
        private void SequenceStepper_RampIn()
        {
            // Step 1 - Eftermontage har öppnats
            if (SequenceStep == 0)
            {
                // Input (2, 1) in seconds: when above 0, loading runs that long before the ramp
                // lifts; when 0, step 1 follows after the 100 ms floor.
                if (WB.getInData(2, 1) > 0)                
                    setLastning(true);

                SequenceTimer.Start(Math.Max(WB.getInData(2, 1) * 1000, 100));
            }

            // Step 2 - Ramp lyfts upp
            if (SequenceStep == 1)
            {
                setLastning(false);
                // The distributor pulse and the lift start together. If the top is already
                // reached, step 2 runs in this same call; otherwise the sequence waits without a
                // timer until TopplägesTimer_Tick sets step 2.
                setToggleFördelareOFF(true);
                setRampUpp(true);

                if (getToppläge())
                {
                    SequenceStep = 2;
                }
            }

            // Step 3 - Ramp har nått topplägre, starta inköringen
            if (SequenceStep == 2)
            {
                setRampUpp(false);
                setRampIn(true);

                // Pull-in time from (2, 2) in seconds; its tick reaches step 3, which calls STOP.
                SequenceTimer.Start(Math.Max(WB.getInData(2, 2) * 1000, 100));
            }

            // Step 4 - Sekvens avslutas efter tidtagning
            if (SequenceStep >= 3)
            {
                STOP();
            }
        }

        //********************************************************************************
        // Rutin som stegar ut en sekvens. Den anropas av SequenceStepper
        private void SequenceStepper_SvartjordUt()
        {
            // sänkDäck_ms is floored at 100 ms here, lossningsFördröjning_ms only where it is used
            // as a delay, so the zero check below can still see 0.
            int sänkDäck_ms = Math.Max(WB.getInData(3, 1) * 1000, 100); // Parameter 1 i Automatgruppen minutiterar sänkningsändläget som ska signaliseras till SS-enheten för sänkt fjäderpaket
            int lossningsFördröjning_ms = WB.getInData(3, 2) * 100; // Parameter 2 i Automatgruppen anger minutiterad extratid ramp ner innan luckan öppnas.
            

            // Step 1 - Ramp ner och Kommanda fördelaren på  
            if (SequenceStep == 0)
            {
                set3Punktslyft(true);
                setLossning(false);
                setToggleFördelareON(true);
                                
                SequenceTimer.Start(sänkDäck_ms);
            }

            // Step 2 - Öppna Lucka och Slå på fördelarmotorn
            if (SequenceStep == 1)
            {
                // With a delay of 0, unloading is not switched on but the step still lasts 100 ms;
                // step 2 then switches unloading off.
                if (lossningsFördröjning_ms > 0)
                    setLossning(true);                
                SequenceTimer.Start(Math.Max(lossningsFördröjning_ms, 100));                
            }

            // Step 3 - Stäng av alla givare / reläer.            
            if (SequenceStep >= 2)
            {
                setLossning(false);                
            }
        }

        //********************************************************************************
        // Rutin som stegar in en sekvens. Den anropas av SequenceStepper               
        private void SequenceStepper_SvartjordIn()
        {
            //60 s fördröjning i Eftermontage slås på flera steg i programmet. Det undre är i utkörningsmomentet                
            if (SequenceStep == 0)
            {
                // (3, 3) in tenths: loading runs for that time first; 0 skips loading and waits
                // 100 ms.
                if (WB.getInData(3, 3) > 0)
                    setLastning(true);

                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 3) * 100, 100));
            }

            // Step 1 - öppna sprinklerdämpare, kort fördröjning innan ramp ner - samt komandering på att korta in Missikskiva
            if (SequenceStep == 1)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                // Pause from (4, 7) in tenths with all motion outputs still off.
                SequenceTimer.Start(Math.Max(WB.getInData(4, 7) * 100, 100));
            }

            // Step 2 - Början av momentet in            
            if (SequenceStep == 2)
            {
                setLastning(false);

                // Fast run, lift and three-point lift start together with a distributor pulse; (3,
                // 5) in tenths sets how long fast run lasts.
                setSnabbkör(true);
                setRampUpp(true);
                set3Punktslyft(true);

                setToggleFördelareOFF(true);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 5) * 100, 100));
            }

            // Step 3 - ramp är nere, snabbkörningen är slutförd
            if (SequenceStep == 3)
            {
                // Fast run stops but the lift stays on. No timer is started, so the sequence waits
                // for the debounced top position, which sets step 4 and so reaches STOP; a top
                // already reached sets step 4 at once.
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);
                set3Punktslyft(true);

                if (getToppläge())
                {
                    SequenceStep = 4;
                }
            }

            // Step 4 - sekvens avslutas. Nu kommer röd lampa med
            if (SequenceStep >= 4)
            {
                // In utkörning
                STOP();
            }
        }

        /// <summary>
        /// Short in-run started by a brief press. The first steps match the full run, but the
        /// distributor pulse comes at step 3 instead of step 2, and step 3 is timed from (3, 4) in
        /// tenths instead of waiting for the top position.
        /// </summary>
        private void SequenceStepper_SvartjordIn_SHORT()
        {
            //60 s fördröjning i Eftermontage slås på flera steg i programmet. Det undre är i utkörningsmomentet                
            if (SequenceStep == 0)
            {
                if (WB.getInData(3, 3) > 0)
                    setLastning(true);

                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 3) * 100, 100));
            }

            // Step 2 - öppna sprinklerdämpare, kort fördröjning innan ramp ner - samt komandering på att korta in Missikskiva
            if (SequenceStep == 1)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(4, 7) * 100, 100));
            }

            // Step 3 - Början av momentet in            
            if (SequenceStep == 2)
            {
                setLastning(false);

                setSnabbkör(true);
                setRampUpp(true);
                set3Punktslyft(true);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 5) * 100, 100));
            }

            // Step 4 - ramp är nere, snabbkörningen är slutförd
            if (SequenceStep == 3)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);
                set3Punktslyft(true);

                setToggleFördelareOFF(true);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 4) * 100, 100));
            }

            // Step 5 - sekvens avslutas. 
            if (SequenceStep >= 4)
            {
                // In utkörning
                STOP();
            }
        }

        //********************************************************************************
        // Rutin som stegar ut en sekvens. Den anropas av SequenceStepper
        private void SequenceStepper_BOMECH_Ut()
        {            
            // rampNer_ms from (4, 8) in tenths times the separate ramp-down timer; the other two
            // use the same inputs as SequenceStepper_SvartjordUt but are both floored at 100 ms,
            // so the check in step 1 always switches unloading on.
            int rampNer_ms = Math.Max(WB.getInData(4, 8) * 100, 100);
            int sänkDäck_ms = Math.Max(WB.getInData(3, 1) * 1000, 100); // Parameter 1 i Automatgruppen minutiterar sänkningsändläget som ska signaliseras till SS-enheten för sänkt fjäderpaket
            int lossningsFördröjning_ms = Math.Max(WB.getInData(3, 2) * 100, 100); // Parameter 2 i Automatgruppen anger minutiterad extratid ramp ner innan luckan öppnas.

            // step 0
            if (SequenceStep == 0)
            {
                // Ramp-down and the step timer run side by side. Example: (3, 1) = 2 and (4, 8) =
                // 15 give 1500 ms of ramp-down inside a 2000 ms step.
                setRampNer(true);
                BOMECH_UT_RampNerTimer.Start(rampNer_ms);                
                setLossning(false);

                SequenceTimer.Start(sänkDäck_ms);
            }

            // step1
            if (SequenceStep == 1)
            {
                if (lossningsFördröjning_ms > 0)
                    setLossning(true);                
                SequenceTimer.Start(Math.Max(lossningsFördröjning_ms, 100));
            }

            // Step 2 - Stäng av alla givare / reläer.            
            if (SequenceStep >= 2)
            {
                setLossning(false);
            }
        }

        //********************************************************************************
        // Rutin som stegar in en sekvens. Den anropas av SequenceStepper               
        private void SequenceStepper_BOMECH_In()
        {
            //60 s fördröjning i Eftermontage slås på flera steg i programmet. Det undre är i utkörningsmomentet                
            if (SequenceStep == 0)
            {
                if (WB.getInData(3, 3) > 0)
                    setLastning(true);

                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 3) * 100, 100));
            }

            // Step 1 - öppna sprinklerdämpare, kort fördröjning innan ramp ner - samt komandering på att korta in Missikskiva
            if (SequenceStep == 1)
            {
                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(4, 7) * 100, 100));
            }

            // Step 2 - Början av momentet in            
            if (SequenceStep == 2)
            {
                setLastning(false);

                // Unlike the svartjord in-run, the three-point lift stays off during fast run.
                setSnabbkör(true);
                setRampUpp(true);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 5) * 100, 100));
            }

            // Step 3 - ramp är nere, snabbkörningen är slutförd
            if (SequenceStep == 3)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);

                // A top already reached goes on at once; else TopplägesTimer_Tick sets step 4.
                if (getToppläge())
                {
                    SequenceStep = 4;
                }
            }

            // Step 4 - fördelare ska vara igång vid inkörning på grund av skräpuppsamling i överdrev
            if (SequenceStep == 4 )
            {
                // Kommanda på fördelarmotor                
                setToggleFördelareOFF(true);

                setLastning(false);
                // Fixed 1000 ms before step 5 calls STOP.
                SequenceTimer.Start(1000);
            }

            // Step 5 - sekvens avslutas. Nu kommer röd lampa med
            if (SequenceStep >= 5)
            {
                // In utkörning
                STOP();
            }
        }

        /// <summary>
        /// Short variant with no distributor pulse at all; step 3 is timed from (3, 4) in tenths,
        /// and step 4 calls STOP.
        /// </summary>
        private void SequenceStepper_BOMECH_IN_SHORT()
        {
            //60 s fördröjning i Eftermontage slås på flera steg i programmet. Det undre är i utkörningsmomentet                
            if (SequenceStep == 0)
            {
                if (WB.getInData(3, 3) > 0)
                    setLastning(true);

                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 3) * 100, 100));
            }

            // Step 2 - öppna sprinklerdämpare, kort fördröjning innan ramp ner - samt komandering på att korta in Missikskiva
            if (SequenceStep == 1)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(4, 7) * 100, 100));
            }

            // Step 3 - Början av momentet in            
            if (SequenceStep == 2)
            {
                setLastning(false);

                setSnabbkör(true);
                setRampUpp(true);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 5) * 100, 100));
            }

            // Step 4 - ramp är nere, snabbkörningen är slutförd
            if (SequenceStep == 3)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 4) * 100, 100));
            }
            
            // Step 5 - sekvens avslutas. Nu kommer röd lampa med
            if (SequenceStep >= 4)
            {
                // In utkörning
                STOP();
            }
        }




        //********************************************************************************
        // Rutin som stegar ut en sekvens. Den anropas av SequenceStepper
        private void SequenceStepper_SkivmyllareUt()
        {
            // Step 1 - Snabbkör
            if (SequenceStep == 0)
            {
                setSnabbkör(true);
                setLossning(false);

                // Delays come from (2, 3) and (4, 5) in tenths and (2, 4) in seconds, each floored
                // at 100 ms.
                SequenceTimer.Start(Math.Max(WB.getInData(2, 3)*100, 100));
            }

            // Step 2 - Börja ramp kostyring, sänk det främre hydrauliksystemet
            if (SequenceStep == 1)
            {
                setSnabbkör(false);
                setLossning(false);

                SequenceTimer.Start(Math.Max(WB.getInData(2, 4)*1000, 100));
            }
             
            // Step 3 - Starta fördelaraxeln och avsluta ramp kostyring
            if (SequenceStep == 2 )
            {
                setSnabbkör(false);
                setToggleFördelareON(true);
                setLossning(false);
                
                SequenceTimer.Start(Math.Max(WB.getInData(4, 5)*100, 100));
            }

            // Step 4 - Öppna lucka
            if (SequenceStep == 3)
            {
                setSnabbkör(false);
                // Unloading opens only when (2, 5) is above 0, and (2, 5) in tenths is also how
                // long this step lasts.
                if (WB.getInData(2, 5) > 0)
                    setLossning(true);


                SequenceTimer.Start(Math.Max(WB.getInData(2, 5) * 100, 100));
            }
            
            // Step 5 - Stäng av alla givare / reläer.            
            if (SequenceStep == 4)
            {
                // The last step clears these outputs and starts no timer.
                setSnabbkör(false);
                setLossning(false);
            }
        }

        //********************************************************************************
        // Rutin som stegar in en sekvens. Den anropas av SequenceStepper               
        private void SequenceStepper_SkivmyllareIn()
        {
            //60 s fördröjning i Eftermontage slås på flera steg i programmet. Det undre är i utkörningsmomentet                
            if (SequenceStep == 0)
            {
                // (2, 6) in tenths: loading runs for that time first; 0 skips loading and waits
                // 100 ms.
                if (WB.getInData(2, 6) > 0)
                    setLastning(true);

                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(2, 6) * 100, 100));
            }
            
            // Step 1 -  Ramp ner och slå av slavcylinder
            if (SequenceStep == 1)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);

                // Pause from (2, 8) in tenths with every motion output off.
                SequenceTimer.Start(Math.Max(WB.getInData(2, 8) * 100, 100));
                
            }

            // Step 2 - öppna sprinklerdämpare, kort fördröjning innan ramp ner - samt komandering på att korta in Missikskiva
            if (SequenceStep == 2)
            {
                setLastning(false);

                // Fast run, lift and three-point lift start together with a distributor pulse, for
                // (2, 7) in tenths.
                setSnabbkör(true);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);

                setToggleFördelareOFF(true);

                SequenceTimer.Start(Math.Max(WB.getInData(2, 7) * 100, 100));
            }

            // Step 3 - ramp är uppe, snabbkörningen är slutförd samt påbörja inkörning av fördelare
            if (SequenceStep == 3)
            {
                // Fast run ends and the lift stays on; no timer is started, so TopplägesTimer_Tick
                // moves the sequence to step 4 once the top position holds, or at once when the
                // top is already reached.
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);

                if (getToppläge())
                {
                    SequenceStep = 4;
                }
            }

            // Step 4 - påbörja stabilisera fjäderpaketet i Eftermontage                
            if (SequenceStep == 4)
            {
                // Three-point lift goes off and a fixed 1000 ms passes before the slave cylinder
                // step.
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(false);

                SequenceTimer.Start(1000);
            }

            // Step 5 - stabilisera fjäderpaketet
            if (SequenceStep == 5)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);
                // Slave cylinder runs for a fixed 3000 ms; STOP at step 6 then turns it off with
                // the other outputs.
                setSlavcylinder(true);
                set3Punktslyft(false);

                SequenceTimer.Start(3000);
                
            }
            
            // Step 6 - stoppa automatik - kör sedan fördelare i eftermontage
            if (SequenceStep >= 6)
            {
                // In utkörning
                STOP();
            }
        }
        
        /// <summary>
        /// Short variant: same first three steps as the full run, but step 3 is timed from (3, 4)
        /// in tenths and step 4 calls STOP, with no stabilisation steps.
        /// </summary>
        private void SequenceStepper_SkivmyllareIn_SHORT()
        {
            // Om lastning är kommanderad från eftermontage sker fördröjd inslag
            if (SequenceStep == 0)
            {
                if (WB.getInData(2, 6) > 0)
                    setLastning(true);

                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(2, 6) * 100, 100));
            }

            // Step 1 - ramp ner och slå av slavcylinder
            if (SequenceStep == 1)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);

                SequenceTimer.Start(Math.Max(WB.getInData(2, 8) * 100, 100));

            }

            // Step 2 - öppna sprinklerdämpare, kort fördröjning innan ramp ner - samt komandering på att korta in Missikskiva
            if (SequenceStep == 2)
            {
                setLastning(false);

                setSnabbkör(true);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);

                setToggleFördelareOFF(true);

                SequenceTimer.Start(Math.Max(WB.getInData(2, 7) * 100, 100));
            }

            // Step 3 - ramp är uppe, snabbkörningen är slutförd samt påbörja inkörning av fördelare
            if (SequenceStep == 3)
            {
                setLastning(false);

                setSnabbkör(false);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 4) * 100, 100));
            }

            // Slut
            if (SequenceStep >= 4)
            {
                STOP();
            }
        }


        //********************************************************************************
        // Rutin som stegar ut en sekvens. Den anropas av SequenceStepper
        private void SequenceStepper_RampXLUt()
        {
            // Kommandering till sensorer skickas i rutinen SequenceStepper
            if (SequenceStep == 0)
            {
                // Ramp-down and a distributor pulse run for (3, 8) in tenths before the unloading
                // step.
                setRampNer(true);
                setToggleFördelareON(true);
                setLossning(false);

                SequenceTimer.Start(Math.Max(WB.getInData(3, 8) * 100, 100));
            }

            // Step 2 - Öppna lucka
            if (SequenceStep == 1)
            {
                setRampNer(false);
                setLossning(true);

                SequenceTimer.Start(2000); // fast tid
            }

            if (SequenceStep >= 2)
            {
                // STOP also switches unloading off, so unloading lasts the fixed 2000 ms.
                STOP(); // Stoppa sekvens
            }
        }

        //********************************************************************************
        // Rutin som stegar in en sekvens. Den anropas av SequenceStepper               
        private void SequenceStepper_RampXLIn()
        {

            // Om lastning är kommanderad från eftermontage sker fördröjd inslag
            if (SequenceStep == 0)
            {
                // Loading is switched on when (4, 5) is above 0, but how long it runs comes from
                // (4, 6) in tenths.
                if (WB.getInData(4, 5) > 0)
                {
                    setLastning(true);
                }

                setToggleFördelareOFF(true);
                SequenceTimer.Start(Math.Max(WB.getInData(4, 6) * 100, 100));
            }
                        
            // Step 1 - Ramp ner snabbt utan avstängning av fördelare uppe i ramptoppläget
            if (SequenceStep == 1)
            {
                setLastning(false);
                // The lift runs with no timer; TopplägesTimer_Tick sets step 2 once the top
                // position holds, or it is set at once when the top is already reached, and step 2
                // calls STOP.
                setRampUpp(true);

                if (getToppläge())
                {
                    SequenceStep = 2;
                }
            }

            // Step 2 - stoppa automatik, det andra som sker i Eftermontaget                
            if (SequenceStep >= 2)
            {
                STOP();
            }
        }

        /// <summary>
        /// Handles every bus input change. Button code, implement and top-position input are all
        /// read from WB on each call, so presses are seen as edges: a call that carries the code is
        /// a press or a hold, and the next call without it is the release. The in, out and off
        /// checks run one after another in the same call.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {                
                byte typ_av_knapptrykk = WB.getUtData(1, 1);
                Redskap = getRedskapsval();

                //Har operatören tryckt på Automatik IN trycket?
                if (typ_av_knapptrykk == BUTTON_AUTO_IN)
                {
                    switch (Redskap)
                    {
                        // Injector implements tell a short press from a long one: the first event
                        // with the code sets startButtonPressed and arms LongClickTimer, and
                        // further events while the button is held leave the timer running.
                        case Redskap_t.SVARTJORDSMYLLARE:
                        case Redskap_t.SKIVMYLLARE: 
                        case Redskap_t.BOMECH:                        
                             // is button released?
                             if (!startButtonPressed)
                             {
                                 startButtonPressed = true; // Markera att knappen är inne                             
                                 LongClickTimer.Start(LONG_CLICK); // starta timeout timer för långt klick            
                             }                            
                             break;

                             // Kör inslag direkt i följande läge:
                        default:
                            // Other implements start the full in-run at once unless it is already
                            // running; STOP first clears the outputs and timers of any out-run.
                            // With TANKVAGN selected the run starts but SequenceStepper finds no
                            // step method, so nothing further happens.
                            if (SequenceStatus != SequenceStatus_t.RUNNING_IN)
                            {
                                STOP(); // Rensa upp allt innan nya arbetet ska köra.
                                RUN(SequenceStatus_t.RUNNING_IN);
                            }
                            break;
                    }
                }
                else // typ_av_knapptrykk != BUTTON_AUTO_IN
                {
                    // Release before LONG_CLICK: the timer is cancelled and the short in-run
                    // starts. After a long press, LongClickTimer_Tick has already cleared
                    // startButtonPressed, so the release does nothing.
                    if (startButtonPressed == true)
                    {
                        switch (Redskap)
                        {
                            case Redskap_t.SVARTJORDSMYLLARE:
                            case Redskap_t.SKIVMYLLARE: 
                            case Redskap_t.BOMECH:
                                {
                                    LongClickTimer.Stop();

                                    // kontrollera att sekvensen inte redan körs in
                                    if (SequenceStatus != SequenceStatus_t.RUNNING_IN && SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT)
                                    {
                                        STOP(); // Rensa upp allt innan nya arbetet ska köra.
                                        RUN(SequenceStatus_t.RUNNING_IN_SHORT); // kan behöva börja sekvens in - kort
                                    }
                                }
                                break;
                        }                        
                    }
                        
                    startButtonPressed = false; // indikera "startknapp ur"
                }

                // Has operator pressed the Automatik UT button
                if (typ_av_knapptrykk == BUTTON_AUTO_OUT)
                {
                    switch (Redskap)
                    {
                        // Ramp implements need the out button held for LONG_CLICK; the isRunning
                        // check keeps repeated events during the hold from restarting the count.
                        case Redskap_t.RAMP:
                        case Redskap_t.RAMP_XL:
                            {  // är timern redan igång, starta den inte igen.
                                if (!LongClickAutoUtTimer.isRunning())
                                {
                                    LongClickAutoUtTimer.Start(LONG_CLICK);
                                }
                                break;
                            }
                        default: // kör alla redskap direkt utom Ramp            
                            // Other implements start the out-run at once, but only when idle.
                            if (SequenceStatus == SequenceStatus_t.STOPPED)
                            {
                                RUN(SequenceStatus_t.RUNNING_OUT);
                            }
                            break;
                    }

                }                    
                else // typ_av_knapptrykk != BUTTON_AUTO_OUT
                {
                    // nollställ timern            
                    if (LongClickAutoUtTimer.isRunning())
                    {
                        // Any event without the out code cancels a pending long press of the out
                        // button.
                        LongClickAutoUtTimer.Stop();
                    }
                }

                if (typ_av_knapptrykk == BUTTON_AUTO_OFF)
                {
                    STOP(); // Rensa upp allt innan nya arbetet ska köras.
                }

 
                // Ram toppläge -> starta timer
                if (WB.getInData(19, 5) == 1)
                {                    
                    // Rising edge: arm the debounce once. An event with the input not at 1 cancels
                    // it, so TopplägesTimer_Tick runs only if no such event arrives within
                    // TOPPLÄGE_FILTERTID_MS.
                    if (toppläge == false)
                    {   
                        toppläge = true;
                       // Vänta 2 sekunder innan ta sen kontroll för att undvika störningar vid tryckning
                        TopplägesTimer.Start(TOPPLÄGE_FILTERTID_MS);
                    }
                }
                else
                {
                    toppläge = false;
                    TopplägesTimer.Stop(); // Inte i Toppläget längre, avbryt!
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the operator and reported to WB; the handler returns
                // normally, so later input changes are still processed.
                MessageBox.Show("Valdator auto FEL: " + e.Message);
                WB.NotifyAboutError("SkivmyllareStopp.WB_InChanged", e.Message);
            }
        }






        /// <summary>
        /// Returns Redskapsval
        /// </summary>
        /// <returns></returns>
        private Redskap_t getRedskapsval()
        {
            // Maps the selection byte (21, 3) by range: 11–49 RAMP, 50–99 SVARTJORDSMYLLARE,
            // 100–149 SKIVMYLLARE, 150–175 RAMP_XL, 176–199 BOMECH, and anything else (0–10,
            // 200–255) TANKVAGN. Example: 160 gives RAMP_XL.
            byte valdArbetsmoment = WB.getInData(21, 3);

            if (valdArbetsmoment > 10 && valdArbetsmoment < 50)
            {
                return Redskap_t.RAMP;                
            }
            else if (valdArbetsmoment >= 50 && valdArbetsmoment < 100)
            {
                return Redskap_t.SVARTJORDSMYLLARE;
            }
            else if (valdArbetsmoment >= 100 && valdArbetsmoment < 150)
            {
                return Redskap_t.SKIVMYLLARE;
            }
            else if (valdArbetsmoment >= 150 && valdArbetsmoment < 176)
            {
                return Redskap_t.RAMP_XL;
            }
            else if (valdArbetsmoment >= 176 && valdArbetsmoment < 200)
            {
                return Redskap_t.BOMECH; // BOMECH
            }
            else // Vald arbetare är Tankvagn, inga arbetsmoment ska utföras
            {
                return Redskap_t.TANKVAGN;
            }
        }

        private bool getToppläge()
        {
            // Reads the raw input with no debounce, so step methods see the top position at once,
            // while TopplägesTimer_Tick waits for it to hold.
            if (WB.getInData(19, 5) == 1)
                return true;
            else
                return false;
        }
    }
}
