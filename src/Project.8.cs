/*
 * The loaders of the gauges, graphs, product drop-downs and chambers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        private void LoadBarGraph(XmlNode node, int WinID) { }
        private void LoadIntervalLogg(XmlNode node, int WinID) { }
        private void LoadComboBox(XmlNode node, int WinID) { }
        private void LoadChamber(XmlNode node, int WinID) { }
        private void LoadChamberText(XmlNode node, int WinID) { }
    }
}
