/*
 * Shows the current time as text on a panel and, when tapped, opens a shared date and time dialog.
 * The constructor gets the shared WhiteBoard instance, fills the panel with a label and starts a
 * 500 ms timer. Each tick of that timer rebuilds the label text from the system clock. The seconds
 * part is added only while VisaSekunder is true, so changing that property takes effect on the
 * next tick. Errors in the constructor, the font setter and the tap handlers go to
 * WhiteBoard.NotifyAboutError instead of being thrown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace JalnoNia
{
    public class SetTime : Panel
    {
        [DllImport("coredll.dll", SetLastError = true)]
        static extern bool SetCursorPos(int X, int Y);

        private string cName;
        /// <summary>
        /// Read through VisaSekunder on every tick; it starts true, so seconds show until a caller
        /// turns them off.
        /// </summary>
        private bool cVisaSekunder;
        private System.Windows.Forms.Label cText1;
        /// <summary>
        /// One-shot timer: its tick disables it after bringing the main panel forward, so each
        /// Enabled = true gives one action 2 s later.
        /// </summary>
        private Timer ExitTimer;
        private string AppPath;
        private WhiteBoard WB;
        private Timer Update_time; 
        private Timer TriggFilterTimer = new Timer();
   
        
        public SetTime()
        {
            try
            {
                
                WB = WhiteBoard.GetInstance();
                
                cText1 = new Label();
                this.Controls.Add(cText1);
                cText1.Parent = this;
                cText1.Left = 0;
                // The label fills the panel, also after the loader sizes it, and passes its taps on.
                cText1.Width = this.Width;
                cText1.Top = 0;
                cText1.Height = this.Height;
                cText1.Dock = DockStyle.Fill;
                cText1.MouseDown += new MouseEventHandler(cText1_MouseDown);
                cText1.TextAlign = ContentAlignment.TopCenter;

                Update_time = new Timer();
                // The handler is attached while the timer is off, and the interval is set before
                // it is switched on, so the first tick comes 500 ms after construction.
                Update_time.Enabled = false;
               
                Update_time.Tick += new EventHandler(Update_time_Tick);
                
                
                Update_time.Interval = 500;
                Update_time.Enabled = true;
                


                AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                cName = "";
                cVisaSekunder = true;

                ExitTimer = new Timer();
                ExitTimer.Interval = 2000;
                ExitTimer.Tick += new EventHandler(ExitTimer_Tick);
            }
            catch (Exception e)
            {
                // WB is checked because the exception may come from WhiteBoard.GetInstance itself,
                // which would leave it null.
                if (WB != null)
                {
                    WB.NotifyAboutError("SetTime.SetTime", e.Message);
                }
            }
        }

        private void Update_time_Tick(object sender, System.EventArgs e)
        {

            // The timer is stopped while the text is built and restarted at the end, so a slow
            // update cannot queue a second tick on top of the first.
            Update_time.Enabled = false;

            string Klockslag;
            // One reading of the clock, so the fields belong to the same moment.
            System.DateTime Now = System.DateTime.Now;

            
            // Each field is zero-padded to two digits, e.g. 9:05:03 becomes 09:05:03, or 09:05
            // when seconds are hidden.
            if (Now.Hour < 10)
                Klockslag = "0" + Now.Hour;
            else
                Klockslag = Convert.ToString(Now.Hour);


            Klockslag += ":";

            if (Now.Minute < 10)
                Klockslag += "0" + Now.Minute;
            else
                Klockslag += Now.Minute;

            if (VisaSekunder == true)
            {
                Klockslag += ":";

                if (Now.Second < 10)
                    Klockslag += "0" + Now.Second;
                else
                    Klockslag += Now.Second;
            }

            cText1.Text = Klockslag;
            Update_time.Enabled = true;
        }

        /// <summary>
        /// Returnerar font som man valt
        /// Skickar man med en font sa andras
        /// </summary>
        public Font FontSettings
        {
            get { return cText1.Font; }
            set
            {
                try
                {
                    // A new Font is built from the given name, size and style, so the label does
                    // not hold the caller's Font object; Invalidate then asks for a repaint.
                    cText1.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("SetTime.Font", e.Message);
                }
            }
        }

        /// <summary>
        /// Metod som ar = name property
        /// Anvands for att returnera namnet pa denna
        /// </summary>
        public string Name
        {
            get { return cName; }
            set { cName = value; }
        }

        /// <summary>
        /// Boolean for om sekunder ska visas
        /// TRUE ger 12:28:34
        /// FALSE ger 12:28
        /// </summary>
        public bool VisaSekunder
        {
            get { return cVisaSekunder; }
            set { cVisaSekunder = value; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            
            try
            {
                WB.updateWatchdog();
         
                // One SetDateTime form is created on the first tap and kept on WhiteBoard, so
                // later taps, and any other code that reads WB.SetTimeForm, reuse the same
                // instance.
                if (WB.SetTimeForm == null)
                {
                   
                    WB.SetTimeForm = new SetDateTime();
                }
                WB.SetTimeForm.Show();
                WB.SetTimeForm.BringToFront();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("SetTime.OnMouseDown", ex.Message);
            }
        }

        private void cText1_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void ExitTimer_Tick(object sender, EventArgs e)
        {
            try
            {

               WB.updateWatchdog();
                // The null check lets the timer fire before the main form exists without raising
                // an exception.
                if (WB.GrundForm != null)
                {
                    WB.GrundForm.Form1Panel.BringToFront();
                    
                }
                ExitTimer.Enabled = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("SetTime.ExitTimer_Tick", ex.Message);
            }
        }
               
   }

                   

  
}
