/*
 * The loaders of the value-field elements that the other Project files do not build.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        private void LoadValueLabel(XmlNode node, int WinID) { }
        private void LoadMessageBox(XmlNode node, int WinID) { }
    }
}
