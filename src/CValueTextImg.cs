/*
 * Builds a panel with a decrease image on the left, three labels in the middle and an increase
 * image on the right, and keeps a byte value within BitMin..BitMax. Every accepted BitValue is
 * sent to the whiteboard under NedtrycktID and NedtrycktPort, shown in the middle label as a
 * scaled or decimal number, and announced through DataUpdated. A tap steps once through the Click
 * handlers. A press also starts ClickTimer, which repeats the step every TimerStep1 ms until
 * ChangeStepTimer, after 1.5 s, shortens the interval to TimerStep2. Locked turns every press into
 * a LockedForm instead of a step, and errors are reported to the whiteboard rather than thrown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.IO;

namespace JalnoNia
{
    /// <summary>
    /// Subclasses can read Pushed, BitValue and the step settings to drive the value from
    /// elsewhere, as the remote variant does.
    /// </summary>
    public class CValueTextImg : System.Windows.Forms.Panel
    {
        // Options
        //--------
        private bool cLocked;

        // Components
        //-----------
        private Label cText1;
        /// <summary>
        /// Middle label. Only the BitValue setter writes it, so it always shows the last value that
        /// setter displayed.
        /// </summary>
        protected Label cText2;
        private Label cText3;

        /// <summary>
        /// When true, the label shows BitValue times the DecimalSteg fraction instead of the linear
        /// ValueMin..ValueMax mapping.
        /// </summary>
        private bool cDecimal;
        private TDecimalSteg cDecimalSteg;
        /// <summary>
        /// Range of the raw byte that is sent. The BitValue setter drops bytes outside it, and the
        /// step handlers wrap or clamp at its ends.
        /// </summary>
        private int cBitMin;
        private int cBitMax;
        /// <summary>
        /// Held as a byte, so the reachable range is 0..255 whatever BitMin and BitMax say.
        /// Convert.ToByte in the step handlers throws outside that range, and the catch blocks
        /// report it.
        /// </summary>
        private byte cBitValue;
        private int cBitStep;
        /// <summary>
        /// Chooses between wrapping to the opposite bound and stopping at the bound when a step
        /// would leave the range.
        /// </summary>
        private bool cOverflow;
        /// <summary>
        /// Display range that BitMin..BitMax is linearly mapped onto when Decimal is false.
        /// </summary>
        private int cValueMin;
        private int cValueMax;

        /// <summary>
        /// Left holds the decrease image, right the increase image and centre the three labels; all
        /// are sized in ValueText_Resize.
        /// </summary>
        private Panel P_left;
        private Panel P_center;
        private Panel P_right;

        private string cLeftImageStr;
        private string cRightImageStr;

        private PictureBox cInc;
        private PictureBox cDec;

        /// <summary>
        /// ClickTimer repeats the step while a button is held. ChangeStepTimer fires once per press
        /// to switch it from TimerStep1 to TimerStep2.
        /// </summary>
        protected System.Windows.Forms.Timer ClickTimer;
        protected System.Windows.Forms.Timer ChangeStepTimer;
        /// <summary>
        /// Direction for ClickTimer_Tick: true steps up, false steps down. It is set by whichever
        /// button was pressed last.
        /// </summary>
        public bool INC;

        /// <summary>
        /// Set by a press or tap and cleared on MouseUp. The remote variant's timers skip their
        /// steps while it is true.
        /// </summary>
        public bool Pushed;

        /// <summary>
        /// Whiteboard ID and port that receive each accepted BitValue.
        /// </summary>
        private byte cNedtrycktID;
        private byte cNedtrycktPort;

        /// <summary>
        /// Whiteboard ID and port that receive the code for DecimalSteg.
        /// </summary>
        private byte cStepID;
        private byte cStepPort;

        /// <summary>
        /// ClickTimer intervals in milliseconds, before and after ChangeStepTimer fires.
        /// </summary>
        private int cTimerStep1;
        private int cTimerStep2;

        /// <summary>
        /// Shared whiteboard singleton, used for sending, watchdog updates, error reports and
        /// holding the LockedForm.
        /// </summary>
        public WhiteBoard WB;

        // An event that clients can use to be notified whenever the
        // element is changed.
        public event ChangedEventHandler DataUpdated;

        // Invoke the Changed event; called whenever list changes
        public virtual void OnDataUpdated(EventArgs e)
        {
            // DataUpdated is null when nobody has subscribed, so the check avoids invoking an
            // empty delegate.
            if (DataUpdated != null)
                DataUpdated(this, e);
        } // end of OnDataUpdated

        //
        //-------------------------------------------
        // Behovs for designrutan i VS-2003 att fungera som den ska 
        //-------------------------------------------
        //
        public CValueTextImg() : base ()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Fetched before the try block so the catch below can report through it.
            WB = WhiteBoard.GetInstance();

            try
            {
                // Part 0: Default settings
                //---------------------------
                cLocked = false;

                // The interval is left unset here; both MouseDown handlers set it to TimerStep1
                // before enabling the timer.
                ClickTimer = new Timer();
                ClickTimer.Enabled = false;
                ClickTimer.Tick += new EventHandler(this.ClickTimer_Tick);

                ChangeStepTimer = new Timer();
                ChangeStepTimer.Enabled = false;
                // After 1500 ms of holding, its tick switches ClickTimer to the faster TimerStep2
                // interval.
                ChangeStepTimer.Interval = 1500;
                ChangeStepTimer.Tick += new EventHandler(this.ChangeStepTimer_Tick);

                // With these defaults the value steps five times a second for the first 1.5 s of a
                // hold, then 25 times a second.
                TimerStep1 = 200;
                TimerStep2 = 40;                

                // Part 1: Create Panels
                P_left = new Panel();
                P_center = new Panel();
                P_right = new Panel();

                // Add Panels to ValueText-Control
                P_left.Parent = this;
                P_center.Parent = this;
                P_right.Parent = this;

                this.Controls.Add(P_left);
                this.Controls.Add(P_center);
                this.Controls.Add(P_right);

                // Defaults to one bit per step and to clamping at the bounds instead of wrapping.
                BitStep = 1;
                Overflow = false;

                // Part 2: Create image boxes
                cDec = new System.Windows.Forms.PictureBox();
                cInc = new System.Windows.Forms.PictureBox();

                // Add image boxes to panels
                P_left.Controls.Add(cDec);
                P_right.Controls.Add(cInc);

                // Each image box steps once on Click and starts or stops the repeat timers on
                // MouseDown and MouseUp.
                cDec.SizeMode = PictureBoxSizeMode.CenterImage;
                cDec.MouseDown += new MouseEventHandler(cDec_MouseDown);
                cDec.MouseUp += new MouseEventHandler(cDec_MouseUp);
                cDec.Click += new EventHandler(cDec_Click);

                cInc.SizeMode = PictureBoxSizeMode.CenterImage;
                cInc.MouseDown += new MouseEventHandler(cInc_MouseDown);
                cInc.MouseUp += new MouseEventHandler(cInc_MouseUp);
                cInc.Click += new EventHandler(cInc_Click);

                // Part 3: Create Labels
                cText1 = new Label();
                cText2 = new Label();
                cText3 = new Label();

                // Add labels to panel
                cText1.Parent = P_center;
                cText2.Parent = P_center;
                cText3.Parent = P_center;

                P_center.Controls.Add(cText1);
                P_center.Controls.Add(cText2);
                P_center.Controls.Add(cText3);

                // Left, centre and right alignment match the 50/25/25 split of the centre panel
                // set in ValueText_Resize.
                cText1.TextAlign = ContentAlignment.TopLeft;
                cText2.TextAlign = ContentAlignment.TopCenter;
                cText3.TextAlign = ContentAlignment.TopRight;

                // Part 4: Updatera strlekerna
                this.ValueText_Resize(this, EventArgs.Empty);
                // Layout runs once directly so the children have sizes before the first Resize
                // event. With no images loaded yet, both side panels start at 30 px.
                this.Resize += new EventHandler(ValueText_Resize);
            }
            catch (System.Exception error)
            {
                // A failure here leaves the control only partly built; the remaining steps are
                // skipped.
                WB.NotifyAboutError("VTImg.ValueTextImage", error.Message);
            }
        }

        // GET & SET
        //--------------------------------------
        public bool Locked
        {
            get
            {
                return cLocked;
            }
            // Checked on every press, tap and timer tick. While true, a press shows LockedForm and
            // no step is made.
            set
            {
                cLocked = value;
            }
        }

        /// <summary>
        /// Text1 and Text3 are free labels. The middle value label has no property and follows
        /// BitValue.
        /// </summary>
        public string Text1
        {
            get
            {
                return cText1.Text;
            }
            set
            {
                cText1.Text = value;
            }
        }

        public string Text3
        {
            get
            {
                return cText3.Text;
            }
            set
            {
                cText3.Text = value;
            }
        }

        public byte NedtrycktID
        {
            get
            {
                return cNedtrycktID;
            }
            set
            {
                try
                {
                    // The field is stored before the whiteboard call, so it keeps the ID even if
                    // setAktivaUt throws.
                    cNedtrycktID = value;
                    this.WB.setAktivaUt(cNedtrycktID, true);//Activate a new outpuyt
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.NedtrycktID", error.Message);
                }
            }
        }

        public byte NedtrycktPort
        {
            get
            {
                return cNedtrycktPort;
            }
            set
            {
                cNedtrycktPort = value;
            }
        }

        public bool Overflow
        {
            set
            {
                cOverflow = value;
            }
            get
            {
                return cOverflow;
            }
        }

        public byte StepID
        {
            get
            {
                return cStepID;
            }
            set
            {
                try
                {
                    // Same order as NedtrycktID: the field is stored first, then setAktivaUt is
                    // called for the step ID.
                    cStepID = value;
                    this.WB.setAktivaUt(cStepID, true);//Activate a new output
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.StepID", error.Message);
                }
            }
        }

        public byte StepPort
        {
            get
            {
                return cStepPort;
            }
            set
            {
                cStepPort = value;
            }
        }

        /// <summary>
        /// Read by the BitValue setter only. Changing it does not redraw the label, so the new
        /// format appears on the next BitValue set.
        /// </summary>
        public bool Decimal
        {
            get
            {
                return cDecimal;
            }
            set
            {
                try
                {
                    cDecimal = value;
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("ValueText.Decimal", error.Message);
                }
            }
        }

        public TDecimalSteg DecimalSteg
        {
            get
            {
                return cDecimalSteg;
            }
            set
            {
                try
                {
                    if (value == TDecimalSteg.TKommaEtt || value == TDecimalSteg.TKommaTva || value == TDecimalSteg.TKommaFem)
                    {
                        cDecimalSteg = value;
                    }

                    // Sends 1, 2 or 5 for the 0.1, 0.2 and 0.5 display steps and 0 otherwise.
                    // StepID and StepPort must be set before this property, because the send uses
                    // their current values.
                    switch (cDecimalSteg)
                    {
                        case TDecimalSteg.TKommaEtt:
                            WB.SetDataToSend(StepID, StepPort, 1);
                            break;
                        case TDecimalSteg.TKommaTva:
                            WB.SetDataToSend(StepID, StepPort, 2);
                            break;
                        case TDecimalSteg.TKommaFem:
                            WB.SetDataToSend(StepID, StepPort, 5);
                            break;
                        default:
                            WB.SetDataToSend(StepID, StepPort, 0);
                            break;
                    }
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("ValueText.DecimalSteg", error.Message);
                }
            }
        }

        public int BitMin
        {
            get
            {
                return cBitMin;
            }
            set
            {
                cBitMin = value;
            }
        }

        public int BitMax
        {
            get
            {
                return cBitMax;
            }
            set
            {
                cBitMax = value;
            }
        }

        /// <summary>
        /// Amount added or removed per tap or tick. Wrapping and clamping compare BitValue plus or
        /// minus BitStep with the bounds.
        /// </summary>
        public int BitStep
        {
            get
            {
                return cBitStep;
            }
            set
            {
                cBitStep = value;
            }
        }

        public byte BitValue
        {
            get 
            { 
                return cBitValue; 
            }
            set
            {
                try
                {
                    // Only in-range bytes are stored and sent. An out-of-range value is dropped,
                    // but the label is still redrawn and DataUpdated still raised below.
                    if (value <= BitMax && value >= BitMin)
                    {
                        cBitValue = value;
                        WB.SetDataToSend(NedtrycktID, NedtrycktPort, cBitValue);
                    }

                    // Equal bounds give the linear mapping a zero span, so in that case the label
                    // is left unchanged.
                    if (BitMax != BitMin)
                    {
                        float steg = 0.0f;

                        if (!this.Decimal)
                        {
                            // Example: ValueMin 0, ValueMax 100, BitMin 0 and BitMax 200 give steg
                            // 0.5, so BitValue 51 gives 25.5, which Convert.ToInt32 rounds to 26.
                            steg = (float)(ValueMax - ValueMin) / (float)(BitMax - BitMin);
                            cText2.Text = Convert.ToString(Convert.ToInt32(steg * (cBitValue - BitMin) + ValueMin));
                        }
                        else
                        {
                            // Changes DecimalStep
                            switch (DecimalSteg)
                            {
                                // Decimal mode ignores ValueMin and ValueMax: the text is the raw
                                // byte times the step, e.g. BitValue 15 with TKommaFem shows 7.5.
                                // With no matching case, steg stays 0 and the label shows 0.
                                case TDecimalSteg.TKommaEtt:
                                    steg = 0.1f;
                                    break;
                                case TDecimalSteg.TKommaTva:
                                    steg = 0.2f;
                                    break;
                                case TDecimalSteg.TKommaFem:
                                    steg = 0.5f;
                                    break;
                            }
                            // Protect against inval. values
                            if (BitValue < BitMin)
                            {
                                // Clamps a stored byte that still lies outside the range, e.g. the
                                // initial 0 when BitMin is 5. The clamped value is shown but not
                                // sent to the whiteboard.
                                cBitValue = (byte)BitMin;
                                cText2.Text = Convert.ToString(BitValue * steg);
                            }
                            else if (BitValue > BitMax)
                            {
                                cBitValue = (byte)BitMax;
                                cText2.Text = Convert.ToString(BitValue * steg);
                            }
                            else
                            {
                                cText2.Text = Convert.ToString(BitValue * steg);
                            }
                        }
                    }

                    // Raised on every set, including dropped values and sets where BitMax equals
                    // BitMin.
                    OnDataUpdated(EventArgs.Empty);
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.BitValue", error.Message);
                }
            }
        }

        /// <summary>
        /// Changing ValueMin or ValueMax does not redraw the label; the change takes effect on the
        /// next BitValue set.
        /// </summary>
        public int ValueMin
        {
            set
            {
                cValueMin = value;
            }
            get
            {
                return cValueMin;
            }
        }

        public int ValueMax
        {
            set
            {
                cValueMax = value;
            }
            get
            {
                return cValueMax;
            }
        }

        public string LeftImageStr
        {
            set
            {
                try {

                // Image names are joined to the directory of the running assembly's first module
                // with a backslash, so they are taken as relative file names.
                string dir = @Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                if (WB.FileExists(dir + @"\" + value))
                {
                    cLeftImageStr = value;
                    // The bitmap is loaded from the file and the layout rerun, because the left
                    // panel width follows the image width.
                    cDec.Image = Helpers.LoadBitmap(dir + @"\" + value);
                    ValueText_Resize(this, EventArgs.Empty);
                }
                else
                {
                    // On a missing file, the previous image and name are kept.
                    MessageBox.Show("Can not find the image: " + value);
                }
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.LeftImageStr", error.Message);
                }
            }
            get
            {
                return cLeftImageStr;
            }
        }

        public string RightImageStr
        {
            set
            {
                try
                {
                    string dir = @Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(dir + @"\" + value))
                    {
                        cRightImageStr = value;
                        // Works as LeftImageStr does, but for the increase image, which sets the
                        // right panel width.
                        cInc.Image = Helpers.LoadBitmap(dir + @"\" + value);
                        ValueText_Resize(this, EventArgs.Empty);
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.RightImageStr", error.Message);
                }
            }
            get
            {
                return cRightImageStr;
            }
        }

        private Image ImgDec
        {
            get
            {
                return cDec.Image;
            }
            set
            {
                cDec.Image = value;
            }
        }

        private Image ImgInc
        {
            get
            {
                return cInc.Image;
            }
            set
            {
                cInc.Image = value;
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                try
                {
                    // The colour is given to every panel, label and image box explicitly, so the
                    // whole control shows one background.
                    base.BackColor = value;

                    P_left.BackColor = value;
                    P_center.BackColor = value;
                    P_right.BackColor = value;

                    cText1.BackColor = value;
                    cText2.BackColor = value;
                    cText3.BackColor = value;
                    cInc.BackColor = value;
                    cDec.BackColor = value;
                    this.Invalidate();
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.BackColor", error.Message);
                }
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                try
                {
                    // Every child gets the text colour too, so all three labels match.
                    base.ForeColor = value;

                    P_left.ForeColor = value;
                    P_center.ForeColor = value;
                    P_right.ForeColor = value;

                    cText1.ForeColor = value;
                    cText2.ForeColor = value;
                    cText3.ForeColor = value;
                    cInc.ForeColor = value;
                    cDec.ForeColor = value;
                    this.Invalidate();
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.ForeColor", error.Message);
                }
            }
        }

        public System.Drawing.Font FontSettings
        {
            set
            {
                try
                {
                    // Each label gets its own Font built from name, size and style. The getter
                    // reports cText1's font, which matches the others only after this setter has
                    // run.
                    cText1.Font = new System.Drawing.Font(value.Name, value.Size, value.Style);
                    cText2.Font = new System.Drawing.Font(value.Name, value.Size, value.Style);
                    cText3.Font = new System.Drawing.Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (System.Exception error)
                {
                    WB.NotifyAboutError("VTImg.Font", error.Message);
                }
            }

            get
            {
                return cText1.Font;
            }
        }

        public event EventHandler IncClick
        {

            // Subscriptions go straight to the image box's Click. They run after the internal
            // cInc_Click added in the constructor, so BitValue has already stepped when they run.
            add
            {
                cInc.Click += value;
            }
            remove
            {
                cInc.Click -= value;
            }
        }

        public event EventHandler DecClick
        {
            add
            {
                // Forwards subscriptions in the same way to the decrease image box, after
                // cDec_Click.
                cDec.Click += value;
            }
            remove
            {
                cDec.Click -= value;
            }
        }

        // Methods
        //----------------------------------------------
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Lays out the three panels from the current size and image widths, then splits the centre
        /// among the labels. Example: width 240 with two 40 px images gives a 160 px centre, with
        /// Text1 at 0..80, Text2 at 80..120 and Text3 at 120..160.
        /// </summary>
        private void ValueText_Resize(object sender, System.EventArgs e)
        {
            try
            {
                // Positionera och ansl panelerna (tillsvidare bara med fast pixelmtt);
                P_left.Left = 0;

                // Without an image, a side panel falls back to a fixed 30 px.
                if (cDec.Image != null)
                {
                    P_left.Width = cDec.Image.Width;
                }
                else
                {
                    P_left.Width = 30;
                }
                P_left.Height = this.Height;

                if (cInc.Image != null)
                {
                    P_right.Left = this.Width - cInc.Image.Width;
                    P_right.Width = cInc.Image.Width;
                    P_right.Height = this.Height;
                }
                else
                {
                    P_right.Left = this.Width - 30;
                    P_right.Width = 30;
                    P_right.Height = this.Height;
                }

                P_center.Left = P_left.Width;
                // The centre takes whatever width is left between the two side panels.
                P_center.Width = this.Width - P_left.Width - P_right.Width;
                P_center.Height = this.Height;

                // Positionera och ansl labels (tillsvidare bara med fast pixelmtt);
                cText1.Left = 0;
                cText1.Height = this.Height;
                cText1.Width = Convert.ToInt32(P_center.Width * 0.5);

                cText2.Left = Convert.ToInt32(P_center.Width * 0.5);
                cText2.Height = this.Height;
                cText2.Width = Convert.ToInt32(P_center.Width * 0.25);

                cText3.Left = Convert.ToInt32(P_center.Width * 0.75);
                cText3.Height = this.Height;
                cText3.Width = Convert.ToInt32(P_center.Width * 0.25);

                // Positionera och anslut image boxes
                cInc.Height = P_right.Height;
                // The image boxes fill their panels, so a tap anywhere in a side panel hits the
                // button, and CenterImage keeps the picture in the middle.
                cDec.Height = P_left.Height;
                cDec.Width = P_left.Width;
                cInc.Width = P_right.Width;
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.ValueText_Resize", error.Message);
            }

        } // end ofValueText_Resize

        /// <summary>
        /// Read when a press starts, so a change does not affect a press already under way.
        /// </summary>
        public int TimerStep1
        {
            get
            {
                return cTimerStep1;
            }
            set
            {
                cTimerStep1 = value;
            }
        }

        /// <summary>
        /// Read once, when ChangeStepTimer fires during a hold.
        /// </summary>
        public int TimerStep2
        {
            get
            {
                return cTimerStep2;
            }
            set
            {
                cTimerStep2 = value;
            }
        }

        /// <summary>
        /// A press starts repeating upward: ClickTimer ticks every TimerStep1 ms while
        /// ChangeStepTimer counts toward the speed-up. The single tap step itself comes from
        /// cInc_Click.
        /// </summary>
        protected void cInc_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // The watchdog is refreshed on every press, release, tap and tick.
                WB.updateWatchdog();
                // Pushed is set even when locked, so it also holds off remote stepping then.
                this.Pushed = true;

                if (!this.Locked)
                {
                    this.INC = true;
                    ClickTimer.Interval = TimerStep1;
                    ClickTimer.Enabled = true;
                    ChangeStepTimer.Enabled = true;
                }
                else
                {
                    // A new LockedForm is created for each press while locked and kept in
                    // WB.lockedForm.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.cInc_MouseDown", error.Message);
            }
        }

        protected void cInc_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                // Stopping both timers ends the repeat. The next press starts slow again because
                // MouseDown resets the interval to TimerStep1.
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                this.Pushed = false;
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.cInc_MouseUp", error.Message);
            }
        }

        /// <summary>
        /// One step up per tap, added to any steps the hold timer has already made.
        /// </summary>
        protected void cInc_Click(object sender, System.EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.INC = true;
                this.Pushed = true;

                if (!this.Locked)
                {
                    // Wrap example: BitMin 0, BitMax 10, BitStep 3 and BitValue 9 give 12, which
                    // is above 10, so the value wraps to 0 rather than 2.
                    if (this.Overflow)
                    {
                        if (BitValue + BitStep > BitMax)
                        {
                            BitValue = Convert.ToByte(BitMin);
                        }
                        else
                        {
                            // Convert.ToByte throws when the sum passes 255. The catch reports it
                            // and BitValue stays as it was.
                            BitValue = Convert.ToByte(BitValue + BitStep);
                        }
                    }
                    else
                    {
                        // Without Overflow the value stops exactly at BitMax, e.g. 9 plus 3 gives
                        // 10.
                        if (BitValue + BitStep <= BitMax)
                        {
                            BitValue = Convert.ToByte(BitValue + BitStep);
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitMax);
                        }
                    }
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.cInc_Click", error.Message);
            }
        }

        /// <summary>
        /// Works as cInc_MouseDown does, but with INC false, so ClickTimer steps down.
        /// </summary>
        protected void cDec_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed = true;
                if (!Locked)
                {
                    this.INC = false;
                    ClickTimer.Interval = TimerStep1;
                    ClickTimer.Enabled = true;
                    ChangeStepTimer.Enabled = true;
                }
                else
                {
                    this.WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.cDec_MouseDown", error.Message);
            }
        }

        protected void cDec_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                this.Pushed = false;
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.cDec_MouseUp", error.Message);
            }
        }

        /// <summary>
        /// One step down per tap, with the same wrap and clamp rules as cInc_Click mirrored at
        /// BitMin.
        /// </summary>
        protected void cDec_Click(object sender, System.EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed = true;
                this.INC = false;
                if (!this.Locked)
                {
                    if (this.Overflow)
                    {
                        // Wrap example: BitMin 0, BitMax 10, BitStep 3 and BitValue 1 give -2,
                        // which is below 0, so the value jumps to 10.
                        if (BitValue - BitStep < BitMin)
                        {
                            BitValue = Convert.ToByte(BitMax);
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitValue - BitStep);
                        }
                    }
                    else
                    {
                        if (BitValue - BitStep >= BitMin)
                        {
                            BitValue = Convert.ToByte(BitValue - BitStep);
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitMin);
                        }
                    }
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.cDec_Click", error.Message);
            }
        }

        /// <summary>
        /// Fires once per press after 1500 ms and disables itself, leaving ClickTimer on TimerStep2
        /// until release.
        /// </summary>
        private void ChangeStepTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                ClickTimer.Interval = TimerStep2;
                ChangeStepTimer.Enabled = false;
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.ChangeStepTimer_Tick", error.Message);
            }
        }

        /// <summary>
        /// Repeat step while a button is held; the direction comes from INC, set by the last
        /// MouseDown.
        /// </summary>
        private void ClickTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();

                if (!this.Locked)
                {
                    if (this.Overflow)
                    {
                        if (INC)
                        {
                            if (BitValue + BitStep > BitMax)
                            {
                                BitValue = Convert.ToByte(BitMin);
                            }
                            else
                            {
                                BitValue = Convert.ToByte(BitValue + BitStep);
                            }
                        }
                        else
                        {
                            if (BitValue - BitStep < BitMin)
                            {
                                BitValue = Convert.ToByte(BitMax);
                            }
                            else
                            {
                                BitValue = Convert.ToByte(BitValue - BitStep);
                            }
                        }
                    }
                    else
                    {
                        // Without Overflow, a step that would pass the bound is skipped instead of
                        // clamped. With BitMax 10, BitStep 3 and BitValue 9, holding leaves 9,
                        // while a tap gives 10.
                        if (INC)
                        {
                            if (BitValue + BitStep <= BitMax)
                            {
                                BitValue = Convert.ToByte(BitValue + BitStep);
                            }
                        }
                        else
                        {
                            if (BitValue - BitStep >= BitMin)
                            {
                                BitValue = Convert.ToByte(BitValue - BitStep);
                            }
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                WB.NotifyAboutError("VTImg.ClickTimer_Tick", error.Message);
            }
        }

        /// <summary>Lets go of a held + or - when another screen is shown.</summary>
        public void releaseAllControlOnLeave()
        {
            cInc_MouseUp(this, null);
        }
    }
}
