/*
 * One screen of the project: a borderless child form of the main form, raised by z-order. It
 * keeps a registry of its controls under the numbers 1..32 that the project file gives them; a
 * visual control also joins the screen's Controls. Lock and UnLock pass the key lock on to every
 * control that has one, releaseAllControlOnLeaveWindow lets go of what is held when another
 * screen is shown, and the video registry is started and stopped with the screen. As an alarm
 * screen (LarmID > 0) it tells WB's alarm check when to raise it (filter time, sound, repeat), and
 * with AutomaticHide it hides itself HideTimeInSec seconds after it is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class Windows : Form
    {
        private WhiteBoard WB;
        private string cBackground = "";
        private bool cLocked;
        /// <summary>Every registered object, in the order it came, for Lock, release and the saved values.</summary>
        private List<object> all = new List<object>();
        private Dictionary<string, object[]> registry = new Dictionary<string, object[]>();

        public string WinName = "";
        public bool usePassword = false;
        public string Password = "";
        public byte LarmID = 0;
        public byte LarmPort = 0;
        public ETriggVal LarmVillkor = ETriggVal.GREATER_THEN;
        public byte LarmValue = 0;
        public byte LarmPrioritet = 0;
        public string LarmSound = "";
        public bool useLarmTimer = false;
        public int LarmIntervall = 10;
        public int LarmFiltertid = 0;
        public bool AutomaticHide = false;
        public int HideTimeInSec = 0;
        /// <summary>Alarm state for LarmCheck: whether the condition holds and since when, and when the screen was last raised.</summary>
        private bool larmHåller, larmVisad;
        private int larmSedan, larmSenast;
        private System.Windows.Forms.Timer HideTimer = new System.Windows.Forms.Timer();

        public Windows()
        {
            WB = WhiteBoard.GetInstance();
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Location = Point.Empty;
            BackgroundImageLayout = ImageLayout.Stretch;
            HideTimer.Tick += new EventHandler(HideTimer_Tick);
        }

        /// <summary>
        /// Called by WB.CheckForAlamsAndShowAlarmWindow on every input update with whether the alarm
        /// condition holds. True (raise the screen now, its LarmSound played) once the condition has
        /// held LarmFiltertid ms, and again every LarmIntervall seconds while it holds if
        /// useLarmTimer; false otherwise, so the operator can leave a raised alarm screen.
        /// </summary>
        public bool LarmCheck(bool holds)
        {
            int nu = Environment.TickCount;
            if (!holds)
            {
                larmHåller = larmVisad = false;
                return false;
            }
            if (!larmHåller)
            {
                larmHåller = true;
                larmSedan = nu;
            }
            if (nu - larmSedan < LarmFiltertid || (larmVisad && !(useLarmTimer && nu - larmSenast >= LarmIntervall * 1000)))
                return false;
            larmVisad = true;
            larmSenast = nu;
            if (LarmSound != "")
                new Sound().Play(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + LarmSound);
            return true;
        }

        /// <summary>With AutomaticHide, a screen that becomes visible hides itself after HideTimeInSec seconds.</summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            HideTimer.Enabled = false;
            if (Visible && AutomaticHide && HideTimeInSec > 0)
            {
                HideTimer.Interval = HideTimeInSec * 1000;
                HideTimer.Enabled = true;
            }
        }

        private void HideTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                HideTimer.Enabled = false;
                Hide();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Windows.HideTimer_Tick", ex.Message);
            }
        }

        /// <summary>Image file beside the executable shown behind the controls; "" clears it.</summary>
        public string Background
        {
            get { return cBackground; }
            set
            {
                cBackground = value;
                try
                {
                    string AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (value == "")
                        BackgroundImage = null;
                    else if (WB.FileExists(AppPath + "\\" + value))
                        BackgroundImage = Helpers.LoadBitmap(AppPath + "\\" + value);
                    else
                        WB.NotifyAboutError("Windows.Background", "Filen " + value + " kan inte hittas.");
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("Windows.Background", e.Message);
                }
            }
        }

        /// <summary>Stores obj under nr (1..32) in the registry of its kind, and shows it when it is a control.</summary>
        private void reg(string kind, int nr, object obj)
        {
            if (nr < 1 || nr > 32 || obj == null)
                return;
            if (!registry.ContainsKey(kind))
                registry[kind] = new object[33];
            registry[kind][nr] = obj;
            if (!all.Contains(obj))
                all.Add(obj);
            if (obj is Control && !Controls.Contains((Control)obj))
            {
                Controls.Add((Control)obj);
                ((Control)obj).BringToFront();
            }
            if (cLocked)
                setLocked(obj, true);
        }

        private object get(string kind, int nr)
        {
            if (nr < 1 || nr > 32 || !registry.ContainsKey(kind))
                return null;
            return registry[kind][nr];
        }

        /// <summary>All registered objects, in the order they were added.</summary>
        public List<object> getAllControls() { return all; }

        public void addBtn(int nr, Buttons o) { reg("Btn", nr, o); }
        public Buttons getBtn(int nr) { return get("Btn", nr) as Buttons; }
        public void addComboBox(int nr, CComboBox o) { reg("ComboBox", nr, o); }
        public CComboBox getComboBox(int nr) { return get("ComboBox", nr) as CComboBox; }
        public void addSetTime(int nr, SetTime o) { reg("SetTime", nr, o); }
        public void addBacklightBtn(int nr, CBacklightButton o) { reg("BacklightBtn", nr, o); }
        public void addValueText(int nr, CValueText o) { reg("ValueText", nr, o); }
        public void addValueTextImg(int nr, CValueTextImg o) { reg("ValueTextImg", nr, o); }
        public void addValueTextTimeMode(int nr, CValueTextTimeMode o) { reg("ValueTextTimeMode", nr, o); }
        public void addRemoteValueTextImg(int nr, CRemoteValueTextImg o) { reg("RemoteValueTextImg", nr, o); }
        public void addVCR(int nr, CValueCountReset o) { reg("VCR", nr, o); }
        public void addVTT(int nr, CValueTextTime o) { reg("VTT", nr, o); }
        public void addVTTPortReset(int nr, CValueTextTimePortReset o) { reg("VTTPortReset", nr, o); }
        public void addJoyStick(int nr, CJoyStick o) { reg("JoyStick", nr, o); }
        public void addGauge(int nr, Cgauge o) { reg("Gauge", nr, o); }
        public void addLabel(int nr, Label o) { reg("Label", nr, o); }
        public void addRegulator(int nr, CRegulator o) { reg("Regulator", nr, o); }
        public void addValueTextImgSettings(int nr, CValueTextImgSettings o) { reg("ValueTextImgSettings", nr, o); }
        public void addValdatorAuoSettings(int nr, CValdatorAutomatik o) { reg("Valdator", nr, o); }
        public void addValdatorAuoSettings2023(int nr, CValdatorAutomatik2023 o) { reg("Valdator2023", nr, o); }
        public void addBerlexSettings(int nr, CBerlex o) { reg("Berlex", nr, o); }
        public void addVictronButton(int nr, CVictronButtons o) { reg("VictronButton", nr, o); }
        public void addVictronLed(int nr, CVictronLed o) { reg("VictronLed", nr, o); }
        public void addVictronValueText(int nr, CVictronValueTextImg o) { reg("VictronValueText", nr, o); }
        public void addVideoCE(int nr, CVideoCE o) { reg("VideoCE", nr, o); }
        public void addBarGraph(int nr, CBarGraph o) { reg("BarGraph", nr, o); }
        public void addCircularCounter(int nr, CCircularCounter o) { reg("CircularCounter", nr, o); }
        public void addChamber(int nr, CChamber o) { reg("Chamber", nr, o); }
        public void addChamberText(int nr, CChamberText o) { reg("ChamberText", nr, o); }
        public void addMessageBox(int nr, CMessageBox o) { reg("MessageBox", nr, o); }
        public void addIntervalLog(int nr, CIntervalLog o) { reg("IntervalLog", nr, o); }
        /// <summary>The object registered under kind (the add method's name without "add") and nr, or null.</summary>
        public object getRegistered(string kind, int nr) { return get(kind, nr); }

        /// <summary>Sets Locked on every control that has it; controls added later start locked.</summary>
        public void Lock()
        {
            cLocked = true;
            foreach (object o in all)
                setLocked(o, true);
        }

        public void UnLock()
        {
            cLocked = false;
            foreach (object o in all)
                setLocked(o, false);
        }

        private void setLocked(object o, bool locked)
        {
            if (o is Buttons) ((Buttons)o).Locked = locked;
            else if (o is CJoyStick) ((CJoyStick)o).Locked = locked;
            else if (o is CValueTextImg) ((CValueTextImg)o).Locked = locked;
            else if (o is CValueTextTimeMode) ((CValueTextTimeMode)o).Locked = locked;
            else if (o is CValueCountReset) ((CValueCountReset)o).Locked = locked;
            else if (o is CValueTextTime) ((CValueTextTime)o).Locked = locked;
            else if (o is CValueTextTimePortReset) ((CValueTextTimePortReset)o).Locked = locked;
            else if (o is CBacklightButton) ((CBacklightButton)o).Locked = locked;
            else if (o is CVictronButtons) ((CVictronButtons)o).Locked = locked;
        }

        /// <summary>Lets go of whatever is held on this screen when another screen is shown.</summary>
        public void releaseAllControlOnLeaveWindow()
        {
            foreach (object o in all)
            {
                if (o is Buttons) ((Buttons)o).releaseAllControlOnLeave();
                else if (o is CComboBox) ((CComboBox)o).Unmark(EventArgs.Empty);
                else if (o is CValueTextImg) ((CValueTextImg)o).releaseAllControlOnLeave();
                else if (o is CJoyStick) ((CJoyStick)o).releaseAllControlOnLeave();
                else if (o is CValueTextTimeMode) ((CValueTextTimeMode)o).releaseAllControlOnLeave();
            }
        }

        public void startAllVideoCEStreams()
        {
            foreach (object o in all)
                if (o is CVideoCE) ((CVideoCE)o).Start();
        }

        public void stopAllVideoCEStreams()
        {
            foreach (object o in all)
                if (o is CVideoCE) ((CVideoCE)o).Stop();
        }
    }
}
