/*
 * Runs timed fold-out and fold-in sequences for several implement types by writing bytes to two
 * output blocks of the shared WhiteBoard and reading settings and sensors from its input data.
 * WB_InChanged is the entry point from incoming data: on each input change it reads the driver's
 * button code, works out the implement from an input byte, and starts, stops or times a press. A
 * sequence is SequenceStatus plus SequenceStep; RUN resets the step to 0 and calls
 * SequenceStepper, which dispatches to the stepper for the current implement and direction. Each
 * stepper either starts SequenceTimer, whose tick increments the step and re-enters
 * SequenceStepper, or waits for the filtered top-position signal, whose TopplägesTimer_Tick sets
 * the step directly. Delays come from input bytes scaled by 100 or 1000 to milliseconds, and STOP
 * clears timers, outputs and state.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia
{
    #region CValdatorAutomatik2023
    public class CValdatorAutomatik2023
    {
        /// <summary>
        /// The three button codes are compared with the byte from WB.getUtData(1, 1) on every input
        /// change; any other value counts as no button, and that is how a release is detected.
        /// </summary>
        const byte BUTTON_AUTO_IN = 24;
        const byte BUTTON_AUTO_OUT = 23;
        const byte BUTTON_AUTO_OFF = 20;
        /// <summary>
        /// Hold time in milliseconds for both long-press timers, so a button must stay pressed for
        /// 2000 ms before a long press is acted on.
        /// </summary>
        const int LONG_CLICK = 2000;
        /// <summary>
        /// How long the top-position input must stay at 1 before TopplägesTimer_Tick acts on it.
        /// </summary>
        const int TOPPLÄGE_FILTERTID_MS = 2000;
        /// <summary>
        /// STOPPED means no sequence; RUNNING_OUT, RUNNING_IN and RUNNING_IN_SHORT select which
        /// stepper SequenceStepper calls. Several out-sequences finish their last step without
        /// calling STOP, so the status stays RUNNING_OUT until STOP runs, and out presses that
        /// require STOPPED do nothing meanwhile.
        /// </summary>
        SequenceStatus_t SequenceStatus;
        /// <summary>
        /// Overwritten by getRedskapsval at every input change, top-position tick and step, so the
        /// value set in the constructor holds only until the first of these.
        /// </summary>
        Redskap_t Redskap;
        WhiteBoard WB;
        CTimeoutTimer SequenceTimer;
        CTimeoutTimer TopplägesTimer;
        CTimeoutTimer LongClickTimer;
        CTimeoutTimer FördelareTimeout;
        CTimeoutTimer LongClickAutoUtTimer;
        CTimeoutTimer SJM_UT_RampNerTimer;
        CTimeoutTimer BOMECH_UT_RampNerTimer;
        /// <summary>
        /// Position inside the active stepper: it goes up by one per SequenceTimer tick, is set
        /// directly by the top-position tick and by steppers that skip a zero-length step, and goes
        /// back to 0 in RUN and STOP.
        /// </summary>
        int SequenceStep;
        /// <summary>
        /// Set the moment the top-position input reads 1 so that later input changes do not restart
        /// the filter timer, and cleared as soon as the input reads anything else; getToppläge
        /// reads the raw input instead of this flag.
        /// </summary>
        bool toppläge;
        /// <summary>
        /// Marks that the in-button was seen down for an implement with short and long press
        /// handling; it lets WB_InChanged tell a release before LONG_CLICK (short press) from
        /// LongClickTimer firing while still held (long press).
        /// </summary>
        bool startButtonPressed;

        /// <summary>
        /// Creates all timers and wires their Timeout events, then subscribes to
        /// WB.COM.InDataChanged, so every later action is driven by incoming data or a timer
        /// expiry.
        /// </summary>
        public CValdatorAutomatik2023()
        {
            WB = WhiteBoard.GetInstance();

            // Initera data
            SequenceStep = 0;
            SequenceStatus = SequenceStatus_t.STOPPED;
            Redskap = Redskap_t.TANKVAGN;
            // Called with 5 and 6, the two blocks that every output setter and the step display in
            // this class write to.
            WB.setAktivaUt(5, true);
            WB.setAktivaUt(6, true);

            // Lägg till event och timers
            SequenceTimer = new CTimeoutTimer(50);
            SequenceTimer.Timeout += new CTimeoutTimer.TimeoutHandler(SequenceTimer_Tick);
            TopplägesTimer = new CTimeoutTimer(50);
            TopplägesTimer.Timeout += new CTimeoutTimer.TimeoutHandler(TopplägesTimer_Tick);
            LongClickTimer = new CTimeoutTimer(50);
            LongClickTimer.Timeout += new CTimeoutTimer.TimeoutHandler(LongClickTimer_Tick);
            LongClickAutoUtTimer = new CTimeoutTimer(50);
            LongClickAutoUtTimer.Timeout += new CTimeoutTimer.TimeoutHandler(LongClickAutoUtTimer_Tick);
            FördelareTimeout = new CTimeoutTimer(50);
            FördelareTimeout.Timeout += new CTimeoutTimer.TimeoutHandler(FördelareTimeout_Tick);
            SJM_UT_RampNerTimer = new CTimeoutTimer(50);
            SJM_UT_RampNerTimer.Timeout += new CTimeoutTimer.TimeoutHandler(SJM_UT_RampNerTimer_Timeout);
            BOMECH_UT_RampNerTimer = new CTimeoutTimer(50);
            BOMECH_UT_RampNerTimer.Timeout += new CTimeoutTimer.TimeoutHandler(BOMECH_UT_RampNerTimer_Timeout);
            // Subscribed last, so all timers the handler uses already exist when the first input
            // change arrives.
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        /// <summary>
        /// Runs when the out-button was held for LONG_CLICK on RAMP or RAMP_XL; the out-sequence
        /// starts only from STOPPED, so holding the button during a running or unfinished sequence
        /// does nothing.
        /// </summary>
        private void LongClickAutoUtTimer_Tick(object sender, EventArgs e)
        {
            // Avsluta timer
            LongClickAutoUtTimer.Stop();

            // Starta UT-sekvens
            if (SequenceStatus == SequenceStatus_t.STOPPED)
            {
                RUN(SequenceStatus_t.RUNNING_OUT);
            }
        }

        /// <summary>
        /// Fires LONG_CLICK after the in-button was pressed on SVARTJORDSMYLLARE, SKIVMYLLARE or
        /// BOMECH. If startButtonPressed is still true no release was seen in between, so this is
        /// the long press; clearing the flag first keeps the later release from also starting
        /// RUNNING_IN_SHORT.
        /// </summary>
        private void LongClickTimer_Tick(object sender, EventArgs e)
        {
            // Avsluta timer
            LongClickTimer.Stop();

            if (startButtonPressed)
            {
                startButtonPressed = false;

                // An in-sequence already running, long or short, is not restarted by the long
                // press.
                if (SequenceStatus != SequenceStatus_t.RUNNING_IN &&
                    SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT)
                {
                    // STOP first clears the outputs and timers of an out-sequence.
                    STOP();
                    // Starta auto in-sekvens i kort läge
                    RUN(SequenceStatus_t.RUNNING_IN);
                }
            }
        }

        /// <summary>
        /// Ends the distributor pulse: both toggle outputs go to 0 one second after the last
        /// setToggleFördelareON(true) or setToggleFördelareOFF(true), whichever direction it was.
        /// STOP does not stop this timer, so a pulse still ends after STOP.
        /// </summary>
        private void FördelareTimeout_Tick(object sender, EventArgs e)
        {
            // Stäng av fördelare
            setToggleFördelareOFF(false);
            setToggleFördelareON(false);
        }

        /// <summary>
        /// Runs after the top-position input has read 1 for TOPPLÄGE_FILTERTID_MS without any input
        /// change reporting it at another value, since WB_InChanged stops the timer then. It
        /// advances only sequences that wait for the top position; in other states the tick changes
        /// no step.
        /// </summary>
        private void TopplägesTimer_Tick(object sender, EventArgs e)
        {
            toppläge = true;
            TopplägesTimer.Stop();
            // Re-read so the step chosen below matches the implement present now, not the one seen
            // when the sequence started.
            Redskap = getRedskapsval();


            switch (Redskap)
            {
                case Redskap_t.RAMP:
                    // Ramp fold-in waits at step 1 with the ramp rising; the top position moves it
                    // to step 2, which stops raising and swings the ramp in.
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN && SequenceStep == 1)
                    {
                        SequenceStep = 2;
                        SequenceStepper();
                    }

                    // Ramp fold-out waits at step 0 only when it started below the top; reaching
                    // the top moves it to step 1, where raising stops and the ramp swings out.
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT && SequenceStep == 0)
                    {
                        // Intervall klart för UT-automatiken nu
                        SequenceStep = 1;
                        SequenceStepper();
                    }

                    break;

                // Matches RUNNING_IN at any step: the long fold-in normally waits at step 2 with
                // ramp and lift rising, and step 3 releases them and calls STOP. If the top is
                // reached earlier, the sequence ends just the same. RUNNING_IN_SHORT is not
                // matched, so the short fold-in ends by its own timer.
                case Redskap_t.SVARTJORDSMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        SequenceStep = 3;
                        SequenceStepper();
                    }
                    break;

                // Step 4 is the final step of SequenceStepper_SkivmyllareIn, so the top position
                // ends the long fold-in whichever step it was at, releasing all outputs and
                // calling STOP.
                case Redskap_t.SKIVMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        SequenceStep = 4;
                        SequenceStepper();
                    }
                    break;


                // Step 2 ends SequenceStepper_RampXLIn with STOP; it is normally reached from the
                // step 1 wait with the ramp rising, or from step 0 if the top is reached first.
                case Redskap_t.RAMP_XL:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        SequenceStep = 2;
                        SequenceStepper();
                    }
                    break;
            }
        }

        /// <summary>
        /// Each expiry advances exactly one step; the timer runs again only if the step just
        /// entered starts it.
        /// </summary>
        private void SequenceTimer_Tick(object sender, EventArgs e)
        {
            // Stoppa alla timers
            SequenceTimer.Stop();

            // Tidsstyrd sekvens
            SequenceStep++;
            SequenceStepper();
        }

        /// <summary>
        /// Entry for every step: it publishes the step number to (5, 2) and a code for implement
        /// and direction to (5, 1), then calls the matching stepper. The implement is read again on
        /// each call, so a change of the implement input mid-sequence continues with another
        /// stepper at the same step number. For TANKVAGN only the step number is published and no
        /// output is driven.
        /// </summary>
        private void SequenceStepper()
        {
            // Visa statemachine i drivaren
            WB.SetDataToSend(5, 2, Convert.ToByte(SequenceStep));

            // Kolla vad som är inkopplat
            Redskap = getRedskapsval();

            // The codes written to (5, 1) run from 1 to 13, one per implement and direction, and
            // STOP writes 0, so the display can show which sequence is active.
            switch (Redskap)
            {
                case Redskap_t.RAMP:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 1);
                        SequenceStepper_RampUt();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 2);
                        SequenceStepper_RampIn();
                    }
                    break;


                case Redskap_t.SVARTJORDSMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 3);
                        SequenceStepper_SvartjordUt();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 4);
                        SequenceStepper_SvartjordIn();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                    {
                        WB.SetDataToSend(5, 1, 5);
                        SequenceStepper_SvartjordIn_SHORT();
                    }

                    break;

                case Redskap_t.BOMECH:

                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 11);
                        SequenceStepper_BOMECH_Ut();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 12);
                        SequenceStepper_BOMECH_In();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                    {
                        WB.SetDataToSend(5, 1, 13);
                        SequenceStepper_BOMECH_IN_SHORT();
                    }

                    break;


                case Redskap_t.SKIVMYLLARE:

                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 6);
                        SequenceStepper_SkivmyllareUt();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 7);
                        SequenceStepper_SkivmyllareIn();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                    {
                        WB.SetDataToSend(5, 1, 8);
                        SequenceStepper_SkivmyllareIn_SHORT();
                    }
                    break;


                case Redskap_t.RAMP_XL:

                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                    {
                        WB.SetDataToSend(5, 1, 9);
                        SequenceStepper_RampXLUt();
                    }
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN)
                    {
                        WB.SetDataToSend(5, 1, 10);
                        SequenceStepper_RampXLIn();
                    }

                    break;
            }
        }

        /// <summary>
        /// Releases the ramp-down output when SJM_UT_RampNerTimer expires; STOP stops this timer.
        /// </summary>
        private void SJM_UT_RampNerTimer_Timeout(object sender, EventArgs e)
        {
            // Timeout SJM UT
            setRampNer(false);
        }

        /// <summary>
        /// Same release of ramp-down for BOMECH_UT_RampNerTimer, which STOP also stops.
        /// </summary>
        private void BOMECH_UT_RampNerTimer_Timeout(object sender, EventArgs e)
        {
            // Timeout BOMECH UT
            setRampNer(false);
        }

        /// <summary>
        /// Only the three running states start a sequence; any other value is ignored. Step 0 runs
        /// at once, so the first outputs are written within this call. RUN neither stops timers nor
        /// resets outputs; the in-button paths in WB_InChanged call STOP before it.
        /// </summary>
        private void RUN(SequenceStatus_t status)
        {
            if (status == SequenceStatus_t.RUNNING_IN || status == SequenceStatus_t.RUNNING_OUT || status == SequenceStatus_t.RUNNING_IN_SHORT)
            {
                SequenceStep = 0;
                SequenceStatus = status;
                SequenceStepper();
            }
        }

        /// <summary>
        /// Cancels the sequence: all timers except FördelareTimeout stop, step and status reset,
        /// and every block-5 output plus ramp-in, spreading-open and spreading-close are written 0. Called at the
        /// end of each completed fold-in and of the RAMP_XL fold-out, and by the off-button.
        /// </summary>
        public void STOP()
        {
            // Stoppa alla timers
            TopplägesTimer.Stop();
            LongClickTimer.Stop();
            LongClickAutoUtTimer.Stop();
            SequenceTimer.Stop();
            SJM_UT_RampNerTimer.Stop();
            BOMECH_UT_RampNerTimer.Stop();

            // Återställ värden
            SequenceStep = 0;
            SequenceStatus = SequenceStatus_t.STOPPED;

            setSpridningStäng(false);
            setSnabbkör(false);
            setRampUpp(false);
            setSlavcylinder(false);
            set3Punktslyft(false);
            setRampUt(false);
            setRampNer(false);
            setRampIn(false);
            setSpridningÖppna(false);
            // Clearing (5, 1) and (5, 2) resets the sequence code and step shown on the display.
            WB.SetDataToSend(5, 1, 0);

            WB.SetDataToSend(5, 2, 0);
            SequenceStatus = SequenceStatus_t.STOPPED;
        }

        /// <summary>
        /// Each setter maps one function to a fixed block and position in the outgoing data and
        /// writes 1 for on and 0 for off; this one and the next five write block 5, positions 3 to
        /// 8.
        /// </summary>
        public void setSnabbkör(bool status)
        {
            if (status)
                WB.SetDataToSend(5, 3, 1);
            else
                WB.SetDataToSend(5, 3, 0);
        }

        public void setRampUpp(bool status)
        {
            if (status)
                WB.SetDataToSend(5, 4, 1);
            else
                WB.SetDataToSend(5, 4, 0);
        }

        public void setSlavcylinder(bool status)
        {
            if (status)
                WB.SetDataToSend(5, 5, 1);
            else
                WB.SetDataToSend(5, 5, 0);
        }

        public void set3Punktslyft(bool status)
        {
            if (status)
                WB.SetDataToSend(5, 6, 1);
            else
                WB.SetDataToSend(5, 6, 0);
        }

        public void setRampUt(bool status)
        {
            if (status)
                WB.SetDataToSend(5, 7, 1);
            else
                WB.SetDataToSend(5, 7, 0);
        }

        public void setRampNer(bool status)
        {
            if (status)
                WB.SetDataToSend(5, 8, 1);
            else
                WB.SetDataToSend(5, 8, 0);
        }

        /// <summary>
        /// Spreading-open, ramp-in and spreading-close sit in block 6, positions 1, 2 and 6.
        /// </summary>
        public void setSpridningÖppna(bool status)
        {
            if (status)
                WB.SetDataToSend(6, 1, 1);
            else
                WB.SetDataToSend(6, 1, 0);
        }

        public void setRampIn(bool status)
        {
            if (status)
                WB.SetDataToSend(6, 2, 1);
            else
                WB.SetDataToSend(6, 2, 0);
        }

        public void setSpridningStäng(bool status)
        {
            if (status)
                WB.SetDataToSend(6, 6, 1);
            else
                WB.SetDataToSend(6, 6, 0);
        }

        /// <summary>
        /// Distributor control is a pulse, not a level: true writes 1 to (6, 4) and restarts
        /// FördelareTimeout for 1000 ms, after which both toggle outputs go back to 0. Stopping
        /// before starting means a second pulse within that second gets the full 1000 ms again.
        /// </summary>
        public void setToggleFördelareON(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(6, 4, 1);
                // Starta timer för återställning
                FördelareTimeout.Stop();
                FördelareTimeout.Start(1000);
            }
            else
                WB.SetDataToSend(6, 4, 0);
        }

        /// <summary>
        /// Same pulse on (6, 5). ON and OFF share one timer, so a pulse in either direction
        /// restarts the count and both outputs are cleared together.
        /// </summary>
        public void setToggleFördelareOFF(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(6, 5, 1);
                // Starta timer för återställning
                FördelareTimeout.Stop();
                FördelareTimeout.Start(1000);
            }
            else
                WB.SetDataToSend(6, 5, 0);
        }

        /// <summary>
        /// Ramp fold-out: raise to the top if needed, swing the ramp out for a set time, then lower
        /// it while the distributor is pulsed on, then release the outputs. It does not call STOP,
        /// so the status stays RUNNING_OUT after the last step.
        /// </summary>
        private void SequenceStepper_RampUt()
        {
            // Both settings count whole seconds: a value of 3 gives 3000 ms. They are read again
            // on every step, so changing a setting during the sequence affects the steps still to
            // come.
            int RampNerFärd_time = WB.getInData(1, 2) * 1000;
            int RampNer_time = WB.getInData(1, 4) * 1000;

            // Stoppläge
            if (SequenceStep == 0)
            {

                // Ramp upp om det behövs
                if (getToppläge() == false)
                    setRampUpp(true);
                else
                    SequenceStep = 1;
            }

            // Nere för Ramp XL, Fördrag innan ramper vecklas ut
            if (SequenceStep == 1)
            {
                // Step 1 is reached in the same call from step 0 when already at the top, or from
                // TopplägesTimer_Tick after the ramp rose; step 0 starts no SequenceTimer, so the
                // top position is its only way forward.
                setRampUpp(false);

                // Ramp ut
                setRampUt(true);

                // Timer för hela sekvensen FALLBACK
                if (RampNerFärd_time > 0)
                {
                    SequenceTimer.Start(Math.Max(RampNerFärd_time, 100));
                }
                else
                {
                    // A zero setting skips the step: the following if blocks run in this same
                    // call, so ramp-out is written 1 and then 0 at once.
                    SequenceStep = 2;
                }
            }

            if (SequenceStep == 2)
            {
                setRampUt(false);
                setRampNer(true);

                // The distributor pulse is sent as the ramp starts lowering.
                setToggleFördelareON(true);

                // Timer för hela sekvensen FALLBACK
                if (RampNer_time > 0)
                {
                    SequenceTimer.Start(Math.Max(RampNer_time, 100));
                }
                else
                {
                    SequenceStep = 3;
                }
            }

            // Fortsatt sändning
            if (SequenceStep >= 3)
            {
                // Final step: both movement outputs released; nothing starts SequenceTimer here,
                // so the sequence stays at step 3 until STOP.
                setRampNer(false);
                setRampUt(false);
            }
        }

        /// <summary>
        /// Ramp fold-in: close spreading for a set time, pulse the distributor off and raise the
        /// ramp until the top position, swing the ramp in for a set time, then STOP.
        /// </summary>
        private void SequenceStepper_RampIn()
        {
            // Tenths of a second: a value of 5 gives 500 ms, and only a non-zero value switches
            // spreading-close on. B2_time below counts whole seconds.
            int FickorAv_time = WB.getInData(2, 1) * 100;

            // Stäng sprintning om det behövs
            int B2_time = WB.getInData(2, 2) * 1000;

            // Stoppläge
            if (SequenceStep == 0)
            {

                // Stäng av
                if (WB.getInData(2, 1) > 0)
                    setSpridningStäng(true);

                // Timer för hela sekvensen FALLBACK
                if (FickorAv_time > 0)
                {
                    SequenceTimer.Start(Math.Max(FickorAv_time, 100));
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            // Step 1 has no timer: if the raw top input already reads 1 it goes on at once,
            // otherwise it waits for TopplägesTimer_Tick, which needs the input to stay at 1 for
            // TOPPLÄGE_FILTERTID_MS.
            if (SequenceStep == 1)
            {
                // Stoppa sändning
                setSpridningStäng(false);

                // Koppla ur fördelare
                setToggleFördelareOFF(true);

                // Ramp upp
                setRampUpp(true);

                // Fortsätt i nästa steg när topplagesbegränsningsswitchen slutar "surra"
                if (getToppläge() == true)
                    SequenceStep = 2;
            }

            // Ramp in
            if (SequenceStep == 2)
            {
                setRampUpp(false);
                setRampIn(true);

                // Timer för hela sekvensen FALLBACK
                if (B2_time > 0)
                {
                    SequenceTimer.Start(B2_time);
                }
                else
                {
                    // With B2_time 0 the swing-in step is skipped, and STOP in this same call
                    // writes ramp-in back to 0.
                    SequenceStep = 3;
                }

            }

            // Fortsatt sändning
            if (SequenceStep >= 3)
            {
                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// Lowers the three-point lift and pulses the distributor on; no timer is started, so the
        /// sequence stays at step 0 with the lift output on and status RUNNING_OUT until STOP.
        /// </summary>
        private void SequenceStepper_SvartjordUt()
        {
            // Stoppläge
            if (SequenceStep == 0)
            {
                // Sänk och börja sprida
                set3Punktslyft(true);
                setToggleFördelareON(true);
            }

        }

        /// <summary>
        /// Long fold-in for SVARTJORDSMYLLARE: close spreading for SjmIn_B1, wait SjmIn_B2, then
        /// pulse the distributor off and raise ramp and lift until TopplägesTimer_Tick sets step 3,
        /// which releases them and calls STOP.
        /// </summary>
        private void SequenceStepper_SvartjordIn()
        {
            // Both delays are tenths of a second, so 20 gives 2000 ms; a zero skips its step
            // within the same call.
            int SjmIn_B1 = WB.getInData(2, 1) * 100;
            int SjmIn_B2 = WB.getInData(4, 7) * 100;

            // Stoppläge
            if (SequenceStep == 0)
            {
                if (SjmIn_B1 > 0)
                {
                    // Stoppa innesprintning
                    setSpridningStäng(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(SjmIn_B1);
                }
                else
                {
                    SequenceStep = 1;
                }
                // Säkerställ att allt är stoppat
                setSnabbkör(false);
                // Written 0 whether or not the close step is used, so fold-in begins with ramp and
                // lift stopped even if an earlier out-sequence left the lift on.
                setRampUpp(false);
                set3Punktslyft(false);
            }

            // Ramp in
            if (SequenceStep == 1)
            {
                // Säkerställ att innesprintning är av
                setSpridningStäng(false);

                // Säkerställ att allt är stoppat
                setRampUpp(false);
                set3Punktslyft(false);

                // Step 1 is a plain wait of SjmIn_B2 with all movement off between closing
                // spreading and raising.
                if (SjmIn_B2 > 0)
                {
                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(SjmIn_B2);
                }
                else
                {
                    SequenceStep = 2;
                }
            }

            // Koppla ur, ramp upp och lyfta
            if (SequenceStep == 2)
            {
                // Step 2 starts no timer; it ends through TopplägesTimer_Tick, so ramp and lift
                // keep rising until the top input has read 1 for the filter time, or at once when
                // the top is already reached.
                setToggleFördelareOFF(true);
                setSpridningStäng(false);

                setRampUpp(true);
                set3Punktslyft(true);

                if (getToppläge() == true)
                    SequenceStep = 3;
            }

            // Fortsatt sändning
            if (SequenceStep >= 3)
            {
                // Outputs are released here before STOP, which writes them 0 again.
                set3Punktslyft(false);
                setRampUpp(false);

                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// Short fold-in for SVARTJORDSMYLLARE, the same as the long one up to step 2, but ramp and
        /// lift are held for a timed delay instead of waiting for the top position, because
        /// TopplägesTimer_Tick acts only on RUNNING_IN.
        /// </summary>
        private void SequenceStepper_SvartjordIn_SHORT()
        {

            int SJM_IN_HALV_B1 = WB.getInData(2, 1) * 100;
            int SJM_IN_HALV_B2 = WB.getInData(4, 7) * 100;
            // Hold time for the raise in tenths of a second; Math.Max below makes it at least 100
            // ms, so a setting of 0 still gives a 100 ms raise and 15 gives 1500 ms.
            int SJM_IN_TIMER_DELAY = WB.getInData(3, 4) * 100;

            // Stoppläge
            if (SequenceStep == 0)
            {
                if (SJM_IN_HALV_B1 > 0)
                {
                    // Stoppa innesprintning
                    setSpridningStäng(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(SJM_IN_HALV_B1);
                }
                else
                {
                    SequenceStep = 1;
                }

                // Säkerställ att allt är stoppat
                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);

            }

            // Ramp in
            if (SequenceStep == 1)
            {
                // Säkerställ att innesprintning är av
                setSpridningStäng(false);

                // Säkerställ att allt är stoppat
                setRampUpp(false);
                set3Punktslyft(false);

                if (SJM_IN_HALV_B2 > 0)
                {
                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(SJM_IN_HALV_B2);
                }
                else
                {
                    SequenceStep = 2;
                }
            }

            // Koppla ur, ramp upp och lyfta
            if (SequenceStep == 2)
            {
                setToggleFördelareOFF(true);
                setSpridningStäng(false);

                setRampUpp(true);
                set3Punktslyft(true);

                // Hålltid på lyft av.
                SequenceTimer.Start(Math.Max(SJM_IN_TIMER_DELAY, 100));

            }

            // Fortsatt sändning
            if (SequenceStep >= 3)
            {
                // Reached when the hold timer expires: ramp and lift are released and STOP ends
                // the sequence.
                setRampUpp(false);
                set3Punktslyft(false);

                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// BOMECH fold-out: pulse the distributor on and lower the ramp for LYFT_NER_TIMER, then
        /// release ramp-down. It does not call STOP, so the status stays RUNNING_OUT at step 1.
        /// </summary>
        private void SequenceStepper_BOMECH_Ut()
        {
            // Tenths of a second with a floor of 100 ms: a setting of 0 gives 100 ms and 12 gives
            // 1200 ms.
            int LYFT_NER_TIMER = Math.Max(WB.getInData(4, 8) * 100, 100);

            // Stoppläge
            if (SequenceStep == 0)
            {
                // Sänk
                setToggleFördelareON(true);

                // Timer
                if (LYFT_NER_TIMER > 0)
                {
                    setRampNer(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(LYFT_NER_TIMER);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            // Reached from the timer tick; ramp-down is released and the sequence stays at step 1.
            if (SequenceStep >= 1)
            {
                setRampNer(false);
            }
        }

        /// <summary>
        /// Long and short fold-in are the same for BOMECH: both run
        /// SequenceStepper_BOMECH_IN_SHORT, and only the code written to (5, 1) differs.
        /// </summary>
        private void SequenceStepper_BOMECH_In()
        {
            SequenceStepper_BOMECH_IN_SHORT();
        }

        /// <summary>
        /// Close spreading for B1, raise the ramp for B2, then release and STOP; no step waits for
        /// the top position, and TopplägesTimer_Tick has no BOMECH case.
        /// </summary>
        private void SequenceStepper_BOMECH_IN_SHORT()
        {
            int B1 = WB.getInData(2, 1) * 100;
            // Both in tenths of a second: 8 gives 800 ms. With B2 at 0 the ramp is not raised at
            // all and the sequence ends in the same call.
            int B2 = WB.getInData(3, 4) * 100;

            // Stoppläge
            if (SequenceStep == 0)
            {
                // Stoppa sprintning
                if (B1 > 0)
                {
                    // Stoppa innesprintning
                    setSpridningStäng(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(B1);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            // Ramp upp
            if (SequenceStep == 1)
            {
                // Stoppa sprintning
                setSpridningStäng(false);

                if (B2 > 0)
                {
                    // Lyft ramp i 
                    setRampUpp(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(B2);
                }
                else
                {
                    SequenceStep = 2;
                }
            }

            // Reached from the B2 timer, or directly when a delay is zero.
            if (SequenceStep >= 2)
            {
                setSpridningStäng(false);
                setRampUpp(false);

                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// SKIVMYLLARE fold-out: pulse the distributor on and turn setSnabbkör on with
        /// setSpridningÖppna off for BEFORE_TIME_1, then turn setSnabbkör off and setSpridningÖppna
        /// on for HOLD_TIME_1, then both off. Without STOP the status stays RUNNING_OUT at step 2.
        /// </summary>
        private void SequenceStepper_SkivmyllareUt()
        {
            // START ANTAGANDE
            // Hålltid på start
            int BEFORE_TIME_1 = WB.getInData(2, 4) * 1000;
            // Snabbkörningstid
            int HOLD_TIME_1 = WB.getInData(1, 6) * 100;

            // Stoppläge
            if (SequenceStep == 0)
            {
                // Koppla in, starta hurts
                setToggleFördelareON(true);
                // START ANTAGANDE Starta snabbkörning
                setSnabbkör(true);

                setSpridningÖppna(false);

                // Timer för hela sekvensen FALLBACK
                if (BEFORE_TIME_1 > 0)
                {
                    // BEFORE_TIME_1 counts whole seconds (2 gives 2000 ms) while HOLD_TIME_1
                    // counts tenths (25 gives 2500 ms); a zero skips its step in the same call.
                    SequenceTimer.Start(BEFORE_TIME_1);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            // Utsprintning, spridarna flyttas bort från ramperna
            // Har redan startat fördelaren
            if (SequenceStep == 1)
            {

                setSnabbkör(false);
                // Starta utsprintning
                setSpridningÖppna(true);

                // Timer för utöppning
                if (HOLD_TIME_1 > 0)
                {
                    SequenceTimer.Start(HOLD_TIME_1);
                }
                else
                {
                    SequenceStep = 2;
                }

            }

            // Final out step: both outputs off and no timer started, so the sequence stays here
            // until STOP.
            if (SequenceStep == 2)
            {
                setSnabbkör(false);
                setSpridningÖppna(false);
            }
        }

        /// <summary>
        /// Long fold-in for SKIVMYLLARE: close spreading, wait, then pulse the distributor off and
        /// raise ramp and three-point lift until TopplägesTimer_Tick sets step 4, which releases
        /// everything and calls STOP.
        /// </summary>
        private void SequenceStepper_SkivmyllareIn()
        {
            // Both in tenths of a second; a zero skips its step within the same call.
            int FickorAv_time = WB.getInData(2, 1) * 100;
            // Stäng sprintning om det behövs
            int FickorAv_time2 = WB.getInData(2, 8) * 100;

            // Stoppläge
            if (SequenceStep == 0)
            {

                if (FickorAv_time > 0)
                {
                    // Stoppa innesprintning
                    setSpridningStäng(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(FickorAv_time);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            if (SequenceStep == 1)
            {
                // Stoppa sändning
                setSpridningStäng(false);

                if (FickorAv_time2 > 0)
                {
                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(FickorAv_time2);
                }
                else
                {
                    SequenceStep = 2;
                }
            }

            // Ställ se smörjin og kompenskydd
            if (SequenceStep == 2)
            {
                // No timer at step 2, so the top-position tick moves on, and it sets step 4
                // directly; a top already reached sets step 4 here.
                setSpridningStäng(false);
                setSlavcylinder(false);

                // Koppla ur fördelare
                setToggleFördelareOFF(true);

                // Ramp upp
                setRampUpp(true);

                // 3-punkt upp
                set3Punktslyft(true);

                if (getToppläge() == true)
                    SequenceStep = 4;
            }

            if (SequenceStep == 3)
            {
                setSpridningStäng(false);
                setSnabbkör(false);
                setSlavcylinder(false);
                // 3-punkt
                set3Punktslyft(true);
                // Ramp upp
                setRampUpp(true);
            }
            // Fortsatt sändning
            if (SequenceStep >= 4)
            {
                // Every output this stepper used is written 0 before STOP.
                setSpridningStäng(false);
                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);

                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// Short fold-in for SKIVMYLLARE: the same first steps as the long one, but the raise at
        /// step 2 lasts a fixed 1000 ms instead of waiting for the top position, then step 3
        /// releases and calls STOP.
        /// </summary>
        private void SequenceStepper_SkivmyllareIn_SHORT()
        {
            // START ANTAGANDE
            // Hålltid på start
            int FICKOR_STÄNG_TIME = WB.getInData(2, 1) * 100;
            // Snabbkörningstid
            int HOLD_TIME_2 = WB.getInData(2, 8) * 100;

            // Stoppläge
            if (SequenceStep == 0)
            {

                // Tenths of a second, so 10 gives 1000 ms; a zero skips the close step.
                if (FICKOR_STÄNG_TIME > 0)
                {
                    // Stoppa innesprintning
                    setSpridningStäng(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(FICKOR_STÄNG_TIME);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            if (SequenceStep == 1)
            {
                // Stoppa sändning
                setSpridningStäng(false);

                if (HOLD_TIME_2 > 0)
                {
                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(HOLD_TIME_2);
                }
                else
                {
                    SequenceStep = 2;
                }
            }

            // Ställ se smörjin og kompenskydd
            if (SequenceStep == 2)
            {
                setSpridningStäng(false);
                setSlavcylinder(false);

                // Koppla ur fördelare
                setToggleFördelareOFF(true);

                // Ramp upp
                setRampUpp(true);
                // 3-punkt upp
                set3Punktslyft(true);

                // Fixed 1000 ms raise, not read from the input data.
                SequenceTimer.Start(1000);
            }

            if (SequenceStep >= 3)
            {
                setSpridningStäng(false);
                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);

                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// RAMP_XL fold-out: lower the ramp and pulse the distributor on for RAMP_XL_UT_NER_DELAY,
        /// then release ramp-down and open spreading for SNABBKÖR_DELAY, then write spreading-open
        /// 0 and STOP.
        /// </summary>
        private void SequenceStepper_RampXLUt()
        {
            // Start
            int RAMP_XL_UT_NER_DELAY = WB.getInData(3, 8) * 100; // RampXL ut
            // Both delays are tenths of a second: 30 gives 3000 ms.
            int SNABBKÖR_DELAY = WB.getInData(1, 6) * 100; // Med spridning
            // Stoppläge
            if (SequenceStep == 0)
            {
                setRampNer(true);

                // Koppla in, starta hurts
                setToggleFördelareON(true);

                setSpridningÖppna(false);

                // Timer för hela sekvensen FALLBACK
                if (RAMP_XL_UT_NER_DELAY > 0)
                {
                    SequenceTimer.Start(RAMP_XL_UT_NER_DELAY);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            if (SequenceStep == 1)
            {
                // START ANTAGANDE Starta snabbkörning
                setRampNer(false);

                // Starta utsprintning
                setSpridningÖppna(true);
                SequenceTimer.Start(2000);

                // Hålltid på start
                if (SNABBKÖR_DELAY > 0)
                {
                    // Timer för utöppning
                    SequenceTimer.Start(SNABBKÖR_DELAY);
                }
                else
                {
                    // With SNABBKÖR_DELAY 0 the step becomes 2 and STOP in this call stops
                    // SequenceTimer, so spreading-open is written 1 and then 0 at once.
                    SequenceStep = 2;
                }
            }

            if (SequenceStep >= 2)
            {
                setSpridningÖppna(false);
                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// RAMP_XL fold-in: pulse the distributor off, close spreading for FICKOR_STÄNG_DELAY, then
        /// raise the ramp with no timer until TopplägesTimer_Tick sets step 2, which releases and
        /// calls STOP.
        /// </summary>
        private void SequenceStepper_RampXLIn()
        {
            // Tenths of a second: 40 gives 4000 ms.
            int FICKOR_STÄNG_DELAY = WB.getInData(4, 5) * 100;

            // Stoppläge
            if (SequenceStep == 0)
            {
                setToggleFördelareOFF(true);

                if (FICKOR_STÄNG_DELAY > 0)
                {
                    // Stoppa innesprintning
                    setSpridningStäng(true);

                    // Timer för hela sekvensen FALLBACK
                    SequenceTimer.Start(FICKOR_STÄNG_DELAY);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            if (SequenceStep == 1)
            {
                // Stoppa sändning
                setSpridningStäng(false);

                setRampUpp(true);

                // A top already reached goes on at once; else TopplägesTimer_Tick sets step 2.
                if (getToppläge() == true)
                    SequenceStep = 2;
            }

            // Fortsatt sändning
            if (SequenceStep >= 2)
            {
                setRampUpp(false);

                // Stäng av, klart
                STOP();
            }
        }

        /// <summary>
        /// Runs on every incoming data change. The button byte is a level, not an event: a held
        /// button shows the same code on each call, so a press is tracked with startButtonPressed
        /// and the running state of the long-press timers.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // Button code from the driver, compared with the three BUTTON_ constants below.
                byte typ_av_knapptrykk = WB.getUtData(1, 1);
                Redskap = getRedskapsval();
                if (typ_av_knapptrykk == BUTTON_AUTO_IN)
                {
                    switch (Redskap)
                    {
                        case Redskap_t.SVARTJORDSMYLLARE:
                        case Redskap_t.SKIVMYLLARE:
                        case Redskap_t.BOMECH:

                            // The first call with the in-button down starts the long-press timer;
                            // later calls while it is held change nothing because the flag is
                            // already set.
                            if (!startButtonPressed)
                            {
                                // Starta timer för Long Click
                                startButtonPressed = true;
                                LongClickTimer.Start(LONG_CLICK);
                            }
                            break;

                        default:

                            // Other implements start fold-in at once, with STOP first clearing any
                            // out-sequence and its outputs. Repeated calls while held do nothing
                            // while the status is RUNNING_IN.
                            if (SequenceStatus != SequenceStatus_t.RUNNING_IN)
                            {
                                STOP();
                                // Starta auto in-sekvens i kort läge
                                RUN(SequenceStatus_t.RUNNING_IN);
                            }
                            break;
                    }
                }
                else
                {
                    // Stoppa Timer för Long Click
                    if (startButtonPressed)
                    {
                        // A call with any other code while the flag is set is a release before
                        // LONG_CLICK: the timer is stopped and the short fold-in started unless an
                        // in-sequence already runs. If the implement changed in between to one
                        // without a case here, nothing starts, but the flag is still cleared
                        // below.
                        switch (Redskap)
                        {
                            case Redskap_t.SVARTJORDSMYLLARE:
                            case Redskap_t.SKIVMYLLARE:
                            case Redskap_t.BOMECH:

                                LongClickTimer.Stop();

                                if (SequenceStatus != SequenceStatus_t.RUNNING_IN &&
                                    SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT)
                                {
                                    STOP();
                                    // Starta auto in-sekvens i kort läge
                                    RUN(SequenceStatus_t.RUNNING_IN_SHORT);
                                }
                                break;
                        }
                    }

                    // Cleared on every call without the in-button, so the next press starts a new
                    // long-press timing.
                    startButtonPressed = false;
                }

                if (typ_av_knapptrykk == BUTTON_AUTO_OUT)
                {
                    switch (Redskap)
                    {
                        case Redskap_t.RAMP:
                        case Redskap_t.RAMP_XL:

                            // Ramps need the out-button held for LONG_CLICK; isRunning keeps
                            // repeated calls during the hold from restarting the timer, and the
                            // release branch below stops it before it fires.
                            if (!LongClickAutoUtTimer.isRunning())
                                LongClickAutoUtTimer.Start(LONG_CLICK);
                            break;

                        default:

                            // Other implements start fold-out on the first call with the button,
                            // and only from STOPPED.
                            if (SequenceStatus == SequenceStatus_t.STOPPED)
                            {
                                // Starta auto ut-sekvens
                                RUN(SequenceStatus_t.RUNNING_OUT);
                            }
                            break;
                    }

                }
                else
                {
                    if (LongClickAutoUtTimer.isRunning())
                        LongClickAutoUtTimer.Stop();
                }

                // The off-button cancels any sequence; the three codes differ, so at most one of
                // the button branches acts per call.
                if (typ_av_knapptrykk == BUTTON_AUTO_OFF)
                {
                    STOP();
                }

                // Auto UT FÖREGÅENDE
                if (WB.getInData(19, 5) == 1)
                {
                    // Input (19, 5) at 1 starts the filter timer once; setting toppläge here keeps
                    // later calls from restarting it, so the 2000 ms count from the first reading
                    // of 1.
                    if (!toppläge)
                    {
                        toppläge = true;
                        TopplägesTimer.Start(TOPPLÄGE_FILTERTID_MS);
                    }
                }
                else
                {
                    // Any call reading another value cancels the pending filter, so
                    // TopplägesTimer_Tick runs only if the input stayed at 1 for the whole
                    // TOPPLÄGE_FILTERTID_MS as far as these calls see it.
                    toppläge = false;
                    TopplägesTimer.Stop();
                }

            }
            catch (Exception e)
            {
                // An exception from the handling above is shown to the user and reported, and the
                // handler returns; steps done before the failing line keep their effect.
                MessageBox.Show("Valdator auto FEL: " + e.Message);
                WB.NotifyAboutError("SkivmyllareStopp.WB_InChanged", e.Message);
            }
        }

        /// <summary>
        /// Maps the implement byte at (21, 3) to a type by range: 11–49 RAMP, 50–99
        /// SVARTJORDSMYLLARE, 100–149 SKIVMYLLARE, 150–175 RAMP_XL, 176–199 BOMECH. For example,
        /// 160 gives RAMP_XL.
        /// </summary>
        private Redskap_t getRedskapsval()
        {
            byte Redskap = WB.getInData(21, 3);

            if ((Redskap > 10) && (Redskap < 50))
            {
                return Redskap_t.RAMP;
            }
            if ((Redskap >= 50) && (Redskap < 100))
            {
                return Redskap_t.SVARTJORDSMYLLARE;
            }
            if ((Redskap >= 100) && (Redskap < 150))
            {
                return Redskap_t.SKIVMYLLARE;
            }
            if ((Redskap >= 150) && (Redskap < 176))
            {
                return Redskap_t.RAMP_XL;
            }
            if ((Redskap >= 176) && (Redskap < 200))
            {
                return Redskap_t.BOMECH;
            }
            // Values 0 to 10 and 200 to 255 fall through to TANKVAGN, for which SequenceStepper
            // drives no outputs.
            return Redskap_t.TANKVAGN;
        }

        /// <summary>
        /// Unfiltered reading of the same top-position input that WB_InChanged filters; steppers
        /// use it to go on at once when the ramp is already at the top.
        /// </summary>
        private bool getToppläge()
        {
            if (WB.getInData(19, 5) == 1)
                return true;
            else
                return false;
        }
    }
    #endregion
}
