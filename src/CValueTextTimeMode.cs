/*
 * Two clock times in minutes of the day, the night start BitValue1 (row 1: Text1, HH:MM, Text3)
 * and the day start BitValue2 (row 2: Text4, HH:MM, Text6), each stepped by Step minutes with its
 * own decrease and increase image, repeating faster while held as CValueTextImg does. NightMode
 * and output NedtrycktID/NedtrycktPort (1 night, 0 day) follow the loader's rule: night when the
 * time is at or after BitValue1 or before BitValue2. They are worked out again after each change,
 * every 10 s and when the link comes online.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextTimeMode : Panel
    {
        public bool Locked;
        public byte NedtrycktID, NedtrycktPort;
        public int Step = 1;
        public bool NightMode;
        private int[] cBitValue = new int[2];
        private string[] cImageStr = { "", "", "", "" };
        private Label[,] cText = new Label[2, 3];
        private PictureBox[] cDec = new PictureBox[2], cInc = new PictureBox[2];
        private Timer ClickTimer = new Timer(), ChangeStepTimer = new Timer(), ModeTimer = new Timer();
        private int pushedRow, pushedDir;
        private WhiteBoard WB;

        public CValueTextTimeMode()
        {
            WB = WhiteBoard.GetInstance();
            try
            {
                for (int r = 0; r < 2; r++)
                {
                    for (int i = 0; i < 3; i++)
                        Controls.Add(cText[r, i] = new Label());
                    cText[r, 0].TextAlign = ContentAlignment.TopLeft;
                    cText[r, 1].TextAlign = ContentAlignment.TopCenter;
                    cText[r, 2].TextAlign = ContentAlignment.TopRight;
                    int row = r;
                    Controls.Add(cDec[r] = new PictureBox());
                    Controls.Add(cInc[r] = new PictureBox());
                    cDec[r].SizeMode = cInc[r].SizeMode = PictureBoxSizeMode.CenterImage;
                    cDec[r].MouseDown += delegate { MouseDownFunction(row, -1); };
                    cInc[r].MouseDown += delegate { MouseDownFunction(row, 1); };
                    cDec[r].MouseUp += delegate { MouseUpFunction(); };
                    cInc[r].MouseUp += delegate { MouseUpFunction(); };
                }
                ClickTimer.Tick += delegate { Change(); };
                ChangeStepTimer.Interval = 1500;
                ChangeStepTimer.Tick += delegate { ClickTimer.Interval = 40; ChangeStepTimer.Enabled = false; };
                ModeTimer.Interval = 10000;
                ModeTimer.Tick += delegate { UpdateMode(); };
                ModeTimer.Enabled = true;
                WB.COM.Online += delegate { UpdateMode(); };
                Resize += new EventHandler(ValueText_Resize);
                ValueText_Resize(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("VTTimeMode.ValueTextTimeMode", e.Message);
            }
        }

        public string Text1 { get { return cText[0, 0].Text; } set { cText[0, 0].Text = value; } }
        public string Text3 { get { return cText[0, 2].Text; } set { cText[0, 2].Text = value; } }
        public string Text4 { get { return cText[1, 0].Text; } set { cText[1, 0].Text = value; } }
        public string Text6 { get { return cText[1, 2].Text; } set { cText[1, 2].Text = value; } }

        /// <summary>Night start, minutes of the day; setting it shows it and updates the night output.</summary>
        public int BitValue1 { get { return cBitValue[0]; } set { setBitValue(0, value); } }
        /// <summary>Day start, minutes of the day.</summary>
        public int BitValue2 { get { return cBitValue[1]; } set { setBitValue(1, value); } }
        /// <summary>The start values from the project file.</summary>
        public int Value1 { get { return BitValue1; } set { BitValue1 = value; } }
        public int Value2 { get { return BitValue2; } set { BitValue2 = value; } }

        public string LeftImageStr1 { get { return cImageStr[0]; } set { setImage(0, cDec[0], value); } }
        public string RightImageStr1 { get { return cImageStr[1]; } set { setImage(1, cInc[0], value); } }
        public string LeftImageStr2 { get { return cImageStr[2]; } set { setImage(2, cDec[1], value); } }
        public string RightImageStr2 { get { return cImageStr[3]; } set { setImage(3, cInc[1], value); } }

        /// <summary>The labels take the panel's font and colours.</summary>
        public Font FontSettings { get { return Font; } set { Font = value; } }

        private void setBitValue(int row, int value)
        {
            try
            {
                cBitValue[row] = (value % 1440 + 1440) % 1440;
                cText[row, 1].Text = (cBitValue[row] / 60).ToString("00") + ":" + (cBitValue[row] % 60).ToString("00");
                UpdateMode();
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("VTTimeMode.BitValue", e.Message);
            }
        }

        private void setImage(int i, PictureBox box, string value)
        {
            try
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                if (WB.FileExists(dir + @"\" + value))
                {
                    cImageStr[i] = value;
                    box.Image = Helpers.LoadBitmap(dir + @"\" + value);
                    ValueText_Resize(this, EventArgs.Empty);
                }
                else
                {
                    MessageBox.Show("Can not find the image: " + value);
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("VTTimeMode.ImageStr", e.Message);
            }
        }

        /// <summary>Works out NightMode from the clock and sends it to NedtrycktID/NedtrycktPort.</summary>
        private void UpdateMode()
        {
            int TimeMin = (int)DateTime.Now.TimeOfDay.TotalMinutes;
            NightMode = TimeMin >= BitValue1 || TimeMin < BitValue2;
            WB.SetDataToSend(NedtrycktID, NedtrycktPort, (byte)(NightMode ? 1 : 0));
        }

        private void ValueText_Resize(object sender, EventArgs e)
        {
            int h = Height / 2;
            for (int r = 0; r < 2; r++)
            {
                int wl = cDec[r].Image != null ? cDec[r].Image.Width : 30;
                int wr = cInc[r].Image != null ? cInc[r].Image.Width : 30;
                int c = Width - wl - wr;
                cDec[r].SetBounds(0, r * h, wl, h);
                cInc[r].SetBounds(Width - wr, r * h, wr, h);
                cText[r, 0].SetBounds(wl, r * h, c / 2, h);
                cText[r, 1].SetBounds(wl + c / 2, r * h, c / 4, h);
                cText[r, 2].SetBounds(wl + c * 3 / 4, r * h, c - c * 3 / 4, h);
            }
        }

        /// <summary>A press on a row's image (dir -1 decrease, 1 increase): one step now, then repeats while held.</summary>
        public void MouseDownFunction(int row, int dir)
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
                pushedRow = row;
                pushedDir = dir;
                Change();
                ClickTimer.Interval = 200;
                ClickTimer.Enabled = true;
                ChangeStepTimer.Enabled = true;
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("VTTimeMode.MouseDownFunction", e.Message);
            }
        }

        public void MouseUpFunction()
        {
            WB.updateWatchdog();
            ClickTimer.Enabled = false;
            ChangeStepTimer.Enabled = false;
        }

        private void Change()
        {
            setBitValue(pushedRow, cBitValue[pushedRow] + pushedDir * Step);
        }

        /// <summary>Lets go of a held ± when another screen is shown.</summary>
        public void releaseAllControlOnLeave()
        {
            MouseUpFunction();
        }
    }
}
