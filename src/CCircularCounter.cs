/*
 * Counts edges on one input of the shared WhiteBoard table and writes the count to one output. The
 * constructor subscribes to the board's input-changed event. Each event reads the trigger input,
 * and on a rising crossing of TriggValue it steps the counter up or down by Step. When the next
 * step would pass ResetAt, the counter goes back to StartValue instead. A separate reset input
 * returns the counter to StartValue whenever it is at or above ResetTriggValue. Inc, Dec and Reset
 * can also be called directly, and every result reaches the bus through SetDataToSend.
 */
using System;
namespace JalnoNia
{
    public class CCircularCounter
    {
        public byte IndataID, IndataPort, TriggValue, UtdataID, UtdataPort;
        private byte Räknare, cStartValue;
        public byte Step, ResetAt;
        public E_INCDEC INCDEC;
        /// <summary>
        /// Latches after a trigger, so the input must fall below TriggValue before it can count
        /// again; a held input counts only once.
        /// </summary>
        private bool WaitForNull;
        //Tangentlås condition
        public byte ResetID, ResetPort, ResetTriggValue;
        private WhiteBoard WB;

        /// <summary>
        /// Setting this moves the counter and sends it at once, so UtdataID and UtdataPort must be
        /// set first, or SetDataToSend ignores the write as out of range.
        /// </summary>
        public byte StartValue
        {
            get { return cStartValue; }
            set { cStartValue = value; Räknare = value; WB.SetDataToSend(UtdataID, UtdataPort, Räknare); }
        }

        public CCircularCounter()
        {
            try
            {
                WB = WhiteBoard.GetInstance();
                // The handler reads the board's table directly and ignores the flag array passed
                // with the event.
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CC.CirkularCounter", ex.Message);
            }
        }

        #region Events
        /// <summary>Uppdatterar eventuello Trigg, Reset och Tangentlås</summary>
        private void WB_InChanged(Boolean[] nyIndataID)
        {
            try
            {
                StopWatch sw = new StopWatch("CircularCounter");
                sw.Start();
                // IDs 1–25 and ports 1–8 match the board's table; an ID of zero leaves the trigger
                // unused.
                if ((IndataID > 0 && IndataID < 26) && (IndataPort > 0 && IndataPort < 9))
                {
                    Byte wbData = WB.getInData(IndataID, IndataPort);
                    if (WaitForNull && wbData < TriggValue)
                    {
                        WaitForNull = false;
                    }
                    // Example with TriggValue 5: readings 7, 7, 2, 6 count on the first 7 and on
                    // the 6 only, because the 2 clears the latch above.
                    if (!WaitForNull && wbData >= TriggValue)
                    {
                        WaitForNull = true;
                        switch (INCDEC)
                        {
                            case E_INCDEC.INC:
                                Inc();
                                break;
                            case E_INCDEC.DEC:
                                Dec();
                                break;
                        }
                    }
                }

                // Checked after the step, so when trigger and reset fire in one event the reset
                // wins; the reset is level-based and repeats on each event while held.
                if ((ResetID > 0 && ResetID < 26) && (ResetPort > 0 && ResetPort < 9))
                {
                    Byte ResetData = WB.getInData(ResetID, ResetPort);
                    if (ResetData >= ResetTriggValue)
                    {
                        Reset();
                    }
                }
                sw.Stop(); sw = null;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CC.WB_InChanged", ex.Message);
            }
        }
        #endregion

        public void Inc()
        {
            try
            {
                // The sum is computed as int, so it cannot wrap before the compare. Example:
                // StartValue 0, Step 2, ResetAt 6 gives 0, 2, 4; then 4+2=6 is not below 6, so the
                // counter returns to 0.
                if (Räknare + Step < ResetAt)
                {
                    Räknare = (Byte)(Räknare + Step);
                }
                else
                {
                    Reset();
                }
                WB.SetDataToSend(UtdataID, UtdataPort, Räknare);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CC.INC", ex.Message);
            }
        }
        public void Dec()
        {
            try
            {
                // Example: StartValue 10, Step 3, ResetAt 2 gives 10, 7, 4; then 4-3=1 is below 2,
                // so the counter returns to 10.
                if (Räknare - Step >= ResetAt)
                {
                    Räknare = (Byte)(Räknare - Step);
                }
                else
                {
                    Reset();
                }
                WB.SetDataToSend(UtdataID, UtdataPort, Räknare);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CC.DEC", ex.Message);
            }
        }
        public void Reset()
        {
            try
            {
                if (Räknare != StartValue) Räknare = StartValue;
                // SetDataToSend also copies the value into the input table, so this compare sends
                // only when that copy differs from the counter.
                if (WB.getInData(UtdataID, UtdataPort) != Räknare) WB.SetDataToSend(UtdataID, UtdataPort, Räknare);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CC.Reset", ex.Message);
            }
        }
    }
}
