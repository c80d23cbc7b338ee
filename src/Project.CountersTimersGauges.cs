/*
 * Builds the controls of one window from XML. Each Load method takes the element for one control
 * and a window number: a counter with reset, a run-time timer, a timer reset by a port, a
 * joystick, a gauge or a text label. Every method makes two passes over the element's children.
 * The first pass finds the control's number, creates the control and registers it with
 * getWindow(WinID) when the number is 1 to 32. The second pass copies the remaining children into
 * the control's properties. Any parsing failure stops the element's remaining settings and is
 * passed to WB.NotifyAboutError together with the method name.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>
        /// Laddar in VCR.
        /// </summary>
        /// <param name="node">node.</param>
        /// <param name="WinID">WinID.</param>
        private void LoadValueCountReset(XmlNode node, int WinID)
        {
            // Stays 0 when the element has no VCRNr child, and then the second pass below skips
            // the whole element.
            int VCRNr = 0;
            // Colour channels shared by the BackColor and FrontColor cases; each case writes all
            // three before they are used.
            Byte R, G, B;
            // Remains null until a VCRNr child is seen, so the second pass runs only after the
            // first pass has created a control.
            CValueCountReset cVCR = null;
            // One try covers both passes, so the first exception ends the load of every later
            // child. Examples are Convert.ToInt32 on "abc" and Convert.ToByte on "300". Properties
            // assigned before the failure keep their values.
            try
            {
                // Accepts only window numbers 1 to 101 for which getWindow returns a window; any
                // other element is ignored without a report.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    // First pass: only the number element is acted on. The control therefore
                    // exists and is registered before any property is set, wherever VCRNr appears
                    // among the children.
                    foreach (XmlNode tmpnode in node.ChildNodes)
                    {
                        switch (tmpnode.Name)
                        {
                            case "VCRNr":
                                // An empty or non-numeric VCRNr throws here, before any control is
                                // created.
                                VCRNr = Convert.ToInt32(tmpnode.InnerXml);
                                // A new control is made for every VCRNr child. If the element
                                // carries two, both are created and only the last one is filled by
                                // the second pass.
                                cVCR = new CValueCountReset(true);
                                // Only numbers 1 to 32 are registered. A number such as 40 still
                                // produces a control that the second pass configures, but it is
                                // never handed to the window.
                                if (VCRNr >= 1 && VCRNr <= 32)
                                {
                                    getWindow(WinID).addVCR(VCRNr, cVCR);
                                }
                                break;
                        }
                    }
                    // Second pass: runs for any positive number, including numbers above 32 that
                    // were not registered. Children are handled in document order, so an element
                    // name that appears twice keeps its last value.
                    if (VCRNr > 0 && cVCR != null)
                    {
                        foreach (XmlNode tmpnode in node.ChildNodes)
                        {
                            switch (tmpnode.Name)
                            {
                                case "Text":
                                    // The text goes through
                                    // WB.StringCompensate_SingelANDToDoubleAND before it is
                                    // stored; every Text element in these loaders uses the same
                                    // call.
                                    cVCR.Text = WB.StringCompensate_SingelANDToDoubleAND(tmpnode.InnerXml);
                                    break;
                                case "Start":
                                    // Start and ResetValue both write ResetValue, so whichever of
                                    // the two comes later in the element decides the stored value.
                                    cVCR.ResetValue = Convert.ToInt64(tmpnode.InnerXml);
                                    break;
                                case "Antal":
                                    // An empty Antal means 0. A non-empty, non-numeric value
                                    // throws and ends the load of this element.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVCR.Antal = Convert.ToInt64(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVCR.Antal = 0;
                                    }
                                    break;
                                case "Reset":
                                    // Flags in this format are true only for the exact string
                                    // "-1". Any other text, including "0", "1", "true" and an
                                    // empty element, gives false.
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVCR.CanReset = true;
                                    }
                                    else
                                    {
                                        cVCR.CanReset = false;
                                    }
                                    break;
                                case "ResetValue":
                                    // Empty means 0 here. An empty Start instead makes
                                    // Convert.ToInt64 throw, because that case has no empty-string
                                    // branch.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVCR.ResetValue = Convert.ToInt32(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVCR.ResetValue = 0;
                                    }
                                    break;
                                case "Step":
                                    // Convert.ToUInt32 rejects negative text such as "-5" with an
                                    // OverflowException, which ends the load of this element.
                                    cVCR.Step = Convert.ToUInt32(tmpnode.InnerXml);
                                    break;
                                case "Img":
                                    // An empty Img leaves ImgStr unchanged instead of clearing it.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVCR.ImgStr = tmpnode.InnerXml;
                                    }
                                    break;
                                case "BackColor":
                                    // The colour element must have three child elements in red,
                                    // green, blue order, each 0 to 255. Only their positions are
                                    // used, not their names. A value such as 256 overflows
                                    // Convert.ToByte, and a missing child makes the list indexer
                                    // return null. Either case ends the load.
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    // FromArgb with three arguments gives a fully opaque colour:
                                    // 255, 128, 0 becomes alpha 255, red 255, green 128, blue 0.
                                    cVCR.BackColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "FrontColor":
                                    // Same three-child layout as BackColor, written to ForeColor.
                                    // The element is named FrontColor here, while LoadText reads
                                    // FontColor for the same purpose.
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    cVCR.ForeColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "FontSize":
                                    // The size is parsed with Convert.ToDecimal, which follows the
                                    // current culture's decimal separator, then multiplied by
                                    // WB.ScaleFactor. A FontSize of 8 with a ScaleFactor of 1.5
                                    // gives a 12-point sans-serif font.
                                    cVCR.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tmpnode.InnerXml)*WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    // Uses the same "-1" rule, so an Enabled element holding "1"
                                    // disables the control.
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVCR.Enabled = true;
                                    }
                                    else
                                    {
                                        cVCR.Enabled = false;
                                    }
                                    break;
                                case "IndataID":
                                    // IndataID and IndataPort are bytes, so values outside 0 to
                                    // 255 or an empty element throw and end the load.
                                    cVCR.IndataID = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "IndataPort":
                                    cVCR.IndataPort = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "TriggValue":
                                    // An empty TriggValue falls back to 1 rather than 0.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVCR.TriggValue = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVCR.TriggValue = 1;
                                    }
                                    break;
                                case "X":
                                    // X, Y, Width and Height are used as given. Unlike FontSize,
                                    // they are not multiplied by WB.ScaleFactor.
                                    cVCR.Left = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y":
                                    cVCR.Top = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Width":
                                    cVCR.Width = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Height":
                                    cVCR.Height = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "TriggValueLarmSida":
                                    // Element names are matched case-sensitively, so only
                                    // TriggValueLarmSida with exactly this spelling and casing is
                                    // read.
                                    cVCR.TriggvalueLarmSida = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "ReuccuringLarm":
                                    // ReuccuringLarm is matched with exactly this spelling and
                                    // follows the "-1" rule.
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVCR.ReuccuringLarm = true;
                                    }
                                    else
                                    {
                                        cVCR.ReuccuringLarm = false;
                                    }
                                    break;
                                case "LarmIntervall":
                                    // LarmIntervall has no empty-string fallback, so an empty
                                    // element throws here.
                                    cVCR.LarmIntervall = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "LarmSida":
                                    // An empty LarmSida stores -1 rather than 0. This loader
                                    // matches LarmSida with a capital S, while LoadValueTextTime
                                    // matches Larmsida.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVCR.Larmsida = Convert.ToInt32(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVCR.Larmsida = -1;
                                    }
                                    break;

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is reported. Settings applied before the failure
                // remain on the control, and a control already registered stays with its window.
                WB.NotifyAboutError("Project.LoadValueCountReset", e.Message);
            }
        }

        /// <summary>
        /// Laddar in VTT.
        /// </summary>
        /// <param name="node">node.</param>
        /// <param name="WinID">WinID.</param>
        private void LoadValueTextTime(XmlNode node, int WinID)
        {
            // Zero until a VTTNr child is read; without one, the second pass is skipped.
            int VTTNr = 0;
            Byte R, G, B;
            // Null until the first pass creates the timer; the second pass requires it to be set.
            CValueTextTime cVTT = null;
            try
            {
                // Same guard as the other loaders: window 1 to 101, and getWindow must return a
                // window.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    // First pass: the timer is created on VTTNr and registered before any property
                    // is set.
                    foreach (XmlNode tmpnode in node.ChildNodes)
                    {
                        switch (tmpnode.Name)
                        {
                            case "VTTNr":
                                VTTNr = Convert.ToInt32(tmpnode.InnerXml);
                                // Every VTTNr child creates a new timer, so with duplicates only
                                // the last one receives the settings.
                                cVTT = new CValueTextTime(true);
                                // A positive VTTNr outside 1 to 32 still produces a timer that the
                                // second pass fills, but it is not added to the window.
                                if (VTTNr >= 1 && VTTNr <= 32)
                                {
                                    getWindow(WinID).addVTT(VTTNr, cVTT);
                                }
                                break;
                        }
                    }
                    // Second pass in document order; a later child with the same name overwrites
                    // an earlier one.
                    if (VTTNr > 0 && cVTT != null)
                    {
                        foreach (XmlNode tmpnode in node.ChildNodes)
                        {
                            switch (tmpnode.Name)
                            {
                                case "Text":
                                    // Text passes through
                                    // WB.StringCompensate_SingelANDToDoubleAND, as in every loader
                                    // here.
                                    cVTT.Text = WB.StringCompensate_SingelANDToDoubleAND(tmpnode.InnerXml);
                                    break;
                                case "Reset":
                                    // CanReset is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVTT.CanReset = true;
                                    }
                                    else
                                    {
                                        cVTT.CanReset = false;
                                    }
                                    break;
                                case "StartTid":
                                    // StartTid has no empty-string fallback, so an empty or
                                    // non-numeric value throws and ends the load.
                                    cVTT.StartTid = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "TotalTidTicks":
                                    // TotalTidTicks is read as a 64-bit value, so counts beyond
                                    // the Int32 range are accepted.
                                    cVTT.TotalTidTicks = Convert.ToInt64(tmpnode.InnerXml);
                                    break;
                                case "IncCount":
                                    // IncCount is true only for "-1"; every other value gives
                                    // false.
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVTT.IncCount = true;
                                    }
                                    else
                                    {
                                        cVTT.IncCount = false;
                                    }
                                    break;
                                case "Img":
                                    // An empty Img leaves ImgStr unchanged.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTT.ImgStr = tmpnode.InnerXml;
                                    }
                                    break;
                                case "BackColor":
                                    // Reads three child elements by position as red, green, blue,
                                    // each 0 to 255. A missing child or an out-of-range value ends
                                    // the load.
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    cVTT.BackColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "FrontColor":
                                    // Foreground colour, read from FrontColor with the same
                                    // three-child layout.
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    cVTT.ForeColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "FontSize":
                                    // Converted with the current culture's decimal separator and
                                    // multiplied by WB.ScaleFactor. A FontSize of 10.5 with a
                                    // ScaleFactor of 2 gives a 21-point font.
                                    cVTT.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tmpnode.InnerXml)*WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    // Enabled is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVTT.Enabled = true;
                                    }
                                    else
                                    {
                                        cVTT.Enabled = false;
                                    }
                                    break;
                                case "IndataID":
                                    // IndataID and IndataPort must be 0 to 255; an empty element
                                    // throws.
                                    cVTT.IndataID = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "IndataPort":
                                    cVTT.IndataPort = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "TriggValue":
                                    // An empty TriggValue falls back to 1.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTT.TriggValue = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTT.TriggValue = 1;
                                    }
                                    break;
                                case "X":
                                    // Position and size are taken unscaled from the file.
                                    cVTT.Left = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y":
                                    cVTT.Top = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Width":
                                    cVTT.Width = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Height":
                                    cVTT.Height = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "TriggvalueTimmar":
                                    // The trigger time is kept as three separate integers. Each is
                                    // stored as given, without range checks or carrying between
                                    // units, so 90 minutes stays 90 minutes.
                                    cVTT.TriggvalueTimmar = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "TriggvalueMinuter":
                                    cVTT.TriggvalueMinuter = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "TriggvalueSekunder":
                                    cVTT.TriggvalueSekunder = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "ReuccuringLarm":
                                    // ReuccuringLarm is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVTT.ReuccuringLarm = true;
                                    }
                                    else
                                    {
                                        cVTT.ReuccuringLarm = false;
                                    }
                                    break;
                                case "LarmIntervall":
                                    // LarmIntervall has no empty-string fallback; an empty element
                                    // throws.
                                    cVTT.LarmIntervall = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Larmsida":
                                    // This loader matches Larmsida with a lower-case s. An empty
                                    // value stores -1.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTT.Larmsida = Convert.ToInt32(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTT.Larmsida = -1;
                                    }
                                    break;

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A message box is shown before the error is reported, so loading waits here until
                // the user closes it.
                MessageBox.Show(e.Message, "Project.LoadValueTextTime");
                WB.NotifyAboutError("Project.LoadValueTextTime", e.Message);
            }
        }

        /// <summary>
        /// Laddar in VTTPortReset.
        /// </summary>
        /// <param name="node">node.</param>
        /// <param name="WinID">WinID.</param>
        private void LoadValueTextTimePortReset(XmlNode node, int WinID)
        {
            // Stays 0 without a VTTPortResetNr child, which skips the second pass.
            int VTTPortResetNr = 0;
            Byte R, G, B;
            // Null until the first pass creates the control.
            CValueTextTimePortReset cVTTPortReset = null;
            try
            {
                // Window 1 to 101, and getWindow must return a window; otherwise nothing happens.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    // First pass: the control is created on VTTPortResetNr and registered before
                    // its properties are read.
                    foreach (XmlNode tmpnode in node.ChildNodes)
                    {
                        switch (tmpnode.Name)
                        {
                            case "VTTPortResetNr":
                                VTTPortResetNr = Convert.ToInt32(tmpnode.InnerXml);
                                cVTTPortReset = new CValueTextTimePortReset(true);
                                // A positive number above 32 still leads to a configured control
                                // that is not added to the window.
                                if (VTTPortResetNr >= 1 && VTTPortResetNr <= 32)
                                {
                                    getWindow(WinID).addVTTPortReset(VTTPortResetNr, cVTTPortReset);
                                }
                                break;
                        }
                    }
                    // Second pass in document order; later duplicates of a name win.
                    if (VTTPortResetNr > 0 && cVTTPortReset != null)
                    {
                        foreach (XmlNode tmpnode in node.ChildNodes)
                        {
                            switch (tmpnode.Name)
                            {
                                case "Text":
                                    // Text passes through
                                    // WB.StringCompensate_SingelANDToDoubleAND.
                                    cVTTPortReset.Text = WB.StringCompensate_SingelANDToDoubleAND(tmpnode.InnerXml);
                                    break;
                                case "Reset":
                                    // CanReset is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVTTPortReset.CanReset = true;
                                    }
                                    else
                                    {
                                        cVTTPortReset.CanReset = false;
                                    }
                                    break;
                                case "StartTidSekunder":
                                    // StartTidSekunder and StartTidMinuter are bytes, so each must
                                    // be 0 to 255, and an empty value throws.
                                    cVTTPortReset.StartTidSekunder = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "StartTidMinuter":
                                    cVTTPortReset.StartTidMinuter = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "TotalTidTicks":
                                    // TotalTidTicks accepts 64-bit values.
                                    cVTTPortReset.TotalTidTicks = Convert.ToInt64(tmpnode.InnerXml);
                                    break;
                                case "IncCount":
                                    // IncCount is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVTTPortReset.IncCount = true;
                                    }
                                    else
                                    {
                                        cVTTPortReset.IncCount = false;
                                    }
                                    break;
                                case "Img":
                                    // An empty Img leaves ImgStr unchanged.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTTPortReset.ImgStr = tmpnode.InnerXml;
                                    }
                                    break;
                                case "BackColor":
                                    // Three child elements by position as red, green, blue, each 0
                                    // to 255.
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    cVTTPortReset.BackColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "FrontColor":
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    cVTTPortReset.ForeColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "FontSize":
                                    // A FontSize of 9 with a ScaleFactor of 2 gives an 18-point
                                    // font; the decimal separator follows the current culture.
                                    cVTTPortReset.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tmpnode.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    // Enabled is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cVTTPortReset.Enabled = true;
                                    }
                                    else
                                    {
                                        cVTTPortReset.Enabled = false;
                                    }
                                    break;
                                case "IndataID":
                                    // Input ID and port are bytes with no empty fallback.
                                    cVTTPortReset.IndataID = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "IndataPort":
                                    cVTTPortReset.IndataPort = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "TriggValue":
                                    // An empty TriggValue falls back to 1.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTTPortReset.TriggValue = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTTPortReset.TriggValue = 1;
                                    }
                                    break;
                                case "ClockOutID":
                                    // ClockOutID, ClockOutPort, ResetID, ResetPort and ResetValue
                                    // all fall back to 0 when empty, so a blank port setting is
                                    // stored as 0 instead of failing the load.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTTPortReset.ClockOutID = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTTPortReset.ClockOutID = 0;
                                    }
                                    break;
                                case "ClockOutPort":
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTTPortReset.ClockOutPort = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTTPortReset.ClockOutPort = 0;
                                    }
                                    break;
                                case "TidsenhetUt":
                                    // Only the exact text "Sekunder" selects
                                    // E_Tidienhet.E_SEKUNDER. Every other value selects E_MINUTER,
                                    // including an empty one and a different casing.
                                    if (tmpnode.InnerXml == "Sekunder")
                                    {
                                        cVTTPortReset.TidsenhetUt = E_Tidienhet.E_SEKUNDER;
                                    }
                                    else
                                    {
                                        cVTTPortReset.TidsenhetUt = E_Tidienhet.E_MINUTER;
                                    }
                                    break;
                                case "ResetID":
                                    // An empty ResetID gives 0; non-empty values must fit in a
                                    // byte.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTTPortReset.ResetID = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTTPortReset.ResetID = 0;
                                    }
                                    break;
                                case "ResetPort":
                                    // An empty ResetPort gives 0; non-empty values must fit in a
                                    // byte.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cVTTPortReset.ResetPort = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTTPortReset.ResetPort = 0;
                                    }
                                    break;
                                case "ResetValue":
                                    if (tmpnode.InnerXml != "")
                                    {
                                        // ResetValue is a byte here, 0 to 255, while
                                        // LoadValueCountReset reads its ResetValue with
                                        // Convert.ToInt32.
                                        cVTTPortReset.ResetValue = Convert.ToByte(tmpnode.InnerXml);
                                    }
                                    else
                                    {
                                        cVTTPortReset.ResetValue = 0;
                                    }
                                    break;
                                case "X":
                                    // Position and size are taken unscaled from the file.
                                    cVTTPortReset.Left = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y":
                                    cVTTPortReset.Top = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Width":
                                    cVTTPortReset.Width = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Height":
                                    cVTTPortReset.Height = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is reported; settings made before the failure stay on the
                // control.
                WB.NotifyAboutError("Project.LoadValueTextTimePortReset", e.Message);
            }
        }
        /// <summary>
        /// Metodr för att lägga till en förinställd joystick på angiven sida.
        /// </summary>
        /// <param name="node">node.</param>
        /// <param name="WinID">WinID.</param>
        private void LoadJoyStick(XmlNode node, int WinID)
        {
            // Set from the Nr child; stays 0 if there is none, and the second pass is then
            // skipped.
            int JoystickNr = 0;
            // Null until the first pass creates the joystick.
            CJoyStick cJoyStick = null;
            try
            {
                // Window 1 to 101, and getWindow must return a window.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    foreach (XmlNode tmpnode in node.ChildNodes)
                    {
                        switch (tmpnode.Name)
                        {
                            case "Nr":
                                // The joystick number comes from an element simply named Nr.
                                JoystickNr = Convert.ToInt32(tmpnode.InnerXml);
                                // Each Nr child creates a new joystick, so with duplicates only
                                // the last one is configured.
                                cJoyStick = new CJoyStick();
                                // Only numbers 1 to 32 are registered; larger positive numbers
                                // still get a configured joystick that is not added.
                                if (JoystickNr >= 1 && JoystickNr <= 32)
                                {
                                    getWindow(WinID).addJoyStick(JoystickNr, cJoyStick);
                                }
                                break;
                        }
                    }
                    // Second pass in document order; the centre values are computed only after it
                    // has read every child.
                    if (JoystickNr > 0 && cJoyStick != null)
                    {
                        foreach (XmlNode tmpnode in node.ChildNodes)
                        {
                            switch (tmpnode.Name)
                            {
                                // Name is recognised, but nothing is stored from it.
                                case "Name":
                                    break;
                                case "X_BitMax":
                                    // The X limits are plain integers, with no check that X_BitMin
                                    // is below X_BitMax.
                                    cJoyStick.X_BitMax = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "X_BitMin":
                                    cJoyStick.X_BitMin = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "X_NedtrycktID":
                                    // X_NedtrycktID and X_NedtrycktPort are bytes, 0 to 255, with
                                    // no empty fallback.
                                    cJoyStick.X_NedtrycktID = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "X_NedtrycktPort":
                                    cJoyStick.X_NedtrycktPort = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "InvertX":
                                    // InvertX is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cJoyStick.InvertX = true;
                                    }
                                    else
                                    {
                                        cJoyStick.InvertX = false;
                                    }
                                    break;
                                case "Y_BitMax":
                                    // The Y limits are plain integers, like the X limits.
                                    cJoyStick.Y_BitMax = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y_BitMin":
                                    cJoyStick.Y_BitMin = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y_NedtrycktID":
                                    // Y_NedtrycktID and Y_NedtrycktPort are bytes, 0 to 255.
                                    cJoyStick.Y_NedtrycktID = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "Y_NedtrycktPort":
                                    cJoyStick.Y_NedtrycktPort = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "InvertY":
                                    // InvertY is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cJoyStick.InvertY = true;
                                    }
                                    else
                                    {
                                        cJoyStick.InvertY = false;
                                    }
                                    break;
                                case "Img":
                                    // Img sets the background image string; an empty value leaves
                                    // it unchanged.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cJoyStick.ImgBackgroundStr = tmpnode.InnerXml;
                                    }
                                    break;
                                case "CursorImg":
                                    // CursorImg sets ImgMarkerStr; an empty value leaves it
                                    // unchanged.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cJoyStick.ImgMarkerStr = tmpnode.InnerXml;
                                    }
                                    break;
                                case "ReturnToCenter":
                                    // ReturnToCenter is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cJoyStick.ReturnToCenter = true;
                                    }
                                    else
                                    {
                                        cJoyStick.ReturnToCenter = false;
                                    }
                                    break;
                                case "FreeClick":
                                    // FreeClick is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cJoyStick.FreeClick = true;
                                    }
                                    else
                                    {
                                        cJoyStick.FreeClick = false;
                                    }
                                    break;
                                case "Enabled":
                                    // Enabled is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cJoyStick.Enabled = true;
                                    }
                                    else
                                    {
                                        cJoyStick.Enabled = false;
                                    }
                                    break;
                                case "X":
                                    // Position and size are taken unscaled from the file.
                                    cJoyStick.Left = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y":
                                    cJoyStick.Top = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Width":
                                    cJoyStick.Width = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Height":
                                    cJoyStick.Height = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                            }
                        }
                        // Computed after the loop, so it uses the final X_BitMax and X_BitMin
                        // whatever their order in the file. The midpoint sum and division are done
                        // in integers before 0.5 is added, and Convert.ToInt32 rounds halves to
                        // the even neighbour. With X_BitMin 0 and X_BitMax 255, 255 / 2 is 127,
                        // plus 0.5 is 127.5, which becomes 128. With X_BitMax 253, 126.5 becomes
                        // 126.
                        cJoyStick.X_Value = Convert.ToInt32((cJoyStick.X_BitMax + cJoyStick.X_BitMin) / 2 + 0.5);
                        // Y_Value uses the same integer division and half-to-even rounding on
                        // Y_BitMax and Y_BitMin.
                        cJoyStick.Y_Value = Convert.ToInt32((cJoyStick.Y_BitMax + cJoyStick.Y_BitMin) / 2 + 0.5);
                    }
                }
            }
            catch (Exception e)
            {
                // Reports only the message; a joystick already registered stays with its window.
                WB.NotifyAboutError("Project.LoadJoyStick", e.Message);
            }
        }

        /// <summary>
        /// Metodr för att lägga till en förinställd gauge på angiven sida.
        /// </summary>
        /// <param name="node">node.</param>
        /// <param name="WinID">WinID.</param>
        private void LoadGauge(XmlNode node, int WinID)
        {
            // Set from the Nr child; stays 0 without one.
            int GaugeNr = 0;
            Byte R, G, B;
            // Null until the first pass creates the gauge.
            Cgauge cGauge = null;
            try
            {
                // Window 1 to 101, and getWindow must return a window.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    // First pass: the gauge is created on Nr and registered before its properties
                    // are read.
                    foreach (XmlNode tmpnode in node.ChildNodes)
                    {
                        switch (tmpnode.Name)
                        {
                            case "Nr":
                                GaugeNr = Convert.ToInt32(tmpnode.InnerXml);
                                cGauge = new Cgauge();
                                // Only numbers 1 to 32 are registered; a larger positive number
                                // still gets a configured gauge that is not added.
                                if (GaugeNr >= 1 && GaugeNr <= 32)
                                {
                                    getWindow(WinID).addGauge(GaugeNr, cGauge);
                                }
                                break;
                        }
                    }
                    // Second pass in document order; later duplicates of a name win.
                    if (GaugeNr > 0 && cGauge != null)
                    {
                        foreach (XmlNode tmpnode in node.ChildNodes)
                        {
                            switch (tmpnode.Name)
                            {
                                // Name is recognised, but nothing is stored from it.
                                case "Name":
                                    break;
                                case "Background1":
                                    // Empty Background1 or Background2 values leave the image
                                    // strings unchanged.
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cGauge.Background_Img1 = tmpnode.InnerXml;
                                    }
                                    break;
                                case "Background2":
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cGauge.Background_Img2 = tmpnode.InnerXml;
                                    }
                                    break;
                                case "LarmID":
                                    // LarmID and LarmPort are bytes with no empty fallback.
                                    cGauge.LarmID = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "LarmPort":
                                    cGauge.LarmPort = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "TriggVal":
                                    // Four exact strings select the comparison. Any other text,
                                    // including an empty or lower-case one, falls back to
                                    // GREATER_THEN.
                                    if (tmpnode.InnerXml == "EQUALS")
                                    {
                                        cGauge.TriggVal = ETriggVal.EQUALS;
                                    }
                                    else if (tmpnode.InnerXml == "GREATER_THEN")
                                    {
                                        cGauge.TriggVal = ETriggVal.GREATER_THEN;
                                    }
                                    else if (tmpnode.InnerXml == "LESS_THEN")
                                    {
                                        cGauge.TriggVal = ETriggVal.LESS_THEN;
                                    }
                                    else if (tmpnode.InnerXml == "NOT_EQUAL_TO")
                                    {
                                        cGauge.TriggVal = ETriggVal.NOT_EQUAL_TO;
                                    }
                                    else
                                    {
                                        cGauge.TriggVal = ETriggVal.GREATER_THEN;
                                    }
                                    break;
                                case "LarmValue":
                                    // LarmValue is a byte, so it must be 0 to 255, and an empty
                                    // element throws.
                                    cGauge.LarmValue = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "Needle":
                                    if (tmpnode.InnerXml != "")
                                    {
                                        cGauge.Needle_Img = tmpnode.InnerXml;
                                    }
                                    break;
                                case "ID":
                                    // ID and Port are bytes with no empty fallback.
                                    cGauge.ID = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "Port":
                                    cGauge.Port = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "Origo_X":
                                    // Origo_X and Origo_Y are integers, stored without scaling.
                                    cGauge.Origo_X = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Origo_Y":
                                    cGauge.Origo_Y = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "RotationMedurs":
                                    // RotationMedurs is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cGauge.RotationMedurs = true;
                                    }
                                    else
                                    {
                                        cGauge.RotationMedurs = false;
                                    }
                                    break;
                                case "BitMax":
                                    // BitMax and BitMin are bytes, unlike the joystick's Int32
                                    // limits, so the gauge range lies within 0 to 255.
                                    cGauge.BitMax = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "BitMin":
                                    cGauge.BitMin = Convert.ToByte(tmpnode.InnerXml);
                                    break;
                                case "MaxVinkel":
                                    // MaxVinkel and MinVinkel are integers with no range check.
                                    cGauge.MaxVinkel = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "MinVinkel":
                                    cGauge.MinVinkel = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "NeedleLength":
                                    // NeedleLength and NeedleThickness are integers, stored
                                    // without scaling.
                                    cGauge.NeedleLength = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "NeedleThickness":
                                    cGauge.NeedleThickness = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "NeedleColor":
                                    // This colour has its own try. A missing child or an
                                    // out-of-range channel gives black, and the rest of the gauge
                                    // still loads; the other colour cases end the element's load
                                    // instead.
                                    try
                                    {
                                        R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                        G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                        B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                        cGauge.NeedleColor = System.Drawing.Color.FromArgb(R, G, B);
                                    }
                                    catch
                                    {
                                        cGauge.NeedleColor = System.Drawing.Color.Black;
                                    }
                                    break;
                                case "Enabled":
                                    // Enabled is true only for "-1".
                                    if (tmpnode.InnerXml == "-1")
                                    {
                                        cGauge.Enabled = true;
                                    }
                                    else
                                    {
                                        cGauge.Enabled = false;
                                    }
                                    break;
                                case "X":
                                    // Position and size are taken unscaled from the file.
                                    cGauge.Left = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y":
                                    cGauge.Top = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Width":
                                    cGauge.Width = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Height":
                                    cGauge.Height = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reports only the message; a gauge already registered stays with its window.
                WB.NotifyAboutError("Project.LoadGauge", e.Message);
            }

        }
        /// <summary>
        /// Metod för att ladda texter.
        /// </summary>
        /// <param name="node">node.</param>
        /// <param name="WinID">WinID.</param>
        private void LoadText(XmlNode node, int WinID)
        {
            // Zero until LabelNr is read; without it, the second pass is skipped.
            int LabelNr = 0;
            Byte R, G, B;
            // The Label is created before the try and before any LabelNr is seen. One Label object
            // therefore serves the whole element.
            Label cLabel = new Label();
            try
            {
                // Window 1 to 101, and getWindow must return a window.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    // First pass: registers the Label when LabelNr is found.
                    foreach (XmlNode tmpnode in node.ChildNodes)
                    {
                        switch (tmpnode.Name)
                        {
                            case "LabelNr":
                                LabelNr = Convert.ToInt32(tmpnode.InnerXml);
                                // A LabelNr above 32 still leads to a configured Label that is
                                // never added to the window.
                                if (LabelNr >= 1 && LabelNr <= 32)
                                {
                                    // Unlike the other loaders, no new object is made here, so a
                                    // repeated LabelNr passes the same Label to addLabel again.
                                    getWindow(WinID).addLabel(LabelNr, cLabel);
                                }
                                break;
                        }
                    }
                    // cLabel is never null at this point, so only LabelNr > 0 decides whether the
                    // properties are read.
                    if (LabelNr > 0 && cLabel != null)
                    {
                        foreach (XmlNode tmpnode in node.ChildNodes)
                        {
                            switch (tmpnode.Name)
                            {
                                case "Text":
                                    // Text passes through WB.StringCompensate_SingelANDToDoubleAND
                                    // before it is stored.
                                    cLabel.Text = WB.StringCompensate_SingelANDToDoubleAND(tmpnode.InnerXml);
                                    break;
                                case "FontSize":
                                    // Same scaling as the other loaders: a FontSize of 8 with a
                                    // ScaleFactor of 1.5 gives a 12-point sans-serif font, set
                                    // directly on Label.Font.
                                    cLabel.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tmpnode.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "BackColor":
                                    // Three child elements by position as red, green, blue, each 0
                                    // to 255.
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    cLabel.BackColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "FontColor":
                                    // The label reads FontColor for its text colour, where the
                                    // other loaders read FrontColor.
                                    R = Convert.ToByte(tmpnode.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(tmpnode.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(tmpnode.ChildNodes[2].InnerXml);
                                    cLabel.ForeColor = System.Drawing.Color.FromArgb(R, G, B);
                                    break;
                                case "Alignment":
                                    // Three exact Swedish values select left, centre or right, all
                                    // aligned to the top. Any other value leaves TextAlign as it
                                    // was. The tests are separate ifs, but a single value can
                                    // match only one of them.
                                    if (tmpnode.InnerXml == "Vänster")
                                    {
                                        cLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                                    }
                                    if (tmpnode.InnerXml == "Centrerad")
                                    {
                                        cLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                                    }
                                    if (tmpnode.InnerXml == "Höger")
                                    {
                                        cLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
                                    }
                                    break;
                                case "X":
                                    // Position and size are taken unscaled from the file.
                                    cLabel.Left = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Y":
                                    cLabel.Top = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Width":
                                    cLabel.Width = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                                case "Height":
                                    cLabel.Height = Convert.ToInt32(tmpnode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reports only the message; a Label already added stays with its window.
                WB.NotifyAboutError("Project.LoadText", e.Message);
            }
        }
    }
}
