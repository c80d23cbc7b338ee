/*
 * Keeps the CAN link settings, a passkey and the key-lock choice in step with an XML file named
 * Ini.xml in the folder of the running executable, and locks or unlocks a set of display windows.
 * LoadIni reads each known child of every Settings element into the shared WhiteBoard object. If
 * the file is absent, or any of the nine expected elements is missing, LoadIni rebuilds it through
 * CreateNewIniFile from the values WhiteBoard holds at that moment. SaveIniToXML goes the other
 * way and writes the live values back into nodes that already exist in the file. The lock state
 * lives in cLocked and is pushed to every non-null entry of W.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>
        /// Writes the current values into the matching nodes and saves the file in place. Elements
        /// missing from the file are not added. A missing file raises FileNotFoundException, which
        /// the outer catch reports under the tag "SaveIniToXML2". Each element has its own try, so
        /// one property that fails does not stop the others from being written.
        /// </summary>
        public void SaveIniToXML()
        {
            try
            {
                // LoadIni and CreateNewIniFile build the path the same way, from the folder of the
                // first module of the running assembly, so all three methods always use the same
                // file.
                string exePath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                string dir = Path.GetDirectoryName(exePath);
                string SourceFile = dir + "\\Ini.xml";

                if (WB.FileExists(SourceFile) == false)
                {
                    // The source does not exist.
                    throw new FileNotFoundException(SourceFile + " kan inte hittas.");
                }

                XmlDocument xmlDoc = new XmlDocument();
                try
                {
                    // A parse failure is only written to the console. The document then has no
                    // Settings elements, so the loop below changes nothing.
                    xmlDoc.Load(SourceFile);
                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                }

                // GetElementsByTagName finds Settings elements at any depth, and the children of
                // every match are updated.
                XmlNodeList UserNodesList = xmlDoc.GetElementsByTagName("Settings");
                for (int i = 0; i < UserNodesList.Count; i++)
                {
                    foreach (XmlNode userNode in UserNodesList[i].ChildNodes)
                    {
                        switch (userNode.Name)
                        {
                            case "ComPort":
                                try
                                {
                                    userNode.InnerXml = WB.COM.PortName;
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break;

                            case "Baud":
                                try
                                {
                                    userNode.InnerXml = WB.COM.BaudRate.ToString();
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }
                                break;

                            case "Duplex":
                                try
                                {
                                    // Only the two known modes write text. Any other value leaves
                                    // the node's old text in place, and Kabel and Priority below
                                    // behave the same way.
                                    if (WB.COM.Duplex == DuplexMode.DUPLEX_FULL)
                                    {
                                        userNode.InnerXml = "FULL";
                                    }

                                    if (WB.COM.Duplex == DuplexMode.DUPLEX_HALF)
                                    {
                                        userNode.InnerXml = "HALF";
                                    }
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break; 

                            case "Kabel":
                                try
                                {
                                    if (WB.COM.Transfer == TransferMode.TRANSFERMODE_CABLE)
                                    {
                                        userNode.InnerXml = "CABLE";
                                    }

                                    if (WB.COM.Transfer == TransferMode.TRANSFERMODE_BT)
                                    {
                                        userNode.InnerXml = "BT";
                                    }
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break;

                            case "LongTimeout":
                                try
                                {
                                    userNode.InnerXml = WB.COM.LongTimeout.ToString();
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break;

                            case "Passkey":
                                try
                                {
                                    // The passkey is written as a plain decimal number, the form
                                    // LoadIni reads back with Convert.ToUInt16.
                                    userNode.InnerXml = WB.OutPasskey.ToString();
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break;

                            case "KeyLock":
                                try
                                {
                                    // bool.ToString gives "True" or "False", which
                                    // Convert.ToBoolean in LoadIni accepts.
                                    userNode.InnerXml = WB.AnvändTangentlås.ToString();
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break;

                            case "Priority":
                                try
                                {
                                    if (WB.COM.Priority == PRIORITY.CAN)
                                    {
                                        userNode.InnerXml = "CAN";
                                    }

                                    if (WB.COM.Priority == PRIORITY.BT)
                                    {
                                        userNode.InnerXml = "BT";
                                    }
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break;

                            case "StopSendWhenChargerDisconneced":
                                try
                                {
                                    userNode.InnerXml = WB.COM.StopSendWhenChargerDisconneced.ToString();
                                }
                                catch (Exception error)
                                {
                                    Console.WriteLine(error.Message);
                                }

                                break;

                            default:
                                break;
                        }//SWitch xmlNode.Name
                    }//foreach (XmlNode userNode in UserNodesList[i].ChildNodes)
                }//for (int i = 0; i < UserNodesList.Count; i++)

                try
                {
                    // Save errors get their own tag, so a failed write can be told apart from a
                    // failed lookup reported by the outer catch.
                    xmlDoc.Save(SourceFile);
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("SaveIniToXML1", error.Message);
                }
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("SaveIniToXML2", error.Message);
            }
        }

        /// <summary>
        /// Applies Ini.xml to WhiteBoard. Each flag below records that one expected element was
        /// seen, and all nine must be seen or the file is rebuilt afterwards.
        /// </summary>
        public void LoadIni()
        {
            try
            {
                bool ComPort = false;
                bool Kabel = false;
                bool Baud = false;
                bool Duplex = false;
                bool LongTimeout = false;
                bool Passkey = false;
                bool KeyLock = false;
                bool Priority = false;
                bool StopSend = false;

                string exePath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                string dir = Path.GetDirectoryName(exePath);
                string SourceFile = dir + "\\Ini.xml";

                // A missing file is first created from the in-memory values, so the Load below
                // normally finds a complete file.
                if (WB.FileExists(SourceFile) == false)
                {
                    // The source does not exist.
                    CreateNewIniFile();
                }


                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(SourceFile);

                XmlNodeList UserNodesList = xmlDoc.GetElementsByTagName("Settings");
                for (int i = 0; i < UserNodesList.Count; i++)
                {
                    // Element order does not matter because the match is by name. A duplicated
                    // element is applied twice, and the last one wins.
                    foreach (XmlNode userNode in UserNodesList[i].ChildNodes)
                    {
                        switch (userNode.Name)
                        {
                            case "ComPort":
                                WB.COM.PortName = userNode.InnerXml;
                                ComPort = true;
                                break;

                            case "Kabel":
                                // Text other than "BT" or "CABLE" leaves the mode unchanged but
                                // still counts as present, so it does not cause a rebuild.
                                if (userNode.InnerXml == "BT")
                                {
                                    WB.COM.Transfer = TransferMode.TRANSFERMODE_BT;
                                }

                                if (userNode.InnerXml == "CABLE")
                                {
                                    WB.COM.Transfer = TransferMode.TRANSFERMODE_CABLE;
                                }
                                
                                Kabel = true;
                                break;

                            case "Baud":
                                // Non-numeric text throws here. The catch at the end reports it,
                                // skips the remaining elements and the rebuild check, and keeps
                                // every setting already applied.
                                WB.COM.BaudRate = Convert.ToInt32(userNode.InnerXml);
                                Baud = true;
                                break;

                            case "Duplex":
                                if (userNode.InnerXml == "HALF")
                                    WB.COM.Duplex = DuplexMode.DUPLEX_HALF;
                                else
                                    WB.COM.Duplex = DuplexMode.DUPLEX_FULL;
                                Duplex = true;
                                break;

                            case "LongTimeout":
                                // An empty element gets a fallback instead of a conversion error:
                                // 10 here, 0 for Passkey and true for KeyLock.
                                if (userNode.InnerXml == "")
                                {
                                    WB.COM.LongTimeout = 10;
                                }
                                else
                                {
                                    WB.COM.LongTimeout = Convert.ToInt32(userNode.InnerXml);
                                }
                                LongTimeout = true;
                                break;

                            case "Passkey":
                                if (userNode.InnerXml == "")
                                {
                                    WB.OutPasskey = 0;
                                }
                                else
                                {
                                    // Text outside 0 to 65535 overflows UInt16 and throws, which
                                    // ends the load in the same way as a bad Baud.
                                    WB.OutPasskey = Convert.ToUInt16(userNode.InnerXml);
                                }
                                Passkey = true;
                                break;

                            case "KeyLock":
                                if (userNode.InnerXml == "")
                                {
                                    WB.AnvändTangentlås = true;
                                }
                                else
                                {
                                    // Accepts "true" or "false" in any letter case, which matches
                                    // what SaveIniToXML and CreateNewIniFile write.
                                    WB.AnvändTangentlås = Convert.ToBoolean(userNode.InnerXml);
                                }
                                KeyLock = true;
                                break;

                            case "Priority":
                                if (userNode.InnerXml == "BT")
                                {
                                    WB.COM.Priority = PRIORITY.BT;
                                }
                                if (userNode.InnerXml == "CAN")
                                {
                                    WB.COM.Priority = PRIORITY.CAN;
                                }
                                Priority = true;
                                break;

                            case "StopSendWhenChargerDisconneced":
                                // Unlike the three elements above, empty text gets no fallback
                                // here. Convert.ToBoolean throws FormatException into the outer
                                // catch.
                                WB.COM.StopSendWhenChargerDisconneced = Convert.ToBoolean(userNode.InnerXml);
                                StopSend = true;
                                break;

                            default:
                                break;

                        }//Switch userNode.Name
                    }//foreach (XmlNode userNode in UserNodesList[i].ChildNodes)
                }//for (int i = 0; i < UserNodesList.Count; i++)

                // The rebuild reads WhiteBoard as it stands now, which already holds every value
                // read above. Known values therefore survive, and missing ones take whatever
                // WhiteBoard held before. Example: a file lacking only Passkey comes back with all
                // nine elements, and Passkey is set to the current OutPasskey.
                if ((ComPort == false) || (Kabel == false) || (Baud == false) || (Duplex == false)
                    || (LongTimeout == false) || (Passkey == false) || (KeyLock == false)
                    || (Priority == false) || (StopSend == false))
                {
                    CreateNewIniFile();
                }
      
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("LoadIni",error.Message);
            }

        }// LoadIni

        /// <summary>
        /// Deletes any existing Ini.xml and writes a new one with all nine elements in a fixed
        /// order, each value taken from WhiteBoard. There is no catch here, so errors reach the
        /// caller; LoadIni reports them through its own handler.
        /// </summary>
        public void CreateNewIniFile()
        {
            string exePath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            string dir = Path.GetDirectoryName(exePath);
            string SourceFile = dir + "\\Ini.xml";

            if (WB.FileExists(SourceFile) == true)
            {
                File.Delete(SourceFile);                
            }

            // A null encoding makes XmlTextWriter write UTF-8 and leave the encoding attribute out
            // of the declaration.
            XmlTextWriter textWriter = new XmlTextWriter(SourceFile, null);
            // writes the xml declaration
            // it writes "<?xml version="1.0>"
            textWriter.WriteStartDocument();
            // element <Settings>
            textWriter.WriteStartElement("Settings");

            textWriter.WriteStartElement("ComPort", "COM8"); 
            textWriter.WriteString(WB.COM.PortName);
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("Baud", "38400"); 
            textWriter.WriteString((WB.COM.BaudRate).ToString());
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("Duplex", "FULL");
            // Only the known modes write text. An unknown value leaves the element empty, and
            // LoadIni still counts an empty element as present. Kabel and Priority below behave
            // the same way.
            if (WB.COM.Duplex == DuplexMode.DUPLEX_FULL)
            {
                textWriter.WriteString("FULL");
            }

            if (WB.COM.Duplex == DuplexMode.DUPLEX_HALF)
            {
                textWriter.WriteString("HALF");
            }
            textWriter.WriteEndElement();


            textWriter.WriteStartElement("Kabel", "BT");
            if (WB.COM.Transfer == TransferMode.TRANSFERMODE_BT)
            {
                textWriter.WriteString("BT");
            }

            if (WB.COM.Transfer == TransferMode.TRANSFERMODE_CABLE)
            {
                textWriter.WriteString("CABLE");
            }
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("LongTimeout", "10"); 
            textWriter.WriteString(WB.COM.LongTimeout.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("Passkey", "0");
            textWriter.WriteString((WB.OutPasskey).ToString());
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("KeyLock", "true");
            // Writing the file also switches the key lock on in WhiteBoard, so every rebuild turns
            // it back on, whatever was loaded before.
            WB.AnvändTangentlås = true;
            textWriter.WriteString((WB.AnvändTangentlås).ToString());
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("Priority", "CAN"); 
            if (WB.COM.Priority == PRIORITY.BT)
            {
                textWriter.WriteString("BT");
            }

            if (WB.COM.Priority == PRIORITY.CAN)
            {
                textWriter.WriteString("CAN");
            }
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("StopSendWhenChargerDisconneced", "FALSE"); 
            textWriter.WriteString((WB.COM.StopSendWhenChargerDisconneced).ToString());
            textWriter.WriteEndElement();

            // WriteEndDocument closes any elements still open, including Settings. Close then
            // flushes the file and releases it.
            textWriter.WriteEndDocument();
            // close the XmlTextWriter
            textWriter.Close();

        }

        /// <summary>
        /// Sets the flag and calls Lock on each non-null window in slots 0 to 99. A W that is null
        /// or shorter than 100 throws; the catch reports it, the windows handled so far stay
        /// locked, and cLocked is already true.
        /// </summary>
        public void LockWindows()
        {
            try
            {
                cLocked = true;
                for (int i = 0; i < 100; i++)
                {
                    if( W[i] != null)
                    {
                        W[i].Lock();
                    }
                }
            }
            catch( Exception error)
            {
                WB.NotifyAboutError("Project.LockWindows", error.Message);
            }
        }

        /// <summary>
        /// Mirror of LockWindows. The flag is cleared first, and a short or null W ends the loop in
        /// the catch, with the earlier windows already unlocked.
        /// </summary>
        public void UnLockWindows()
        {
            try
            {
                cLocked = false;
                for (int i = 0; i < 100; i++)
                {
                    if( W[i] != null)
                    {
                       W[i].UnLock();
                    }
                }
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Project.UnLockWindows", error.Message);
            }
        }

        /// <summary>
        /// Setting the property goes through LockWindows or UnLockWindows, so the flag and the
        /// windows change together. Reading it only returns the flag.
        /// </summary>
        public bool Locked
        {
            get
            {
                return cLocked;
            }
            set
            {
                try
                {
                    cLocked = value;
                    if (value == true)
                    {
                        LockWindows();
                    }
                    else
                    {
                        UnLockWindows();
                    }

                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Project.Locked", error.Message);
                }
            }
        }
    }
}
