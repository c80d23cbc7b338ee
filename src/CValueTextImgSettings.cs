/*
 * A setting kept on the controller's card: setting number NedtrycktID, value BitValue, the index
 * of the text shown (Text1..Text8), stepped with the ± images of CValueTextImg within the texts
 * given. A user change goes to the card through WB.COM.OnValueTextSettingUpdated; the card's value
 * is asked for through WB.COM.OnAskForValueTextSettingData when the control is shown and when the
 * link comes online, and ComFunc's answer arrives through setCardValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextImgSettings : CValueTextImg
    {
        private string[] texts = { "", "", "", "", "", "", "", "" };
        private bool fromCard;
        private int lastValue;

        public CValueTextImgSettings() : base()
        {
            try
            {
                Size = new Size(240, 40);
                DataUpdated += delegate { ShowValue(); };
                Resize += delegate { ShowValue(); };
                VisibleChanged += delegate { if (Visible) { ShowValue(); AskCard(); } };
                WB.COM.Online += delegate { AskCard(); };
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("VTImgSettings.ValueTextImgSettings", e.Message);
            }
        }

        /// <summary>The card setting's number; unlike the base's NedtrycktID it names no output module.</summary>
        public new byte NedtrycktID { get; set; }

        public new string Text1 { get { return texts[0]; } set { setText(0, value); } }
        public string Text2 { get { return texts[1]; } set { setText(1, value); } }
        public new string Text3 { get { return texts[2]; } set { setText(2, value); } }
        public string Text4 { get { return texts[3]; } set { setText(3, value); } }
        public string Text5 { get { return texts[4]; } set { setText(4, value); } }
        public string Text6 { get { return texts[5]; } set { setText(5, value); } }
        public string Text7 { get { return texts[6]; } set { setText(6, value); } }
        public string Text8 { get { return texts[7]; } set { setText(7, value); } }

        /// <summary>The value runs over the texts given, up to the last one that is not empty.</summary>
        private void setText(int i, string value)
        {
            texts[i] = value;
            BitMin = 0;
            BitMax = Array.FindLastIndex(texts, t => t != "");
            ShowValue();
        }

        /// <summary>Shows the chosen text across the middle, and passes a user's change on to the card.</summary>
        private void ShowValue()
        {
            try
            {
                cText2.Text = BitValue < texts.Length ? texts[BitValue] : "";
                if (cText2.Parent.Width < 120)
                    Width += 120 - cText2.Parent.Width;
                cText2.SetBounds(0, 0, cText2.Parent.Width, Height);
                cText2.BringToFront();
                if (!fromCard && BitValue != lastValue)
                    WB.COM.OnValueTextSettingUpdated(this, EventArgs.Empty);
                lastValue = BitValue;
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("VTImgSettings.ShowValue", e.Message);
            }
        }

        private void AskCard()
        {
            WB.COM.OnAskForValueTextSettingData(this, EventArgs.Empty);
        }

        /// <summary>Takes the value that the controller's card holds for this setting (called on the UI thread).</summary>
        public void setCardValue(byte value)
        {
            fromCard = true;
            BitValue = value;
            fromCard = false;
        }
    }
}
