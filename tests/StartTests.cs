/*
 * Checks start-up and the Ini.xml settings file. Start tests write a project, start it with
 * Ui.StartProgram, then give the form saved beforehand to Ui.EndProgram. Load tests feed bad
 * window entries and read the error log. Ini tests delete Ini.xml before or after they run, so the
 * next test starts with no saved settings.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    public class StartTests
    {
        private const string TwoScreens =
            "<Window><WinID>1</WinID><WinName>Start</WinName></Window>" +
            "<Window><WinID>2</WinID><WinName>Two</WinName></Window>";

        [Fact]
        public void StartLoadsTheProjectAndShowsTheStartScreen()
        {
            global::JalnoNia.JalnoNia before = Ui.Get(() => Ui.WB.GrundForm);
            // The visibility checks below show that 2, not 1, is the start screen here.
            global::JalnoNia.JalnoNia form = Ui.StartProgram(Ui.WriteProject(TwoScreens, 2));
            // Both screens were loaded into P.W.
            Assert.True(Ui.Get(() => Ui.WB.P.W[0] != null && Ui.WB.P.W[1] != null));
            Assert.True(Ui.Get(() => Ui.WB.P.getWindow(2).Visible));
            Assert.False(Ui.Get(() => Ui.WB.P.getWindow(1).Visible));
            Assert.Equal("Two", Ui.Get(() => Ui.WB.P.getWindow(2).WinName));
            Ui.EndProgram(form, before);
        }

        // A bad colour and a WinID past the 100 screens are reported and skipped: the screens after
        // them load, and the last screen, 100, is shown.
        [Fact]
        public void BadWindowEntriesAreSkippedAndScreen100IsShown()
        {
            // The error log is deleted so the count below only sees this load.
            File.Delete(Path.Combine(Ui.Dir, "Errors.xml"));
            Ui.Load("<Window><WinID>1</WinID><BackColor><R>300</R><G>0</G><B>0</B></BackColor><WinName>One</WinName></Window>" +
                "<Window><WinID>101</WinID><BackColor><R>1</R><G>2</G><B>3</B></BackColor></Window>" +
                "<Window><WinID>100</WinID><WinName>Last</WinName></Window>");
            Assert.Equal("One", Ui.Get(() => Ui.WB.P.getWindow(1).WinName));
            // Only the colour is reported; the children of WinID 101 are skipped.
            Assert.Single(Regex.Matches(Ui.Errors(), "Project.LoadWindows"));
            Assert.NotNull(Ui.Get(() => Ui.WB.P.getWindow(100)));
            Ui.Run(() => Ui.WB.P.ShowWindow(100));
            Assert.True(Ui.Get(() => Ui.WB.P.getWindow(100).Visible));
        }

        [Fact]
        public void MissingIniIsCreatedWithItsNineSettings()
        {
            string ini = Path.Combine(Ui.Dir, "Ini.xml");
            // Deleting the file makes LoadIni take its path for a missing Ini.xml.
            File.Delete(ini);
            Ui.Run(() => new Project().LoadIni());
            XmlDocument doc = new XmlDocument();
            doc.Load(ini);
            Assert.Equal(9, doc.DocumentElement.ChildNodes.Count);
        }

        [Fact]
        public void LoadIniGivesBackWhatSaveIniToXmlSaved()
        {
            WhiteBoard WB = Ui.WB;
            Ui.Run(() =>
            {
                // Every value saved here differs from the one set before the second LoadIni. A
                // match after loading can only come from the file.
                new Project().LoadIni();
                WB.COM.PortName = "COM5";
                WB.COM.BaudRate = 9600;
                WB.COM.Transfer = TransferMode.TRANSFERMODE_CABLE;
                WB.COM.Duplex = DuplexMode.DUPLEX_HALF;
                WB.COM.Priority = PRIORITY.BT;
                WB.COM.StopSendWhenChargerDisconneced = true;
                WB.OutPasskey = 1234;
                WB.AnvändTangentlås = false;
                new Project().SaveIniToXML();
                WB.COM.PortName = "COM1";
                WB.COM.BaudRate = 38400;
                WB.COM.Transfer = TransferMode.TRANSFERMODE_BT;
                WB.COM.Duplex = DuplexMode.DUPLEX_FULL;
                WB.COM.Priority = PRIORITY.CAN;
                WB.COM.StopSendWhenChargerDisconneced = false;
                WB.OutPasskey = 0;
                WB.AnvändTangentlås = true;
                new Project().LoadIni();
            });
            Assert.Equal("COM5", WB.COM.PortName);
            Assert.Equal(9600, WB.COM.BaudRate);
            Assert.Equal(TransferMode.TRANSFERMODE_CABLE, WB.COM.Transfer);
            Assert.Equal(DuplexMode.DUPLEX_HALF, WB.COM.Duplex);
            Assert.Equal(PRIORITY.BT, WB.COM.Priority);
            Assert.True(WB.COM.StopSendWhenChargerDisconneced);
            Assert.Equal(1234, WB.OutPasskey);
            Assert.False(WB.AnvändTangentlås);
            // The saved COM5 and passkey settings are removed so later tests do not load them.
            File.Delete(Path.Combine(Ui.Dir, "Ini.xml"));
        }
    }
}
