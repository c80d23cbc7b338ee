/*
 * Runs the handheld's link to the machine controller and turns its activity into UI events and log
 * lines. Start opens either a CAN port through the CALNORIA wrapper or a serial link on a
 * background thread running ComFunc.RunCom, then primes and starts the watchdog. Stop tears both
 * down. The comms side raises flags in the shared per-ID array. A 60 ms UI timer turns those flags
 * into InDataChanged events and forces a full refresh after a quiet spell. Status changes go
 * through the On* raisers, which log each transition through the whiteboard. WriteAliveToFile
 * keeps a rolling XML log of main-thread alive stamps.
 */
namespace JalnoNia
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Owns the link state and the threads and timers around it. It is the single place where link
    /// status, charger state and display-setting requests are turned into events.
    /// </summary>
    public class Com
    {
        // Events
        public event EventComStatusChanged ComStatusChanged;
        public event EventConnecting Connecting;
        public event EventDisconnecting Disconnecting;
        public event EventInDataChanged InDataChanged;
        public event EventOffline Offline;
        public event EventOnline Online;
        public event EventTimeOut TimeOut;
        public event EventAskForValueTextSettingData AskForValueTextSettingData;
        public event EventValueTextSettingUpdated ValueTextSettingUpdated;
        public event EventChargerConnected ChargerConnected;
        public event EventChargerDisconnected ChargerDisconnected;

        /// <summary>
        /// Default port and speed. They are read once by the constructor for ComFunc, and copied
        /// again into ComFunc by Start on the serial path. A name of CAN1, CAN2 or CAN3 selects the
        /// CAN path instead.
        /// </summary>
        public string PortName = "COM1";
        public int BaudRate = 38400;

        // Fields
        public DuplexMode Duplex;
        public TransferMode Transfer;
        public PRIORITY Priority;

        public bool StopSendWhenChargerDisconneced;
        public bool isChargerConnected = false;

        /// <summary>
        /// Current link state, written by the On* raisers and read from the UI timer and
        /// Start/Stop. It is volatile so a read on one thread sees a write from another.
        /// </summary>
        private volatile E_ComStatus _ComStatus;
        private int _CodeFromComThread;
        public CALNORIA_wrapper CALNORIA_CAN;

        public ComFunc comFunc;

        public Thread comThread;
        private ThreadStart threadDelegate;

        /// <summary>
        /// One "new data" flag per indata ID, 0x19 = 25 entries, indices 0..24. Volatile applies
        /// only to the array reference, not to the individual elements.
        /// </summary>
        private volatile bool[] _NyIndataID = new bool[0x19];
        private WhiteBoard WB;

        public CWatchDog WatchDog;
        private System.Windows.Forms.Timer UpdateWatchDogTimer;
        private System.Windows.Forms.Timer UpdateGuiTimer;
        /// <summary>
        /// Set when any new indata has arrived since the last UI tick, and cleared by every tick.
        /// </summary>
        private volatile bool _NyIndataFinns;
        private object inDataLock = new object();

        /// <summary>
        /// Counts UI ticks since the last delivered update. It drives the forced full refresh in
        /// UpdateGuiTimer_Tick.
        /// </summary>
        private byte GUI_Update_All_Counter = 0;



        // Methods
        public Com(WhiteBoard whiteboard)
        {
            this.WB = whiteboard;
            // The UI timer is a Windows Forms timer, so its ticks and the InDataChanged handlers
            // run on the UI thread.
            this.UpdateGuiTimer = new System.Windows.Forms.Timer();
            this.UpdateGuiTimer.Interval = 60;
            this.UpdateGuiTimer.Tick += new EventHandler(this.UpdateGuiTimer_Tick);
            this.UpdateGuiTimer.Enabled = true;
            this._ComStatus = E_ComStatus.E_Offline;
            // Logs the initial Offline state through OnComStatusChanged. Handlers subscribed later
            // do not receive this first notice.
            this.OnComStatusChanged(EventArgs.Empty);

            this.CALNORIA_CAN = new CALNORIA_wrapper(whiteboard);

            // ComFunc is built with the default port, speed and modes. Start copies the caller's
            // current values into it before each serial start.
            this.comFunc = new ComFunc(this.WB, this, this.PortName, this.Transfer, this.Priority, this.BaudRate);
            // The same delegate is reused for every new ComThread that Start creates.
            this.threadDelegate = new ThreadStart(this.comFunc.RunCom);
            this.WatchDog = new CWatchDog(WB);
            this.UpdateWatchDogTimer = new System.Windows.Forms.Timer();
            this.UpdateWatchDogTimer.Tick += new EventHandler(this.UpdateWatchDogTimer_Tick);
            // Every 150 ms the UI thread reports itself alive to the watchdog.
            this.UpdateWatchDogTimer.Interval = 150;
            this.UpdateWatchDogTimer.Enabled = true;

        } // public Com(WhiteBoard whiteboard)

        // Properties
        public bool[] nyIndataID
        {
            get
            {
                try
                {
                    return this._NyIndataID;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    this._NyIndataID = value;
                }
                catch (Exception exception)
                {
                    this.WB.NotifyAboutError("nyIndataID.set", exception.Message);
                }
            }
        } // public bool[] nyIndataID

        public bool NyIndataFinns
        {
            get
            {
                return this._NyIndataFinns;
            }
            set
            {
                try
                {
                    this._NyIndataFinns = value;
                }
                catch (Exception exception)
                {
                    this.WB.NotifyAboutError("NyIndataFinns.set", exception.Message);
                }
            }
        } //  public bool NyIndataFinns

        /// <summary>
        /// Runs every 60 ms on the UI thread. It delivers pending indata to the GUI and, after six
        /// ticks without a delivery, forces a refresh of all 25 IDs.
        /// </summary>
        public void UpdateGuiTimer_Tick(object sender, EventArgs e)
        {
            
            try
            {
                // The timer stays disabled while the handler runs because Application.DoEvents
                // below can pump messages, and a nested tick must not run during them.
                this.UpdateGuiTimer.Enabled = false;
                GUI_Update_All_Counter++;
                // New data is delivered only while Online. Delivering it resets the counter, so
                // the forced refresh happens only after a quiet spell.
                if (this.NyIndataFinns && (this.ComStatus == E_ComStatus.E_Online))
                {
                    GUI_Update_All_Counter = 0;
                    this.OnInDataChanged(this.nyIndataID);
                    Application.DoEvents();
                }
                // Example: with no online data, the counter reaches 6 on the sixth tick, about 360
                // ms plus handler time. Every flag is then set and one full update is raised. This
                // happens regardless of link status.
                if (GUI_Update_All_Counter > 5)
                {
                    GUI_Update_All_Counter = 0;
                    int index = 0;
                    do
                    {
                        this.nyIndataID[index] = true;
                        index++;
                    }
                    while (index <= 0x18);
                    this.OnInDataChanged(this.nyIndataID);
                    Application.DoEvents();
                }
                // Flags are cleared after delivery, so each arrival is reported at most once.
                // Anything set by the comms side between delivery and this reset is dropped.
                this.NyIndataFinns = false;
                int i = 0;
                do
                {
                    this.nyIndataID[i] = false;
                    i++;
                }
                while (i <= 0x18);
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.UpdateGuiTimer_Tick", exception.Message);
            }
            finally
            {
                // The timer goes on, so one failing handler does not stop the GUI updates.
                this.UpdateGuiTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Keeps the GUI side of the watchdog fed. Stop disables this timer, and Start enables it
        /// again.
        /// </summary>
        private void UpdateWatchDogTimer_Tick(object sender, EventArgs e)
        {
            this.WatchDog.GUI_IS_ALIVE();

        }

        /// <summary>
        /// Returns true when a link was started. On the serial path, false means the link was not
        /// Offline. On the CAN path, false means the wrapper refused to start. Any exception raises
        /// TimeOut and also returns false.
        /// </summary>
        public bool Start()
        {
            uint  Port=1;

            try
            {
                this.WB.SaveConnectionStatusToFile("Start : " + this.ComStatus.ToString());
                // The CAN path does not check ComStatus, and it never creates ComThread. The
                // CALNORIA wrapper runs that link itself.
                if (this.PortName == "CAN1" || this.PortName == "CAN2" || this.PortName == "CAN3")
                {

                    // Maps the port name to the wrapper's 1-based port number, for example "CAN2"
                    // gives 2.
                    if (this.PortName == "CAN1") Port = 1;
                    if (this.PortName == "CAN2") Port = 2;
                    if (this.PortName == "CAN3") Port = 3;

                    if (this.CALNORIA_CAN.Start(Port))
                    {
                        this.WB.SaveConnectionStatusToFile("CAN Start : True");
                        // Both alive stamps are refreshed before startWatchDog, so the watchdog
                        // does not see stale times from before the start and trip at once.
                        this.WatchDog.GUI_IS_ALIVE();
                        this.WatchDog.Indata_IS_ALIVE();
                        this.WatchDog.GUI_IS_ALIVE();
                        this.UpdateWatchDogTimer.Enabled = true;
                        this.WatchDog.startWatchDog();
                        return true; 
                    }
                    else
                    {
                        this.WB.SaveConnectionStatusToFile("CAN Start : False");
                        return false;
                    }
                }
                else
                {
                    // A serial start is allowed only from Offline. Any other state, including
                    // Timeout, falls through to return false.
                    if (this.ComStatus == E_ComStatus.E_Offline)
                    {
                        // These copies are needed because ComFunc took its settings at
                        // construction. Without them, changes made to Com's fields afterwards
                        // would be ignored.
                        this.comFunc.Duplex = this.Duplex;
                        this.comFunc.Transfer = this.Transfer;
                        this.comFunc.Priority = this.Priority;

                        this.comFunc.PortName = this.PortName;
                        this.comFunc.BaudRate = this.BaudRate;

                        try
                        {
                            if ((this.comThread != null) && (this.comFunc != null))
                            {
                                // Any previous run is asked to stop, given 100 ms to exit, and
                                // then aborted, so only one ComThread touches the port.
                                this.comFunc.StopCom();
                                Thread.Sleep(100);
                            }
                            if (this.comThread != null)
                            {
                                this.comThread.Abort();
                            }
                        }
                        catch (Exception)
                        {
                            this.WB.NotifyAboutError("ERROR -->COM.Start1: ", "");
                        }

                        this.comThread = null;
                        this.comThread = new Thread(this.threadDelegate);
                        // As a background thread it will not keep the process alive on exit.
                        this.comThread.IsBackground = true;
                        this.comThread.Name = "ComThread";
                        this.comThread.Priority = ThreadPriority.AboveNormal;
                        this.comThread.Start();
                        // Gives the new thread a moment to start before the watchdog begins timing
                        // it.
                        Thread.Sleep(100);
                        this.UpdateWatchDogTimer.Enabled = true;
                        this.WatchDog.GUI_IS_ALIVE();
                        this.WatchDog.Indata_IS_ALIVE();
                        this.WatchDog.startWatchDog();
                        this.WatchDog.GUI_IS_ALIVE();
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                this.OnTimeOut(EventArgs.Empty);
                this.WB.NotifyAboutError("ERROR -->COM.Start2: ", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Stops both the serial and the CAN side whatever PortName says. For a non-CAN name the
        /// wrapper is told to stop port 1. It returns false only if an exception escapes.
        /// </summary>
        public bool Stop()
        {

            uint Port = 1;

            try
            {
                this.WB.SaveConnectionStatusToFile("Stop1 : " + this.ComStatus.ToString());
                this.comFunc.StopCom();
                this.WB.SaveConnectionStatusToFile("Stop2 : " + this.ComStatus.ToString());
                if (this.PortName == "CAN1") Port = 1;
                if (this.PortName == "CAN2") Port = 2;
                if (this.PortName == "CAN3") Port = 3;
                this.CALNORIA_CAN.Stop(Port);
                this.WB.SaveConnectionStatusToFile("Stop3 : " + this.ComStatus.ToString());
                // Waits half a second so ComThread can leave RunCom after StopCom before it is
                // aborted.
                Thread.Sleep(500);
                try
                {
                    if (this.comThread != null)
                    {
                        this.comThread.Abort();
                    }
                }
                catch (Exception)
                {
                }
                this.UpdateWatchDogTimer.Enabled = false;
                // The watchdog is stopped after the link, so a deliberate stop is not reported as
                // a link failure.
                this.WatchDog.stopWatchDog();
                // Offline is raised only on a real transition, so an already Offline link does not
                // log or notify twice.
                if (this.ComStatus != E_ComStatus.E_Offline)
                {
                    this.OnOffline(EventArgs.Empty);
                }
                return true;
            }
            catch (Exception e)
            {
                this.WB.SaveConnectionStatusToFile("StopError : " + e.Message);
                this.WB.NotifyAboutError("COM.Stop: ", e.Message);
                return false;
            }
        }

        // Properties
        public E_ComStatus ComStatus
        {
            get
            {
                return this._ComStatus;
            }
            set
            {
            }
        }

        public int LongTimeout
        {
            // The getter always returns 10.
            get
            {
                return 10;
            }
            set
            {
                try
                {
                    if (value < 11)
                    {
                    }
                }
                catch (Exception exception)
                {
                    this.WB.NotifyAboutError("COM.LongTimeout", exception.Message);
                }
            }
        }

        public int CodeFromComThread
        {
            get
            {
                return this._CodeFromComThread;
            }
            set
            {
                this._CodeFromComThread = value;
            }
        }

        /// <summary>
        /// Each delivery to the GUI also counts as a GUI alive stamp, through the whiteboard's COM
        /// reference.
        /// </summary>
        public virtual void OnInDataChanged(bool[] nyIndataID)
        {
            if (this.WB.COM.WatchDog != null)
            {
                this.WB.COM.WatchDog.GUI_IS_ALIVE();
            }

            if (this.InDataChanged != null)
            {
                this.InDataChanged(nyIndataID);
            }
        }

        /// <summary>
        /// The status becomes Timeout only when TimeOut has a subscriber. With none, ComStatus and
        /// the log stay unchanged. The other state raisers below follow the same rule.
        /// </summary>
        public virtual void OnTimeOut(EventArgs e)
        {
            try
            {
                // The status is set before the handlers run, so TimeOut and ComStatusChanged
                // subscribers both see the new state.
                if (this.TimeOut != null)
                {
                    this._ComStatus = E_ComStatus.E_Timeout;
                    this.TimeOut(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnTimeOut", exception.Message);
            }
        }

        public virtual void OnOnline(EventArgs e)
        {
            try
            {
                if (this.Online != null)
                {
                    this._ComStatus = E_ComStatus.E_Online;
                    this.Online(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnOnline", exception.Message);
            }
        }

        public virtual void OnDisconnecting(EventArgs e)
        {
            try
            {
                if (this.Disconnecting != null)
                {
                    this._ComStatus = E_ComStatus.E_Disconnecting;
                    this.Disconnecting(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnDisconnecting", exception.Message);
            }
        }

        public virtual void OnOffline(EventArgs e)
        {
            try
            {
                // Logs the status before and after the switch to Offline, tracing each step of the
                // transition in the connection log.
                this.WB.SaveConnectionStatusToFile("OnOffline 1 " + this._ComStatus.ToString());

                this.WB.SaveConnectionStatusToFile("OnOffline 2 " + this._ComStatus.ToString());

                if (this.Offline != null)
                {
                    // Start's serial path depends on this value. If Offline has no subscriber, the
                    // status is not reset, and a later serial Start returns false.
                    this._ComStatus = E_ComStatus.E_Offline;
                    this.WB.SaveConnectionStatusToFile("OnOffline 3 " + this._ComStatus.ToString());

                    this.Offline(this, e);

                    this.OnComStatusChanged(EventArgs.Empty);
                    this.WB.SaveConnectionStatusToFile("OnOffline 4 " + this._ComStatus.ToString());
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnOffline", exception.Message);
            }
        }

        public virtual void OnConnecting(EventArgs e)
        {
            try
            {
                if (this.Connecting != null)
                {
                    this._ComStatus = E_ComStatus.E_Connecting;
                    this.Connecting(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnConnecting", exception.Message);
            }
        }

        /// <summary>
        /// Reports the current ComStatus to subscribers, then writes one log line per state. Any
        /// state not listed is notified but not logged.
        /// </summary>
        public virtual void OnComStatusChanged(EventArgs e)
        {
            try
            {
                if (this.ComStatusChanged != null)
                {
                    this.ComStatusChanged(this, e, this.ComStatus);
                }
                switch (this.ComStatus)
                {
                    case E_ComStatus.E_Offline:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Offline");
                        break;

                    case E_ComStatus.E_Online:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Online");
                        break;

                    case E_ComStatus.E_Timeout:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Timeout");
                        break;

                    case E_ComStatus.E_Disconnecting:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Disconnecting");
                        break;

                    case E_ComStatus.E_Connecting:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Connecting");
                        break;
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnComStatusChanged", exception.Message);
            }
        }

        /// <summary>
        /// Reacts only when the sender is a CValueTextImgSettings. Subscribers are notified with a
        /// null first argument and this Com as the second. The settings object is then handed to
        /// ComFunc, whose link sends it to the card.
        /// </summary>
        public virtual void OnValueTextSettingUpdated(object sender, EventArgs e)
        {
            
            try
            {
                if (sender is CValueTextImgSettings)
                {
                    if (this.ValueTextSettingUpdated != null)
                    {
                        this.ValueTextSettingUpdated(null, this, e);
                    }
                    if (this.comFunc != null)
                    {
                        this.comFunc.SendValueTextSettingDataToCard = sender as CValueTextImgSettings;

                    }
                    this.WB.SaveConnectionStatusToFile("OnValueTextSettingUpdated");
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnValueTextSettingUpdated", exception.Message);
            }
        }


        /// <summary>
        /// Handles a request to read display-setting data. Subscribers receive the original sender,
        /// and ComFunc's trigger is set to that settings object so the link fetches the data. It
        /// logs the same text as OnValueTextSettingUpdated.
        /// </summary>
        public virtual void OnAskForValueTextSettingData(object sender, EventArgs e)
        {

            try
            {
                if (sender is CValueTextImgSettings)
                {
                    if (this.AskForValueTextSettingData != null)
                    {
                        this.AskForValueTextSettingData(null, sender, e);
                    }
                    this.WB.SaveConnectionStatusToFile("OnValueTextSettingUpdated");
                    if (this.comFunc != null)
                    {
                        this.comFunc.TriggaUppdateringAvValueTextSettingData = sender as CValueTextImgSettings;

                    }
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnValueTextSettingUpdated", exception.Message);
            }
        }

        public virtual void OnChargerConnected(object sender, EventArgs e)
        {
            try
            {
                // The flag is updated before the event is raised, so handlers that read
                // isChargerConnected see the new value.
                this.isChargerConnected = true;
                if (this.ChargerConnected != null)
                {
                    this.ChargerConnected(this, e);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnChargerConnected", exception.Message);
            }
        }

        public virtual void OnChargerDisconnected(object sender, EventArgs e)
        {
            try
            {
                // Cleared before raising, for the same reason as in OnChargerConnected.
                this.isChargerConnected = false;
                if (this.ChargerDisconnected != null)
                {
                    this.ChargerDisconnected(this, e);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnChargerDisconnected", exception.Message);
            }
        }

        /// <summary>
        /// Appends a timestamped "Main" entry to Main_Alive.xml next to the executable. It is meant
        /// for the thread named "Main". Any other caller gets a message box and nothing is written.
        /// All file errors are swallowed, so logging never throws into the caller.
        /// </summary>
        public void WriteAliveToFile(string method, string error)
        {
            if (Thread.CurrentThread.Name != "Main")
            {
                MessageBox.Show("Error in thread \n ComThread-WriteAliveToFile \n" + Thread.CurrentThread.Name + "\nmethod:" + method + "\nerror" + error);
                return;
            }

            try
            {
                // The folder comes from the executing assembly's first module path.
                String strExePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                String filePath = strExePath + "\\Main_Alive.xml";

                XmlDocument _doc = new XmlDocument();
                try
                {
                    //om filen finns, läs in alla Element
                    if (this.WB.FileExists(filePath))
                    {
                        // If the existing file cannot be parsed, the catch below deletes it so
                        // that a fresh file is created in the next step.
                        _doc.Load(filePath);
                    }
                }
                catch
                {
                    File.Delete(filePath);
                }
                if (!this.WB.FileExists(filePath))
                {
                    try
                    {
                        // Writes a new document that holds only an empty root element.
                        XmlTextWriter xtw = new XmlTextWriter(filePath, null);

                        xtw.WriteStartDocument();
                        xtw.WriteStartElement("root");
                        xtw.WriteEndDocument();
                        xtw.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                // Reloads from disk so the document always reflects the file, whether it was just
                // created or already there.
                _doc.Load(filePath);
                XmlNode _doc_el = _doc.DocumentElement;
                try
                {
                    XmlNodeList messages = _doc.GetElementsByTagName("root");
                    if (messages[0] != null)
                    {
                        // When root holds more than 200 entries, the four oldest are removed one
                        // after another: the list is live, so each removal takes the first child,
                        // and this keeps the file near that size.
                        if (messages[0].ChildNodes.Count > 200)
                        {
                            if (messages[0].ChildNodes[0] != null)
                            {
                                _doc_el.RemoveChild(messages[0].ChildNodes[0]);
                            }
                            if (messages[0].ChildNodes[0] != null)
                            {
                                _doc_el.RemoveChild(messages[0].ChildNodes[0]);
                            }
                            if (messages[0].ChildNodes[0] != null)
                            {
                                _doc_el.RemoveChild(messages[0].ChildNodes[0]);
                            }
                            if (messages[0].ChildNodes[0] != null)
                            {
                                _doc_el.RemoveChild(messages[0].ChildNodes[0]);
                            }

                        }



                    }
                }
                catch (Exception)
                {

                }


                if (_doc != null)
                {
                    try
                    {
                        XmlElement el_message = _doc.CreateElement("Main");

                        // Entry text is the local time, method and error, separated by tabs.
                        el_message.InnerText = DateTime.Now.ToString() + "\t" + method + "\t" + error;

                        _doc_el.AppendChild(el_message);
                    }
                    catch (Exception)
                    {

                    }

                }
                // The whole document is rewritten on every call.
                _doc.Save(filePath);
            }
            catch (Exception)
            {
            }

            return;
        }
    }
}
