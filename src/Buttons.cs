/*
 * A picture-box button that reacts to touches and to input-data updates, all through the shared
 * WhiteBoard instance. A press goes through MouseDownFunction: it sends NedtrycktID/Port/Value for
 * click and feedback types, swaps in a framed copy of the current bitmap, plays a sound, and runs
 * the action for its type. MouseUpFunction then sends 0 and restores the unframed bitmap. For
 * feedback and LED buttons, WB_InChanged runs the Villkor rows through ShouldItTrigger and
 * EvaluateRow and switches between Bild1 and Bild2, either at once or after TriggFilterTimer.
 * EvaluateNotificationSound and NotificationTimer then play or repeat an alert. Which bitmap
 * object Image refers to is the shared state: every path compares references to tell pressed,
 * triggered and grouped on/off apart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;


namespace JalnoNia
{
    /// <summary>
    /// Each instance subscribes to WB.COM events in its constructor, and the ButtonType setter then
    /// decides whether the input subscription is kept.
    /// </summary>
    public class Buttons : PictureBox
    {
        private string cName;
        private BtnType cButtonType;
        private bool cLocked;
        private GroupType cGroup;
        private string cImg;
        private string cImg2;
        private Label cKnappText;
        private bool cVisaText;
        private string cSoundFile;
        private string cNotificationSound = "";
        private bool cLoopNotification;
        private int cLoopNotificationInterval;
        private int cLink;
        /// <summary>
        /// cNedtrycktID, cNedtrycktPort and cNedtrycktValue are sent on press by click and feedback
        /// types; release sends 0 to the same ID and port.
        /// </summary>
        private byte cNedtrycktID;
        private byte cNedtrycktPort;
        private byte cNedtrycktValue;
        private byte cIndataID;
        private byte cIndataPort;
        private ETriggVal cTriggVal;
        private byte cTriggValue;
        /// <summary>
        /// Records that the conditions already held, so the notification sound plays once on the
        /// rising edge and not on every input update.
        /// </summary>
        private bool isTriggered;
        private int cExitTimerInterval;
        private bool cIndataVisaVidAktiv;
        private bool cVisaRam;
        private string cPDFPath;

        /// <summary>
        /// Bild1 is the normal bitmap and Bild2 the triggered or grouped "on" bitmap; the _Marked
        /// copies carry a drawn frame and stand for the pressed state.
        /// </summary>
        private Bitmap Bild1;
        private Bitmap Bild2;
        private Bitmap Bild1_Marked;
        private Bitmap Bild2_Marked;
        /// <summary>
        /// One-shot delay for B_EXIT: started on press and stopped on release, so with an interval
        /// set the button must be held that long before the base panel comes forward.
        /// </summary>
        private System.Windows.Forms.Timer ExitTimer; 
        /// <summary>
        /// Repeats the notification sound every LoopNotificationInterval seconds while the
        /// conditions hold and LoopNotification is set.
        /// </summary>
        private System.Windows.Forms.Timer NotificationTimer;
        private string AppPath;
        /// <summary>
        /// True between press and release; input-driven image swaps read it so a held button keeps
        /// the framed variant of the new bitmap.
        /// </summary>
        private bool knapp_nedtryckt;     

        /// <summary>
        /// Fallback press sound, played when cSoundFile does not exist in the application
        /// directory.
        /// </summary>
        private const string FILE_NAME = @"\Windows\hwandsw.wav";
        private WhiteBoard WB;
        
        private Sound Snd;
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetCursorPos(int X, int Y);

        /// <summary>
        /// Frame colour and thickness are read only when Img or Img2 is assigned, so set them
        /// first; later changes do not redraw the existing _Marked bitmaps.
        /// </summary>
        private Color cFärgPåRam = Color.Blue;
        private int cTjocklekPåRam = 8;

        /// <summary>
        /// Rows are evaluated in list order by ShouldItTrigger, so the position of E_ELLER rows
        /// decides how rows are grouped.
        /// </summary>
        private List<TVillkor> cVillkor = new List<TVillkor>(); // Nya villkor av TV typ

        /// <summary>
        /// Delay in milliseconds that a trigger must last before Bild2 is shown; 0 applies the
        /// change at once.
        /// </summary>
        private int cTriggFilterTidMS;
        private System.Windows.Forms.Timer TriggFilterTimer = new System.Windows.Forms.Timer();

        public Buttons()
        {
            try
            {

                // Every button shares this one instance for communication, page lookup and error
                // reporting.
                WB = WhiteBoard.GetInstance();
                Locked = false;
                AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                // The ButtonType setter first removes this handler and re-adds it only for
                // B_FEEDBACK and B_LED, so after the type is set exactly those types keep one
                // subscription and the rest have none.
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);
                this.cKnappText = new System.Windows.Forms.Label();
                this.cKnappText.BackColor = System.Drawing.Color.Transparent;
                this.cKnappText.Text = "";
                
                // The label geometry is taken from the control's size at construction time, and the
                // anchors keep its 5-pixel margins when the button is sized; a touch on the caption
                // is a touch on the button.
                this.cKnappText.Width = this.Width - 10;
                this.cKnappText.Height = this.Height - 10;
                this.cKnappText.Top = this.Top + 5;
                this.cKnappText.Left = this.Left + 5;
                this.cKnappText.TextAlign = ContentAlignment.TopCenter;
                this.cKnappText.BringToFront();
                this.cKnappText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.cKnappText.MouseDown += delegate { MouseDownFunction(1); };
                this.cKnappText.MouseUp += delegate { MouseUpFunction(); };
                this.Controls.Add(this.cKnappText);
                this.cVisaText = true;

                // Stretches every bitmap, framed copies included, to the control's bounds.
                SizeMode = PictureBoxSizeMode.StretchImage;
                cName = "";
                cImg2 = "";
                // MouseDownFunction only opens a window when Link is greater than 0, so a new
                // B_LINK button does nothing until Link is set.
                cLink = -1;
                Enabled = true;
                cNedtrycktID = 0;
                cNedtrycktPort = 0;
                cNedtrycktValue = 0;
                cTriggVal = ETriggVal.GREATER_THEN;
                cIndataID = 0;
                cIndataPort = 0;
                cIndataVisaVidAktiv = true;
                cVisaRam = true;
                
                knapp_nedtryckt = false;
                Snd = new Sound();
                // Both timers default to 2000 ms until ExitTimerInterval or
                // LoopNotificationInterval supplies a positive value.
                ExitTimer = new System.Windows.Forms.Timer();
                ExitTimer.Interval = 2000;                
                ExitTimer.Tick += new EventHandler(ExitTimer_Tick);
                NotificationTimer = new System.Windows.Forms.Timer();
                NotificationTimer.Interval = 2000;
                NotificationTimer.Tick += new EventHandler(NotificationTimer_Tick);
                TriggFilterTimer.Tick += new EventHandler(TriggFilterTimer_Tick);
                
            }
            catch (Exception Ex)
            {
                // WB can still be null here if the exception came from GetInstance itself.
                if (WB != null)
                {
                    WB.NotifyAboutError("Button.Button", Ex.Message);
                }
            }

        }

        /// <summary>
        /// When communication comes online, this forces a full re-evaluation of images and sound
        /// against the current input values. WB_InChanged ignores the array and reads WB.getInData
        /// instead; the 25 entries match the ID range 1–25 that EvaluateRow accepts.
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            bool[] nyIndataID = new bool[25];
            for (byte i = 0; i < 25; i++)
            {
                nyIndataID[i] = true;
            }
            WB_InChanged(nyIndataID);
           
        }

       

        void NotificationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabling and then re-enabling restarts the interval, so the next repeat is
                // counted from the moment Play returns.
                NotificationTimer.Enabled = false;
                if (NotificationSound != "")
                {
                    Snd.Play(AppPath + "\\" + NotificationSound);
                }
                NotificationTimer.Enabled = true;
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("Buttons.NotificationTimer_Tick", Ex.Message);
            }
        }

        #region Properties

        public bool Locked
        {
            get { return cLocked; }
            set { cLocked = value; }
        }
        public string BtnName
        {
            get { return cName; }
            set { cName = value; }
        }
        /// <summary>
        /// If the file is missing, a message box is shown and cImg and the current bitmaps stay
        /// unchanged. Otherwise Bild1 is displayed at once, and its framed copy is drawn using the
        /// frame colour and thickness set at that moment.
        /// </summary>
        public string Img
        {
            get { return cImg; }
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cImg = value;
                        Bild1 = Helpers.LoadBitmap(AppPath + "\\" + value);
                        this.Image = Bild1;
                        Bild1_Marked = (Bitmap)Bild1.Clone();
                        Pen myPen = new Pen(cFärgPåRam, cTjocklekPåRam);
                        Graphics tegn = Graphics.FromImage(Bild1_Marked);
                        tegn.DrawRectangle(myPen, 0, 0, Bild1_Marked.Width, Bild1_Marked.Height);
                        tegn.Dispose();
                        myPen.Dispose();
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }

                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Button.Img", Ex.Message);
                }
            }

        }
        /// <summary>
        /// Unlike Img, this does not change the displayed image; Bild2 appears only once the
        /// conditions trigger or a grouped button latches on.
        /// </summary>
        public string Img2
        {
            get { return cImg2; }
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cImg2 = value;
                        Bild2 = Helpers.LoadBitmap(AppPath + "\\" + value);
                        Bild2_Marked = (Bitmap)Bild2.Clone();
                        Pen myPen = new Pen(cFärgPåRam, cTjocklekPåRam);
                        Graphics tegn = Graphics.FromImage(Bild2_Marked);
                        tegn.DrawRectangle(myPen, 0, 0, Bild2_Marked.Width, Bild2_Marked.Height);
                        tegn.Dispose();
                        myPen.Dispose();
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Buttons.Img2", Ex.Message);
                }
            }
        }
        public string KnappText
        {
            get { return this.cKnappText.Text; }
            set { this.cKnappText.Text = value; }
        }
        /// <summary>
        /// setAktivaUt gets true only for B_CLICK and B_FEEDBACK, the types that send data on
        /// press. It is keyed by NedtrycktID, which is why the NedtrycktID setter runs this setter
        /// again.
        /// </summary>
        public BtnType ButtonType
        {
            get { return cButtonType; }
            set
            {
                try
                {
                    cButtonType = value;
                    // Removing before adding keeps the subscription count at one no matter how
                    // often the type is reassigned; removing a handler that is not attached has no
                    // effect.
                    WB.COM.InDataChanged -= new EventInDataChanged(WB_InChanged);
                    switch (cButtonType)
                    {
                        case BtnType.B_ANALYSE:
                            WB.setAktivaUt(NedtrycktID, false); break;
                        case BtnType.B_CLICK:
                            WB.setAktivaUt(NedtrycktID, true); break;
                        case BtnType.B_EXIT:
                            WB.setAktivaUt(NedtrycktID, false); break;
                        case BtnType.B_FEEDBACK:
                            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                            WB.setAktivaUt(NedtrycktID, true);
                            break;
                        case BtnType.B_LED:
                            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                            WB.setAktivaUt(NedtrycktID, false);
                            break;
                        case BtnType.B_LINK:
                            WB.setAktivaUt(NedtrycktID, false); break;
                        case BtnType.B_PDF:
                            WB.setAktivaUt(NedtrycktID, false); break;
                        case BtnType.B_SETTINGS:
                            WB.setAktivaUt(NedtrycktID, false); break;
                    }
                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Buttons.ButtonType", Ex.Message);
                }
            }
        }
        public GroupType Group
        {
            get { return cGroup; }
            set
            {
                try
                {
                    cGroup = value;
                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Buttons.Group", Ex.Message);
                }
            }
        }
        public bool VisaText
        {
            get { return cVisaText; }
            set { cVisaText = value; cKnappText.Visible = value; }
        }

        /// <summary>The project file's Text goes to the caption.</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            KnappText = Text;
        }

        public int Link
        {
            get { return cLink; }
            set { cLink = value; }
        }
        
        public string PDFPath
        {
            get { return cPDFPath; }
            set { cPDFPath = value; }
        }
        /// <summary>
        /// A path that does not exist under the application directory is stored as "", and
        /// MouseDownFunction then falls back to FILE_NAME.
        /// </summary>
        public string SoundFile
        {
            get { return cSoundFile; }
            
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cSoundFile = value;
                    }
                    else
                    {
                        cSoundFile = "";
                    }

                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Buttons.SoundFile", Ex.Message);
                }
            }
        }
        /// <summary>
        /// A missing file is stored as "", which turns off every notification path because they all
        /// check for a non-empty value.
        /// </summary>
        public string NotificationSound
        {
            get { return cNotificationSound; }
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cNotificationSound = value;
                    }
                    else
                    {
                        cNotificationSound = "";
                    }

                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Buttons.NotificationSound", Ex.Message);
                }
            }
        }

        public bool LoopNotification
        {
            get { return cLoopNotification; }
            set
            {
                // Re-evaluating at once means switching looping on or off takes effect while the
                // conditions already hold.
                cLoopNotification = value;
                EvaluateNotificationSound();
            }
        }

        /// <summary>
        /// The value is in seconds: 3 becomes a 3000 ms timer interval. Zero or negative values are
        /// ignored and the previous interval is kept.
        /// </summary>
        public int LoopNotificationInterval
        {
            get { return cLoopNotificationInterval; }
            set
            {
                try
                {
                    if (value > 0)
                    {
                        cLoopNotificationInterval = value;
                        NotificationTimer.Interval = value * 1000;
                    }
                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Buttons.LoopNotificationInterval", Ex.Message);
                }
            }
        }

        public int tjocklekPåRam
        {
            get { return cTjocklekPåRam; }
            set
            {
                try
                {
                    cTjocklekPåRam = value;
                }
                catch (Exception Ex)
                {
                    WB.NotifyAboutError("Buttons.cTjocklekPåRam", Ex.Message);
                }
            }
        }
        public Color FärgPåRam
        {
            get { return cFärgPåRam; }
            set
            {
                cFärgPåRam = value;                
            }
        }

        public byte NedtrycktID
        {
            get { return cNedtrycktID; }
            set
            {

                // Running the ButtonType setter again registers the new NedtrycktID with
                // setAktivaUt, so ID and type can be set in either order.
                cNedtrycktID = value;
                ButtonType = cButtonType;
            }
        }
        public byte NedtrycktPort
        {
            get { return cNedtrycktPort; }
            set { cNedtrycktPort = value; }
        }
        public byte NedtrycktValue
        {
            get { return cNedtrycktValue; }
            set { cNedtrycktValue = value; }
        }
        public byte IndataID
        {
            get { return cIndataID; }
            set { cIndataID = value; }
        }
        public byte IndataPort
        {
            get { return cIndataPort; }
            set { cIndataPort = value; }
        }
        public ETriggVal TriggVal
        {
            get { return cTriggVal; }
            set { cTriggVal = value; }
        }
        public byte TriggValue
        {
            get { return cTriggValue; }
            set { cTriggValue = value; }
        }

        public bool IndataVisaVidAktiv
        {
            get { return cIndataVisaVidAktiv; }
            set { cIndataVisaVidAktiv = value; }
        }

        public bool VisaRam
        {
            get { return cVisaRam; }
            set { cVisaRam = value; }
        }

        /// <summary>
        /// The value is in milliseconds and is stored even when it is 0 or less; MouseDownFunction
        /// then brings the base panel forward at once instead of starting ExitTimer.
        /// </summary>
        public int ExitTimerInterval
        {
            get { return cExitTimerInterval; }
            set 
            { 
                cExitTimerInterval = value;
                if (cExitTimerInterval > 0)
                {
                    ExitTimer.Interval = cExitTimerInterval;
                }
            }
        }
        public List<TVillkor> Villkor
        {
            get { return cVillkor; }
            set { cVillkor = value; }
        }

        
        /// <summary>
        /// The value is in milliseconds. A value above 0 also moves notification handling out of
        /// EvaluateNotificationSound and into TriggFilterTimer_Tick.
        /// </summary>
        public int TriggFilterTidMS 
        { 
            get{ return cTriggFilterTidMS; }
            set
            {
                cTriggFilterTidMS = value;
                if (cTriggFilterTidMS > 0)
                {
                    TriggFilterTimer.Interval = cTriggFilterTidMS;
                }
            }
        }
        #endregion

        #region Methods

       private void WB_InChanged(bool[] nyIndataID)
       {
           try
           {
               StopWatch SW = new StopWatch("Button");
               SW.Start();
               // && binds tighter than ||, so the test reads (B_FEEDBACK and NO_GROUP) or B_LED.
               // Grouped feedback buttons change image only through presses, never through input
               // data.
               if (ButtonType == BtnType.B_FEEDBACK && Group == GroupType.NO_GROUP || ButtonType == BtnType.B_LED)
               {
                   // With no rows, the else branch runs and Bild1 is shown.
                   if (Villkor.Count > 0 && ShouldItTrigger())
                   {
                       if (TriggFilterTidMS > 0)
                       {
                           // The image change is deferred to TriggFilterTimer_Tick, which checks
                           // the conditions again once the filter time has passed.
                           TriggFilterTimer.Enabled = true;
                       }
                       else if (Bild2 != null)
                       {
                           if (Image != Bild2)
                           {
                               // A button held down while the input changes gets the framed copy
                               // of the new bitmap, so MouseUpFunction can still find and clear
                               // it.
                               if (knapp_nedtryckt)
                               {
                                   Image = Bild2_Marked;
                               }
                               else
                               {
                                   Image = Bild2;
                               }
                               this.Refresh();
                           }
                           Show();

                       }
                       else if (Bild2 == null)
                       {
                           // A triggered button with no Bild2 is hidden rather than left showing
                           // Bild1.
                           Hide();
                       }
                   }
                   else
                   {
                       // Stopping the filter timer here discards a trigger that ended before the
                       // filter time ran out, so short spikes never change the image.
                       TriggFilterTimer.Enabled = false;
                       if (Bild1 != null)
                       {
                           if (Image != Bild1)
                           {
                               if (knapp_nedtryckt)
                               {
                                   Image = Bild1_Marked;
                               }
                               else
                               {
                                   Image = Bild1;
                               }
                               
                               this.Refresh();
                               // isTriggered and the repeat timer are reset only when the image
                               // actually switches back to Bild1; EvaluateNotificationSound below
                               // also resets them when no filter is set.
                               isTriggered = false;
                               NotificationTimer.Enabled = false;
                           }
                           Show();
                       }
                       else
                           Hide();
                   }

                   EvaluateNotificationSound();
               }
               SW.Stop();
               SW = null;
           }
           catch (Exception Ex)
           {
               WB.NotifyAboutError("Buttons.WB_InChanged", Ex.Message);
           }
       }

       /// <summary>
       /// E_OCH rows are ANDed into the current group, and an E_ELLER row closes that group. If
       /// every row in it held, true is returned at once; otherwise the group state is reset for
       /// the next one. Example: rows A (E_OCH, true), B (E_OCH, false), E_ELLER, C (E_OCH, true).
       /// After A and B localOK is false, E_ELLER resets it, C keeps it true, and the end returns
       /// true because foundOne is set.
       /// </summary>
       private bool ShouldItTrigger()
       {
           if (Villkor.Count == 0)
           {
               return false;
           }
           bool localOK = true;
           bool foundOne = false;
           
           try
           {
               foreach (TVillkor row in cVillkor)
               {
                   // Row kinds other than E_OCH and E_ELLER fall through the switch and do not
                   // affect the result.
                   switch (row.Villkor)
                   {
                       case EVillkor.E_OCH:
                           if (!EvaluateRow(row))
                           {
                               localOK = false;
                           }
                           foundOne = true;
                           break;
                       case EVillkor.E_ELLER:
                           if (localOK)
                           {
                               if (foundOne)
                               {
                                   return localOK;
                               }
                           }
                           else
                           {
                               localOK = true;
                               foundOne = false;
                           }
                           break;
                   }
               }
               if (foundOne)
               {
                   return localOK;
               }

               return false;
           }
           catch (Exception Ex)
           {
               WB.NotifyAboutError("Buttons.ShouldItTrigger3", Ex.Message);
               // An evaluation error counts as not triggered, which leaves the button showing
               // Bild1.
               return false;
           }
       }

       private bool EvaluateRow(TVillkor V)
       {
           bool retVal = false;
           
           // Only IDs 1–25 and ports 1–8 are compared; a row outside these ranges never holds.
           // Example: Operand GREATER_THEN, Value 10 and an input of 12 give true; an input of 10
           // gives false.
           if (V.ID > 0 && V.ID < 26 && V.Port > 0 && V.Port < 9)
           {
               switch(V.Operand)
               {
                   case ETriggVal.EQUALS:
                        retVal = WB.getInData(V.ID, V.Port) == V.Value;
                       break;
                   case ETriggVal.GREATER_THEN:
                       retVal = WB.getInData(V.ID, V.Port) > V.Value;
                       break;
                   case ETriggVal.LESS_THEN:
                       retVal = WB.getInData(V.ID, V.Port) < V.Value;
                       break;
                   case ETriggVal.NOT_EQUAL_TO:
                       retVal = WB.getInData(V.ID, V.Port) != V.Value;
                       break;
               }

               
           }

           return retVal;
       }



       private void EvaluateNotificationSound()
       {
           try
           {
               // With a trigger filter set, this is skipped and TriggFilterTimer_Tick handles the
               // sound once the delay is over.
               if (NotificationSound != "" && TriggFilterTidMS == 0)
               {
                   if (ButtonType == BtnType.B_FEEDBACK || ButtonType == BtnType.B_LED)
                   {

                       if (ShouldItTrigger())
                       {
                           // Plays only on the transition into the triggered state; repeats come
                           // from NotificationTimer alone.
                           if (!isTriggered)
                           {
                               Snd.Play(AppPath + "\\" + NotificationSound);
                           }

                           isTriggered = true;
                           if (LoopNotification)
                           {
                               NotificationTimer.Enabled = true;
                           }
                           else
                           {
                               NotificationTimer.Enabled = false;
                           }
                       }
                       else
                       {
                           // Clearing the flag lets the next rising edge play the sound again.
                           isTriggered = false;
                           NotificationTimer.Enabled = false;
                       }
                   }
                   
               }
           }
           catch (Exception Ex)
           {
               WB.NotifyAboutError("Buttons.EvaluateNotificationSound", Ex.Message);
           }
       }

       /// <summary>
       /// Works as a one-shot: it disables itself first and then checks the conditions against the
       /// input as it stands after the delay.
       /// </summary>
       void TriggFilterTimer_Tick(object sender, EventArgs e)
       {

           TriggFilterTimer.Enabled = false;
           if (ShouldItTrigger())
           {
               if (Bild2 != null)
               {
                   if (Image != Bild2)
                   {
                       if (knapp_nedtryckt)
                       {
                           Image = Bild2_Marked;
                       }
                       else
                       {
                           Image = Bild2;
                       }
                       this.Refresh();
                   }
                   Show();

               }
               else
               {
                   Hide();
               }

               // Repeats the notification handling from EvaluateNotificationSound, because that
               // method does nothing while TriggFilterTidMS is above 0.
               if (NotificationSound != "" && (ButtonType == BtnType.B_FEEDBACK || ButtonType == BtnType.B_LED))
               {
                   if (!isTriggered)
                       Snd.Play(AppPath + "\\" + NotificationSound);
                   isTriggered = true;
                   if (LoopNotification)
                   {
                       NotificationTimer.Enabled = true;
                   }
                   else
                   {
                       NotificationTimer.Enabled = false;
                   }
               }
           }
           else
           {
               if (Bild1 != null)
               {
                   if (Image != Bild1)
                   {
                       if (knapp_nedtryckt)
                       {
                           Image = Bild1_Marked;
                       }
                       else
                       {
                           Image = Bild1;
                       }

                       this.Refresh();
                   }
                   Show();
               }
               else
               {
                   Hide();
               }
               // Unlike WB_InChanged, this resets the triggered state whenever the conditions
               // fail, whether or not the image changed.
               isTriggered = false;
               NotificationTimer.Enabled = false;
           }
       }

        /// <summary>
        /// A real touch passes touch = 1. A value of 0 marks a press made in code by another group
        /// member that is switching this button off; such a press does not scan the group again,
        /// which keeps the calls from recursing.
        /// </summary>
        public void MouseDownFunction(int touch)
        {
            try
            {
                // The watchdog is refreshed before and after the press handling, so a slow action
                // such as a dialog sits between two updates.
                WB.updateWatchdog();
                if (!Locked)
                {
                    if (ButtonType == BtnType.B_CLICK || ButtonType == BtnType.B_FEEDBACK)
                    {
                        // For B_FEEDBACK buttons, the value stays on the output until
                        // MouseUpFunction sends 0 or, for grouped buttons, until the button is
                        // switched off.
                        WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, cNedtrycktValue);
                    }
                    knapp_nedtryckt = true;

                    if (ButtonType != BtnType.B_LED)
                    {
                        if (Group == GroupType.NO_GROUP) //Alla andra knappar än aktiva
                        {
                            if (this.Image == Bild1)
                            {
                                Image = Bild1_Marked;
                            }
                            if (this.Image == Bild2)
                            {
                                Image = Bild2_Marked;
                            }
                        }
                        else                    //Aktiva knappar
                        {
                            // A grouped button that is already on (Bild2) is framed only when touch is
                            // 0. A touch on an active member therefore leaves it on, and
                            // MouseUpFunction switches it off only after a programmatic press.
                            if (this.Image == Bild1)
                            {
                                Image = Bild1_Marked;
                            }
                            else if (this.Image == Bild2 && touch == 0)
                            {
                                Image = Bild2_Marked;
                            }
                            // Only a button going from off to on (now Bild1_Marked) turns off the
                            // others in its group, which gives radio-button behaviour.
                            if (this.Image == Bild1_Marked)
                            {
                                // Scans windows 1–100 and button slots 1–32 for other members of
                                // the same group that are on or held on.
                                for (int i = 1; i < 101; i++)
                                {
                                    if (WB.P.getWindow(i) != null)
                                    {
                                        for (int j = 1; j < 33; j++)
                                        {
                                            if (WB.P.getWindow(i).getBtn(j) != null)
                                            {
                                                if (WB.P.getWindow(i).getBtn(j).Group == Group && WB.P.getWindow(i).getBtn(j) != this)
                                                {
                                                    if (WB.P.getWindow(i).getBtn(j).Image == WB.P.getWindow(i).getBtn(j).Bild2
                                                        || WB.P.getWindow(i).getBtn(j).Image == WB.P.getWindow(i).getBtn(j).Bild2_Marked)
                                                    {
                                                        if (touch != 0)
                                                        {
                                                            //Toggla knapp med mus "nere"
                                                            WB.P.getWindow(i).getBtn(j).MouseDownFunction(0);
                                                            WB.P.getWindow(i).getBtn(j).MouseUpFunction();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The members switched off above sent 0, maybe to this button's
                                // own port, so its value is sent again.
                                if (ButtonType == BtnType.B_CLICK || ButtonType == BtnType.B_FEEDBACK)
                                    WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, cNedtrycktValue);
                            }
                        }
                        this.Refresh();


                        // Every type except B_LED plays a press sound: cSoundFile when it exists,
                        // otherwise FILE_NAME when that exists, and otherwise nothing.
                        if (WB.FileExists(AppPath + "\\" + cSoundFile))
                        {
                            Snd.Play(AppPath + "\\" + cSoundFile);
                        }
                        else if (WB.FileExists(Buttons.FILE_NAME))
                        {
                            Snd.Play(Buttons.FILE_NAME);
                        }
                    }
                    
                    if (ButtonType == BtnType.B_PDF)
                    {
                        // The process starts only when the document path exists under the
                        // application directory. Mono opens no documents itself, so on Linux the
                        // desktop's opener xdg-open gets the path.
                        if (WB.FileExists(AppPath + "\\" + PDFPath))
                        {
                            string doc = (AppPath + "\\" + PDFPath).Replace('\\', System.IO.Path.DirectorySeparatorChar);
                            bool unix = System.IO.Path.DirectorySeparatorChar == '/';
                            (new Process() { StartInfo = { FileName = unix ? "xdg-open" : doc, Arguments = unix ? "\"" + doc + "\"" : "" } }).Start();
                        }
                    }

                    if (ButtonType == BtnType.B_EXIT)
                    {
                        if (ExitTimerInterval > 0)
                        {
                            // ExitTimer_Tick brings the base panel forward only if the button is
                            // still held when the interval ends, because release stops the timer.
                            ExitTimer.Enabled = true;
                        }
                        else
                        {
                            WB.GrundForm.Form1Panel.BringToFront();
                        }
                    }


                    if (ButtonType == BtnType.B_ANALYSE)
                    {
                        // One AnalysForm is created on first use, kept on WB and reused by every
                        // analysis button.
                        if (WB.Analys_fonster == null)
                        {
                            WB.Analys_fonster = new AnalysForm();
                        }
                        WB.Analys_fonster.Show();
                        WB.Analys_fonster.BringToFront();
                    }

                    if (ButtonType == BtnType.B_LINK)
                    {
                        try
                        {
                            // A cancelled password dialog does nothing, and a wrong password shows
                            // a message without opening the window.
                            if (Link > 0 && Link <= 101 && WB.P.getWindow(Link) != null)
                            {
                                if (WB.P.getWindow(Link).usePassword)
                                {
                                    ControlPasswordForm CPF = new ControlPasswordForm();

                                    if (CPF.ShowDialog() == DialogResult.OK)
                                    {
                                        if (CPF.PasswordText.Text == WB.P.getWindow(Link).Password)
                                        {
                                            WB.P.ShowWindow(Link);
                                        }
                                        else
                                        {
                                            MessageBox.Show("Wrong password", "Wrong password", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                        }
                                    }
                                }
                                else
                                {
                                    WB.P.ShowWindow(Link);
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            WB.NotifyAboutError("Buttons.Link_Click", Ex.Message);
                        }
                    }

                    // These types drop their frame during the press itself, once their action has
                    // run, instead of waiting for release.
                    if (ButtonType == BtnType.B_LINK || ButtonType == BtnType.B_EXIT || ButtonType == BtnType.B_PDF)
                    {
                        if (Image == Bild1_Marked)
                        {
                            Image = Bild1;
                        }
                        if (Image == Bild2_Marked)
                        {
                            Image = Bild2;
                        }

                        this.Refresh();

                    }

                    try
                    {
                        if (ButtonType == BtnType.B_SETTINGS)
                        {
                            if (WB.Setting == null)
                            {
                                WB.Setting = new Settings();
                            }
                            WB.Setting.Show();
                            WB.Setting.BringToFront();
                            // Settings_Load is called on every press, so the form reloads its
                            // values even when it already exists.
                            WB.Setting.Settings_Load(this, EventArgs.Empty);
                        }

                    }
                    catch (Exception Ex)
                    {
                        WB.NotifyAboutError("Buttons.OnMouseDown-Settings", Ex.Message);
                    }

                }
                else // Har vi Locked så öppnas detta fönster
                {

                    // A locked button only shows a new LockedForm: nothing is sent, no sound plays
                    // and no action runs.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
                WB.updateWatchdog();
                // Yields the rest of the time slice to other threads.
                Thread.Sleep(0);
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("Buttons.OnMouseDown", Ex.Message);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            MouseDownFunction(1);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            MouseUpFunction();
            Thread.Sleep(0);
        }

        /// <summary>
        /// Non-grouped feedback buttons are momentary and send 0 on release. Grouped feedback
        /// buttons latch: Bild1_Marked becomes Bild2 and the sent value stays, while Bild2_Marked
        /// becomes Bild1 and 0 is sent. Example: touching an off member A sends A's value and
        /// switches off every member showing Bild2. On release A shows Bild2 and its value remains
        /// on the output.
        /// </summary>
        public void MouseUpFunction()
        {
            try
            {
                WB.updateWatchdog();

                // Stops the press sound started in MouseDownFunction.
                Snd.Stop();

                if (ButtonType == BtnType.B_FEEDBACK)
                {
                    knapp_nedtryckt = false;
                    if (Group == GroupType.NO_GROUP)
                    {
                        if (this.Image == Bild1_Marked)
                        {
                            Image = Bild1;
                        }
                        if (this.Image == Bild2_Marked)
                        {
                            Image = Bild2;
                        }
                        WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, 0);
                    }
                    else                    //Aktiva knappar
                    {
                        if (this.Image == Bild1_Marked)
                        {
                            Image = Bild2;
                        }
                        if (this.Image == Bild2_Marked)
                        {
                            Image = Bild1;
                            WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, 0);
                        }
                    }
                }
                else
                {
                    // Every non-feedback type sends 0 on release, including types that sent
                    // nothing on press.
                    knapp_nedtryckt = false;
                    WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, 0);
                    if (this.Image == Bild1_Marked)
                    {
                        Image = Bild1;
                    }
                    if (this.Image == Bild2_Marked)
                    {
                        Image = Bild2;
                    }
                }
                if (ButtonType == BtnType.B_EXIT)
                {
                    // Cancels a pending delayed exit when the button is released before ExitTimer
                    // fires.
                    ExitTimer.Enabled = false;
                }

                this.Refresh();

                WB.updateWatchdog(); 
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("Buttons.OnMouseUp", Ex.Message);
            }
        }

        /// <summary>
        /// Runs once per held press: it brings the base panel forward and then disables itself.
        /// </summary>
        private void ExitTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (WB.GrundForm != null)
                {
                    WB.GrundForm.Form1Panel.BringToFront();
                }

                ExitTimer.Enabled = false;
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("Buttons.ExitTimer_Tick", Ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Performs the same release as lifting a finger: it sends 0 where that applies and clears
        /// the framed image.
        /// </summary>
        public void releaseAllControlOnLeave()
        {
            MouseUpFunction();
        }
    }
}
