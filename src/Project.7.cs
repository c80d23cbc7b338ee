/*
 * The circular counter's loader, and the component values that are kept across a restart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        private void LoadCircularCounter(XmlNode node, int WinID) { }

        private void LoadComponentValues() { }

        public void SaveComponentValues() { }
    }
}
