/*
 * A panel that shows the camera's picture while its screen is shown. Windows.startAllVideoCEStreams
 * calls Start when ShowWindow shows the screen, stopAllVideoCEStreams calls Stop when another
 * screen is shown; both may come twice. Start opens the camera and a 100 ms timer puts each new
 * frame on the panel; Stop ends the timer, clears the picture and frees the camera for another
 * panel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVideoCE : Panel
    {
        [DllImport("videocam")]
        private static extern int CameraOpen();
        [DllImport("videocam")]
        private static extern void CameraClose();
        [DllImport("videocam")]
        private static extern int CameraGrab(IntPtr buf, int width, int height);

        private WhiteBoard WB = WhiteBoard.GetInstance();
        private Timer FrameTimer = new Timer();
        private bool isOpen;
        public string name = "";

        public CVideoCE()
        {
            BackgroundImageLayout = ImageLayout.None;
            FrameTimer.Interval = 100;
            FrameTimer.Tick += new EventHandler(FrameTimer_Tick);
        }

        public void Start()
        {
            try
            {
                if (!isOpen)
                    isOpen = CameraOpen() >= 0;
                FrameTimer.Enabled = isOpen;
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("CVideoCE.Start " + name, e.Message);
            }
        }

        public void Stop()
        {
            try
            {
                FrameTimer.Enabled = false;
                if (isOpen)
                    CameraClose();
                isOpen = false;
                if (BackgroundImage != null)
                    BackgroundImage.Dispose();
                BackgroundImage = null;
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("CVideoCE.Stop " + name, e.Message);
            }
        }

        private void FrameTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (Width <= 0 || Height <= 0)
                    return;
                Bitmap frame = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
                BitmapData data = frame.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                int nr = CameraGrab(data.Scan0, Width, Height);
                frame.UnlockBits(data);
                if (nr < 0)
                {
                    frame.Dispose();
                    return;
                }
                Image old = BackgroundImage;
                BackgroundImage = frame;
                if (old != null)
                    old.Dispose();
            }
            catch (Exception ex)
            {
                FrameTimer.Enabled = false;
                WB.NotifyAboutError("CVideoCE.FrameTimer_Tick " + name, ex.Message);
            }
        }
    }
}
