/*
 * Draws a bar whose length follows one byte of input data. The constructor subscribes to the
 * shared communication object's InDataChanged and Online events. Each event reads the byte at
 * IndataID and IndataPort from WhiteBoard and resizes the panel between zero and MaxHeight or
 * MaxWidth, with BitMin and BitMax as the empty and full levels. The bar image is a stretched
 * PictureBox child set up through Img, so Img, MaxWidth, MaxHeight, startTOP, startLEFT and
 * IncreasDirection must be set before the first update. Swapping BitMin and BitMax makes the bar
 * fill as the signal falls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO; 

namespace JalnoNia
{
    public class CBarGraph:Panel
    {
        private string cName;
        private PictureBox Bild1;
        /// <summary>
        /// Holds a second reference to the loaded bitmap; it is never added to the panel's
        /// controls.
        /// </summary>
        private PictureBox Orginal;
        private string cImg;

        /// <summary>
        /// Message ID and port passed to WB.getInData to pick the byte the bar follows.
        /// </summary>
        public byte IndataID;
        public byte IndataPort;
        /// <summary>
        /// Signal levels for an empty bar (BitMin) and a full bar (BitMax); when BitMin is greater
        /// than BitMax the scale runs the other way.
        /// </summary>
        public byte BitMax;
        public byte BitMin;
        public int MaxHeight;
        public int MaxWidth;
        public bool Horisontal;
        /// <summary>
        /// Panel position of a full bar; bars that grow up or left are moved from here so that
        /// their far edge stays fixed.
        /// </summary>
        public int startTOP;
        public int startLEFT;
        public IncreasDirection_t IncreasDirection;
        private string AppPath;
        private WhiteBoard WB;

        public CBarGraph()
	    {
            try
            {
                WB = WhiteBoard.GetInstance();
               
                // Subscribing in the constructor means the bar reacts to communication events as
                // soon as it exists, even before its image and limits are set.
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);

                AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                this.BackColor = System.Drawing.Color.Aqua;
                // With BitMin equal to BitMax, every branch in WB_InChanged ends in a full or an
                // empty bar without dividing.
                IndataID = 0;
                IndataPort = 0;
                BitMax = 0;
                BitMin = 0;

            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Bargraph.Bargraph", e.Message);
            }
        }

        private void COM_Online(object sender, System.EventArgs e)
        {
            // WB_InChanged does not read its array argument, so the 25 true flags only satisfy the
            // signature; the call makes the bar redraw from current data when the link comes
            // online.
            bool[] nyIndataID = new bool[25];
            for (byte k = 0; k < 25; k++)
            {
                nyIndataID[k] = true;
            }
            WB_InChanged(nyIndataID);
        }

	    /// <summary>
	    /// Metod som ar = name property
	    /// Anvands for att returnera namnet pa denna
	    /// </summary>
	    public string BarGraphName
	    {
	      get { return cName; }
	      set { cName = value; }
	    }


	    /// <summary>
		/// Bildnamn att anvandas vid konstruktorn
		/// Skicka med bilden som ska visas
		/// </summary>
		public string Img
		{
		  get { return cImg; }
		  set 
		  {
              try
              {

                  // The image must be in the application's directory, joined to AppPath with a
                  // backslash. If the file is missing, a message box is shown and cImg keeps its
                  // previous value.
                  if (WB.FileExists(AppPath + "\\" + value))
                  {
                      cImg = value;
                      Bild1 = new PictureBox();
                      Bild1.Image = Helpers.LoadBitmap(AppPath + "\\" + value);
                      Bild1.Parent = this;
                      this.Controls.Add(Bild1);
                      // Bild1 is sized to the full bar, MaxWidth by MaxHeight, so both must be set
                      // before Img; the panel is then shrunk over the image so that only part of
                      // it shows.
                      Bild1.Size = new Size(MaxWidth, MaxHeight);
                      Bild1.SizeMode = PictureBoxSizeMode.StretchImage;
                      Orginal = new PictureBox();
                      Orginal.Image = Bild1.Image;

                  }
                  else
                  {
                      MessageBox.Show("Can not find image: " + value);
                  }
              }
              catch (Exception e)
              {
                  WB.NotifyAboutError("BarGraphName.Img", e.Message);
              }
	      }   
		}

        /// <summary>
        /// Fraction of the full bar, 0 to 1, shared by all branches of WB_InChanged.
        /// </summary>
        float p; 

        /// <summary>
        /// Resizes the bar for the current input byte. Each direction has an ascending case (BitMin
        /// below BitMax) and a reversed case, and each clamps to empty or full outside the range
        /// before computing a fraction. Bild1 must already exist, so Img has to be set first;
        /// otherwise the access throws and the catch reports it.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                WB.updateWatchdog();


                byte SignalInData = WB.getInData(IndataID, IndataPort);

                switch (IncreasDirection)
                {
                    case IncreasDirection_t.DIR_UP:
                                if (BitMin < BitMax)
                                {
                                    Bild1.Anchor = AnchorStyles.Bottom;
                                    if (SignalInData >= BitMax)
                                    {
                                        this.Top = startTOP;
                                        this.Height = MaxHeight;
                                    }
                                    else
                                    {
                                        if (SignalInData <= BitMin)
                                        {
                                            this.Height = 0;
                                        }
                                        else
                                        {
                                            // Example: BitMin 0, BitMax 200, signal 50 and
                                            // MaxHeight 100 give p 0.25, Height 25, Top startTOP +
                                            // 75 and Bild1.Top -75.
                                            p = (float)(SignalInData - BitMin) / (float)(BitMax - BitMin);
                                            // Convert.ToInt16 rounds to the nearest whole pixel,
                                            // with halfway values going to the even number.
                                            this.Height = (int)Convert.ToInt16(MaxHeight * (p));
                                            // The panel shrinks from the top, so Top moves down by
                                            // the lost height and the bottom stays at startTOP +
                                            // MaxHeight. Bild1 moves up by the same amount so that
                                            // the bottom part of the image stays visible.
                                            this.Top = startTOP + (MaxHeight - this.Height);
                                            Bild1.Top = this.Height - MaxHeight;
                                            Bild1.Left = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Bottom;
                                    // Reversed scale: the bar is empty at or above BitMin and full
                                    // at or below BitMax.
                                    if (SignalInData >= BitMin)
                                    {
                                        this.Height = 0;
                                    }
                                    else
                                    {
                                        if (SignalInData <= BitMax)
                                        {
                                            this.Top = startTOP;
                                            this.Height = MaxHeight;
                                        }
                                        else
                                        {
                                            // Reversed fraction: BitMin 200, BitMax 0 and signal
                                            // 50 give p = 1 - 50/200 = 0.75, so the bar grows as
                                            // the signal falls.
                                            p = 1.0f - (float)(SignalInData - BitMax) / (float)(BitMin - BitMax);
                                            this.Height = (int)Convert.ToInt16(MaxHeight * (p));
                                            this.Top = startTOP + (MaxHeight - this.Height);
                                            Bild1.Top = this.Height - MaxHeight;
                                            Bild1.Left = 0;
                                        }
                                    }
                                }
                                break;


                    case IncreasDirection_t.DIR_DOWN:
                                if (BitMin < BitMax)
                                {
                                    // Growing downward keeps the top edge fixed, so only Height
                                    // changes and Top is left where it is.
                                    Bild1.Anchor = AnchorStyles.Top;
                                    // A full bar here needs a signal above BitMax; a signal equal
                                    // to BitMax takes the fraction branch, where p is exactly 1
                                    // and gives the same height.
                                    if (SignalInData > BitMax)
                                    {
                                        this.Height = MaxHeight;
                                    }
                                    else
                                    {
                                        if (SignalInData <= BitMin)
                                        {
                                            this.Height = 0;
                                        }
                                        else
                                        {
                                            p = (float)(SignalInData - BitMin) / (float)(BitMax - BitMin);
                                            this.Height = (int)Convert.ToInt16(MaxHeight * (p));
                                            Bild1.Left = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Top;
                                    if (SignalInData <= BitMax)
                                    {
                                        this.Height = MaxHeight;
                                    }
                                    else
                                    {
                                        if (SignalInData >= BitMin)
                                        {
                                            this.Height = 0;
                                        }
                                        else
                                        {
                                            p = 1.0f - (float)(SignalInData - BitMax) / (float)(BitMin - BitMax);
                                            this.Height = (int)Convert.ToInt16(MaxHeight * (p));
                                            Bild1.Left = 0;
                                        }
                                    }
                                }
                                break;

                    case IncreasDirection_t.DIR_LEFT:
                                if (BitMin < BitMax)
                                {
                                    // The bar grows to the left, so Left moves by the lost width
                                    // to keep the right edge at startLEFT + MaxWidth; unlike the
                                    // upward case, Bild1 is not shifted.
                                    Bild1.Anchor = AnchorStyles.Right;
                                    if (SignalInData > BitMax)
                                    {
                                        this.Left = startLEFT;
                                        this.Width = MaxWidth;
                                    }
                                    else
                                    {
                                        if (SignalInData <= BitMin)
                                        {
                                            this.Width = 0;
                                        }
                                        else
                                        {
                                            // With BitMin below BitMax this equals (signal -
                                            // BitMin) / (BitMax - BitMin). For example, BitMin 0,
                                            // BitMax 100, signal 40 and MaxWidth 150 give p 0.4,
                                            // Width 60 and Left startLEFT + 90.
                                            p = 1.0f - (float)(SignalInData - BitMax) / (float)(BitMin - BitMax);
                                            this.Width = (int)Convert.ToInt16(MaxWidth * (p));
                                            this.Left = startLEFT + (MaxWidth - this.Width);
                                        }
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Right;
                                    // Reversed scale: the bar is full below BitMax and empty at or
                                    // above BitMin; a signal equal to BitMax reaches the fraction
                                    // branch with p = 1.
                                    if (SignalInData < BitMax)
                                    {
                                        this.Left = startLEFT;
                                        this.Width = MaxWidth;
                                    }
                                    else
                                    {
                                        if (SignalInData >= BitMin)
                                        {
                                            this.Width = 0;
                                        }
                                        else
                                        {
                                            p = 1.0f - (float)(SignalInData - BitMax) / (float)(BitMin - BitMax);
                                            this.Width = (int)Convert.ToInt16(MaxWidth * (p));
                                            this.Left = startLEFT + (MaxWidth - this.Width);
                                        }
                                    }
                                }
                                break;

                    case IncreasDirection_t.DIR_RIGHT:
                                if (BitMin < BitMax)
                                {
                                    // Growing to the right keeps the left edge fixed, so only
                                    // Width changes.
                                    Bild1.Anchor = AnchorStyles.Left;
                                    if (SignalInData >= BitMax)
                                    {
                                        this.Width = MaxWidth;
                                    }
                                    else
                                    {
                                        if (SignalInData <= BitMin)
                                        {
                                            this.Width = 0;
                                        }
                                        else
                                        {
                                            p = (float)(SignalInData - BitMin) / (float)(BitMax - BitMin);
                                            this.Width = (int)Convert.ToInt16(MaxWidth * (p));
                                        }
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Left;
                                    if (SignalInData <= BitMax)
                                    {
                                        this.Width = MaxWidth;
                                    }
                                    else
                                    {
                                        if (SignalInData >= BitMin)
                                        {
                                            this.Width = 0;
                                        }
                                        else
                                        {
                                            p = 1.0f - (float)(SignalInData - BitMax) / (float)(BitMin - BitMax);
                                            this.Width = (int)Convert.ToInt16(MaxWidth * (p));
                                        }
                                    }
                                }
                                break;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("BarGraphName.Img", ex.Message);
            }
        }

    }

}
