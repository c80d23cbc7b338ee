/*
 * A picture-box button that asks the inverter/charger for one operating state (ButtonType:
 * charger only, inverter only, on or off). A press plays its sound and hands the state to
 * WB.Victron, which sends it in its next state frame; while Locked a press shows a LockedForm
 * instead. The button of the state CVictron holds shows Img2, the others Img, so the buttons of
 * one inverter act as a radio group. The attach to WB.Victron and the images are CVictronPicture's.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVictronButtons : CVictronPicture
    {
        public bool Locked;
        public E_VictronState ButtonType;
        public string SoundFile = "";
        private Sound Snd = new Sound();
        private string AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        /// <summary>Press sound played when SoundFile does not exist, as Buttons does.</summary>
        private const string FILE_NAME = @"\Windows\hwandsw.wav";

        public CVictronButtons()
        {
            MouseDown += new MouseEventHandler(CVictronButtons_MouseDown);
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

        protected override void Victron_DataChanged()
        {
            Image = (Victron != null && Victron.getState() == ButtonType) ? Bild2 : Bild1;
        }
    }
}
