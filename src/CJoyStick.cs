/*
 * A touch joystick panel made of a full-size background picture with a smaller marker picture on
 * top. Dragging the marker, or touching the background when FreeClick is set, moves the marker
 * under the finger and turns its position into X and Y values within X_BitMin..X_BitMax and
 * Y_BitMin..Y_BitMax. The X_Value and Y_Value setters clamp these values and pass them to
 * WhiteBoard.SetDataToSend with the configured ID and port. Releasing with ReturnToCenter set
 * recenters the marker and sends the midpoints, and while Locked a touch opens a LockedForm
 * instead. setNewXYValues does the same mapping for a given coordinate and also raises
 * DataUpdated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace JalnoNia
{
    public class CJoyStick: Panel
    {
        /// <summary>
        /// When true, left-button moves show a LockedForm instead of changing any value.
        /// </summary>
        private bool cLocked;
        /// <summary>
        /// ID and port under which the X value is passed to WB.SetDataToSend; Y has its own pair
        /// below.
        /// </summary>
        private byte cX_NedtrycktID;
        private byte cX_NedtrycktPort;

        private byte cY_NedtrycktID;
        private byte cY_NedtrycktPort;

        /// <summary>
        /// Range the X value is mapped into and clamped to; it also gives the centre value (min +
        /// max) / 2.
        /// </summary>
        private int cX_BitMin;
        private int cX_BitMax;
        /// <summary>
        /// Last value given to X_Value, stored unclamped even when a clamped value was sent.
        /// </summary>
        private int cX_Value;

        private int cY_BitMin;
        private int cY_BitMax;
        private int cY_Value;

        private string cImgMarkerStr;
        private PictureBox cMarker;

        /// <summary>
        /// Ticks every 50 ms when enabled; both drag handlers switch it off when a move starts.
        /// </summary>
        private Timer ReturnToCenterTimer;

        private SolidBrush redBrush;
        private string cImgBackgroundStr;
        private PictureBox cBackground;
        public Image cTmp;
        private WhiteBoard WB;
        public bool isPressed;

        // Event declaration
        public event ChangedEventHandler DataUpdated;

        // Method to raise the event
        public virtual void OnDataUpdated(EventArgs e)
        {
            // Check if there are any Subscribers
            if (DataUpdated != null)
            {
                // Call the Event handlers
                // The this parameter specfies that 
                // the current object is the sender
                DataUpdated(this, e);
            }

        }

        private bool cReturnToCenter;
        /// <summary>
        /// When false, touches on the background are ignored, and only dragging the marker moves
        /// the joystick.
        /// </summary>
        private bool cFreeClick;
        /// <summary>
        /// Flip the mapping in the drag handlers so that X grows toward the left or Y grows
        /// downward; setNewXYValues does not read them.
        /// </summary>
        public bool InvertX;
        public bool InvertY;

        public CJoyStick()
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();

            try
            {
                // --- LA TILL BILDER OCH SETTINGS ---
                cBackground = new PictureBox();
                // The background fills the panel and stretches its image to it. The marker is
                // added after it and brought to the front, so it is drawn above the background and
                // receives the touches that land on it.
                cBackground.SizeMode = PictureBoxSizeMode.StretchImage;
                cBackground.Dock = DockStyle.Fill;
               

                this.Controls.Add(cBackground);
                // Both pictures cover the panel, so the joystick handles touches through their
                // events rather than the panel's own.
                cBackground.MouseUp += new MouseEventHandler(cBackground_MouseUp);
                cBackground.MouseMove += new MouseEventHandler(cBackground_MouseMove);
                cBackground.MouseDown += new MouseEventHandler(cBackground_MouseDown);

                // La till marker
                cMarker = new PictureBox();
                this.Controls.Add(cMarker);
                cMarker.BringToFront();
                cMarker.SizeMode = PictureBoxSizeMode.CenterImage;

                cMarker.MouseUp += new MouseEventHandler(Marker_MouseUp);
                cMarker.MouseMove += new MouseEventHandler(cMarker_MouseMove);
                cMarker.MouseDown += new MouseEventHandler(cMarker_MouseDown);

                ReturnToCenterTimer = new System.Windows.Forms.Timer();
                ReturnToCenterTimer.Interval = 50;
                ReturnToCenterTimer.Tick += new EventHandler(ReturnToCenterTimer_Tick);
    
                // Skapa RedBrush
                redBrush = new SolidBrush(Color.Red);
                // Startar MetodJoyStick_Resize for ev ändring
                JoyStick_Resize(this, EventArgs.Empty);
                // The resize handler is called once directly before it is attached, so whatever it
                // does also applies to the initial size.
                this.Resize += new EventHandler(JoyStick_Resize);
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("JoyStick.JoyStick", e.Message);
            }
        }

        /// <summary>
        /// Metoden ar som Locked property
        /// </summary>
        public bool Locked
        {
            get { return cLocked; }
            set { cLocked = value; }
        }

        /// <summary>
        /// Metod som ar = XNedtrycktID property
        /// Styrs med data i bit
        /// </summary>
        public byte X_NedtrycktID
        {
            get { return cX_NedtrycktID; }
            set
            {
                try
                {
                    // Each assignment also calls WB.setAktivaUt with the new ID and true.
                    cX_NedtrycktID = value;
                    WB.setAktivaUt(cX_NedtrycktID, true);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("JoyStick.X_NedtrycktID", e.Message);
                }
            }
        }

        /// <summary>
        /// Metod som ar = XNedtrycktPort property
        /// Styrs med data i bit
        /// </summary>
        public byte X_NedtrycktPort
        {
            get { return cX_NedtrycktPort; }
            set { cX_NedtrycktPort = value; }
        }


        public int X_BitMin
        {
            get { return cX_BitMin; }
            set { cX_BitMin = value; }
        }


        public int X_BitMax
        {
            get { return cX_BitMax; }
            set { cX_BitMax = value; }
        }

        public int X_Value
        {
            get { return cX_Value; }
            set 
            { 
                try
                {
                    // The raw value is stored, but the value sent is clamped: with X_BitMin 0 and
                    // X_BitMax 200, setting 250 stores 250 and sends 200. Because of the cast to
                    // byte, only values from 0 to 255 pass through unchanged.
                    cX_Value = value;
                    if (value < X_BitMin)
                    {
                        WB.SetDataToSend(cX_NedtrycktID, cX_NedtrycktPort, (byte)X_BitMin);
                    }
                    if (value > X_BitMax)
                    {
                        WB.SetDataToSend(cX_NedtrycktID, cX_NedtrycktPort, (byte)X_BitMax);
                    }
                    if (value >= X_BitMin && value <= X_BitMax)
                    {
                        WB.SetDataToSend(cX_NedtrycktID, cX_NedtrycktPort, (byte)cX_Value);
                    }
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("JoyStick.X_Value", e.Message);
                }
            }
        }

        /// <summary>
        /// Metod som ar = YNedtrycktID property
        /// Styrs med data i bit
        /// </summary>
        public byte Y_NedtrycktID
        {
            get { return cY_NedtrycktID; }
            set
            {
                try
                {
                    cY_NedtrycktID = value;
                    WB.setAktivaUt(cY_NedtrycktID, true);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("JoyStick.Y_NedtrycktID", e.Message);
                }
            }
        }

        /// <summary>
        /// Metod som ar = YNedtrycktPort property
        /// Styrs med data i bit
        /// </summary>
        public byte Y_NedtrycktPort
        {
            get { return cY_NedtrycktPort; }
            set { cY_NedtrycktPort = value; }
        }

        /// <summary>
        /// Metod som ar = Y_BitMin property
        /// Styrs med data skickat i bit
        /// </summary>
        public int Y_BitMin
        {
            get { return cY_BitMin; }
            set { cY_BitMin = value; }
        }

        /// <summary>
        /// Metod som ar = Y_BitMax property
        /// Styrs med data i bit
        /// </summary>
        public int Y_BitMax
        {
            get { return cY_BitMax; }
            set { cY_BitMax = value; }
        }


        public int Y_Value
        {
            get { return cY_Value; }
            set 
            {
                try
                {
                    // Same clamping as X_Value, using the Y range, ID and port.
                    cY_Value = value;
                    if (value < Y_BitMin)
                    {
                        WB.SetDataToSend(cY_NedtrycktID, cY_NedtrycktPort, (byte)Y_BitMin);
                    }
                    if (value > Y_BitMax)
                    {
                        WB.SetDataToSend(cY_NedtrycktID, cY_NedtrycktPort, (byte)Y_BitMax);
                    }
                    if (value >= Y_BitMin && value <= Y_BitMax)
                    {
                        WB.SetDataToSend(cY_NedtrycktID, cY_NedtrycktPort, (byte)cY_Value);
                    }
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("JoyStick.Y_Value", e.Message);
                }
            }
        }

        /// <summary>
        /// Berakna varden for X och Y och skicka data
        /// </summary>
        /// <param name="screenPosX">aktiv koord i skarmen ex. 127</param>
        /// <param name="screenPosY">aktiv koord i skarmen ex 167</param>
        public void setNewXYValues(int screenPosX, int screenPosY)
        {
            try
            {
                int tmpX_NedtrycktMinMax = Convert.ToInt32(((X_BitMax - X_BitMin) / 2) + 0.5F);
                int tmpY_NedtrycktMinMax = Convert.ToInt32(((Y_BitMax - Y_BitMin) / 2) + 0.5F);

                int xPos;
                int yPos;

                // Kolla X - Om startpos kommer utanfor Joysticken ska det ej bli fel data skickade
                if (screenPosX >= 0 && screenPosX <= this.Width)
                {
                    // Touches inside 0..Width are scaled; touches outside snap to the ends of the
                    // range.
                    xPos = screenPosX;

                    // Position across the width as a fraction, e.g. x 50 on a 200-pixel panel
                    // gives 0.25; with X_BitMin 0 and X_BitMax 100 that becomes 0.25 * 100 + 0.5 =
                    // 25.5, truncated to 25. The scaled fraction is added to X_BitMin.
                    float xPosProcentuellt = (float)xPos / (float)this.Width; 

                    // X - prevent Div ZERO.
                    if (X_BitMax > X_BitMin)
                    {
                        tmpX_NedtrycktMinMax = (int)(X_BitMin + (xPosProcentuellt * (X_BitMax - X_BitMin)) + 0.5);
                    }
                    else
                    {
                        // A zero or reversed span uses X_BitMax directly.
                        tmpX_NedtrycktMinMax = X_BitMax;
                    }
                }
                else
                {
                    // Felaktigt varde for start-Pos. Utanfor skarmen
                    if (screenPosX < 0)
                    {
                        // A touch left of the panel gives the minimum, and one right of it gives
                        // the maximum.
                        tmpX_NedtrycktMinMax = X_BitMin;
                    }
                    if (screenPosX > this.Width)
                    {
                        tmpX_NedtrycktMinMax = X_BitMax;
                    }
                }

                // Kolla Y
                if (screenPosY >= 0 && screenPosY <= this.Height)
                {
                    // Screen Y grows downward, so the axis is flipped: on a 100-pixel panel a
                    // touch at y 25 becomes 75, or 0.75 of the span, so the top edge gives the
                    // largest value.
                    yPos = this.Height - screenPosY;

                    float yPosProcentuellt = (float)yPos / (float)this.Height;

                    // Y - Prevent Div ZERO.
                    if (Y_BitMax > Y_BitMin)
                    {
                        tmpY_NedtrycktMinMax = (int)(Y_BitMin + (yPosProcentuellt * (Y_BitMax - Y_BitMin)) + 0.5);
                    }
                    else
                    {
                        tmpY_NedtrycktMinMax = Y_BitMax;
                    }

                }
                else
                {
                    // Felaktigt varde for start-Pos. Utanfor skarmen
                    if (screenPosY < 0)
                    {
                        // A touch above the panel gives Y_BitMax and one below it gives Y_BitMin,
                        // matching the flipped axis.
                        tmpY_NedtrycktMinMax = Y_BitMax;
                    }
                    if (screenPosY > this.Height)
                    {
                        tmpY_NedtrycktMinMax = Y_BitMin;
                    }
                }

                // Skickat data i RXBit[]
                X_Value = tmpX_NedtrycktMinMax;
                Y_Value = tmpY_NedtrycktMinMax;
                // Only this method raises DataUpdated; the touch handlers send their values
                // through the setters without raising it.
                OnDataUpdated(EventArgs.Empty);
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("JoyStick.setNewXYValues", e.Message);
            }

        }
 
        /// <summary>
        /// Returnerar om joysticken kan klickas i elr bara pa markern
        /// </summary>
        public bool FreeClick
        {
            get { return cFreeClick; }
            set { cFreeClick = value; }
        }

        /// <summary>
        /// Returnerar om joysticken ska aterga till mittenlaget
        /// </summary>
        public bool ReturnToCenter
        {
            get { return cReturnToCenter; }
            set { cReturnToCenter = value; }
        }

        /// <summary>
        /// Bildnamn att anvandas vid konstruktorn
        /// Skicka med bilden som ska visas
        /// </summary>
        public string ImgBackgroundStr
        {
            get { return cImgBackgroundStr; }
            set
            {
                try
                {
                    // Image files are looked up in the application's directory; if the file is
                    // missing, a message box is shown and the property keeps its old value.
                    string AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(AppPath + "\\" + value) == true)
                    {
                        
                        cImgBackgroundStr = value;
                        cBackground.Image = Helpers.LoadBitmap(AppPath + "\\" + value);

                        // The marker is centred using integer halves, e.g. a 200 by 200 panel and
                        // a 40 by 40 marker give Top and Left 80.
                        cMarker.Top = Convert.ToInt32(this.Height / 2 - cMarker.Height / 2);
                        cMarker.Left = Convert.ToInt32(this.Width / 2 - cMarker.Width / 2);
                    }
                    else
                    {
                        MessageBox.Show("Joystick - Can not find the image: " + value);
                    }
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("JoyStick.ImgBackgroundStr", e.Message);
                }
            }

        }

        public string ImgMarkerStr
        {
            get { return cImgMarkerStr; }
            set
            {
                try
                {
                    string AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(AppPath + "\\" + value) == true)
                    {
                        cImgMarkerStr = value;
                        cMarker.Image = Helpers.LoadBitmap(AppPath + "\\" + value);

                        // The marker takes the image's own size, so the centring below uses the
                        // new dimensions.
                        cMarker.Width = cMarker.Image.Width;
                        cMarker.Height = cMarker.Image.Height;
                        cMarker.Top = Convert.ToInt32(this.Height / 2 - cMarker.Height / 2);
                        cMarker.Left = Convert.ToInt32(this.Width / 2 - cMarker.Width / 2);
                    }
                    else
                    {
                        MessageBox.Show("Joystick - Can not find the image: " + value);
                    }
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("JoyStick.ImgMarkerStr", e.Message);
                }

            }
        }

        private void InitializeComponent()
        {
        }

        private void JoyStick_Resize(object sender, EventArgs e)
        {
            // A new size centres the marker again, as the images do when they are set.
            cMarker.Top = Convert.ToInt32(this.Height / 2 - cMarker.Height / 2);
            cMarker.Left = Convert.ToInt32(this.Width / 2 - cMarker.Width / 2);
        }

        /// <summary>
        /// Flytta markern i BackGround - Positionen returneras i MouseEventArgs e som e.X e.Y
        /// X - Vänster till höger
        /// Y - Uppifrån och ner
        /// </summary>
        private void cBackground_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (WB.COM.WatchDog != null)
                {
                    WB.COM.WatchDog.GUI_IS_ALIVE();
                }
                // Only left-button events move the joystick; MouseDown is routed here too, so a
                // single tap acts like a move.
                if (e.Button == MouseButtons.Left)
                {
                    // A new LockedForm is created and stored on WhiteBoard for every move event
                    // while Locked.
                    if (Locked)
                    {
                        WB.lockedForm = new LockedForm();
                        WB.lockedForm.Show();
                    }
                    else
                    {


                        if (FreeClick)
                        {
                            ReturnToCenterTimer.Enabled = false;

                            //Flytta markerpositionen till muspekarens position minus höjden pa markern
                            if (e.X < 0)
                            {
                                // The marker centre follows the touch point but is clamped to
                                // 0..Width, so at the edges the marker can hang half outside the
                                // panel.
                                cMarker.Left = Convert.ToInt32(-(cMarker.Width / 2));
                            }
                            else
                            {
                                cMarker.Left = Convert.ToInt32(Math.Min(e.X, this.Width) - (cMarker.Width / 2));
                            }

                            if (e.Y < 0)
                            {
                                cMarker.Top = Convert.ToInt32(-(cMarker.Height / 2));
                            }
                            else
                            {
                                cMarker.Top = Convert.ToInt32(Math.Min(e.Y, this.Height) - (cMarker.Height / 2));
                            }
                            // The values use the raw touch point, not the clamped marker centre,
                            // so a touch past the right or bottom edge gives a value beyond the
                            // range, which the setter then clamps.
                            int tmpX = e.X;
                            int tmpY = e.Y;
                            float procentX = 0;
                            if (this.Width > 0)
                            {
                                // Span per pixel: X_BitMin 0 and X_BitMax 200 on a 100-pixel panel
                                // give 2, so a touch at x 30 sends 60, or 140 with InvertX. A zero
                                // size leaves the factor at 0, which keeps the value at the end of
                                // the range.
                                procentX = (X_BitMax - X_BitMin) / (float)this.Width;
                            }

                            float procentY = 0;
                            if (this.Height > 0)
                            {
                                procentY = (Y_BitMax - Y_BitMin) / (float)this.Height;
                            }

                            if (this.InvertX)
                            {
                                if (tmpX < 0)
                                {
                                    X_Value = X_BitMax;
                                }
                                else
                                {
                                    X_Value = Convert.ToInt32(X_BitMax - (procentX * tmpX));
                                }
                            }
                            else
                            {
                                if (tmpX < 0)
                                {
                                    X_Value = X_BitMin;
                                }
                                else
                                {
                                    X_Value = Convert.ToInt32(X_BitMin + (procentX * tmpX));
                                }
                            }

                            if (this.InvertY)
                            {
                                if (tmpY < 0)
                                {
                                    Y_Value = Y_BitMin;
                                }
                                else
                                {
                                    Y_Value = Convert.ToInt32(Y_BitMin + (procentY * tmpY));
                                }
                            }
                            else
                            {
                                // Without InvertY the axis is flipped, so the top edge gives
                                // Y_BitMax.
                                if (tmpY < 0)
                                {
                                    Y_Value = Y_BitMax;
                                }
                                else
                                {
                                    Y_Value = Convert.ToInt32(Y_BitMax - (procentY * tmpY));
                                }
                            }


                            // Uppdatera viewn
                            this.Refresh();
                            if (WB.COM.WatchDog != null)
                            {
                                WB.COM.WatchDog.GUI_IS_ALIVE();
                            }
                            // Sleeping 30 ms on the UI thread after each update limits how fast
                            // moves are processed.
                            System.Threading.Thread.Sleep(30);

                        }
                    }
                }
            }
            catch (Exception f)
            {
                WB.NotifyAboutError("JoyStick.cBackground_MouseMove", f.Message);
            }
        }

        /// <summary>
        /// A tap is handled by the same logic as a move.
        /// </summary>
        private void cBackground_MouseDown(object sender, MouseEventArgs e)
        {
            cBackground_MouseMove(sender, e);
        }

        /// <summary>
        /// On release with ReturnToCenter set, the marker is centred and both axes get the integer
        /// midpoint, e.g. 0 and 255 give 127. With ReturnToCenter false, the marker and the last
        /// values stay as they are.
        /// </summary>
        private void cBackground_MouseUp(object sender, MouseEventArgs e)
        {
            if (ReturnToCenter)
            {
                //Gör sa att markerns position flyttar sig till mitten
                cMarker.Top = Convert.ToInt32(this.Height / 2 - cMarker.Height / 2);
                cMarker.Left = Convert.ToInt32(this.Width / 2 - cMarker.Width / 2);


                X_Value = (X_BitMax + X_BitMin) / 2;
                Y_Value = (Y_BitMax + Y_BitMin) / 2;

                // Uppdatera viewn
                this.Refresh();
            }
        }



        /// <summary>
        /// Same recentring as cBackground_MouseUp, for a release that lands on the marker.
        /// </summary>
        private void Marker_MouseUp(object sender, MouseEventArgs e)
        {
            if (ReturnToCenter)
            {
                //Gör sa att markerns position flyttar sig till mitten
                cMarker.Top = Convert.ToInt32(this.Height / 2 - cMarker.Height / 2);
                cMarker.Left = Convert.ToInt32(this.Width / 2 - cMarker.Width / 2);


                X_Value = (X_BitMax + X_BitMin) / 2;
                Y_Value = (Y_BitMax + Y_BitMin) / 2;

                // Uppdatera viewn
                this.Refresh();
            }
        }

        private void cMarker_MouseDown(object sender, MouseEventArgs e)
        {
            cMarker_MouseMove(sender, e);
        }

        private void cMarker_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (WB.COM.WatchDog != null)
                {
                    WB.COM.WatchDog.GUI_IS_ALIVE();
                }
                if (e.Button == MouseButtons.Left)
                {
                    if (Locked)
                    {
                        WB.lockedForm = new LockedForm();
                        WB.lockedForm.Show();
                    }
                    else
                    {
                        // Dragging the marker works whether or not FreeClick is set.
                        ReturnToCenterTimer.Enabled = false;

                        // Marker events report coordinates relative to the marker, so its Left and
                        // Top are added to get panel coordinates.
                        int tmpX = e.X + cMarker.Left;
                        int tmpY = e.Y + cMarker.Top;

                        //Flytta markerpositionen till muspekarens position minus höjden pa markern
                        if (tmpX < 0)
                        {
                            cMarker.Left = Convert.ToInt32(-(cMarker.Width / 2));
                        }
                        else
                        {
                            cMarker.Left = Convert.ToInt32(Math.Min(tmpX, this.Width) - (cMarker.Width / 2));
                        }

                        if (tmpY < 0)
                        {
                            cMarker.Top = Convert.ToInt32(-(cMarker.Height / 2));
                        }
                        else
                        {
                            cMarker.Top = Convert.ToInt32(Math.Min(tmpY, this.Height) - (cMarker.Height / 2));
                        }

                        // Flytta markern och rita den nya bilden
                        int middleTmpX = cMarker.Left + (cMarker.Width / 2);
                        int middleTmpY = cMarker.Top + (cMarker.Height / 2);
                        float procentX = 0;
                        if (this.Width > 0)
                        {
                            procentX = (X_BitMax - X_BitMin) / (float)this.Width;
                        }

                        float procentY = 0;
                        if (this.Height > 0)
                        {
                            procentY = (Y_BitMax - Y_BitMin) / (float)this.Height;
                        }

                        if (this.InvertX)
                        {
                            if (middleTmpX < 0)
                            {
                                X_Value = X_BitMax;
                            }
                            else
                            {
                                X_Value = Convert.ToInt32(X_BitMax - Convert.ToInt32(procentX * middleTmpX));
                            }
                        }
                        else
                        {
                            if (middleTmpX < 0)
                            {
                                X_Value = X_BitMin;
                            }
                            else
                            {
                                X_Value = Convert.ToInt32(X_BitMin + Convert.ToInt32(procentX * middleTmpX));
                            }
                        }

                        if (this.InvertY)
                        {
                            if (middleTmpY < 0)
                            {
                                Y_Value = Y_BitMin;
                            }
                            else
                            {
                                Y_Value = Convert.ToInt32(Y_BitMin + Convert.ToInt32(procentY * middleTmpY));
                            }
                        }
                        else
                        {
                            if (middleTmpY < 0)
                            {
                                Y_Value = Y_BitMax;
                            }
                            else
                            {
                                Y_Value = Convert.ToInt32(Y_BitMax - Convert.ToInt32(procentY * middleTmpY));
                            }
                        }

                        // Uppdatera viewn
                        cMarker.Refresh();
                        this.Refresh();
                        if (WB.COM.WatchDog != null)
                        {
                            WB.COM.WatchDog.GUI_IS_ALIVE();
                        }
                        System.Threading.Thread.Sleep(30);
                    }
                }
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("JoyStick.cMarker_MouseMove", e1.Message);
            }
        }

        private void ReturnToCenterTimer_Tick(object sender, EventArgs e)
        {
        }



        /// <summary>Lets go of the marker when another screen is shown.</summary>
        public void releaseAllControlOnLeave()
        {
            cBackground_MouseUp(this, null);
        }
    }
}
