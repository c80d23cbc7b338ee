/*
 * What CVictronLed and CVictronButtons share: a picture box with Img and Img2 loaded beside the
 * executable, following the inverter/charger's CVictron. The control may be built before
 * WB.Victron exists: every input update it attaches to the WB.Victron of that moment, and at
 * each VictronDataChanged the subclass's Victron_DataChanged chooses the image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public abstract class CVictronPicture : PictureBox
    {
        private string cImg = "", cImg2 = "";
        protected Bitmap Bild1, Bild2;
        /// <summary>The CVictron whose VictronDataChanged this control follows; null until WB.Victron exists.</summary>
        protected CVictron Victron;
        protected WhiteBoard WB;

        protected CVictronPicture()
        {
            WB = WhiteBoard.GetInstance();
            SizeMode = PictureBoxSizeMode.StretchImage;
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        public string Img
        {
            get { return cImg; }
            set { cImg = value; Bild1 = LoadImage(value, GetType().Name + ".Img"); Victron_DataChanged(); }
        }

        public string Img2
        {
            get { return cImg2; }
            set { cImg2 = value; Bild2 = LoadImage(value, GetType().Name + ".Img2"); Victron_DataChanged(); }
        }

        /// <summary>Loads an image beside the executable as Buttons does, or null with a message when it is missing.</summary>
        private Bitmap LoadImage(string file, string method)
        {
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

        protected void WB_InChanged(bool[] nyIndataID)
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

        /// <summary>Shows Bild1 or Bild2 for what Victron now reports.</summary>
        protected abstract void Victron_DataChanged();
    }
}
