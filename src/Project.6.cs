/*
 * The loaders of the elements whose controls the other Project files do not build, and the
 * component values that are kept across a restart.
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
        private void LoadBarGraph(XmlNode node, int WinID) { }
        private void LoadIntervalLogg(XmlNode node, int WinID) { }
        private void LoadComboBox(XmlNode node, int WinID) { }
        private void LoadChamber(XmlNode node, int WinID) { }
        private void LoadChamberText(XmlNode node, int WinID) { }
        private void LoadCircularCounter(XmlNode node, int WinID) { }

        private void LoadComponentValues() { }

        public void SaveComponentValues() { }
    }
}
