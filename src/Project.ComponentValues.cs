/*
 * The circular counter's loader, and the component values that are kept across a restart: the
 * counts, run times, ValueTextImage set-points and ValueTextTimeMode times, saved per screen, kind
 * and number to ComponentValues.xml beside the executable and given back after the next load.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>The registry kinds whose values are saved.</summary>
        private static readonly string[] SparadeSorter = { "VCR", "VTT", "VTTPortReset", "ValueTextImg", "RemoteValueTextImg", "ValueTextTimeMode" };
        /// <summary>The text last written, so an unchanged state is not written again.</summary>
        private string cSparat;

        /// <summary>
        /// Makes two passes over the element. The first creates and registers a counter for each Nr
        /// child, with no 1 to 32 check, and the second fills only the last one created. A WinID
        /// outside 1 to 101, or one getWindow has no window for, is ignored without a report.
        /// </summary>
        private void LoadCircularCounter(XmlNode node, int WinID)
        {
            int Nr = 0;
            CCircularCounter cCC = null;
            try
            {
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    foreach (XmlNode tmpnode in node.ChildNodes)
                    {
                        if (tmpnode.Name == "Nr")
                        {
                            Nr = Convert.ToInt32(tmpnode.InnerXml);
                            cCC = new CCircularCounter();
                            getWindow(WinID).addCircularCounter(Nr, cCC);
                        }
                    }
                    // A zero or negative Nr skips every setting, although the first pass has
                    // already registered a counter under that number.
                    if (Nr > 0 && cCC != null)
                    {
                        // StartValue sends at once, so it is set last, after UtdataID and UtdataPort.
                        string start = null;
                        foreach (XmlNode tmpnode in node.ChildNodes)
                        {
                            switch (tmpnode.Name)
                            {
                                case "IndataID": cCC.IndataID = Convert.ToByte(tmpnode.InnerXml); break;
                                case "IndataPort": cCC.IndataPort = Convert.ToByte(tmpnode.InnerXml); break;
                                case "TriggValue": cCC.TriggValue = Convert.ToByte(tmpnode.InnerXml); break;
                                case "UtdataID": cCC.UtdataID = Convert.ToByte(tmpnode.InnerXml); break;
                                case "UtdataPort": cCC.UtdataPort = Convert.ToByte(tmpnode.InnerXml); break;
                                case "Step": cCC.Step = Convert.ToByte(tmpnode.InnerXml); break;
                                case "ResetAt": cCC.ResetAt = Convert.ToByte(tmpnode.InnerXml); break;
                                case "ResetID": cCC.ResetID = Convert.ToByte(tmpnode.InnerXml); break;
                                case "ResetPort": cCC.ResetPort = Convert.ToByte(tmpnode.InnerXml); break;
                                case "ResetTriggValue": cCC.ResetTriggValue = Convert.ToByte(tmpnode.InnerXml); break;
                                // Only the exact text DEC selects counting down; any other value,
                                // including an empty one, selects INC.
                                case "INCDEC": cCC.INCDEC = tmpnode.InnerXml == "DEC" ? E_INCDEC.DEC : E_INCDEC.INC; break;
                                case "StartValue": start = tmpnode.InnerXml; break;
                            }
                        }
                        // With several StartValue children only the last text is kept, and it is
                        // converted and applied once.
                        if (start != null)
                            cCC.StartValue = Convert.ToByte(start);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure stops the remaining settings; those already assigned stay on the
                // counter, which stays registered.
                WB.NotifyAboutError("Project.LoadCircularCounter", e.Message);
            }
        }

        /// <summary>
        /// The folder comes from the executing module, as for Project.cxs, so the file sits beside
        /// the executable whatever the working directory is.
        /// </summary>
        private static string ComponentValuesFile()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\ComponentValues.xml";
        }

        /// <summary>The saved values of a registered object, or null for a kind that keeps none.</summary>
        private static string SparatVärde(object o)
        {
            // Antal and TotalTidTicks are 64-bit and read with Interlocked.Read, so the saver
            // thread gets a whole value even in a 32-bit process while another thread writes it.
            if (o is CValueCountReset) return Interlocked.Read(ref ((CValueCountReset)o).Antal).ToString();
            if (o is CValueTextTime) return Interlocked.Read(ref ((CValueTextTime)o).TotalTidTicks).ToString();
            if (o is CValueTextTimePortReset) return Interlocked.Read(ref ((CValueTextTimePortReset)o).TotalTidTicks).ToString();
            if (o is CValueTextImg) return ((CValueTextImg)o).BitValue.ToString();
            // Two numbers joined by one space, such as "3 7"; LoadComponentValues splits on that
            // space to give them back.
            if (o is CValueTextTimeMode) return ((CValueTextTimeMode)o).BitValue1 + " " + ((CValueTextTimeMode)o).BitValue2;
            return null;
        }

        /// <summary>Gives back the saved values, after LoadWindows has built the screens.</summary>
        private void LoadComponentValues()
        {
            try
            {
                // Without the file, every control keeps what the project file gave it.
                if (!WB.FileExists(ComponentValuesFile()))
                    return;
                XmlDocument doc = new XmlDocument();
                doc.Load(ComponentValuesFile());
                foreach (XmlNode n in doc.DocumentElement.ChildNodes)
                {
                    // One try covers the loop, so a missing W or N attribute or a bad number ends
                    // the load and later entries are not given back.
                    Windows w = getWindow(Convert.ToInt32(n.Attributes["W"].Value));
                    // The element name is the registry kind. An unknown screen, or nothing
                    // registered under that kind and number, gives null and the entry changes
                    // nothing.
                    object o = w == null ? null : w.getRegistered(n.Name, Convert.ToInt32(n.Attributes["N"].Value));
                    string[] v = n.InnerText.Split(' ');
                    // The object's type, not the element name, decides how the text is parsed.
                    if (o is CValueCountReset) ((CValueCountReset)o).Antal = Convert.ToInt64(v[0]);
                    else if (o is CValueTextTime) ((CValueTextTime)o).TotalTidTicks = Convert.ToInt64(v[0]);
                    else if (o is CValueTextTimePortReset) ((CValueTextTimePortReset)o).TotalTidTicks = Convert.ToInt64(v[0]);
                    else if (o is CValueTextImg) ((CValueTextImg)o).BitValue = Convert.ToByte(v[0]);
                    else if (o is CValueTextTimeMode)
                    {
                        ((CValueTextTimeMode)o).BitValue1 = Convert.ToInt32(v[0]);
                        ((CValueTextTimeMode)o).BitValue2 = Convert.ToInt32(v[1]);
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadComponentValues", e.Message);
            }
        }

        /// <summary>
        /// Runs every five seconds on the SettingSaverThread: reads plain fields only, writes the
        /// file only when a value changed, and never throws nor reports (a report there would be a
        /// message box).
        /// </summary>
        public void SaveComponentValues()
        {
            try
            {
                // Built by hand, one element per saved value: counter 5 in W[1] with Antal 17 is
                // written as <VCR W="2" N="5">17</VCR>, because the screen number is the array
                // index plus one.
                StringBuilder sb = new StringBuilder("<ComponentValues>");
                for (int i = 0; i < W.Length; i++)
                {
                    Windows w = W[i];
                    if (w == null)
                        continue;
                    // Numbers 1 to 32 per kind, the same range the loaders register.
                    foreach (string kind in SparadeSorter)
                        for (int nr = 1; nr <= 32; nr++)
                        {
                            string v = SparatVärde(w.getRegistered(kind, nr));
                            if (v != null)
                                sb.Append("<" + kind + " W=\"" + (i + 1) + "\" N=\"" + nr + "\">" + v + "</" + kind + ">");
                        }
                }
                sb.Append("</ComponentValues>");
                string text = sb.ToString();
                // Comparing with the last text written skips the disk write when nothing changed.
                // cSparat is set only after the write succeeds, so a failed write is tried again
                // on the next call.
                if (text != cSparat)
                {
                    File.WriteAllText(ComponentValuesFile(), text);
                    cSparat = text;
                }
            }
            catch
            {
            }
        }
    }
}
