/*
 * Draws a needle gauge as a panel that follows one CAN input value. Each setting is stored, then
 * the gauge redraws by assigning BitValue to itself and rereading the live input. Live updates
 * arrive through the WhiteBoard events hooked in the constructor and reach WB_InChanged, which
 * assigns BitValue only when the value read differs. The BitValue setter picks the normal or the
 * alarm background by comparing the value with LarmValue under TriggVal. It then turns the value
 * into an angle from BitMin, BitMax, MinVinkel, MaxVinkel and the direction, draws a line on a
 * copy of the background and shows it. Bitmap_Rotate is a separate pixel-by-pixel rotate and
 * mirror helper.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;


namespace JalnoNia
{
    public class Cgauge : System.Windows.Forms.Panel
    {
        private WhiteBoard WB;

        /// <summary>
        /// Fills the panel and shows the most recently composed frame.
        /// </summary>
        private System.Windows.Forms.PictureBox OnScreenBackground;
        /// <summary>
        /// Frame being composed: a clone of one background with the needle drawn on it. It is
        /// released and replaced on every BitValue set.
        /// </summary>
        private Image OffScreenBackground;
        /// <summary>
        /// Holds the normal background. The PictureBox only stores the image and is never added to
        /// the panel.
        /// </summary>
        private System.Windows.Forms.PictureBox c_background1;
        /// <summary>
        /// Holds the background used while the alarm condition is met.
        /// </summary>
        private System.Windows.Forms.PictureBox c_background2;
        private string c_background1_str;
        private string c_background2_str;
        /// <summary>
        /// The alarm background can be chosen only while both LarmID and LarmPort are nonzero.
        /// </summary>
        private byte c_LarmID;
        private byte c_LarmPort;
        /// <summary>
        /// Picks how BitValue is compared with c_LarmValue to decide the alarm state.
        /// </summary>
        private ETriggVal c_TriggVal;
        private byte c_LarmValue;
        private System.Windows.Forms.PictureBox c_needle;
        private byte c_ID;
        private byte c_Port;
        private string c_needle_str;
        /// <summary>
        /// Needle pivot in pixels of the background image. The line is drawn on the image before
        /// the image is stretched to the panel.
        /// </summary>
        private int c_Origo_X;
        private int c_Origo_Y;
        /// <summary>
        /// true selects the clockwise branch of the step calculation.
        /// </summary>
        private bool c_medurs;
        /// <summary>
        /// Start and end angles of the scale, in degrees.
        /// </summary>
        private int c_minvinkel;
        private int c_maxvinkel;
        /// <summary>
        /// Value range spread over the angle span. Values outside it are pinned to the ends.
        /// </summary>
        private byte c_BitMin;
        private byte c_BitMax;
        private byte c_BitValue;
        /// <summary>
        /// The constructor replaces this 2 with 3 before building the pen.
        /// </summary>
        private int c_needle_thickness = 2;
        private int c_needle_length;
        private Color c_needle_color;
        /// <summary>
        /// Rebuilt whenever NeedleThickness or NeedleColor changes, so drawing always uses the
        /// current color and width.
        /// </summary>
        private Pen myPen;

        /// <summary>
        /// Gets the WhiteBoard singleton and hooks the data-changed and online events, so the gauge
        /// redraws when input changes or when the link comes up. It then builds the visible picture
        /// box and the pen.
        /// </summary>
        public Cgauge()
        {

            try
            {
                WB = WhiteBoard.GetInstance();
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);


                OnScreenBackground = new System.Windows.Forms.PictureBox();
                // The picture box stays blank until a background is set, because BitValue returns
                // early while no image exists.
                this.Controls.Add(OnScreenBackground);
                OnScreenBackground.Dock = DockStyle.Fill;
                OnScreenBackground.SizeMode = PictureBoxSizeMode.StretchImage;

                c_needle_color = Color.Black;
                c_needle_thickness = 3 ;
                myPen = new Pen(c_needle_color, c_needle_thickness);
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Gauge.Gauge", error.Message);
            }

            

            
            
        }

        /// <summary>
        /// When the link comes online, rereads the live value with all 25 change flags set. The
        /// gauge then shows the current value without waiting for a change event.
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            bool[] Inparametrar = new bool[25];
            for (byte cA = 0; cA < 25; cA++)
            {
                Inparametrar[cA] = true;
            }

            WB_InChanged(Inparametrar);
            
        }

        /// <summary>
        /// Loads the image named relative to the executable's folder. A name with no file behind it
        /// is ignored and changes nothing. After loading, the gauge is redrawn so the new
        /// background shows at once.
        /// </summary>
        public System.String Background_Img1
        {
            get
            {
                return c_background1_str;
            }
            set
            {
                try
                {
                    string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(dir + "\\" + value) == true)
                    {
                        if (c_background1 == null)
                        {
                            c_background1 = new PictureBox();
                        }

                        if (c_background1.Image != null)
                        {
                            c_background1.Image.Dispose();
                        }

                        c_background1_str = value;
                        c_background1.Image = Helpers.LoadBitmap((dir + "\\") + value);
                        // Re-running the setter redraws with the new image at the unchanged value.
                        BitValue = BitValue ;
                    }
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.Background_Img1", error.Message);
                }

            }
        }

        /// <summary>
        /// Same loading pattern as Background_Img1, for the alarm image.
        /// </summary>
        public System.String Background_Img2
        {
            get
            {
                return c_background2_str;
            }
            set
            {
                try
                {
                    string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(dir + "\\" + value) == true)
                    {
                        if (c_background2 == null)
                        {
                            c_background2 = new PictureBox();
                        }

                        if (c_background2.Image != null)
                        {
                            c_background2.Image.Dispose();
                        }

                        c_background2_str = value;
                        c_background2.Image = Helpers.LoadBitmap((dir + "\\") + value);
                        BitValue = BitValue;
                    }
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.Background_Img2", error.Message);
                }
            }
        }

        /// <summary>
        /// Stores the value and redraws. The self-assignment redraws at the stored value, and the
        /// WB_InChanged call then rereads the live input for ID and Port and redraws again only if
        /// the input differs. Most setters below follow this same pattern.
        /// </summary>
        public byte LarmID
        {
            get
            {
                return c_LarmID ;
            }
            set 
            {
                try
                {
                    c_LarmID = value ;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.LarmID", error.Message);
                }
            }
        }

        public byte LarmPort
        {
            get
            {
                return c_LarmPort;
            }
            set
            {
                try
                {
                    c_LarmPort = value;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.LarmPort", error.Message);
                }
            }
        }

        public byte LarmValue
        {
            get
            {
                return c_LarmValue  ;
            }
            set
            {
                try
                {
                    c_LarmValue = value ;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.LarmValue", error.Message);
                }
            }
        }

        /// <summary>
        /// Changing the comparison redraws at once, so the background switches without waiting for
        /// new data.
        /// </summary>
        public ETriggVal TriggVal
        {
            get
            {
                return c_TriggVal ;
            }
            set
            {
                try
                {
                    c_TriggVal = value;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.TriggVal", error.Message);
                }
            }
        }

        /// <summary>
        /// Loaded like the backgrounds, but setting it does not redraw.
        /// </summary>
        public System.String Needle_Img
        {
            get
            {
                return c_needle_str;
            }
            set
            {
                try
                {
                    string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(dir + "\\" + value) == true)
                    {
                        if (c_needle == null)
                        {
                            c_needle = new PictureBox();
                        }

                        if (c_needle.Image != null)
                        {
                            c_needle.Image.Dispose();
                        }

                        c_needle_str = value;
                        c_needle.Image = Helpers.LoadBitmap((dir + "\\") + value);
                    }
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.Needle_Img", error.Message);
                }
            }
        }

        /// <summary>
        /// Together with Port, selects which input WB_InChanged reads through getInData.
        /// </summary>
        public byte ID 
        {
            get 
            {
                return c_ID  ;
            }
            set 
            {
                try
                {
                    c_ID = value;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.ID", error.Message);
                }
            }
        }

        public byte Port
        {
            get 
            {
                return c_Port  ;
            }
            set 
            {
                try
                {
                    c_Port = value;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.Port", error.Message);
                }
            }
        }

        /// <summary>
        /// Pivot setters do not redraw. The new pivot takes effect at the next BitValue set.
        /// </summary>
        public int Origo_X
        {
            get 
            {
                return c_Origo_X  ;
            }
            set 
            {
                c_Origo_X = value ;
            }
        }

        public int Origo_Y
        {
            get 
            {
                return c_Origo_Y;
            }
            set 
            {
                c_Origo_Y = value ;
            }
        }

        /// <summary>
        /// Does not redraw either. The direction is read on the next BitValue set.
        /// </summary>
        public bool RotationMedurs
        {
            get 
            {
                return c_medurs ;
            }
            set 
            {
                c_medurs = value ;
            }
        }

        public int MinVinkel
        {
            get 
            {
                return c_minvinkel  ;
            }
            set 
            {
                try 
                {
                    c_minvinkel = value ;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.MinVinkel", error.Message);
                }
            }
        }

        public int MaxVinkel
        {
            get 
            {
                return c_maxvinkel  ;
            }
            set 
            {
                try 
                {
                    c_maxvinkel = value ;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.MaxVinkel", error.Message);
                }
            }
        }

        public byte BitMin
        {
            get 
            {
                return c_BitMin  ;
            }
            set 
            {
                try 
                {
                    c_BitMin = value ;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.BitMin", error.Message);
                }
            }
        }

        public byte BitMax
        {
            get 
            {
                return c_BitMax  ;
            }
            set 
            {
                try
                {
                    c_BitMax = value;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.BitMax", error.Message);
                }
            }
        }

        /// <summary>
        /// The old pen is disposed before it is replaced. The new pen is built through the getter,
        /// which already returns the value just stored.
        /// </summary>
        public int NeedleThickness
        {
            get
            {
                return c_needle_thickness;
            }
            set
            {
                try
                {
                    c_needle_thickness = value;
                    if (myPen != null)
                    {
                        myPen.Dispose();
                    }
                    myPen = new Pen(c_needle_color, NeedleThickness);
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.NeedleThickness", error.Message);
                }
            }
        }

        public int NeedleLength
        {
            get
            {
                return c_needle_length;
            }
            set
            {
                try
                {
                    c_needle_length = value;
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.NeedleLength", error.Message);
                }
            }
        }

        /// <summary>
        /// Same pen rebuild as NeedleThickness, keeping the current thickness.
        /// </summary>
        public Color NeedleColor
        {
            get
            {
                return c_needle_color ;
            }
            set
            {
                try
                {
                    c_needle_color = value ;
                    if (myPen != null)
                    {
                        myPen.Dispose();
                    }
                    myPen = new Pen(c_needle_color, NeedleThickness);
                    BitValue = BitValue;
                    bool[] Inparametrar = new bool[25];
                    for (int cA = 0; cA < 25; cA++)
                    {
                        Inparametrar[cA] = true;
                    }

                    WB_InChanged(Inparametrar);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.NeedleColor", error.Message);
                }
            }
        }

        /// <summary>
        /// Setting this redraws the whole gauge. It stores the value, chooses and clones a
        /// background, works out degrees per count, converts the value to an angle, draws the
        /// needle on the clone and shows it.
        /// </summary>
        public byte BitValue
        {
            get 
            { 
                return c_BitValue;
            }
            set 
            {

                // Degrees per count. It stays 0 if the first block throws, or when MinVinkel
                // equals MaxVinkel, which leaves the needle fixed at minus MinVinkel.
                float grpVinkel = 0;


                try
                {
                    // Stored before any drawing, so the getter returns the new value even if
                    // drawing fails.
                    c_BitValue = value;

                    // The previous frame stays on show until a new one replaces it, and is
                    // released then; with no background chosen nothing is drawn.
                    OffScreenBackground = null;


                    // Every case follows the same pattern and differs only in the comparison.
                    // Example for GREATER_THEN with LarmValue 200 and LarmID and LarmPort both 1:
                    // value 201 selects background2, and value 200 selects background1.
                    switch (c_TriggVal)
                    {
                        case ETriggVal.EQUALS:
                            if (LarmID > 0 && LarmPort > 0)
                            {
                                if (c_BitValue == c_LarmValue)
                                {
                                    if (c_background2 != null)
                                    {
                                        // A clone is used, so the needle is drawn on a copy and
                                        // the source image stays clean for the next redraw.
                                        OffScreenBackground = (Image)c_background2.Image.Clone();
                                    }
                                }
                                else
                                {
                                    if (c_background1 != null)
                                    {
                                        OffScreenBackground = (Image)c_background1.Image.Clone();
                                    }
                                }
                            }
                            else
                            {
                                if (c_background1 != null)
                                {
                                    OffScreenBackground = (Image)c_background1.Image.Clone();
                                }
                            }
                            break;

                        case ETriggVal.GREATER_THEN:
                            if (LarmID > 0 && LarmPort > 0)
                            {
                                if (c_BitValue > c_LarmValue)
                                {
                                    if (c_background2 != null)
                                    {
                                        OffScreenBackground = (Image)c_background2.Image.Clone();
                                    }
                                }
                                else
                                {
                                    if (c_background1 != null)
                                    {
                                        OffScreenBackground = (Image)c_background1.Image.Clone();
                                    }
                                }
                            }
                            else
                            {
                                if (c_background1 != null)
                                {
                                    OffScreenBackground = (Image)c_background1.Image.Clone();
                                }
                            }
                            break;

                        case ETriggVal.LESS_THEN:
                            if (LarmID > 0 && LarmPort > 0)
                            {
                                if (c_BitValue < c_LarmValue)
                                {
                                    if (c_background2 != null)
                                    {
                                        OffScreenBackground = (Image)c_background2.Image.Clone();
                                    }
                                }
                                else
                                {
                                    if (c_background1 != null)
                                    {
                                        OffScreenBackground = (Image)c_background1.Image.Clone();
                                    }
                                }
                            }
                            else
                            {
                                if (c_background1 != null)
                                {
                                    OffScreenBackground = (Image)c_background1.Image.Clone();
                                }
                            }
                            break;

                        case ETriggVal.NOT_EQUAL_TO:
                            if (LarmID > 0 && LarmPort > 0)
                            {
                                if (c_BitValue != c_LarmValue)
                                {
                                    if (c_background2 != null)
                                    {
                                        OffScreenBackground = (Image)c_background2.Image.Clone();
                                    }
                                }
                                else
                                {
                                    if (c_background1 != null)
                                    {
                                        OffScreenBackground = (Image)c_background1.Image.Clone();
                                    }
                                }
                            }
                            else
                            {
                                if (c_background1 != null)
                                {
                                    OffScreenBackground = (Image)c_background1.Image.Clone();
                                }
                            }
                            break;
                    }//SWitch( c_TriggVal )

                    if( RotationMedurs == true )
                    {
                        // Medurs
                        //A=MinVinkel, B= MaxVinkel, C= BitMin, D=Bitmax varde
                        // varde = >BitMax =BitMax-BitMin * Grader
                        // == BitMin
                        //Grader = B - A / (D - C)

                        if (MinVinkel > MaxVinkel)
                        {
                            /// Från 300-0
                            /// Bitmin - Bitmax
                            if (BitMax - BitMin == 0)
                            {
                                // A zero value span uses the whole arc as a single step.
                                grpVinkel = (MinVinkel - MaxVinkel);
                            }
                            else
                            {
                                // Example: MinVinkel 300, MaxVinkel 60, BitMin 0, BitMax 240 gives
                                // (300-60)/240 = 1 degree per count.
                                grpVinkel = (float)(MinVinkel - MaxVinkel) / (float)(BitMax - BitMin);
                            }
                        }
                        if (MaxVinkel > MinVinkel)
                        {
                            /// Från 300-360 
                            /// Bitmin - Bitmax
                            if (BitMax - BitMin == 0)
                            {
                                grpVinkel = 360 - MaxVinkel + MinVinkel  ;
                            }
                            else
                            {
                                // Example: MinVinkel 30, MaxVinkel 330, span 100 gives
                                // (360-330+30)/100 = 0.6 degrees per count. The byte fields are
                                // subtracted as int, so a BitMax below BitMin gives a negative
                                // step.
                                grpVinkel = (float)(360 - MaxVinkel + MinVinkel) / (float)(c_BitMax - c_BitMin);
                            }
                        }
                    }
                    else
                    {
                        // Moturs
                        if (MaxVinkel > MinVinkel)
                        {
                            if (BitMax - BitMin == 0)
                            {
                                grpVinkel = -1 * (MinVinkel - MaxVinkel);
                            }
                            else
                            {
                                // Example: MinVinkel 30, MaxVinkel 330, span 100 gives -(300)/100
                                // = -3 degrees per count.
                                grpVinkel = (-1) * (float)(MaxVinkel - MinVinkel) / (c_BitMax - c_BitMin);
                            }
                        }
                        if (MinVinkel > MaxVinkel)
                        {
                            if (BitMax - BitMin == 0)
                            {
                                grpVinkel = -1 * (360 - c_minvinkel + MaxVinkel);
                            }
                            else
                            {
                                // Example: MinVinkel 300, MaxVinkel 60, span 120 gives
                                // -(360-300+60)/120 = -1 degree per count.
                                grpVinkel = (-1) * (float)(360 - c_minvinkel + c_maxvinkel) / (c_BitMax - c_BitMin);
                            }
                        }
                    }// else Moturs
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.BitValue A", error.Message);
                }

                try
                {
                    Graphics OnScreenObject;
                    if (OffScreenBackground != null)
                    {
                        OnScreenObject = (Graphics.FromImage(OffScreenBackground));
                    }
                    else
                    {
                        // With no background there is nothing to draw on, so the displayed image
                        // is left as it was.
                        return;
                    }

                    double Vinkel = 0;

                    // Values above BitMax are pinned to the end of the scale, values below BitMin
                    // give offset zero, and values in range give step times (value - BitMin),
                    // converted from degrees to radians. Example: step 1, BitMin 0, value 120
                    // gives 120 degrees, about 2.094 radians.
                    if (BitValue > BitMax)
                    {
                        Vinkel = (System.Math.PI * (grpVinkel * (BitMax - BitMin))) / 180;
                    }
                    else if (BitValue < BitMin)
                    {
                        Vinkel = 0;
                    }
                    else if (BitValue >= BitMin && BitValue <= BitMax) 
                    {
                        Vinkel = ((System.Math.PI * (grpVinkel * (c_BitValue - BitMin))) / 180);
                    }

                    if (RotationMedurs == true)
                    {
                        // Both directions subtract MinVinkel, so the offset is measured from minus
                        // MinVinkel. Continuing the example: 120 - 300 = -180 degrees.
                        Vinkel = Vinkel - ((System.Math.PI * c_minvinkel) / 180);
                    }
                    else
                    {
                        Vinkel = Vinkel - ((System.Math.PI * c_minvinkel) / 180);
                    }

                    // Screen y grows downward, so a growing angle turns the needle clockwise on
                    // screen. The endpoint is the pivot plus length times (cos, sin). Example:
                    // -180 degrees, length 50, pivot (60,60) gives an endpoint of (10,60).
                    OnScreenObject.DrawLine(myPen, c_Origo_X, c_Origo_Y, System.Convert.ToInt32(System.Math.Cos(Vinkel) * NeedleLength) + c_Origo_X,
                        System.Convert.ToInt32(System.Math.Sin(Vinkel) * NeedleLength) + c_Origo_Y);

                    OnScreenObject.Dispose();

                    // Hands the composed frame to the visible picture box and releases the one
                    // it showed.
                    Image shown = OnScreenBackground.Image;
                    OnScreenBackground.Image = OffScreenBackground;
                    if (shown != null)
                    {
                        shown.Dispose();
                    }

                    
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Gauge.BitValue B", error.Message);
                }
                
            }//SET
        }

        /// <summary>
        /// Reads the value for the current ID and Port from WhiteBoard and redraws only if it
        /// changed. The flag array is not read here, so every call rechecks this gauge's input. The
        /// work is timed with a StopWatch labelled "Gauge".
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // Called on every update, including those forced by setters and by COM_Online.
                WB.updateWatchdog();
                StopWatch Stoppur = new StopWatch("Gauge");
                Stoppur.Start();

                byte Varde = WB.getInData(ID, Port);
                // Skips the redraw when nothing changed. Setters force their own redraw with
                // BitValue = BitValue before calling here.
                if (Varde != BitValue)
                {
                    BitValue = Varde;
                }

                Stoppur.Stop();
                Stoppur = null;
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Gauge.WB_indataChanged", error.Message);
            }
        }

        /// <summary>
        /// Returns a new bitmap that is the input turned clockwise by 0, 90, 180 or 270 degrees;
        /// any other angle is treated as 180. A nonzero i_Mirror adds a flip whose axis depends on
        /// the angle: at 0 it mirrors left to right, and at 270 it swaps x and y. The input is not
        /// changed. On an exception the error is reported and the partly filled bitmap, or null, is
        /// returned.
        /// </summary>
        public Bitmap Bitmap_Rotate(int i_Degree, int i_Mirror, Bitmap bmp)
        {
            Bitmap RotatedBmp = null;
            try
            {
                switch (i_Degree)
                {
                    case 0:
                        break;

                    case 90:
                        break;

                    case 180:
                        break;

                    case 270:
                        break;

                    default:
                        i_Degree = 180;
                        break;

                } // Switch 

                // Example: a 40x20 input gives a 20x40 result for 90 or 270 degrees.
                if (i_Degree == 90 || i_Degree == 270) // Actually, in these cases image will be flipped
                    RotatedBmp = new Bitmap(bmp.Height, bmp.Width); // that's why width and height are swapped here

                if (i_Degree == 0 || i_Degree == 180) // otherwise, there is no need to swap them
                    RotatedBmp = new Bitmap(bmp.Width, bmp.Height);

                // Walks every source pixel once with GetPixel and SetPixel and writes it to its
                // mapped position, so the cost grows with the pixel count.
                for (int i = 0; i < bmp.Width; i++)
                {
                    for (int j = 0; j < bmp.Height; j++)
                    {
                        if (i_Degree == 0)
                        {
                            //0=No Mirror + 0 degree rotation
                            if (i_Mirror == 0)
                            {
                                RotatedBmp.SetPixel(i, j, bmp.GetPixel(i, j));
                            }
                            else
                            {
                                RotatedBmp.SetPixel(RotatedBmp.Width - 1 - i, j, bmp.GetPixel(i, j));
                            }
                        }
                        if (i_Degree == 90)
                        {
                            //90=No Mirror + 90 degree rotation
                            if (i_Mirror == 0)
                            {
                                // Trace for a 4x2 input and a 2x4 output: source (0,0) lands at
                                // (1,0). The top-left corner moves to the top-right, a clockwise
                                // quarter turn.
                                RotatedBmp.SetPixel(RotatedBmp.Width - 1 - j, i, bmp.GetPixel(i, j));
                            }
                            else
                            {
                                RotatedBmp.SetPixel(RotatedBmp.Width - 1 - j, RotatedBmp.Height - 1 - i, bmp.GetPixel(i, j));
                            }
                        }
                        if (i_Degree == 180)
                        {
                            //180=No Mirror + 180 degree rotation
                            if (i_Mirror == 0)
                            {
                                // Both coordinates are reversed, so source (0,0) of a 4x2 image
                                // lands at (3,1), the opposite corner.
                                RotatedBmp.SetPixel(RotatedBmp.Width - 1 - i, RotatedBmp.Height - 1 - j, bmp.GetPixel(i, j));
                            }
                            else
                            {
                                RotatedBmp.SetPixel(i, RotatedBmp.Height - 1 - j, bmp.GetPixel(i, j));
                            }
                        }
                        if (i_Degree == 270)
                        {
                            //270=No Mirror + 270 degree rotation
                            if (i_Mirror == 0)
                            {
                                // Trace for a 4x2 input and a 2x4 output: source (0,0) lands at
                                // (0,3). The top-left corner moves to the bottom-left, three
                                // clockwise quarter turns.
                                RotatedBmp.SetPixel(j, RotatedBmp.Height - 1 - i, bmp.GetPixel(i, j));
                            }
                            else
                            {
                                RotatedBmp.SetPixel(j, i, bmp.GetPixel(i, j));
                            }
                        }
                    }
                }

                return RotatedBmp;
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Gauge.Rotate", error.Message);
                return RotatedBmp;
            }
          
        }
    }


}
