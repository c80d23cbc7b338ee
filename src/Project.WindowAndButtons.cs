/*
 * Turns a parsed project XmlDocument into screen objects. Each Window element is walked child by
 * child: a WinID element stores a new Windows control at W[WinID - 1] and adds it to WB.GrundForm,
 * and the children after it set that screen's colour, name, password, background, size, alarm and
 * auto-hide properties. Children that describe controls go to a matching loader along with the
 * current window number. The button, clock-setting and backlight loaders here each make two passes
 * over their element: the first reads the number that creates and registers the control, the
 * second applies everything else. Errors are caught per child or per control and passed to
 * WB.NotifyAboutError with a tag naming where they came from.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;

namespace JalnoNia
{
    public partial class Project
    {
        #region Load Window
        /// <summary>
        /// Laddar eller initierar ett fönster
        /// </summary>
        /// <param name="win">Vilket fönster som ska behandlas</param>
        /// <param name="doc">Den inlästa xmldocuments som handlar om detta fönster</param>
        private void LoadWindow(int win, XmlDocument doc) {
                // The current window number, set by a WinID element and read by every later child.
                // It is declared outside both loops, so it carries over from one Window element to
                // the next. Children that come before a Window's own WinID therefore act on the
                // previous window's number, or on 0 for the very first Window, which every range
                // check rejects. WinID must come first among a Window's children.
                int TMP_WinID = 0;

                // Outer guard. Any exception that no case catches, such as a bad BackColor byte,
                // ends the whole method here. All remaining children and Window elements are then
                // skipped, and only one "Project.Window" error is reported.
                try {

                // GetElementsByTagName searches the whole document at any depth and returns
                // matches in document order, so windows are built in the order they appear in the
                // file.
                XmlNodeList NL_Window = doc.GetElementsByTagName("Window");
                for (int x = 0; x < NL_Window.Count; x++)
                {
                    // Children are handled strictly in file order. Each case reads only the node
                    // itself and its own children, so the only link between cases is TMP_WinID.
                    foreach (XmlNode node in NL_Window[x].ChildNodes)
                    {
                        // Names are matched exactly and case-sensitively. A child whose name
                        // matches no case is ignored without an error.
                        switch (node.Name)
                        {
                            #region WinID
                            case "WinID":
                                try
                                {
                                    // Convert.ToInt32 throws on empty or non-numeric text. The
                                    // catch reports it, and TMP_WinID keeps its previous value, so
                                    // the following children still target the earlier window.
                                    TMP_WinID = Convert.ToInt32(node.InnerXml);
                                    // Valid numbers are 1 to 100 and map to indexes 0 to 99:
                                    // WinID 1 uses W[0], WinID 100 uses W[99]. An out-of-range
                                    // number such as 101 sets TMP_WinID to 0. Every later guard is
                                    // then false, so the rest of that Window's children are
                                    // skipped without any report.
                                    if (TMP_WinID >= 1 && TMP_WinID <= 100)
                                    {
                                        // Each WinID creates a fresh Windows object. All property
                                        // cases after it in this Window write to this object.
                                        W[TMP_WinID - 1] = new Windows();
                                        // The control joins WB.GrundForm.Controls before its size,
                                        // colour or background are known. Every property below is
                                        // therefore applied to a control that is already on the
                                        // form.
                                        WB.GrundForm.Controls.Add(W[TMP_WinID - 1]);
                                    }
                                    else
                                    {
                                        TMP_WinID = 0;
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->WinID",E.Message);
                                }
                                break;
                            #endregion
                            #region BackgroundColor
                            // A colour channel that is missing, empty or outside 0 to 255 is
                            // reported, and the load goes on.
                            case "BackColor":
                                try
                                {
                                    // Channels are read by position, the first three children as red,
                                    // green and blue; their element names are not checked. With fewer
                                    // than three children, the XmlNodeList indexer gives null for the
                                    // missing position, and reading InnerXml on it throws.
                                    byte R = Convert.ToByte(node.ChildNodes[0].InnerXml);
                                    byte G = Convert.ToByte(node.ChildNodes[1].InnerXml);
                                    byte B = Convert.ToByte(node.ChildNodes[2].InnerXml);
                                    // The bytes are parsed before this window check, so a bad value
                                    // fails even when no window is selected. Color.FromArgb with three
                                    // arguments gives a fully opaque colour; for example 255, 0, 0 is
                                    // solid red.
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        W[TMP_WinID - 1].BackColor = Color.FromArgb(R, G, B);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->BackColor", E.Message);
                                }
                                break;
                            #endregion
                            #region WinName
                            case "WinName":
                                try
                                {
                                    // Every property case repeats the same guard: a number in 1 to
                                    // 101 whose slot has been filled by a WinID element. A Window
                                    // with no valid WinID so far has all of these children skipped
                                    // without an error.
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null) {
                                        // InnerXml returns markup, not plain text. A name written
                                        // in the file as "A &amp; B" is stored with the entity
                                        // text "&amp;" rather than a single ampersand.
                                        W[TMP_WinID - 1].WinName = node.InnerXml;
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->WinName", E.Message);
                                }
                                break;
                            #endregion
                            #region Password
                            case "usePassword":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Only the exact text "-1" enables the password. "1",
                                        // "true", an empty element or any other text disables it.
                                        // The same -1 convention is used by every yes/no child in
                                        // this method and in LoadBtns.
                                        if (node.InnerXml == "-1")
                                        {
                                            W[TMP_WinID - 1].usePassword = true;
                                        }
                                        else {
                                            W[TMP_WinID - 1].usePassword = false;
                                        }
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->usePassword", E.Message);
                                }
                                break;
                            case "Password":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Stored verbatim as markup, with the same escaping
                                        // behaviour as WinName. An empty Password element stores
                                        // an empty string.
                                        W[TMP_WinID - 1].Password = node.InnerXml;
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Password", E.Message);
                                }
                                break;
                            #endregion
                            #region Background
                            case "Img":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // The path is stored as given even when it is empty, so an
                                        // empty Img element replaces any earlier value. The button
                                        // loaders below skip empty paths instead.
                                        W[TMP_WinID - 1].Background = node.InnerXml;
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Img", E.Message);
                                }
                                break;
                            #endregion
                            #region Width
                            case "Width":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Text that is not a number is reported under the Width
                                        // tag, and the control keeps the width it already had.
                                        W[TMP_WinID - 1].Width = Convert.ToInt32(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Width", E.Message);
                                }
                                break;
                            #endregion
                            #region Height
                            case "Height":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Handled independently of Width, so one of them failing
                                        // does not stop the other from being applied.
                                        W[TMP_WinID - 1].Height = Convert.ToInt32(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Height", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmID
                            case "LarmID":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // LarmID, LarmPort and LarmValue go through
                                        // Convert.ToByte, so each must be a whole number from 0 to
                                        // 255. "256" or "-1" throws an OverflowException, which is
                                        // reported under its own tag and leaves the old value in
                                        // place.
                                        W[TMP_WinID - 1].LarmID = Convert.ToByte(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->LarmID", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmPort
                            case "LarmPort":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        W[TMP_WinID - 1].LarmPort = Convert.ToByte(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->LarmPort", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmVillkor
                            case "TriggVal":
                                try
                                {
                                    // An empty TriggVal is skipped entirely and keeps the window's
                                    // current LarmVillkor. Matching against the spelled-out enum
                                    // names is exact and case-sensitive.
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null && node.InnerXml != "")
                                    {
                                        if (node.InnerXml == "EQUALS")
                                        {
                                            W[TMP_WinID - 1].LarmVillkor = ETriggVal.EQUALS;
                                        }
                                        else if (node.InnerXml == "GREATER_THEN")
                                        {
                                            W[TMP_WinID - 1].LarmVillkor = ETriggVal.GREATER_THEN;
                                        }
                                        else if (node.InnerXml == "LESS_THEN")
                                        {
                                            W[TMP_WinID - 1].LarmVillkor = ETriggVal.LESS_THEN;
                                        }
                                        else if (node.InnerXml == "NOT_EQUAL_TO")
                                        {
                                            W[TMP_WinID - 1].LarmVillkor = ETriggVal.NOT_EQUAL_TO;
                                        }
                                        else
                                        {
                                            // Any other non-empty text falls back to GREATER_THEN.
                                            // For example, "greater_then" in lower case or "EQUAL"
                                            // both end up here.
                                            W[TMP_WinID - 1].LarmVillkor = ETriggVal.GREATER_THEN;
                                        }
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->TriggVal", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmValue
                            case "LarmValue":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        W[TMP_WinID - 1].LarmValue = Convert.ToByte(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->LarmValue", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmSound
                            case "LarmSound":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // The sound path is stored as given, including an empty
                                        // string.
                                        W[TMP_WinID - 1].LarmSound = node.InnerXml;
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->LarmSound", E.Message);
                                }
                                break;
                            #endregion
                            #region useLARMTimer
                            case "useLarmTimer":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Same -1 rule as usePassword: "-1" turns the alarm timer
                                        // on, and every other value turns it off.
                                        if (node.InnerXml == "-1")
                                        {
                                            W[TMP_WinID - 1].useLarmTimer = true;
                                        }
                                        else
                                        {
                                            W[TMP_WinID - 1].useLarmTimer = false;
                                        }
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->useLarmTimer", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmTimerIntervall
                            case "LarmIntervall":
                                try
                                {
                                    // Convert.ToInt32 runs inside the condition, so text that is
                                    // not a number throws before the test and is reported. A value
                                    // of 0 or below parses but fails the test. "0" or "-5" is
                                    // therefore ignored without an error, and the window keeps its
                                    // previous interval.
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null && Convert.ToInt32(node.InnerXml) > 0)
                                    {
                                        W[TMP_WinID - 1].LarmIntervall = Convert.ToInt32(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->LarmIntervall", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmFilterTime
                            case "LarmFilterTime":
                                try
                                {
                                    // Same positive-only rule as LarmIntervall: "250" is stored,
                                    // while "0" is dropped without an error. The value goes into
                                    // LarmFiltertid.
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null && Convert.ToInt32(node.InnerXml) > 0)
                                    {
                                        W[TMP_WinID - 1].LarmFiltertid = Convert.ToInt32(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LarmFilterTime", E.Message);
                                }
                                break;
                            #endregion
                            #region LarmPriority
                            case "LarmPriority":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Priority is also a byte from 0 to 255. Any other value
                                        // is reported and leaves the previous priority.
                                        W[TMP_WinID - 1].LarmPrioritet = Convert.ToByte(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->LarmPriority", E.Message);
                                }
                                break;
                            #endregion
                            #region AutomaticHide
                            case "AutomaticHide":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Same -1 rule: only "-1" switches automatic hiding on.
                                        if (node.InnerXml == "-1")
                                        {
                                            W[TMP_WinID - 1].AutomaticHide = true;
                                        }
                                        else {
                                            W[TMP_WinID - 1].AutomaticHide = false;
                                        }
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->AutomaticHide", E.Message);
                                }
                                break;
                            #endregion
                            #region AutomaticHideTime
                            case "AutomaticHideTime":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Convert.ToInt16 limits the hide time to 32767. "40000"
                                        // throws an OverflowException, which is reported. Negative
                                        // numbers parse and are stored as given.
                                        W[TMP_WinID - 1].HideTimeInSec = Convert.ToInt16(node.InnerXml);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->AutomaticHideTime", E.Message);
                                }
                                break;
                            #endregion
                            #region Buttons
                            case "Btn":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // The loader receives the whole Btn element and the
                                        // current window number. LoadBtns, LoadSetTime and
                                        // LoadBacklightButtons all catch every exception
                                        // themselves, so their errors are reported under their own
                                        // tags rather than here.
                                        LoadBtns(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Btn", E.Message);
                                }
                                break;
                            #endregion
                            #region SetTimes
                            case "SetTime":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // Each SetTime element creates one clock-setting control.
                                        // Several SetTime elements in one Window create several
                                        // controls.
                                        LoadSetTime(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->SetTime", E.Message);
                                }
                                break;
                            #endregion
                            #region BacklightButtons
                            case "BacklightBtn":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadBacklightButtons(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->BacklightButtons", E.Message);
                                }
                                break;
                            #endregion
                            #region ValueTexts
                            case "ValueText":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        // From here on, each control kind is forwarded the same
                                        // way: check the current window number and slot, then pass
                                        // the element to the matching loader. A failure in one
                                        // element does not stop its siblings.
                                        LoadValueText(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ValueText", E.Message);
                                }
                                break;
                            #endregion
                            #region ValueTextImage
                            case "ValueTextImage":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValueTextImage(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ValueTextImage", E.Message);
                                }
                                break;
                            #endregion
                            #region ValueTextTimeMode
                            case "ValueTextTimeMode":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValueTextTimeMode(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ValueTextTimeMode", E.Message);
                                }
                                break;
                            #endregion
                            #region RemoteValueTextImage
                            case "RemoteValueText":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadRemoteValueTextImage(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->RemoteValueText", E.Message);
                                }
                                break;
                            #endregion
                            #region ValueTextCount
                            case "ValueCountReset":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValueCountReset(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ValueCountReset", E.Message);
                                }
                                break;
                            #endregion
                            #region ValueTextTime
                            case "ValueTextTime":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValueTextTime(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ValueTextTime", E.Message);
                                }
                                break;
                            #endregion
                            #region ValueTextTimePortReset
                            case "ValueTextTimePortReset":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValueTextTimePortReset(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->ValueTextTimePortReset", E.Message);
                                }
                                break;
                            #endregion
                            #region JoyStick
                            case "JoyStick":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadJoyStick(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Joystick", E.Message);
                                }
                                break;
                            #endregion
                            #region Text
                            case "Label":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadText(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Label", E.Message);
                                }
                                break;
                            #endregion
                            #region ChamberText
                            case "ChamberText":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadChamberText(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ChamberText", E.Message);
                                }
                                break;
                            #endregion
                            #region Gauge
                            case "Gauge":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadGauge(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Gauge", E.Message);
                                }
                                break;
                            #endregion
                            #region MessageBox
                            case "MessageBox":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadMessageBox(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->MessageBox", E.Message);
                                }
                                break;
                            #endregion
                            #region ComboBox
                            case "ComboBox":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadComboBox(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ComboBox", E.Message);
                                }
                                break;
                            #endregion
                            #region Chamber
                            case "Chamber":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadChamber(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Chamber",E.Message);
                                }
                                break;
                            #endregion
                            #region IntervalLogg
                            case "IntervalLog":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadIntervalLogg(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->IntervalLog",E.Message);
                                } 

                                break;
                            #endregion
                            #region ValueLabel
                            case "ValueLabel":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValueLabel(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->ValueLabel",E.Message);
                                }
                                break;
                            #endregion
                            #region BarGraph
                            case "BarGraph":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadBarGraph(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->BarGraph", E.Message);
                                }
                                break;
                            #endregion
                            #region CircularCounter
                            case "CircularCounter":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadCircularCounter(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->CircularCounter", E.Message);
                                }
                                break;
                            #endregion
                            #region Regulator
                            case "Regulator":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadRegulator(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindow->Regulator", E.Message);
                                }
                                break;
                            #endregion
                            #region ValueTextSettings
                            case "ValueTextSettings":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValueTextSettings(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadValueTextSettings", E.Message);
                                }
                                break;
                            #endregion
                            #region ValdatorAutoSettings
                            case "ValdatorAutoSettings":
                                try {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValdatorAutomatikSettings(node, TMP_WinID);
                                    }
                                  }
                                  catch (Exception E)
                                  {
                                     WB.NotifyAboutError("Project.LoadWindows->LoadValdatorAutomatikSettings", E.Message);
                                  }
                                break;
                            #endregion
                            #region Valdator2023AutoSettings
                            case "Valdator2023AutoSettings":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadValdatorAutomatikSettings2023(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadValdatorAutomatikSettings2023", E.Message);
                                }
                                break;
                            #endregion
                            #region BerlexSettings
                            case "BerlexSettings":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadBerlexSettings(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadBerlexSettings", E.Message);
                                }
                                break;
                            #endregion
                            #region VictronComPortSettings
                            case "VictronComPort":
                                try
                                {
                                    LoadVictronComPort(node, TMP_WinID);
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadVictron", E.Message);
                                }
                                break;
                            #endregion
                            #region VictronLEDs
                            case "VictronLed":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadVictronLeds(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadVictronLeds", E.Message);
                                }
                                break;
                            #endregion
                            #region VictronButtons
                            case "VictronButton":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadVictronButtons(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadVictronButton", E.Message);
                                }
                                break;
                            #endregion
                            #region VictronValueText
                            case "VictronValueText":
                                try
                                {
                                    if (TMP_WinID >= 1 && TMP_WinID <= 101 && W[TMP_WinID - 1] != null)
                                    {
                                        LoadVictronValueTextImage(node, TMP_WinID);
                                    }
                                }
                                catch (Exception E)
                                {
                                    WB.NotifyAboutError("Project.LoadWindows->LoadVictronValueTextImg", E.Message);
                                }
                                break;
                            #endregion
                        }
                    }
                }
            }
            catch (Exception E) { WB.NotifyAboutError("Project.Window", E.Message); }
        }
        #endregion

        #region Load Knappar
        /// <summary>
        /// Builds one push button from a Btn element in two passes. The first pass finds BtnNr,
        /// creates the Buttons object and registers it through getWindow(WinID).addBtn. The second
        /// pass then applies every other child in file order. This split lets BtnNr appear anywhere
        /// inside the element.
        /// </summary>
        private void LoadBtns(XmlNode node, int WinID) {
            // Stays 0 when the element has no BtnNr, and the second pass then skips the whole
            // element.
            int TMP_BtnNr = 0;
            byte R, G, B;
            // Null until a BtnNr is seen. The second pass requires it, along with a positive
            // number.
            Buttons Btn = null;

            // One catch covers both passes. The first failing conversion outside the two frame
            // cases ends this button's loading, so children after it in the file are not applied.
            // The button already registered in the first pass stays on the window with whatever
            // was set before the failure.
            try
            {
                // Repeats the caller's range and window check, so this method does not depend on
                // the caller having checked.
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode SubNode in node.ChildNodes)
                    {
                        switch (SubNode.Name)
                        {
                            case "BtnNr":
                                // If an element has more than one BtnNr, each one creates a new
                                // Buttons object. The second pass configures the last one created.
                                TMP_BtnNr = Convert.ToInt32(SubNode.InnerXml);
                                Btn = new Buttons();
                                // Numbers 1 to 32 are passed to addBtn. The same limit is used for
                                // SetTime and backlight buttons below.
                                if (TMP_BtnNr >= 1 && TMP_BtnNr <= 32)
                                {
                                    getWindow(WinID).addBtn(TMP_BtnNr, Btn);
                                }
                                break;
                        }
                    }

                    if (TMP_BtnNr > 0 && Btn != null)
                    {
                        foreach (XmlNode SubNode in node.ChildNodes)
                        {
                            switch (SubNode.Name)
                            {
                                case "BtnName":
                                    Btn.Name = SubNode.InnerXml;
                                    break;
                                case "Type":
                                    // These are separate if statements rather than else-if, but
                                    // the strings differ, so at most one matches. An unrecognised
                                    // type leaves ButtonType at whatever a new Buttons object
                                    // starts with.
                                    if (SubNode.InnerXml == "B_CLICK") { Btn.ButtonType = BtnType.B_CLICK; }
                                    if (SubNode.InnerXml == "B_FEEDBACK")
                                    {
                                        Btn.ButtonType = BtnType.B_FEEDBACK;
                                        // Feedback and LED buttons pass the whole Btn element, not
                                        // just the Type child, to LoadLEDTriggConditions. The
                                        // trigger data is therefore read from the same element
                                        // wherever it sits, independent of this loop's position.
                                        LoadLEDTriggConditions(node, Btn);
                                    }
                                    if (SubNode.InnerXml == "B_LINK")
                                    {
                                        Btn.ButtonType = BtnType.B_LINK;
                                    }
                                    if(SubNode.InnerXml == "B_PDF"){
                                        Btn.ButtonType = BtnType.B_PDF;
                                    }
                                    if (SubNode.InnerXml == "B_LED") {
                                        Btn.ButtonType = BtnType.B_LED;
                                        LoadLEDTriggConditions(node, Btn); }
                                    if (SubNode.InnerXml == "B_SETTINGS") { Btn.ButtonType = BtnType.B_SETTINGS; }
                                    if (SubNode.InnerXml == "B_ANALYSE") { Btn.ButtonType = BtnType.B_ANALYSE; }
                                    if (SubNode.InnerXml == "B_EXIT") { Btn.ButtonType = BtnType.B_EXIT; }
                                    if (SubNode.InnerXml == "B_BACK") { Btn.ButtonType = BtnType.B_BACK; }
                                    break;
                                case "tjocklekPåRam":
                                    try
                                    {
                                        // Frame thickness is a byte from 0 to 255. This case and
                                        // the frame colour have their own catch that only writes
                                        // to the console. A bad value here does not stop the
                                        // remaining children and is not reported through
                                        // WB.NotifyAboutError.
                                        Btn.tjocklekPåRam = Convert.ToByte(SubNode.InnerXml);
                                    }
                                    catch (Exception E)
                                    {
                                        Console.WriteLine(E.Message);
                                    }
                                    break;
                                case "färgPåRam":
                                    try
                                    {
                                        // Same positional red, green and blue reading as the
                                        // window BackColor. A missing or out-of-range channel is
                                        // only written to the console, and the frame colour keeps
                                        // its previous value.
                                        R = Convert.ToByte(SubNode.ChildNodes[0].InnerXml);
                                        G = Convert.ToByte(SubNode.ChildNodes[1].InnerXml);
                                        B = Convert.ToByte(SubNode.ChildNodes[2].InnerXml);
                                        Btn.FärgPåRam = Color.FromArgb(R, G, B);
                                    }
                                    catch (Exception E)
                                    {
                                        Console.WriteLine(E.Message);
                                    }
                                    break;
                                case "Img":
                                    // Empty path elements are skipped so they never overwrite a
                                    // value. The window Img case stores empty text instead.
                                    if (SubNode.InnerXml != "") { Btn.Img = SubNode.InnerXml; }
                                    break;
                                case "Img2":
                                    if (SubNode.InnerXml != "") { Btn.Img2 = SubNode.InnerXml; }
                                    break;
                                case "PDFPath":
                                    if (SubNode.InnerXml != "") { Btn.PDFPath = SubNode.InnerXml; }
                                    break;
                                case "Sound":
                                    if (SubNode.InnerXml != "") { Btn.SoundFile = SubNode.InnerXml; }
                                    break;
                                case "NotificationSound":
                                    if (SubNode.InnerXml != "") { Btn.NotificationSound = SubNode.InnerXml; }
                                    break;
                                case "LoopNotification":
                                    // Same -1 rule as the window flags: only "-1" makes the
                                    // notification repeat.
                                    if (SubNode.InnerXml == "-1") { Btn.LoopNotification = true; }
                                    else { Btn.LoopNotification = false; }
                                    break;
                                case "LoopNotificationInterval":
                                    // Empty keeps the current interval. Otherwise the value is
                                    // parsed as Int16, so text above 32767 or non-numeric text
                                    // throws and ends this button's loading through the outer
                                    // catch.
                                    if (SubNode.InnerXml != "") { Btn.LoopNotificationInterval = Convert.ToInt16(SubNode.InnerXml); }
                                    break;
                                case "Group":
                                    // Each tag text maps one to one to a GroupType member, Grupp1
                                    // to Grupp20 or Ingen. The match is exact and case-sensitive.
                                    switch (SubNode.InnerXml)
                                    {
                                        case "Ingen": Btn.Group = GroupType.Ingen; break;
                                        case "Grupp1": Btn.Group = GroupType.Grupp1; break;
                                        case "Grupp2": Btn.Group = GroupType.Grupp2; break;
                                        case "Grupp3": Btn.Group = GroupType.Grupp3; break;
                                        case "Grupp4": Btn.Group = GroupType.Grupp4; break;
                                        case "Grupp5": Btn.Group = GroupType.Grupp5; break;
                                        case "Grupp6": Btn.Group = GroupType.Grupp6; break;
                                        case "Grupp7": Btn.Group = GroupType.Grupp7; break;
                                        case "Grupp8": Btn.Group = GroupType.Grupp8; break;
                                        case "Grupp9": Btn.Group = GroupType.Grupp9; break;
                                        case "Grupp10": Btn.Group = GroupType.Grupp10; break;
                                        case "Grupp11": Btn.Group = GroupType.Grupp11; break;
                                        case "Grupp12": Btn.Group = GroupType.Grupp12; break;
                                        case "Grupp13": Btn.Group = GroupType.Grupp13; break;
                                        case "Grupp14": Btn.Group = GroupType.Grupp14; break;
                                        case "Grupp15": Btn.Group = GroupType.Grupp15; break;
                                        case "Grupp16": Btn.Group = GroupType.Grupp16; break;
                                        case "Grupp17": Btn.Group = GroupType.Grupp17; break;
                                        case "Grupp18": Btn.Group = GroupType.Grupp18; break;
                                        case "Grupp19": Btn.Group = GroupType.Grupp19; break;
                                        case "Grupp20": Btn.Group = GroupType.Grupp20; break;
                                        // Anything else, for example "Grupp21", "grupp1" or an
                                        // empty element, puts the button in Ingen.
                                        default: Btn.Group = GroupType.Ingen; break;
                                    }
                                    break;
                                case "Default_on":
                                    // Parsed with Convert.ToInt16, so an empty or non-numeric
                                    // Default_on throws and ends this button's loading. Only -1
                                    // triggers the initial press; 0 or any other number does
                                    // nothing.
                                    if (Convert.ToInt16(SubNode.InnerXml) == -1) {
                                        // Calls the press handler with 1 and then the release
                                        // handler at load time. The second pass runs in file
                                        // order, so only children listed before Default_on have
                                        // been applied when this runs. Type, group and signal
                                        // values listed after it are not yet set.
                                        Btn.MouseDownFunction(1);
                                        Btn.MouseUpFunction();
                                    }
                                    break;
                                case "Text":
                                    // The raw InnerXml, entity escapes included, is passed through
                                    // WB.StringCompensate_SingelANDToDoubleAND before it becomes
                                    // the button text.
                                    Btn.Text = WB.StringCompensate_SingelANDToDoubleAND(SubNode.InnerXml);
                                    break;
                                case "Link":
                                    // Link is parsed as a byte, so values are limited to 0 to 255.
                                    // Anything else ends this button's loading with a
                                    // "Project.LoadBtns" report.
                                    Btn.Link = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "VisaText":
                                    // Same -1 rule: "-1" shows the text, and every other value
                                    // hides it.
                                    if (SubNode.InnerXml == "-1") { Btn.VisaText = true; }
                                    else { Btn.VisaText = false; }
                                    break;
                                case "NedtrycktID":
                                    // The three Nedtryckt values and the two Indata values are
                                    // each parsed as a byte from 0 to 255. Any out-of-range or
                                    // non-numeric entry ends this button's loading at that point.
                                    Btn.NedtrycktID = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "NedtrycktPort":
                                    Btn.NedtrycktPort = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "NedtrycktValue":
                                    Btn.NedtrycktValue = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "IndataID":
                                    Btn.IndataID = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "IndataPort":
                                    Btn.IndataPort = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "TriggVal":
                                    // An empty TriggVal keeps the button's current value.
                                    // Non-empty text is matched exactly against the four enum
                                    // names, as in the window alarm condition.
                                    if (SubNode.InnerXml != "")
                                    {
                                        if (SubNode.InnerXml == "EQUALS")
                                        {
                                            Btn.TriggVal = ETriggVal.EQUALS;
                                        }
                                        else if (SubNode.InnerXml == "GREATER_THEN")
                                        {
                                            Btn.TriggVal = ETriggVal.GREATER_THEN;
                                        }
                                        else if (SubNode.InnerXml == "LESS_THEN")
                                        {
                                            Btn.TriggVal = ETriggVal.LESS_THEN;
                                        }
                                        else if (SubNode.InnerXml == "NOT_EQUAL_TO")
                                        {
                                            Btn.TriggVal = ETriggVal.NOT_EQUAL_TO;
                                        }
                                        else
                                        {
                                            // Unrecognised text, for example "EQUAL", falls back
                                            // to GREATER_THEN, the same fallback the window loader
                                            // uses.
                                            Btn.TriggVal = ETriggVal.GREATER_THEN;
                                        }

                                    }
                                    break;
                                case "TriggValue":
                                    // The compare value is a byte from 0 to 255, matching the
                                    // byte-sized Nedtryckt and Indata fields above.
                                    Btn.TriggValue = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "X":
                                    // Position and size are plain integers copied to the control
                                    // without any scaling. Only the SetTime font size below is
                                    // multiplied by WB.ScaleFactor.
                                    Btn.Left = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "Y":
                                    Btn.Top = Convert.ToInt32(SubNode.InnerXml);
                                    break;

                                case "Width":
                                    Btn.Width = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "Height":
                                    Btn.Height = Convert.ToInt32(SubNode.InnerXml);
                                    break;

                                case "ExitTimerInterval":
                                    // ExitTimerInterval and FilterTimeMS are parsed as Int32 and
                                    // copied without range checks. FilterTimeMS is stored in
                                    // TriggFilterTidMS.
                                    Btn.ExitTimerInterval = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "FilterTimeMS":
                                    Btn.TriggFilterTidMS = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception E) { WB.NotifyAboutError("Project.LoadBtns", E.Message); }
            
        }
        #endregion

        #region Load SetTime
        /// <summary>
        /// Builds one clock-setting control from a SetTime element, using the same two passes as
        /// LoadBtns. STNr creates and registers the SetTime through addSetTime, and the other
        /// children then set its name, bounds, font and seconds flag in file order.
        /// </summary>
        private void LoadSetTime(XmlNode node, int WinID)
        {
            // 0 means no STNr was found, and then nothing is configured.
            int TMP_SetTimeNr = 0;
            // Null until STNr is seen. Like the button loader, a repeated STNr creates another
            // object, and the last one is configured.
            SetTime AST = null;

            // One catch for both passes. A failed conversion stops the remaining children of this
            // element, reports "Project.LoadSetTime", and leaves the registered control partly set
            // up.
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode SubNode in node.ChildNodes)
                    {
                        switch (SubNode.Name)
                        {
                            case "STNr":
                                TMP_SetTimeNr = Convert.ToInt32(SubNode.InnerXml);
                                AST = new SetTime();
                                // Numbers 1 to 32 are registered with the window through
                                // addSetTime.
                                if (TMP_SetTimeNr >= 1 && TMP_SetTimeNr <= 32)
                                {
                                    getWindow(WinID).addSetTime(TMP_SetTimeNr, AST);
                                }
                                break;
                        }
                    }

                    if (TMP_SetTimeNr > 0 && AST != null)
                    {
                        foreach (XmlNode SubNode in node.ChildNodes)
                        {
                            switch (SubNode.Name)
                            {
                                case "Name":
                                    AST.Name = SubNode.InnerXml;
                                    break;
                                case "X":
                                    AST.Left = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "Y":
                                    AST.Top = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "Width":
                                    AST.Width = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "Height":
                                    AST.Height = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "FontSize":
                                    // The size is read as a decimal and multiplied by
                                    // WB.ScaleFactor. With a ScaleFactor of 1.5, FontSize 10 gives
                                    // a 15-point sans-serif regular font. Convert.ToDecimal
                                    // follows the current culture, so the decimal separator in the
                                    // file must match the device's settings.
                                    AST.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(SubNode.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "VisaSekunder":
                                    // Unlike the -1 convention used elsewhere, this flag is on
                                    // only for the exact text "Yes". "-1", "yes" or "true" all
                                    // turn seconds off.
                                    if (SubNode.InnerXml == "Yes")
                                    {
                                        AST.VisaSekunder = true;
                                    }
                                    else
                                    {
                                        AST.VisaSekunder = false;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception E) { WB.NotifyAboutError("Project.LoadSetTime", E.Message); }
        }
        #endregion

        #region Load BacklightBtns
        /// <summary>
        /// Builds one backlight button from a BacklightBtn element, using the same two passes as
        /// LoadBtns. BacklightBtnNr creates a CBacklightButton and registers it through
        /// addBacklightBtn, and the second pass sets its name, image, sound, brightness and bounds.
        /// </summary>
        private void LoadBacklightButtons(XmlNode node, int WinID) {
            // 0 means no BacklightBtnNr was found, and then the element is ignored.
            int TMP_BacklightBtnNr = 0;
            CBacklightButton Btn = null;

            // A single catch covers both passes. A bad number stops the remaining children and is
            // reported as "Project.LoadBacklightButtons".
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach(XmlNode SubNode in node.ChildNodes){
                        switch(SubNode.Name){
                            case "BacklightBtnNr":
                                // A repeated BacklightBtnNr creates another object, and the last
                                // one created is the one configured in the second pass.
                                TMP_BacklightBtnNr = Convert.ToInt32(SubNode.InnerXml);
                                Btn = new CBacklightButton();
                                // Numbers 1 to 32 are registered through addBacklightBtn.
                                if(TMP_BacklightBtnNr >= 1 && TMP_BacklightBtnNr <= 32){
                                    getWindow(WinID).addBacklightBtn(TMP_BacklightBtnNr, Btn);
                                }
                                break;
                        }
                    }

                    if(TMP_BacklightBtnNr > 0 && Btn != null){
                        foreach(XmlNode SubNode in node.ChildNodes){
                            switch(SubNode.Name){
                                case "BtnName":
                                    Btn.Name = SubNode.InnerXml;
                                    break;
                                case "Img":
                                    // Empty image and sound paths are skipped, so an empty element
                                    // never clears a value.
                                    if (SubNode.InnerXml != "") { Btn.Img = SubNode.InnerXml; }
                                    break;
                                case "Sound":
                                    if (SubNode.InnerXml != "") { Btn.SoundFile = SubNode.InnerXml; }
                                    break;
                                case "BacklightPercent":
                                    // Convert.ToByte accepts 0 to 255 here, and no further limit
                                    // is checked in this method. Larger, negative or non-numeric
                                    // values throw and end this button's loading with a report.
                                    Btn.BacklightPercent = Convert.ToByte(SubNode.InnerXml);
                                    break;
                                case "X":
                                    // Position and size are copied as plain integers, the same as
                                    // for push buttons.
                                    Btn.Left = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "Y":
                                    Btn.Top = Convert.ToInt32(SubNode.InnerXml);
                                    break;

                                case "Width":
                                    Btn.Width = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                                case "Height":
                                    Btn.Height = Convert.ToInt32(SubNode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception E) { WB.NotifyAboutError("Project.LoadBacklightButtons", E.Message); }
        }
        #endregion
    }

}
