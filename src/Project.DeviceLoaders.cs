/*
 * Turns XML element nodes from a project file into control objects and attaches them to the
 * numbered windows of the Project. Each element loader takes one node and a window ID, and only
 * proceeds for IDs 1 to 101 whose window getWindow returns. It then makes two passes over the
 * child elements: the first reads the number element, creates the object and registers it with the
 * window under that key when the key is 1 to 32, and the second copies the remaining child values
 * onto that same object. Because registration comes before the values are filled in, the window
 * holds a reference that is completed in place. Any exception is passed with a method label and
 * its message to WB.NotifyAboutError instead of propagating, and the inverter loaders share one
 * WB.Victron object that the port loader creates on first use.
 */
using System;
using System.Xml;

using System.Drawing;

using System.Windows.Forms;


namespace JalnoNia
{
    public partial class Project
    {
        #region Private Load Methods

        /// <summary>
        /// Builds a CRegulator from a regulator element. Every setting is a byte read with
        /// Convert.ToByte, so a value outside 0 to 255, or non-numeric or empty text, throws. That
        /// ends the loop and leaves the already registered regulator only partly set.
        /// </summary>
        private void LoadRegulator(XmlNode node, int WinID)
        {
            // key stays 0 and regulator stays null when the element has no RNr child, which makes the
            // second pass below do nothing.
            int key = 0;
            CRegulator regulator = null;

            try
            {
                // Both the ID range and the window's existence are checked, so a node for an
                // unknown window is skipped silently, with no error report.
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    // With several RNr children, each one creates a new regulator and registers
                    // it, but only the last is kept in regulator and receives the settings.
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            case "RNr":
                                // Convert.ToInt32 throws on empty or non-numeric text, which ends
                                // the whole node through the outer catch before anything is
                                // registered.
                                key = Convert.ToInt32(tnode.InnerXml);
                                regulator = new CRegulator();
                                // A key above 32 still leaves key > 0, so the regulator is filled
                                // in below but is not attached to any window; a key of 0 or less
                                // skips the filling.
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addRegulator(key, regulator);
                                }
                                break;
                        }
                    }

                    // The second pass walks the same children again, so settings may appear before
                    // or after RNr in the file.
                    if (key > 0 && regulator != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            // Child elements with other names fall through the switch and are
                            // ignored; a repeated name overwrites the earlier value, so the last
                            // occurrence wins.
                            switch (tnode.Name)
                            {
                                case "Temp_Tollerans":
                                    regulator.Temp_Tollerans = Convert.ToByte(tnode.InnerXml);
                                    break;

                                // Each input comes as a dataID and dataPort pair of bytes; this
                                // method only stores them on the regulator.
                                case "InBOILERdataID":
                                    regulator.InBOILERdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InBOILERdataPort":
                                    regulator.InBOILERdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;
                                // InBOILERmintemp is the one setting here that is not an ID and
                                // port pair; it goes to InBOILER_MIN_TEMP as a byte.
                                case "InBOILERmintemp":
                                    regulator.InBOILER_MIN_TEMP = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "InCURRENT_TEMPdataID":
                                    regulator.InCURRENT_TEMPdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InCURRENT_TEMPdataPort":
                                    regulator.InCURRENT_TEMPdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "InDAY_TEMPdataID":
                                    regulator.InDAY_TEMPdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InDAY_TEMPdataPort":
                                    regulator.InDAY_TEMPdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InDAY_TEMP_STEPdataID":
                                    regulator.InDAY_TEMP_STEPdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InDAY_TEMP_STEPdataPort":
                                    regulator.InDAY_TEMP_STEPdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "InNIGHT_TEMPdataID":
                                    regulator.InNIGHT_TEMPdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InNIGHT_TEMPdataPort":
                                    regulator.InNIGHT_TEMPdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InNIGHT_TEMP_STEPdataID":
                                    regulator.InNIGHT_TEMP_STEPdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InNIGHT_TEMP_STEPdataPort":
                                    regulator.InNIGHT_TEMP_STEPdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "InNIGHT_INTERVALLdataID":
                                    regulator.InNIGHT_INTERVALLdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InNIGHT_INTERVALLdataPort":
                                    regulator.InNIGHT_INTERVALLdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "InNIGHT_MODEdataID":
                                    regulator.InNIGHT_MODEdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InNIGHT_MODEdataPort":
                                    regulator.InNIGHT_MODEdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "InDAY_MODEdataID":
                                    regulator.InDAY_MODEdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InDAY_MODEdataPort":
                                    regulator.InDAY_MODEdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "InAUTO_MODEdataID":
                                    regulator.InAUTO_MODEdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "InAUTO_MODEdataPort":
                                    regulator.InAUTO_MODEdataPort = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "UtHEATERdataID":
                                    regulator.UtHEATERdataID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                case "UtHEATERdataPort":
                                    regulator.UtHEATERdataPort = Convert.ToByte(tnode.InnerXml);
                                    // SetDataToSend gets whatever UtHEATERdataID holds at this
                                    // moment, so UtHEATERdataID must come before UtHEATERdataPort
                                    // in the file for the pair to match. Example: ID 4 followed by
                                    // Port 2 gives SetDataToSend(4, 2, 0).
                                    WB.SetDataToSend(regulator.UtHEATERdataID, regulator.UtHEATERdataPort, 0);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch covers both passes, so one bad value stops all later children of this
                // node, while loading of other nodes goes on.
                WB.NotifyAboutError("Project.LoadRegulator", ex.Message);
            }
        }

