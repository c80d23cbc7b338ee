/*
 * A picture button that sets the display's backlight. A press plays its sound and sets the
 * backlight to BacklightPercent through the backlight driver; while the screen is key locked a
 * press only shows the LockedForm, as on the other touch controls.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CBacklightButton : PictureBox
    {
        [DllImport("backlight")]
        private static extern int BacklightSetLevel(int percent);

        private WhiteBoard WB = WhiteBoard.GetInstance();
        private Sound Snd = new Sound();
        private string AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        private string cImg = "";
        public bool Locked;
        public string SoundFile = "";
        public int BacklightPercent;

        public CBacklightButton()
        {
            SizeMode = PictureBoxSizeMode.StretchImage;
        }

        /// <summary>Image file beside the program, shown stretched over the button.</summary>
        public string Img
        {
            get { return cImg; }
            set
            {
                try
                {
                    cImg = value;
                    if (WB.FileExists(AppPath + "\\" + value))
                        Image = Helpers.LoadBitmap(AppPath + "\\" + value);
                    else
                        WB.NotifyAboutError("CBacklightButton.Img", "Filen " + value + " kan inte hittas.");
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("CBacklightButton.Img", e.Message);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            MouseDownFunction();
        }

        public void MouseDownFunction()
        {
            try
            {
                WB.updateWatchdog();
                if (Locked)
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                    return;
                }
                Snd.Play(AppPath + "\\" + SoundFile);
                BacklightSetLevel(BacklightPercent);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CBacklightButton.OnMouseDown", ex.Message);
            }
        }
    }
}
