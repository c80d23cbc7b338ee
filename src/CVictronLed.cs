/*
 * Mirrors one front-panel LED of the inverter/charger: shows Img while CVictron reports the LED of
 * LedType dark and Img2 while it reports it lit, so a blinking LED blinks with CVictron's polling.
 * The control may be built before WB.Victron exists: every input update it attaches to the
 * WB.Victron of that moment and follows its VictronDataChanged. LoadImage is shared with
 * CVictronButtons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVictronLed : PictureBox
    {
        public E_LedType LedType;
        private string cImg = "", cImg2 = "";
        private Bitmap Bild1, Bild2;
        /// <summary>The CVictron whose VictronDataChanged this control follows; null until WB.Victron exists.</summary>
        private CVictron Victron;
        private WhiteBoard WB;

        public CVictronLed()
        {
            WB = WhiteBoard.GetInstance();
            SizeMode = PictureBoxSizeMode.StretchImage;
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        public string Img
        {
            get { return cImg; }
            set { cImg = value; Bild1 = LoadImage(value, "CVictronLed.Img"); Victron_DataChanged(); }
        }

        public string Img2
        {
            get { return cImg2; }
            set { cImg2 = value; Bild2 = LoadImage(value, "CVictronLed.Img2"); Victron_DataChanged(); }
        }

        /// <summary>Loads an image beside the executable as Buttons does, or null with a message when it is missing.</summary>
        internal static Bitmap LoadImage(string file, string method)
        {
            WhiteBoard WB = WhiteBoard.GetInstance();
            try
            {
                string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + file;
                if (WB.FileExists(path))
                    return Helpers.LoadBitmap(path);
                MessageBox.Show("Can not find the image: " + file);
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError(method, Ex.Message);
            }
            return null;
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
            if (WB.Victron == Victron)
                return;
            if (Victron != null)
                Victron.VictronDataChanged -= new EventVictronDataChanged(Victron_DataChanged);
            Victron = WB.Victron;
            if (Victron != null)
                Victron.VictronDataChanged += new EventVictronDataChanged(Victron_DataChanged);
            Victron_DataChanged();
        }

        /// <summary>LED_ON and the lit phase of a blinking LED show Img2; off and the dark phase show Img.</summary>
        private void Victron_DataChanged()
        {
            try
            {
                E_LED_status s = Victron == null ? E_LED_status.LED_OFF : Victron.getLed(LedType);
                Image = (s == E_LED_status.LED_ON || s == E_LED_status.LED_BLINK_FASE) ? Bild2 : Bild1;
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("CVictronLed.Victron_DataChanged", Ex.Message);
            }
        }
    }
}