        /// <summary>
        /// Builds a CValueTextImgSettings with up to eight texts, two image names, colours, a font
        /// and a position. Almost every field is guarded against empty text, so an empty element
        /// leaves the default in place. Each colour also has its own try block, so a bad colour is
        /// reported without ending the node.
        /// </summary>
        private void LoadValueTextSettings(XmlNode node, int WinID)
        {
            int key = 0;
            // R, G and B are shared by both colour cases; each case assigns all three before using
            // them.
            byte R, G, B;
            CValueTextImgSettings settings = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            case "VTSNr":
                                key = Convert.ToInt32(tnode.InnerXml);
                                settings = new CValueTextImgSettings();
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addValueTextImgSettings(key, settings);
                                }
                                break;
                        }
                    }

                    // Runs only when an VTSNr element was found; the same key and range rules as
                    // the regulator loader apply.
                    if (key > 0 && settings != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                // A Name element is recognised but has no effect in this loader.
                                case "Name":

                                    break;
                                // Empty Text elements are skipped and keep the object's existing
                                // value; non-empty ones pass through
                                // WB.StringCompensate_SingelANDToDoubleAND before being stored.
                                // InnerXml returns markup, so an escaped character in the file
                                // arrives in its escaped form.
                                case "Text1":
                                    if (tnode.InnerXml != "")
                                        settings.Text1 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text2":
                                    if (tnode.InnerXml != "")
                                        settings.Text2 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text3":
                                    if (tnode.InnerXml != "")
                                        settings.Text3 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text4":
                                    if (tnode.InnerXml != "")
                                        settings.Text4 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text5":
                                    if (tnode.InnerXml != "")
                                        settings.Text5 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text6":
                                    if (tnode.InnerXml != "")
                                        settings.Text6 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text7":
                                    if (tnode.InnerXml != "")
                                        settings.Text7 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text8":
                                    if (tnode.InnerXml != "")
                                        settings.Text8 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                // NedtrycktID is a byte, so a value above 255 throws and ends the
                                // node through the outer catch.
                                case "NedtrycktID":
                                    if (tnode.InnerXml != "")
                                        settings.NedtrycktID = Convert.ToByte(tnode.InnerXml);
                                    break;
                                // Image entries are stored as raw strings; nothing here loads or
                                // checks the files.
                                case "Img":
                                    if (tnode.InnerXml != "")
                                        settings.LeftImageStr = tnode.InnerXml;
                                    break;
                                case "Img2":
                                    if (tnode.InnerXml != "")
                                        settings.RightImageStr = tnode.InnerXml;
                                    break;
                                // Colour channels are read by position, not by element name: the
                                // first three children are taken as red, green and blue. Fewer
                                // than three children, or a value outside 0 to 255, throws.
                                // Example: children 255, 128 and 0 give an opaque orange, since
                                // FromArgb with three arguments sets alpha to 255.
                                case "BackColor":
                                    try
                                    {
                                        R = Convert.ToByte(tnode.ChildNodes[0].InnerXml);
                                        G = Convert.ToByte(tnode.ChildNodes[1].InnerXml);
                                        B = Convert.ToByte(tnode.ChildNodes[2].InnerXml);

                                        settings.BackColor = Color.FromArgb(R, G, B);
                                    }
                                    catch (Exception ex)
                                    {
                                        // This inner catch reports the error and then continues
                                        // with the next child, unlike a failure anywhere else in
                                        // the node.
                                        WB.NotifyAboutError("Project.LoadValueTextImgSettings.BackColor", ex.Message);
                                    }
                                    break;
                                // The element is named FrontColor and sets ForeColor; the same
                                // positional channel rule applies.
                                case "FrontColor":
                                    try
                                    {
                                        R = Convert.ToByte(tnode.ChildNodes[0].InnerXml);
                                        G = Convert.ToByte(tnode.ChildNodes[1].InnerXml);
                                        B = Convert.ToByte(tnode.ChildNodes[2].InnerXml);

                                        settings.ForeColor = Color.FromArgb(R, G, B);
                                    }
                                    catch (Exception ex)
                                    {
                                        WB.NotifyAboutError("Project.LoadValueTextImgSettings.FrontColor", ex.Message);
                                    }
                                    break;
                                // The size is parsed as a decimal using the current culture and
                                // then multiplied by WB.ScaleFactor. Example: FontSize 10 with a
                                // ScaleFactor of 1.5 gives a 15-point regular sans-serif font.
                                case "FontSize":
                                    if (tnode.InnerXml != "")
                                        settings.FontSettings = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tnode.InnerXml) * WB.ScaleFactor, System.Drawing.FontStyle.Regular);
                                    break;
                                // X and Y go to Left and Top unscaled, unlike the font size.
                                case "X":
                                    if (tnode.InnerXml != "")
                                        settings.Left = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Y":
                                    if (tnode.InnerXml != "")
                                        settings.Top = Convert.ToInt32(tnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the colour cases, such as a bad number in
                // NedtrycktID, FontSize, X or Y.
                WB.NotifyAboutError("Project.LoadValueTextImgSettings", ex.Message);
            }
        }

        /// <summary>
        /// Registers a CValdatorAutomatik under the VALDATORNr key. The second pass recognises only Name
        /// and changes nothing, so the object keeps the values it was constructed with.
        /// </summary>
        private void LoadValdatorAutomatikSettings(XmlNode node, int WinID)
        {
            int key = 0;
            CValdatorAutomatik valdator = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            case "VALDATORNr":
                                key = Convert.ToInt32(tnode.InnerXml);
                                // As in the other loaders, the object is created even when the key
                                // is out of range; in that case it is only held in valdator.
                                valdator = new CValdatorAutomatik();
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addValdatorAuoSettings(key, valdator);
                                }
                                break;
                        }
                    }

                    if (key > 0 && valdator != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                case "Name":

                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Project.LoadValdatorAutoSettings", ex.Message);
            }
        }

        /// <summary>
        /// Same flow as LoadValdatorAutomatikSettings, but a CValdatorAutomatik2023 is registered through
        /// addValdatorAuoSettings2023. It reads the same VALDATORNr element name, so which of the two
        /// loaders is called decides which type is made.
        /// </summary>
        private void LoadValdatorAutomatikSettings2023(XmlNode node, int WinID)
        {
            int key = 0;
            CValdatorAutomatik2023 valdator = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            case "VALDATORNr":
                                key = Convert.ToInt32(tnode.InnerXml);
                                valdator = new CValdatorAutomatik2023();
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addValdatorAuoSettings2023(key, valdator);
                                }
                                break;
                        }
                    }

                    if (key > 0 && valdator != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                case "Name":

                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Project.LoadValdatorAutoSettings2023", ex.Message);
            }
        }

        /// <summary>
        /// Registers a CBerlex under the BerlexNr key when it is 1 to 32; apart from that
        /// registration, no child value is applied.
        /// </summary>
        private void LoadBerlexSettings(XmlNode node, int WinID)
        {
            int key = 0;
            CBerlex berlex = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            case "BerlexNr":
                                key = Convert.ToInt32(tnode.InnerXml);
                                berlex = new CBerlex();
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addBerlexSettings(key, berlex);
                                }
                                break;
                        }
                    }

                    if (key > 0 && berlex != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                case "Name":

                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Project.LoadBerlexSettings", ex.Message);
            }
        }
        #endregion Private Load Methods

        #region Victron
        /// <summary>
        /// Configures the serial port on the single WB.Victron object shared by all inverter
        /// loaders. WinID is not used and no window is checked, so this runs for any node.
        /// </summary>
        private void LoadVictronComPort(XmlNode node, int WinID)
        {
            try
            {
                // Created only when absent, with COM1 as the initial port name; later calls reuse
                // the same object.
                if (WB.Victron == null)
                    WB.Victron = new CVictron("COM1");

                // Children other than ComPort are ignored.
                foreach (XmlNode tnode in node.ChildNodes)
                {
                    switch (tnode.Name)
                    {
                        case "ComPort":
                            // The element holds only the port number, so 3 becomes COM3. Start is
                            // called for every ComPort element, so a node with two of them calls
                            // Start twice, the second time after switching to the second name.
                            WB.Victron.setPortName("COM" + tnode.InnerXml);
                            WB.Victron.Start();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Project.LoadVictronComPort", ex.Message);
            }
        }

        /// <summary>
        /// Builds a CVictronButtons with a name, the state it selects, two images, a sound file and
        /// bounds. X, Y, Width and Height have no empty check, so an empty element throws
        /// FormatException and ends the node.
        /// </summary>
        private void LoadVictronButtons(XmlNode node, int WinID)
        {
            int key = 0;
            CVictronButtons button = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            // Same key rules as the other loaders: 1 to 32 registers the button,
                            // and any positive key fills it in.
                            case "Nr":
                                key = Convert.ToInt32(tnode.InnerXml);
                                button = new CVictronButtons();
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addVictronButton(key, button);
                                }
                                break;
                        }
                    }

                    if (key > 0 && button != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                // Name is stored as raw InnerXml with no empty check, so an empty
                                // element sets an empty name.
                                case "Name":
                                    button.Name = tnode.InnerXml;
                                    break;
                                // Type must match one of the four strings exactly, including case
                                // and spacing; any other text leaves ButtonType at the value
                                // CVictronButtons starts with.
                                case "Type":
                                    if (tnode.InnerXml == "Charger only")
                                        button.ButtonType = E_VictronState.CHARGE_ONLY;
                                    if (tnode.InnerXml == "Inverter only")
                                        button.ButtonType = E_VictronState.INVERTER_ONLY;
                                    if (tnode.InnerXml == "On")
                                        button.ButtonType = E_VictronState.ON;
                                    if (tnode.InnerXml == "Off")
                                        button.ButtonType = E_VictronState.OFF;

                                    break;
                                // Img, Img2 and Sound keep their previous values when the element
                                // is empty.
                                case "Img":
                                    if (tnode.InnerXml != "")
                                    {
                                        button.Img = tnode.InnerXml;
                                    }
                                    break;
                                case "Img2":
                                    if (tnode.InnerXml != "")
                                    {
                                        button.Img2 = tnode.InnerXml;
                                    }
                                    break;
                                case "Sound":
                                    if (tnode.InnerXml != "")
                                    {
                                        button.SoundFile = tnode.InnerXml;
                                    }
                                    break;
                                // Position and size are taken as given, with no ScaleFactor
                                // applied.
                                case "X":
                                    button.Left = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Y":
                                    button.Top = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Width":
                                    button.Width = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Height":
                                    button.Height = Convert.ToInt32(tnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Project.LoadVictronButtons", ex.Message);
            }
        }

        /// <summary>
        /// Builds a CVictronLed that is bound to one indicator by its Type string, with two images
        /// and bounds; the structure matches LoadVictronButtons.
        /// </summary>
        private void LoadVictronLeds(XmlNode node, int WinID)
        {
            int key = 0;
            CVictronLed led = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            case "Nr":
                                key = Convert.ToInt32(tnode.InnerXml);
                                led = new CVictronLed();
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addVictronLed(key, led);
                                }
                                break;
                        }
                    }

                    if (key > 0 && led != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                case "Name":
                                    led.Name = tnode.InnerXml;
                                    break;

                                case "Type":

                                    // The eight accepted strings each map to one E_LedType member;
                                    // the comparison is exact, and text not in the list leaves
                                    // LedType unchanged.
                                    if (tnode.InnerXml == "LED_MAINS")
                                        led.LedType = E_LedType.LED_MAINS;
                                    if (tnode.InnerXml == "LED_ABSORPTION")
                                        led.LedType = E_LedType.LED_ABSTORTION;
                                    if (tnode.InnerXml == "LED_BULK")
                                        led.LedType = E_LedType.LED_BULK;
                                    if (tnode.InnerXml == "LED_FLOAT")
                                        led.LedType = E_LedType.LED_FLOAT;
                                    if (tnode.InnerXml == "LED_INVERTER")
                                        led.LedType = E_LedType.LED_INVERTER;
                                    if (tnode.InnerXml == "LED_OVERLOAD")
                                        led.LedType = E_LedType.LED_OVERLOAD;
                                    if (tnode.InnerXml == "LED_LOW_BAT")
                                        led.LedType = E_LedType.LED_LOW_BAT;
                                    if (tnode.InnerXml == "LED_TEMP")
                                        led.LedType = E_LedType.LED_TEMP;
                                    break;

                                case "Img":
                                    if (tnode.InnerXml != "")
                                    {
                                        led.Img = tnode.InnerXml;
                                    }
                                    break;
                                case "Img2":
                                    if (tnode.InnerXml != "")
                                    {
                                        led.Img2 = tnode.InnerXml;
                                    }
                                    break;
                                // As with the buttons, these four fields have no empty check and
                                // throw on empty text.
                                case "X":
                                    led.Left = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Y":
                                    led.Top = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Width":
                                    led.Width = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Height":
                                    led.Height = Convert.ToInt32(tnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Project.LoadVictronLed", ex.Message);
            }
        }

        /// <summary>
        /// Builds a CVictronValueTextImg: a value display for one inverter setting, with a bit
        /// range and a value range plus texts, images, colours, a font and bounds. Only some fields
        /// are guarded against empty text. The colours have no inner try, so a bad colour ends the
        /// rest of the node through the outer catch.
        /// </summary>
        private void LoadVictronValueTextImage(XmlNode node, int WinID)
        {
            int key = 0;
            byte R, G, B;
            CVictronValueTextImg valueText = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            case "Nr":
                                key = Convert.ToInt32(tnode.InnerXml);
                                valueText = new CVictronValueTextImg();
                                if (key >= 1 && key <= 32)
                                {
                                    getWindow(WinID).addVictronValueText(key, valueText);
                                }
                                break;
                        }
                    }

                    if (key > 0 && valueText != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                case "Name":

                                    break;
                                // Texts pass through the same WB string helper as in
                                // LoadValueTextSettings, and empty ones are skipped.
                                case "Text1":
                                    if (tnode.InnerXml != "")
                                        valueText.Text1 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                case "Text2":
                                    if (tnode.InnerXml != "")
                                        valueText.Text3 = WB.StringCompensate_SingelANDToDoubleAND(tnode.InnerXml);
                                    break;
                                // MaxCurrent and ShoreCurrent are matched exactly; any other text,
                                // including an empty one, falls back to MAX_CURRENT instead of
                                // keeping the previous type.
                                case "Type":
                                    if (tnode.InnerXml == "MaxCurrent")
                                        valueText.Type = VitronSettingsType.MAX_CURRENT;
                                    else if (tnode.InnerXml == "ShoreCurrent")
                                    {
                                        valueText.Type = VitronSettingsType.SHORE_CURRENT;
                                    }
                                    else
                                        valueText.Type = VitronSettingsType.MAX_CURRENT;
                                    break;
                                // BitMax, BitMin, ValueMax and ValueMin are read as plain integers
                                // and stored as given; no comparison between them is made here.
                                case "BitMax":
                                    if (tnode.InnerXml != "")
                                        valueText.BitMax = Convert.ToInt32(tnode.InnerXml);
                                    break;

                                case "BitMin":
                                    if (tnode.InnerXml != "")
                                        valueText.BitMin = Convert.ToInt32(tnode.InnerXml);
                                    break;

                                case "ValueMax":
                                    if (tnode.InnerXml != "")
                                        valueText.ValueMax = Convert.ToInt32(tnode.InnerXml);
                                    break;

                                case "ValueMin":
                                    if (tnode.InnerXml != "")
                                        valueText.ValueMin = Convert.ToInt32(tnode.InnerXml);
                                    break;

                                // BitStart goes to BitValue as a byte, so it must be 0 to 255,
                                // while Step goes to BitStep as an int.
                                case "BitStart":
                                    if (tnode.InnerXml != "")
                                        valueText.BitValue = Convert.ToByte(tnode.InnerXml);
                                    break;

                                case "Step":
                                    if (tnode.InnerXml != "")
                                        valueText.BitStep = Convert.ToInt32(tnode.InnerXml);
                                    break;

                                case "Img":
                                    if (tnode.InnerXml != "")
                                        valueText.LeftImageStr = tnode.InnerXml;
                                    break;
                                case "Img2":
                                    if (tnode.InnerXml != "")
                                        valueText.RightImageStr = tnode.InnerXml;
                                    break;
                                // Same positional R, G, B reading as in LoadValueTextSettings, but
                                // a failure here is caught only by the outer handler.
                                case "BackColor":
                                    R = Convert.ToByte(tnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tnode.ChildNodes[2].InnerXml);

                                    valueText.BackColor = Color.FromArgb(R, G, B);
                                    break;
                                case "FrontColor":
                                    R = Convert.ToByte(tnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tnode.ChildNodes[2].InnerXml);

                                    valueText.ForeColor = Color.FromArgb(R, G, B);
                                    break;
                                case "FontSize":
                                    // No empty check here, so an empty FontSize throws; otherwise
                                    // the size is scaled by WB.ScaleFactor, as in the other text
                                    // loader.
                                    valueText.FontSettings = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tnode.InnerXml) * WB.ScaleFactor, System.Drawing.FontStyle.Regular);
                                    break;
                                case "X":
                                    valueText.Left = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Y":
                                    valueText.Top = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Width":
                                    valueText.Width = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Height":
                                    valueText.Height = Convert.ToInt32(tnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Project.LoadVictronValueTextImage", ex.Message);
            }
        }
        #endregion Victron

        #region Video
        /// <summary>
        /// Creates one CVideoCE for the node, names it after its window and number, and sets its
        /// bounds. The object exists before the number is read, so video is never null and only key
        /// &gt; 0 gates the second pass.
        /// </summary>
        private void LoadVideoCE(XmlNode node, int WinID)
        {
            int key = 0;
            CVideoCE video;


            try
            {
                if ((WinID >= 1 && WinID <= 101) == true && getWindow(WinID) != null)
                {
                    video = new CVideoCE();

                    foreach (XmlNode tnode in node.ChildNodes)
                    {
                        switch (tnode.Name)
                        {
                            // If the node has several Nr children, the same object is registered
                            // under each valid key, and its name reflects the last valid key read.
                            case "Nr":
                                key = Convert.ToInt32(tnode.InnerXml);

                                if (key >= 1 && key <= 32)
                                {
                                    // Example: window 5, number 2 gives the name Window5 Nr2.
                                    video.name = "Window" + WinID.ToString() + " Nr" + key.ToString();

                                    getWindow(WinID).addVideoCE(key, video);
                                }
                                break;
                        }
                    }

                    // A key above 32 still passes this check, so the bounds are set on an object
                    // that no window holds.
                    if (key > 0 && video != null)
                    {
                        foreach (XmlNode tnode in node.ChildNodes)
                        {
                            switch (tnode.Name)
                            {
                                case "X":
                                    video.Left = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Y":
                                    video.Top = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Width":
                                    video.Width = Convert.ToInt32(tnode.InnerXml);
                                    break;
                                case "Height":
                                    video.Height = Convert.ToInt32(tnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error label here is Project.LoadVideoPanel rather than the method's own
                // name, which matters when matching reported errors to code.
                WB.NotifyAboutError("Project.LoadVideoPanel", ex.Message);
            }
        }
        #endregion Video
    }
}
