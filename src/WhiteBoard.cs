/*
 * Holds the program-wide state shared by the forms and the bus layer. That state is a 25-module by
 * 8-port table of input values, a matching table of output values with per-module active flags,
 * the chamber product names, and references to the project, the forms and the Com link. One
 * instance is built on the first GetInstance call and handed to every caller. SetDataToSend is the
 * write path to the bus: it stores the output, mirrors it into the input table and flags the
 * module in Com. Errors, connection events and timings are appended to capped XML files beside the
 * executable, and each file check is bounded by a short timeout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Media;
using System.IO;
using System.Xml;
using System.Threading;
using System.Reflection;
// Sound engine
using JalnoNia;

namespace JalnoNia
{
    public class WhiteBoard
    {
        /// VARIABLE DECLARATIONS ///

        // Constants settings
        #region ConstantsSettings
        // Indicates whether debugging information is displayed
        private const bool verbose = true;
        #endregion // ConstantsSettings

        // Variables t bindings to sub classes
        #region ClassVariables
        public Project P;
        /// <summary>
        /// Bus link built by the constructor; SetDataToSend sets its new-data flags, and counters
        /// listen on its InDataChanged event.
        /// </summary>
        public Com COM;
        public CVictron Victron;
        public LockedForm lockedForm;
        public AnalysForm Analys_fonster;
        public TimeOutForm TimeoutForm;
        public Settings Setting;
        public SetDateTime SetTimeForm;
        #endregion

        // Various declarations
        #region Declarations
        private JalnoNia Form1;
        public ushort OutPasskey, InPasskey;
        // Variable to keep track on number of references to WhiteBoard.
        private static int numOfReference = 0;
        /// <summary>
        /// Built by the first GetInstance call; numOfReference counts how many times the instance
        /// has been handed out.
        /// </summary>
        private static volatile WhiteBoard instance = null;    // Needed for instaciate
        private static readonly object WhiteBoardLock = new object();
        #endregion

        // Chamber selection variables
        #region ChamberSelection
        public String Chamber1_Product;
        public String Chamber2_Product;
        public String Chamber3_Product;
        public String Chamber4_Product;
        public String Chamber5_Product;
        public String Chamber6_Product;
        public String Chamber7_Product;
        public String Chamber8_Product;
        public String Chamber9_Product;
        public String Chamber10_Product;
        #endregion
        // Events

        #region Events
        /// <summary>Avisera TextboxSaDenIntekanSkrivasFast om att värdet uppdaterats</summary>
        public event CIndexComboBoxChanged IndexComboBoxChanged;
        /// <summary>Return som sender returneras och som EventArgs returneras det event som aktiverade</summary>
        public virtual void OnIndexComboBoxChanged(Object sender, EventArgs e)
        {
            // Handlers receive the board as sender instead of the combo box, and anything a
            // handler throws is swallowed so the raising control keeps working.
            try { if (sender is CComboBox && IndexComboBoxChanged != null) IndexComboBoxChanged(this, e); }
            catch (Exception) { }
        }

        public event CProductChamberChanged ProductChamberChanged;
        public virtual void OnProductChamberChanged(Object sender, EventArgs e)
        {
            // Same pattern for chambers: only a CChamber sender raises the event.
            try { if (sender is CChamber && ProductChamberChanged != null) ProductChamberChanged(this, e); }
            catch (Exception) { }
        }
        #endregion


        #region More declarations
        public Boolean AnvändTangentlås = true;
        public float ScaleFactor = 1;
        //Databaserna
        private volatile byte[,] inData = new byte[25, 8];
        private volatile byte[,] utData = new byte[25, 8];
        /// <summary>
        /// One flag per module, set whenever the program writes an output to that module.
        /// </summary>
        private volatile bool[] AktivaUt = new bool[25];
        private object inDataLock = new object();
        private object utDataLock = new object();
        private object lockThis = new object();  
        //Tids listan..............................................................................................................
        public List<tidsdata> tidmeddelande = new List<tidsdata>();// Ny tidslista för tidskontrolleringar.
        /// <summary>
        /// Holds the text "Empty", which serves as the placeholder product name for every chamber.
        /// </summary>
        public String Empty = "Empty";
        public string Product_Chosen_A = "";                        // Handling product in Chamber A.
        public string Product_Chosen_B = "";                        // Handling product in Chamber B.
        public int New_window = 2;                                  // New window open
        public int Language = 2;
        #endregion

        #region Init
        private WhiteBoard()
        {
            numOfReference = 0;
            // Com receives the board before the chamber names are filled in.
            COM = new Com(this);
            COM.InDataChanged += delegate(bool[] ny) { CheckForAlamsAndShowAlarmWindow(); };
            Chamber1_Product = Empty;
            Chamber2_Product = Empty;
            Chamber3_Product = Empty;
            Chamber4_Product = Empty;
            Chamber5_Product = Empty;
            Chamber6_Product = Empty;
            Chamber7_Product = Empty;
            Chamber8_Product = Empty;
            Chamber9_Product = Empty;
            Chamber10_Product = Empty;
        }

        public static WhiteBoard GetInstance()
        {
            // The first call builds the board and later calls return that same instance; every
            // call adds one to numOfReference.
            if (instance == null)
            {
                instance = new WhiteBoard();
            }
            numOfReference++;
            return instance;
        }
        #endregion




        #region GetSetInUtData

        #region AktivaUt
        public bool getAktivaUt(byte ID)
        {
            try
            {
                // IDs outside 1–25 return false instead of failing.
                if ((ID > 0) && (ID < 26)) return AktivaUt[ID - 1];
                else return false;
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.getAktivaUt", ex.Message);
                return false;
            }
        }
        public void setAktivaUt(byte ID, bool b)
        {
            try
            {
                // Out-of-range IDs are ignored.
                if ((ID > 0) && (ID < 26)) AktivaUt[ID - 1] = b;
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.setAktivaUt", ex.Message);
            }
        }

        #endregion

        #region Utdata
        public Byte getUtData(Byte ID, Byte Port)
        {
            try
            {
                // An out-of-range module or port returns 0, which callers cannot tell apart from a
                // stored 0.
                if ((ID > 0 && ID < 26) && (Port > 0 && Port < 9)) return utData[ID - 1, Port - 1];
                else return 0;
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.getUtData", ex.Message);
                return 0;
            }
        }
        /// <summary>Sätter Utdata i databasen och sätter modulen i AnvändNya lista så vi sänder Indata. </summary>
        public void SetDataToSend(Byte ID, Byte Port, Byte value)
        {
            try
            {
                if ((ID > 0 && ID < 26) && (Port > 0 && Port < 9))
                {
                    // Marks the module active and stores the output even when the value is
                    // unchanged.
                    AktivaUt[ID - 1] = true;
                    utData[ID - 1, Port - 1] = value;
                    // Only a changed value is copied into the input table and flagged, so repeated
                    // writes of the same value set no new flags in Com. Example: writing 5 to
                    // module 3 port 2 sets utData[2,1]; if inData[2,1] was not 5, it becomes 5 and
                    // Com gets nyIndataID[2] and NyIndataFinns set.
                    if (inData[ID - 1, Port - 1] != value)
                    {
                        inData[ID - 1, Port - 1] = value;
                        COM.NyIndataFinns = true;
                        COM.nyIndataID[ID - 1] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.SetDataToSend", ex.Message);
            }
        }
        #endregion

        #region Indata
        /// <summary>Hämtar Indata från Databasen </summary>
        public Byte getInData(Byte ID, Byte Port)
        {
            try
            {
                if ((ID > 0 && ID < 26) && (Port > 0 && Port < 9)) return inData[ID - 1, Port - 1];
                else return 0;
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.getInData", ex.Message);
                return 0;
            }
        }
        public void setInData(Byte ID, Byte Port, Byte V)
        {
            try
            {
                // Writes the input table directly without flagging Com; out-of-range writes are
                // ignored.
                if ((ID > 0 && ID < 26) && (Port > 0 && Port < 9)) inData[ID - 1, Port - 1] = V;
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.setInData", ex.Message);
            }
        }
        #endregion

        #endregion
          
        #region GetSetForms
        /// <summary> Knapp med den här Property för att Referera till Grundförmuläret med alla komonenter </summary>
        public JalnoNia GrundForm { get { return Form1; } set { Form1 = value; } }
        #endregion

        #region Skriv I Filer
        /// <summary>Skriva en sträng till TimeOut.xml </summary>
        public void SaveConnectionStatusToFile(string message)
        {
            // All log files are kept in the executable's folder.
            string strExePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            string filePath = strExePath + @"\TimeOut.xml";
            try
            {
                XmlDocument doc = new XmlDocument();
                //Ladda filen
                try
                {
                    // An unreadable file is deleted here so the next step builds a fresh one.
                    doc.Load(filePath);
                }
                catch
                {
                    File.Delete(filePath);
                }
                //Finns den inte, ~Skapar den~
                try
                {
                    // Runs when no file existed or when the failed load above deleted it.
                    if (!this.FileExists(filePath))
                    {
                        // Writes a declaration and an empty root element; WriteEndDocument closes
                        // the still-open root.
                        XmlTextWriter textWriter = new XmlTextWriter(filePath, null);
                        textWriter.WriteStartDocument();
                        textWriter.WriteStartElement("root");
                        textWriter.WriteEndDocument();
                        textWriter.Close();
                    }
                }
                catch (Exception ex)
                {
                    NotifyAboutError("WB.SaveConnectionStatusToFile-->1", ex.Message);
                }
                //Ladda filen igen om den nu är skapad
                doc.Load(filePath);
                //Hämta root elementet
                XmlNode root = doc.DocumentElement;
                //Hämta Alla child noder...
                XmlNodeList nodes = doc.GetElementsByTagName("root");
                // nodes[0] is the root element itself. ChildNodes is a live list, so each removal
                // shifts the rest, and taking the first child four times drops the four oldest
                // entries. With one entry added per call, a file at 201 entries falls to 198 and
                // then grows again.
                if (nodes[0] != null && nodes[0].ChildNodes.Count > 200)
                {
                    if (nodes[0].ChildNodes[0] != null) root.RemoveChild(nodes[0].ChildNodes[0]);
                    if (nodes[0].ChildNodes[0] != null) root.RemoveChild(nodes[0].ChildNodes[0]);
                    if (nodes[0].ChildNodes[0] != null) root.RemoveChild(nodes[0].ChildNodes[0]);
                    if (nodes[0].ChildNodes[0] != null) root.RemoveChild(nodes[0].ChildNodes[0]);
                }
                //Skapa noderna, lägg till inner text och lägg till barn. Spara sen dokumentet.
                try
                {
                    if (doc != null)
                    {
                        XmlElement child = doc.CreateElement("Message");
                        // Each entry holds the local time, the message and the managed heap size,
                        // read without forcing a collection.
                        child.InnerText = DateTime.Now.ToString() + "  " + message + "     MEM:" + GC.GetTotalMemory(false); ;
                        root.AppendChild(child);
                    }
                    // Saved even if creating the entry failed, so the trimmed document is still
                    // written.
                    doc.Save(filePath);
                }
                catch (Exception ex)
                {
                    NotifyAboutError("WB.SaveConnectionStatusToFile-->4", ex.Message);
                }
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.SaveConnectionStatusToFile", ex.Message);
                // Any failure outside the inner blocks removes the file so the next call starts
                // over.
                File.Delete(filePath);
            }
        }
        #endregion
        /// <summary>Check if any Trigger condition is true and if so show the AlarmWindow</summary>
        private void CheckForAlamsAndShowAlarmWindow()
        {
            try
            {
                // Loop through and in reversed order for prioritying
                for (int j = 255; j >= 0 && P != null; j--)
                {
                    // For each window only the pass whose j equals its LarmPrioritet tests it, so
                    // each window is checked at most once per call, for priorities from 255 down
                    // to 0: the lowest LarmPrioritet is raised last and ends on top.
                    for (int i = 0; i < P.W.Length; i++)
                    {
                        // A window with LarmID 0 is never raised.
                        if (this.P != null && this.P.W[i] != null && this.P.W[i].LarmID > 0 && this.P.W[i].LarmPrioritet == j)
                        {
                            switch (P.W[i].LarmVillkor)
                            {
                                case ETriggVal.EQUALS:
                                    // getInData returns 0 for an out-of-range port, so such a
                                    // window is compared against 0.
                                    if (P.W[i].LarmCheck(this.getInData(P.W[i].LarmID, P.W[i].LarmPort) == P.W[i].LarmValue))
                                    {
                                        // Show followed by BringToFront puts the window on top; a
                                        // window raised later in the same call ends up above it.
                                        P.W[i].Show();
                                        P.W[i].BringToFront();
                                    }
                                    break;
                                case ETriggVal.GREATER_THEN:
                                    if (P.W[i].LarmCheck(this.getInData(P.W[i].LarmID, P.W[i].LarmPort) > P.W[i].LarmValue))
                                    {
                                        P.W[i].Show();
                                        P.W[i].BringToFront();
                                    }
                                    break;
                                case ETriggVal.LESS_THEN:
                                    if (P.W[i].LarmCheck(this.getInData(P.W[i].LarmID, P.W[i].LarmPort) < P.W[i].LarmValue))
                                    {
                                        P.W[i].Show();
                                        P.W[i].BringToFront();
                                    }
                                    break;
                                case ETriggVal.NOT_EQUAL_TO:
                                    if (P.W[i].LarmCheck(this.getInData(P.W[i].LarmID, P.W[i].LarmPort) != P.W[i].LarmValue))
                                    {
                                        P.W[i].Show();
                                        P.W[i].BringToFront();
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NotifyAboutError("WB.CheckForAlamsAndShowAlarmWindow", ex.Message);
            }
        }

        /// <summary>Skriv fel till Errors.xml </summary>
        public void NotifyAboutError(string method, string error)
        {
            // Om tråden inte är main så måste denna methodknappen också hanteras här annars fel i visningen....
            if (Thread.CurrentThread.Name != "Main")
            {
                // Only a thread named Main writes Errors.xml; any other thread gets a message box
                // and nothing is logged.
                MessageBox.Show("Error in thread \n Main-NotifyAboutError \n" + Thread.CurrentThread.Name + "\nmethod:" + method + "\nerror" + error);
                return;
            }
            try
            {
                string strExePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                string filePath = strExePath + @"\Errors.xml";
                XmlDocument doc = new XmlDocument();
                try
                {
                    // Loaded only when present; a load failure deletes the file.
                    if (FileExists(filePath)) doc.Load(filePath);
                }
                catch
                {
                    System.IO.File.Delete(filePath);
                }
                if (!this.FileExists(filePath))
                {
                    try
                    {
                        XmlTextWriter textWriter = new XmlTextWriter(filePath, null);
                        textWriter.WriteStartDocument();
                        textWriter.WriteStartElement("root");
                        textWriter.WriteEndDocument();
                        textWriter.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("WhiteBoard.Fel i NotifyAboutError->SkapaNy:" + ex.Message);
                    }
                }
                // Reloaded even when just created, so doc and root always come from the file on
                // disk.
                doc.Load(filePath);
                XmlNode root = doc.DocumentElement;
                try
                {
                    XmlNodeList nodes = doc.GetElementsByTagName("root");
                    // Same trimming as the connection log, at 200 entries.
                    if (nodes[0] != null && nodes[0].ChildNodes.Count > 200)
                    {
                        if (nodes[0].ChildNodes[0] != null) root.RemoveChild(nodes[0].ChildNodes[0]);
                        if (nodes[0].ChildNodes[1] != null) root.RemoveChild(nodes[0].ChildNodes[1]);
                        if (nodes[0].ChildNodes[2] != null) root.RemoveChild(nodes[0].ChildNodes[2]);
                        if (nodes[0].ChildNodes[3] != null) root.RemoveChild(nodes[0].ChildNodes[3]);
                    }
                }
                catch (Exception)
                {
                }
                if (doc != null)
                {
                    try
                    {
                        XmlElement child = doc.CreateElement("ERROR");
                        // Entries are tab-separated: local time, method name, error text.
                        child.InnerText = DateTime.Now.ToString() + "\t" + method + "\t" + error;
                        root.AppendChild(child);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Every failure in this method is swallowed, so reporting an error never throws
                // back to the caller.
                doc.Save(filePath);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>Write Timer message, maximum 800 messages.</summary>
        public void WriteTimerMsgToFile(string method, string time)
        {
            try
            {
                string strExePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                string filePath = strExePath + @"\Timer.xml";
                XmlDocument doc = new XmlDocument();
                try
                {
                    if (this.FileExists(filePath)) doc.Load(filePath);
                }
                catch
                {
                    File.Delete(filePath);
                }
                // Creates Timer.xml with an empty root when it is missing or was deleted above.
                if (!this.FileExists(filePath))
                {
                    try
                    {
                        XmlTextWriter textWriter = new XmlTextWriter(filePath, null);
                        textWriter.WriteStartDocument();
                        textWriter.WriteStartElement("root");
                        textWriter.WriteEndDocument();
                        textWriter.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Fel i WhiteBoard.NotifyAboutError->SkapaNy" + ex.Message);
                    }
                }
                doc.Load(filePath);
                XmlNode root = doc.DocumentElement;
                try
                {
                    XmlNodeList nodes = doc.GetElementsByTagName("root");
                    // Capped at 800 entries, using the same four-removal trimming.
                    if (nodes[0] != null && nodes[0].ChildNodes.Count > 800)
                    {
                        if (nodes[0].ChildNodes[0] != null) root.RemoveChild(nodes[0].ChildNodes[0]);
                        if (nodes[0].ChildNodes[1] != null) root.RemoveChild(nodes[0].ChildNodes[1]);
                        if (nodes[0].ChildNodes[2] != null) root.RemoveChild(nodes[0].ChildNodes[2]);
                        if (nodes[0].ChildNodes[3] != null) root.RemoveChild(nodes[0].ChildNodes[3]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error in WriteTimerMsgToFile->Max200" + ex.Message);
                }
                if (doc != null)
                {
                    try
                    {
                        XmlElement child = doc.CreateElement("Time");
                        // Unlike the other logs, no timestamp is written, only the method and the
                        // time, tab-separated.
                        child.InnerText = method + "\t" + time;
                        root.AppendChild(child);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error in WhiteBoard.NotifyAboutError->Element:" + ex.Message + "\n\n" + DateTime.Now.ToString() + "\t" + method + "\t" + time);
                    }
                }
                doc.Save(filePath);
            }
            catch (Exception ex)
            {
                // Failures here are shown in a message box instead of being passed to
                // NotifyAboutError.
                MessageBox.Show("Error in WhiteBoard.NotifyAboutError:" + ex.Message);
            }
        }
        public void WriteMsgToFile()
        {

        }
        public void updateWatchdog()
        {
            // Metoden sätter COM.WatchDog.GUI_IS_ALIVE(); om COM innehåller WatchDog
            if (COM.WatchDog != null) COM.WatchDog.GUI_IS_ALIVE();
        }
        #region Help methods

        #region FileExists
        /// <summary>
        /// Kontrollerar att filen ev. finns. Tar det för lång tid tolkas detta som att filen ev inte finns. 
        /// </summary>
        public bool FileExists(string path)
        {
            // Starts true and is set false when the check does not finish in time.
            bool exists = true;
            // File.Exists runs on a separate high-priority thread, so a slow file system cannot
            // stall the caller for much more than 100 ms.
            Thread thread = new Thread(() => { exists = File.Exists(path); });
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
            // A timeout is reported as absent, and the logging callers then write a new empty file
            // over the path.
            if (!thread.Join(100)) { exists = false; thread.Abort(); }
            return exists;
        }
        #endregion

        #region WriteToXml

        /// <summary>Ex tar in string s=&amp; och ger ut s=&amp;amp;</summary>
        public string StringCompensate_SingelANDToDoubleAND(string s)
        {
            bool b = false;
            for (int i = 0; i < s.Length; i++)
            {
                //Hoppar över &amp; så vi inte får &amp;amp;
                if (b == false)
                {
                    // Matches the five characters &amp; starting at i; the i + 4 bound keeps the
                    // look-ahead inside the string.
                    if ((i + 4 < s.Length) && (s[i] == '&') && (s[i + 1] == 'a') && (s[i + 2] == 'm') && (s[i + 3] == 'p') && (s[i + 4] == ';'))
                    {
                        // Replaces "amp;" with a second '&', so "a&amp;b" becomes "a&&b"; b then
                        // skips the next index, which holds that inserted '&'.
                        s = s.Remove(i + 1, 4);
                        s = s.Insert(i + 1, "&");
                        b = true;
                    }
                }
                else
                {
                    b = false;
                }
            }
            return s;
        }
        /// <summary>Ex tar in string s=&amp;amp;  och ger ut s=&amp;</summary>
        public string StringCompensate_DoubleANDToSingelAND(string s)//XmlTextReader Compensate
        {
            for (int i = 0; i < s.Length; i++)
            {
                // Drops the second character of each adjacent "&&" pair, so "a&&b" becomes "a&b",
                // undoing the method above.
                if ((i + 1 < s.Length) && (s[i] == '&') && (s[i + 1] == '&'))//ta bort j
                    s = s.Remove(i + 1, 1);
            }
            return s;
        }
        #endregion
        #endregion
    }
}
