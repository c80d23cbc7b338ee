/*
 * Reads project-layout XML and turns it into runtime objects: trigger statements appended to a
 * button's Villkor list, and four kinds of value-text fields that are created, registered on a
 * window and then configured. Each value-text loader makes two passes over the node's children.
 * The first pass finds the number element, creates the field and registers it through
 * getWindow(WinID) when the number is 1 to 32. The second pass copies each recognised child onto
 * that object in document order, so elements that read earlier values must come after them in the
 * XML. Errors are caught inside each method and reported through WB.NotifyAboutError.
 */
using System;
using System.Drawing;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>
        /// Builds one TVillkor per Statement child of node and appends it to Btn.Villkor in
        /// document order. Each statement starts from a fresh TVillkor, so any field whose element
        /// is missing or skipped keeps that object's default.
        /// </summary>
        private void LoadLEDTriggConditions(XmlNode node, Buttons Btn)
        {
            // One try covers the whole loop. An exception in any statement ends the load: the
            // failing statement and every later one are never added, and earlier ones stay in
            // Btn.Villkor.
            try
            {
                foreach (XmlNode N in node.ChildNodes)
                {
                    switch (N.Name)
                    {
                        // Only children named Statement produce conditions; any other child name
                        // falls through the switch and is ignored.
                        case "Statement":
                            #region Statement
                            TVillkor villkor = new TVillkor();
                            foreach (XmlNode S in N.ChildNodes)
                            {
                                switch (S.Name)
                                {
                                    case "Condition":
                                        // Only the exact text OR selects E_ELLER. Any other text,
                                        // including empty or lower-case or, gives E_OCH. A
                                        // statement with no Condition element keeps the default
                                        // value of Villkor.
                                        if (S.InnerXml == "OR")
                                        {
                                            villkor.Villkor = EVillkor.E_ELLER;
                                        }
                                        else
                                        {
                                            villkor.Villkor = EVillkor.E_OCH;
                                        }
                                        break;

                                    case "ID":
                                        // Empty text is skipped because Convert.ToByte throws on
                                        // it. Non-numeric text or a number outside 0 to 255 still
                                        // throws and aborts the rest of the load.
                                        if (S.InnerXml != "")
                                            villkor.ID = Convert.ToByte(S.InnerXml);
                                        break;

                                    case "Port":
                                        if (S.InnerXml != "")
                                            villkor.Port = Convert.ToByte(S.InnerXml);
                                        break;

                                    case "Operand":
                                        // Matching is exact and case-sensitive. An unrecognised
                                        // operand falls back to EQUALS instead of failing, and a
                                        // missing Operand element leaves the default.
                                        if (S.InnerXml == "EQUALS")
                                        {
                                            villkor.Operand = ETriggVal.EQUALS;
                                        }
                                        else if (S.InnerXml == "GREATER_THEN")
                                        {
                                            villkor.Operand = ETriggVal.GREATER_THEN;
                                        }
                                        else if (S.InnerXml == "LESS_THEN")
                                        {
                                            villkor.Operand = ETriggVal.LESS_THEN;
                                        }
                                        else if (S.InnerXml == "NOT_EQUAL_TO")
                                        {
                                            villkor.Operand = ETriggVal.NOT_EQUAL_TO;
                                        }
                                        else
                                        {
                                            villkor.Operand = ETriggVal.EQUALS;
                                        }
                                        break;

                                    case "Value":
                                        // There is no empty check here, unlike ID and Port. An
                                        // empty Value element throws a FormatException, and
                                        // through the catch below it drops this statement and
                                        // every later one.
                                        villkor.Value = Convert.ToByte(S.InnerXml);
                                        break;
                                }
                            }
                            // The add happens only after all of the statement's children are read,
                            // so a statement interrupted by an exception is never added
                            // half-filled. Statements are kept in order, and nothing here removes
                            // duplicates.
                            Btn.Villkor.Add(villkor);
                            #endregion
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the method name and the exception message are passed on. The exception is
                // not rethrown, so control returns normally to the caller.
                WB.NotifyAboutError("Project.LoadLEDTriggConditions", ex.Message);
            }
        }

        /// <summary>
        /// Creates a CValueText for window WinID and fills it from node's children. If WinID is
        /// outside 1 to 101, or getWindow returns null, nothing is created and no error is
        /// reported.
        /// </summary>
        private void LoadValueText(XmlNode node, int WinID)
        {
            // Stays 0 when node has no VTNr element, which makes the configuration pass below do
            // nothing.
            int VTNr = 0;
            Byte R, G, B;

            CValueText VT = null;

            try
            {
                // The range test comes first, so getWindow is only asked for numbers 1 to 101.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    foreach (XmlNode N in node.ChildNodes)
                    {
                        switch (N.Name)
                        {
                            case "VTNr":
                                #region VTNr
                                // When there are several VTNr elements, each one creates and
                                // registers a new object. The last one becomes VT, and it is the
                                // only one the second pass configures.
                                VTNr = Convert.ToInt32(N.InnerXml);
                                VT = new CValueText();
                                // A number outside 1 to 32 is not registered. If it is still
                                // positive, the object is configured below all the same. A zero or
                                // negative number skips configuration too.
                                if (VTNr >= 1 && VTNr <= 32)
                                {
                                    getWindow(WinID).addValueText(VTNr, VT);
                                }
                                #endregion
                                break;
                        }
                    }
                    // Configuration is a separate pass so that the number element may appear
                    // anywhere among the children. Properties are applied only once VT exists.
                    if (VTNr > 0 && VT != null)
                    {
                        // This loader has no empty-text checks. Any numeric element left empty
                        // throws a FormatException, and the elements after it stay unset while the
                        // object remains registered.
                        foreach (XmlNode N in node.ChildNodes)
                        {
                            switch (N.Name)
                            {
                                case "VTName":
                                    // continue moves straight to the next child. The name is not
                                    // stored on the field.
                                    continue;

                                case "Text1":
                                    // Text passes through WB.StringCompensate_SingelANDToDoubleAND
                                    // before it is stored. An empty element still assigns here.
                                    VT.Text1 =
                                        WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "Text2":
                                    // The Text2 element is stored in the Text3 property.
                                    VT.Text3 =
                                        WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "BitMax":
                                    // The four limits are copied as written. Nothing here checks
                                    // that BitMin is below BitMax or that ValueMin is below
                                    // ValueMax.
                                    VT.BitMax = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "BitMin":
                                    VT.BitMin = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "ValueMax":
                                    VT.ValueMax = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "ValueMin":
                                    VT.ValueMin = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "IndataID":
                                    // IndataID and IndataPort are bytes, so a value above 255
                                    // throws an OverflowException and stops the remaining
                                    // elements.
                                    VT.IndataID = Convert.ToByte(N.InnerXml);
                                    break;

                                case "IndataPort":
                                    VT.IndataPort = Convert.ToByte(N.InnerXml);
                                    break;

                                case "BackColor":
                                    // The three colour children are read by position as red, green
                                    // and blue, whatever their names. Fewer than three children,
                                    // or a component above 255, throws. Children 255, 128 and 0
                                    // give an opaque orange.
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.BackColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FrontColor":
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.ForeColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FontSize":
                                    // The XML size is multiplied by WB.ScaleFactor before the font
                                    // is created. With a scale factor of 1.5, a FontSize of 10
                                    // gives a 15-point font. Convert.ToDecimal parses with the
                                    // current culture, so the decimal separator in the XML must
                                    // match the device setting.
                                    VT.FontSettings = new Font(FontFamily.GenericSansSerif,
                                        (float)Convert.ToDecimal(N.InnerXml) *
                                        WB.ScaleFactor, FontStyle.Regular);
                                    break;

                                case "Enabled":
                                    // Only the exact text -1 enables the field. 0, 1, empty or any
                                    // other text disables it.
                                    if (N.InnerXml == "-1")
                                    {
                                        VT.Enabled = true;
                                    }
                                    else
                                    {
                                        VT.Enabled = false;
                                    }
                                    break;

                                case "ProhibitUpdateMs":
                                    // ProhibitUpdateMs and MeanValueOf are stored unchanged as
                                    // ints.
                                    VT.ProhibitUpdateMs = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "MeanValueOf":
                                    VT.MeanValueOf = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "X":
                                    // Positions and sizes are used as given, without
                                    // WB.ScaleFactor, unlike the font size.
                                    VT.Left = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Y":
                                    VT.Top = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Width":
                                    VT.Width = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Height":
                                    VT.Height = Convert.ToInt32(N.InnerXml);
                                    break;
                            }
                        }// foreach 
                    }// if
                }// if
            }
            catch (Exception ex)
            {
                // Whatever was registered or set before the failure is kept; only the remaining
                // elements are lost.
                WB.NotifyAboutError("Project.LoadValueText", ex.Message);
            }
        }// LoadValueText()

        /// <summary>
        /// Uses the same two-pass scheme as LoadValueText but builds a CValueTextImg, which adds
        /// decimal stepping, a step size, a pressed ID and port, and two image names. Most elements
        /// are skipped when empty, so an empty element keeps the object's previous value instead of
        /// throwing.
        /// </summary>
        private void LoadValueTextImage(XmlNode node, int WinID)
        {
            int VTNr = 0;
            Byte R, G, B;

            CValueTextImg VT = null;

            try
            {
                // An invalid WinID, or a window that does not exist, is ignored silently, as in
                // LoadValueText.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    foreach (XmlNode N in node.ChildNodes)
                    {
                        switch (N.Name)
                        {
                            case "VTNr":
                                #region VTNr
                                VTNr = Convert.ToInt32(N.InnerXml);
                                // The last VTImg number element wins, and the earlier objects stay
                                // registered but unconfigured.
                                VT = new CValueTextImg();
                                if (VTNr >= 1 && VTNr <= 32)
                                {
                                    getWindow(WinID).addValueTextImg(VTNr, VT);
                                }
                                #endregion
                                break;
                        }
                    }
                    // A positive number outside 1 to 32 still configures an object that was not
                    // registered on the window.
                    if (VTNr > 0 && VT != null)
                    {
                        foreach (XmlNode N in node.ChildNodes)
                        {
                            switch (N.Name)
                            {
                                case "VTName":
                                    continue;

                                case "Text1":
                                    // Empty text is skipped here, so the property keeps whatever
                                    // it held before.
                                    if (N.InnerXml != "")
                                        VT.Text1 =
                                            WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "Text2":
                                    // The Text2 element is stored in the Text3 property, as in
                                    // LoadValueText.
                                    if (N.InnerXml != "")
                                        VT.Text3 =
                                            WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "BitMax":
                                    if (N.InnerXml != "")
                                        VT.BitMax = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "BitMin":
                                    if (N.InnerXml != "")
                                        VT.BitMin = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Decimal":
                                    // Only Ja and Nej change the flag; any other text leaves
                                    // Decimal as it was. Decimal must be set before DecimalStep,
                                    // because DecimalStep is ignored while Decimal is false.
                                    if (N.InnerXml == "Ja")
                                    {
                                        VT.Decimal = true;
                                    }
                                    else if (N.InnerXml == "Nej")
                                    {
                                        VT.Decimal = false;
                                    }
                                    break;

                                case "DecimalStep":
                                    // This case reads the ValueMin and ValueMax already stored on
                                    // VT, so those elements must come earlier in the XML than
                                    // DecimalStep. A BitMin or BitMax element that comes later
                                    // overwrites the limits computed here.
                                    if (VT.Decimal)
                                    {
                                        if (N.InnerXml == "0.1")
                                        {
                                            VT.DecimalSteg = TDecimalSteg.TKommaEtt;

                                            // The bit limits become ValueMin and ValueMax times
                                            // 10, truncated by the int cast. For example, ValueMin
                                            // 2 and ValueMax 8 give BitMin 20 and BitMax 80.
                                            VT.BitMin = (int)(VT.ValueMin * (100) * 0.1);
                                            VT.BitMax = (int)(VT.ValueMax * (100) * 0.1);
                                        }
                                        else if (N.InnerXml == "0.2")
                                        {
                                            VT.DecimalSteg = TDecimalSteg.TKommaTva;

                                            // Here the factor is 25 × 0.2 = 5, so ValueMin 2 and
                                            // ValueMax 8 give BitMin 10 and BitMax 40.
                                            VT.BitMin = (int)(VT.ValueMin * (25) * 0.2);
                                            VT.BitMax = (int)(VT.ValueMax * (25) * 0.2);
                                        }
                                        else if (N.InnerXml == "0.5")
                                        {
                                            VT.DecimalSteg = TDecimalSteg.TKommaFem;

                                            // Here the factor is 4 × 0.5 = 2, so ValueMin 2 and
                                            // ValueMax 8 give BitMin 4 and BitMax 16. Any step
                                            // text other than 0.1, 0.2 or 0.5 leaves DecimalSteg
                                            // and the limits unchanged.
                                            VT.BitMin = (int)(VT.ValueMin * (4) * 0.5);
                                            VT.BitMax = (int)(VT.ValueMax * (4) * 0.5);
                                        }

                                        // This runs for any step text while Decimal is true, so in
                                        // decimal mode the starting bit value is reset to 0.
                                        VT.BitValue = 0;
                                    }
                                    break;

                                case "StepID":
                                    if (N.InnerXml != "")
                                        VT.StepID = Convert.ToByte(N.InnerXml);
                                    break;

                                case "StepPort":
                                    if (N.InnerXml != "")
                                        VT.StepPort = Convert.ToByte(N.InnerXml);
                                    break;

                                case "ValueMax":
                                    if (N.InnerXml != "")
                                        VT.ValueMax = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "ValueMin":
                                    if (N.InnerXml != "")
                                        VT.ValueMin = Convert.ToInt32(N.InnerXml);
                                    break;

                                // BitStart applies only if Decimal is false at this point in the
                                // document. It is read as a byte, so values above 255 throw.
                                case "BitStart":
                                    if (N.InnerXml != "")
                                        if (!VT.Decimal)
                                            VT.BitValue = Convert.ToByte(N.InnerXml);
                                    break;

                                // The Step element is stored in BitStep.
                                case "Step":
                                    if (N.InnerXml != "")
                                        VT.BitStep = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "NedtrycktID":
                                    // NedtrycktID and NedtrycktPort are stored as bytes; empty
                                    // text keeps the previous value.
                                    if (N.InnerXml != "")
                                        VT.NedtrycktID = Convert.ToByte(N.InnerXml);
                                    break;

                                case "NedtrycktPort":
                                    if (N.InnerXml != "")
                                        VT.NedtrycktPort = Convert.ToByte(N.InnerXml);
                                    break;

                                case "Img":
                                    // Image names are stored verbatim, without
                                    // WB.StringCompensate_SingelANDToDoubleAND. Img fills
                                    // LeftImageStr and Img2 fills RightImageStr.
                                    if (N.InnerXml != "")
                                        VT.LeftImageStr = N.InnerXml;
                                    break;

                                case "Img2":
                                    if (N.InnerXml != "")
                                        VT.RightImageStr = N.InnerXml;
                                    break;

                                case "BackColor":
                                    // Colour elements have no empty check. Reading is positional
                                    // R, G, B, as in LoadValueText.
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.BackColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FrontColor":
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.ForeColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FontSize":
                                    // The font size is scaled by WB.ScaleFactor; an empty FontSize
                                    // throws here.
                                    VT.FontSettings = new Font(FontFamily.GenericSansSerif,
                                        (float)Convert.ToDecimal(N.InnerXml) *
                                        WB.ScaleFactor, FontStyle.Regular);
                                    break;

                                case "Enabled":
                                    if (N.InnerXml == "-1")
                                    {
                                        VT.Enabled = true;
                                    }
                                    else
                                    {
                                        VT.Enabled = false;
                                    }
                                    break;

                                case "X":
                                    // Layout elements have no empty check either, so an empty X,
                                    // Y, Width or Height throws and stops the remaining elements.
                                    VT.Left = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Y":
                                    VT.Top = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Width":
                                    VT.Width = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Height":
                                    VT.Height = Convert.ToInt32(N.InnerXml);
                                    break;
                            }
                        }// foreach 
                    }// if
                }// if
            }
            catch (Exception ex)
            {
                // Reported the same way as in the other loaders, and configuration stops at the
                // failing element.
                WB.NotifyAboutError("Project.LoadValueTextImage", ex.Message);
            }
        }// LoadValueTextImage()

        /// <summary>
        /// Builds a CValueTextTimeMode with four texts, two values, a step and two image pairs.
        /// When it reads NedtrycktPort, it decides from the clock whether it is night or day and
        /// sends the result to the pressed ID and port.
        /// </summary>
        private void LoadValueTextTimeMode(XmlNode node, int WinID)
        {
            int VTNr = 0;
            Byte R, G, B;

            CValueTextTimeMode VT = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    foreach (XmlNode N in node.ChildNodes)
                    {
                        switch (N.Name)
                        {
                            // The number element here is named VTTMNr. A node that only has VTNr
                            // is never registered or configured.
                            case "VTTMNr":
                                #region VTNr
                                VTNr = Convert.ToInt32(N.InnerXml);
                                VT = new CValueTextTimeMode();
                                if (VTNr >= 1 && VTNr <= 32)
                                {
                                    getWindow(WinID).addValueTextTimeMode(VTNr, VT);
                                }
                                #endregion
                                break;
                        }
                    }
                    if (VTNr > 0 && VT != null)
                    {
                        foreach (XmlNode N in node.ChildNodes)
                        {
                            switch (N.Name)
                            {
                                case "Name":
                                    // Unlike the other loaders, the name element is stored on the
                                    // field.
                                    VT.Name = N.InnerXml;
                                    break;

                                // The Text1 to Text4 elements fill the Text1, Text3, Text4 and
                                // Text6 properties, in that order. Empty elements leave the
                                // property unchanged.
                                case "Text1":
                                    if (N.InnerXml != "")
                                        VT.Text1 =
                                            WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "Text2":
                                    if (N.InnerXml != "")
                                        VT.Text3 =
                                            WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "Text3":
                                    if (N.InnerXml != "")
                                        VT.Text4 =
                                            WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "Text4":
                                    if (N.InnerXml != "")
                                        VT.Text6 =
                                            WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                // Value1, Value2 and Step are stored as ints; empty text means
                                // unchanged.
                                case "Value1":
                                    if (N.InnerXml != "")
                                        VT.Value1 = Convert.ToInt32(N.InnerXml);
                                    break;
                                case "Value2":
                                    if (N.InnerXml != "")
                                        VT.Value2 = Convert.ToInt32(N.InnerXml);
                                    break;
                                case "Step":
                                    if (N.InnerXml != "")
                                        VT.Step = Convert.ToInt32(N.InnerXml);
                                    break;
                                case "NedtrycktID":
                                    // NedtrycktID must appear before NedtrycktPort in the XML,
                                    // because the send below uses whatever NedtrycktID holds at
                                    // that point.
                                    if (N.InnerXml != "")
                                        VT.NedtrycktID = Convert.ToByte(N.InnerXml);
                                    break;

                                case "NedtrycktPort":
                                    if (N.InnerXml != "")
                                    {
                                        int TimeMin = 0;
                                        VT.NedtrycktPort = Convert.ToByte(N.InnerXml);
                                        // This is minutes since local midnight, from 0 to 1439.
                                        // For example, 22:30 gives 22 × 60 + 30 = 1350.
                                        TimeMin = (int)DateTime.Now.TimeOfDay.TotalMinutes;
                                        // The night window wraps past midnight: it is night if the
                                        // time is at or after BitValue1 or before BitValue2, as
                                        // they stand when this element is reached. With BitValue1
                                        // 1200 and BitValue2 360, 1350 and 300 count as night and
                                        // 720 as day. If BitValue1 is not greater than BitValue2,
                                        // every time counts as night.
                                        if (TimeMin >= VT.BitValue1 || TimeMin < VT.BitValue2)
                                        {
                                            VT.NightMode = true;
                                            // The mode is worked out here as this element is
                                            // loaded, and it is sent at once: 1 for night, 0 for
                                            // day. The control keeps it current from then on.
                                            WB.SetDataToSend(VT.NedtrycktID, VT.NedtrycktPort, 1);
                                        }
                                        else
                                        {
                                            VT.NightMode = false;
                                            WB.SetDataToSend(VT.NedtrycktID, VT.NedtrycktPort, 0);
                                        }
                                    }
                                    break;

                                case "Img":
                                    // Img and Img2 fill the first image pair, and Img3 and Img4
                                    // the second. Names are stored as given.
                                    if (N.InnerXml != "")
                                        VT.LeftImageStr1 = N.InnerXml;
                                    break;

                                case "Img2":
                                    if (N.InnerXml != "")
                                        VT.RightImageStr1 = N.InnerXml;
                                    break;

                                case "Img3":
                                    if (N.InnerXml != "")
                                        VT.LeftImageStr2 = N.InnerXml;
                                    break;

                                case "Img4":
                                    if (N.InnerXml != "")
                                        VT.RightImageStr2 = N.InnerXml;
                                    break;

                                case "BackColor":
                                    // Colour reading is positional R, G, B. A missing child or a
                                    // value above 255 throws.
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.BackColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FrontColor":
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.ForeColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FontSize":
                                    // Scaled by WB.ScaleFactor; parsing follows the current
                                    // culture.
                                    VT.FontSettings = new Font(FontFamily.GenericSansSerif,
                                        (float)Convert.ToDecimal(N.InnerXml) *
                                        WB.ScaleFactor, FontStyle.Regular);
                                    break;

                                case "Enabled":
                                    if (N.InnerXml == "-1")
                                    {
                                        VT.Enabled = true;
                                    }
                                    else
                                    {
                                        VT.Enabled = false;
                                    }
                                    break;

                                case "X":
                                    // Layout values are used unscaled.
                                    VT.Left = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Y":
                                    VT.Top = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Width":
                                    VT.Width = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Height":
                                    VT.Height = Convert.ToInt32(N.InnerXml);
                                    break;
                            }
                        }// foreach 
                    }// if
                }// if
            }
            catch (Exception ex)
            {
                // NightMode, and any value already sent, are kept even if a later element fails.
                WB.NotifyAboutError("Project.LoadValueTextTimeMode", ex.Message);
            }
        }// LoadValueTextTimeMode()

        /// <summary>
        /// Builds a CRemoteValueTextImg keyed by RVTNr, adding an overflow flag and two remote
        /// triggers, DEC and INC, each with an ID, a port, a comparison and a value. Unlike
        /// LoadValueTextImage, most numeric elements have no empty check here, so an empty one
        /// throws and stops the rest.
        /// </summary>
        private void LoadRemoteValueTextImage(XmlNode node, int WinID)
        {
            int VTNr = 0;
            Byte R, G, B;

            CRemoteValueTextImg VT = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    foreach (XmlNode N in node.ChildNodes)
                    {
                        switch (N.Name)
                        {
                            case "RVTNr":
                                #region VTNr
                                // As in the other loaders, the last RVTNr wins. Only numbers 1 to
                                // 32 are registered, but any positive number is configured.
                                VTNr = Convert.ToInt32(N.InnerXml);
                                VT = new CRemoteValueTextImg();
                                if (VTNr >= 1 && VTNr <= 32)
                                {
                                    getWindow(WinID).addRemoteValueTextImg(VTNr, VT);
                                }
                                #endregion
                                break;
                        }
                    }
                    if (VTNr > 0 && VT != null)
                    {
                        foreach (XmlNode N in node.ChildNodes)
                        {
                            switch (N.Name)
                            {
                                case "VTName":
                                    continue;

                                case "Text1":
                                    // An empty Text1 or Text2 still assigns. Text2 goes into the
                                    // Text3 property.
                                    VT.Text1 =
                                        WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "Text2":
                                    VT.Text3 =
                                        WB.StringCompensate_SingelANDToDoubleAND(N.InnerXml);
                                    break;

                                case "BitMax":
                                    // The limits are copied as written, with no cross-check and no
                                    // decimal conversion.
                                    VT.BitMax = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "BitMin":
                                    VT.BitMin = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "ValueMax":
                                    VT.ValueMax = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "ValueMin":
                                    VT.ValueMin = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "BitStart":
                                    // BitStart is applied with no decimal test, and the byte
                                    // conversion limits it to 0 to 255.
                                    VT.BitValue = Convert.ToByte(N.InnerXml);
                                    break;

                                case "Step":
                                    VT.BitStep = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Overflow":
                                    // Same rule as Enabled: only the exact text -1 sets Overflow.
                                    if (N.InnerXml == "-1")
                                    {
                                        VT.Overflow = true;
                                    }
                                    else
                                    {
                                        VT.Overflow = false;
                                    }
                                    break;

                                case "NedtrycktID":
                                    // The pressed ID and port are bytes and throw on empty text or
                                    // on values above 255.
                                    VT.NedtrycktID = Convert.ToByte(N.InnerXml);
                                    break;

                                case "NedtrycktPort":
                                    VT.NedtrycktPort = Convert.ToByte(N.InnerXml);
                                    break;

                                case "Img":
                                    // Image names are stored verbatim, and an empty one keeps the
                                    // previous value.
                                    if (N.InnerXml != "")
                                        VT.LeftImageStr = N.InnerXml;
                                    break;

                                case "Img2":
                                    if (N.InnerXml != "")
                                        VT.RightImageStr = N.InnerXml;
                                    break;

                                case "RemoteDEC_ID":
                                    // The DEC trigger's ID and port are bytes, read without an
                                    // empty check.
                                    VT.RemoteDEC_ID = Convert.ToByte(N.InnerXml);
                                    break;

                                case "RemoteDEC_Port":
                                    VT.RemoteDEC_Port = Convert.ToByte(N.InnerXml);
                                    break;

                                case "RemoteDEC_TriggVal":
                                    // Empty text leaves the comparison unchanged. Unrecognised
                                    // text becomes GREATER_THEN, not EQUALS as in
                                    // LoadLEDTriggConditions.
                                    if (N.InnerXml != "")
                                    {
                                        if (N.InnerXml == "EQUALS")
                                        {
                                            VT.RemoteDEC_TriggVal = ETriggVal.EQUALS;
                                        }
                                        else if (N.InnerXml == "GREATER_THEN")
                                        {
                                            VT.RemoteDEC_TriggVal = ETriggVal.GREATER_THEN;
                                        }
                                        else if (N.InnerXml == "LESS_THEN")
                                        {
                                            VT.RemoteDEC_TriggVal = ETriggVal.LESS_THEN;
                                        }
                                        else if (N.InnerXml == "NOT_EQUAL_TO")
                                        {
                                            VT.RemoteDEC_TriggVal = ETriggVal.NOT_EQUAL_TO;
                                        }
                                        else
                                        {
                                            VT.RemoteDEC_TriggVal = ETriggVal.GREATER_THEN;
                                        }
                                    }
                                    break;

                                case "RemoteDEC_TriggValue":
                                    // The trigger value is a byte, so empty text or a value over
                                    // 255 throws.
                                    VT.RemoteDEC_TriggValue = Convert.ToByte(N.InnerXml);
                                    break;

                                case "RemoteINC_ID":
                                    // The INC trigger's ID and port are read the same way as
                                    // DEC's.
                                    VT.RemoteINC_ID = Convert.ToByte(N.InnerXml);
                                    break;

                                case "RemoteINC_Port":
                                    VT.RemoteINC_Port = Convert.ToByte(N.InnerXml);
                                    break;

                                case "RemoteINC_TriggVal":
                                    // Parsed the same way as the DEC comparison, with the same
                                    // GREATER_THEN fallback.
                                    if (N.InnerXml != "")
                                    {
                                        if (N.InnerXml == "EQUALS")
                                        {
                                            VT.RemoteINC_TriggVal = ETriggVal.EQUALS;
                                        }
                                        else if (N.InnerXml == "GREATER_THEN")
                                        {
                                            VT.RemoteINC_TriggVal = ETriggVal.GREATER_THEN;
                                        }
                                        else if (N.InnerXml == "LESS_THEN")
                                        {
                                            VT.RemoteINC_TriggVal = ETriggVal.LESS_THEN;
                                        }
                                        else if (N.InnerXml == "NOT_EQUAL_TO")
                                        {
                                            VT.RemoteINC_TriggVal = ETriggVal.NOT_EQUAL_TO;
                                        }
                                        else
                                        {
                                            VT.RemoteINC_TriggVal = ETriggVal.GREATER_THEN;
                                        }
                                    }
                                    break;

                                case "RemoteINC_TriggValue":
                                    // As with DEC, empty text or a value above 255 throws.
                                    VT.RemoteINC_TriggValue = Convert.ToByte(N.InnerXml);
                                    break;

                                case "BackColor":
                                    // Positional R, G, B colour reading, as in the other loaders.
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.BackColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FrontColor":
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    VT.ForeColor = Color.FromArgb(R, G, B);
                                    break;

                                case "FontSize":
                                    // The font is scaled by WB.ScaleFactor, while X, Y, Width and
                                    // Height below are not.
                                    VT.FontSettings = new Font(FontFamily.GenericSansSerif,
                                        (float)Convert.ToDecimal(N.InnerXml) *
                                        WB.ScaleFactor, FontStyle.Regular);
                                    break;

                                case "Enabled":
                                    // Only the exact text -1 enables the field.
                                    if (N.InnerXml == "-1")
                                    {
                                        VT.Enabled = true;
                                    }
                                    else
                                    {
                                        VT.Enabled = false;
                                    }
                                    break;

                                case "X":
                                    VT.Left = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Y":
                                    VT.Top = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Width":
                                    VT.Width = Convert.ToInt32(N.InnerXml);
                                    break;

                                case "Height":
                                    VT.Height = Convert.ToInt32(N.InnerXml);
                                    break;
                            }
                        }// foreach 
                    }// if
                }// if
            }
            catch (Exception ex)
            {
                // The object stays registered with whatever settings were applied before the
                // failure.
                WB.NotifyAboutError("Project.LoadRemoteValueTextImage", ex.Message);
            }
        }// LoadRemoteValueTextImage()        
    }
}
