/*
 * A read-only value field: Text1, the value and Text3 side by side (50/25/25). On every input
 * event it reads IndataID/IndataPort, averages the last MeanValueOf samples, maps the mean from
 * BitMin..BitMax onto ValueMin..ValueMax as CValueTextImg does, and shows it; a shown value is
 * held at least ProhibitUpdateMs before it may change again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueText : Panel
    {
        public byte IndataID, IndataPort;
        public int BitMin, BitMax, ValueMin, ValueMax, MeanValueOf, ProhibitUpdateMs;
        private Label cText1 = new Label(), cText2 = new Label(), cText3 = new Label();
        /// <summary>
        /// Holds the most recent readings, at most MeanValueOf of them, for the running mean.
        /// </summary>
        private Queue<int> samples = new Queue<int>();
        /// <summary>
        /// The TickCount when the shown value last changed, used for the ProhibitUpdateMs hold.
        /// </summary>
        private int shownAt;
        private WhiteBoard WB;

        public CValueText()
        {
            WB = WhiteBoard.GetInstance();
            try
            {
                cText1.TextAlign = ContentAlignment.TopLeft;
                cText2.TextAlign = ContentAlignment.TopCenter;
                cText3.TextAlign = ContentAlignment.TopRight;
                Controls.Add(cText1);
                Controls.Add(cText2);
                Controls.Add(cText3);
                Resize += new EventHandler(ValueText_Resize);
                // Lays out the labels for the panel's present size, because Resize only fires on
                // later changes.
                ValueText_Resize(this, EventArgs.Empty);
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("ValueText.ValueText", e.Message);
            }
        }

        public string Text1 { get { return cText1.Text; } set { cText1.Text = value; } }
        public string Text3 { get { return cText3.Text; } set { cText3.Text = value; } }

        /// <summary>The labels take the panel's font and colours.</summary>
        public Font FontSettings { get { return Font; } set { Font = value; } }

        private void ValueText_Resize(object sender, EventArgs e)
        {
            cText1.SetBounds(0, 0, Width / 2, Height);
            cText2.SetBounds(Width / 2, 0, Width / 4, Height);
            // For a width of 201, the labels get 100, 50 and 51 pixels, so the last one takes the
            // rounding remainder.
            cText3.SetBounds(Width * 3 / 4, 0, Width - Width * 3 / 4, Height);
        }

        private void COM_Online(object sender, EventArgs e)
        {
            WB_InChanged(null);
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // An input ID of 0 counts as not configured, so nothing is sampled or shown.
                if (IndataID == 0)
                    return;
                samples.Enqueue(WB.getInData(IndataID, IndataPort));
                // A MeanValueOf of 0 or less still keeps one sample.
                while (samples.Count > Math.Max(1, MeanValueOf))
                    samples.Dequeue();
                // Equal limits would divide by zero, so the sample is kept and nothing is shown.
                if (BitMax == BitMin)
                    return;
                float sum = 0;
                foreach (int s in samples)
                    sum += s;
                // With BitMin 0, BitMax 255, ValueMin 0, ValueMax 100 and a mean of 51, the value
                // is 100/255*51 = 20. Convert.ToInt32 rounds to the nearest whole number.
                string text = Convert.ToString(Convert.ToInt32((ValueMax - ValueMin) / (float)(BitMax - BitMin) * (sum / samples.Count - BitMin) + ValueMin));
                // The first value shows at once; after that, a change within ProhibitUpdateMs of
                // the last one is dropped until a later event. The TickCount difference still
                // works when the count wraps around.
                if (text != cText2.Text && (cText2.Text == "" || Environment.TickCount - shownAt >= ProhibitUpdateMs))
                {
                    cText2.Text = text;
                    shownAt = Environment.TickCount;
                }
            }
            catch (Exception e)
            {
                // Errors go to WhiteBoard's error reporting instead of leaving the event handler.
                WB.NotifyAboutError("ValueText.WB_InChanged", e.Message);
            }
        }
    }
}
