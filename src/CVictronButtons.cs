/*
 * A picture-box button that asks the inverter/charger for one operating state (ButtonType:
 * charger only, inverter only, on or off). A press plays its sound and hands the state to
 * WB.Victron, which sends it in its next state frame; while Locked a press shows a LockedForm
 * instead. The button of the state CVictron holds shows Img2, the others Img, so the buttons of
 * one inverter act as a radio group. Like CVictronLed it attaches to WB.Victron once that exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVictronButtons : PictureBox
    {
        public bool Locked;
        public E_VictronState ButtonType;
        public string SoundFile = "";
        private string cImg = "", cImg2 = "";
        private Bitmap Bild1, Bild2;
        private CVictron Victron;
        private WhiteBoard WB;
        private Sound Snd = new Sound();
        private string AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        /// <summary>Press sound played when SoundFile does not exist, as Buttons does.</summary>
        private const string FILE_NAME = @"\Windows\hwandsw.wav";

        public CVictronButtons()
        {
            WB = WhiteBoard.GetInstance();
            SizeMode = PictureBoxSizeMode.StretchImage;
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            MouseDown += new MouseEventHandler(CVictronButtons_MouseDown);
        }

        public string Img
        {
            get { return cImg; }
            set { cImg = value; Bild1 = CVictronLed.LoadImage(value, "CVictronButtons.Img"); Victron_DataChanged(); }
        }

        public string Img2
        {
            get { return cImg2; }
            set { cImg2 = value; Bild2 = CVictronLed.LoadImage(value, "CVictronButtons.Img2"); Victron_DataChanged(); }
        }

        private void CVictronButtons_MouseDown(object sender, MouseEventArgs e)
        {
            MouseDownFunction();
        }

        public void MouseDownFunction()
        {
            try
            {
                WB.updateWatchdog();
                if (!Locked)
                {
                    if (WB.FileExists(AppPath + "\\" + SoundFile))
                        Snd.Play(AppPath + "\\" + SoundFile);
                    else if (WB.FileExists(FILE_NAME))
                        Snd.Play(FILE_NAME);
                    WB_InChanged(null);
                    if (Victron != null)
                        Victron.setState(ButtonType);
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("CVictronButtons.MouseDownFunction", Ex.Message);
            }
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

        private void Victron_DataChanged()
        {
            Image = (Victron != null && Victron.getState() == ButtonType) ? Bild2 : Bild1;
        }
    }
}
