// Screens and buttons from a project file: navigation, outputs, inputs, captions, the
// button forms, alarm screens, automatic hide and the key lock.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    public class ScreenButtonTests
    {
        /// <summary>
        /// Writes the two 20x20 images that every Btn names: a.png as a new bitmap and b.png filled
        /// red. Tests tell button states apart by which Image object is shown.
        /// ScreenShowsItsBackgroundImageAndColour reads the red of b.png at a pixel.
        /// </summary>
        static ScreenButtonTests()
        {
            new Bitmap(20, 20).Save(Path.Combine(Ui.Dir, "a.png"));
            using (Bitmap b = new Bitmap(20, 20)) { Graphics.FromImage(b).Clear(Color.Red); b.Save(Path.Combine(Ui.Dir, "b.png")); }
        }

        /// <summary>
        /// Every screen is 800x480, so Pixel(W(1), 400, 240) reads the centre. For example, Win(2,
        /// "") gives a window with WinID 2 and no buttons.
        /// </summary>
        static string Win(int id, string inner)
        {
            return "<Window><WinID>" + id + "</WinID><Width>800</Width><Height>480</Height>" + inner + "</Window>";
        }

        /// <summary>
        /// Each button gets a.png as Img and b.png as Img2, followed by the extra XML the caller
        /// passes, such as a Link, an output or condition rows.
        /// </summary>
        static string Btn(int nr, string type, string extra)
        {
            return "<Btn><BtnNr>" + nr + "</BtnNr><Type>" + type + "</Type><Img>a.png</Img><Img2>b.png</Img2>" + extra + "</Btn>";
        }

        /// <summary>
        /// Gives the output a button writes while it is pressed. Out(2, 1, 7) means value 7 on ID
        /// 2, port 1, which Ut(2, 1) reads back.
        /// </summary>
        static string Out(int id, int port, int value)
        {
            return "<NedtrycktID>" + id + "</NedtrycktID><NedtrycktPort>" + port + "</NedtrycktPort><NedtrycktValue>" + value + "</NedtrycktValue>";
        }

        /// <summary>
        /// Builds one condition row. Row("AND", 5, 1, "EQUALS", 1) holds when input ID 5, port 1
        /// equals 1.
        /// </summary>
        static string Row(string cond, int id, int port, string op, int value)
        {
            return "<Statement><Condition>" + cond + "</Condition><ID>" + id + "</ID><Port>" + port + "</Port><Operand>" + op + "</Operand><Value>" + value + "</Value></Statement>";
        }

        static Buttons B(int win, int nr) { return Ui.WB.P.getWindow(win).getBtn(nr); }

        static Windows W(int win) { return Ui.WB.P.getWindow(win); }

        /// <summary>The screen or panel in front of the others in the main form.</summary>
        static Control Front()
        {
            // Controls are in z-order with the topmost at index 0, so the first visible child is
            // the front one. If nothing is visible, the result is null.
            foreach (Control c in Ui.WB.GrundForm.Controls)
                if (c.Visible) return c;
            return null;
        }

        /// <summary>
        /// Reads the value queued to send on an ID and port. Both are cast to byte, so each must be
        /// in 0–255.
        /// </summary>
        static byte Ut(int id, int port) { return Ui.WB.getUtData((byte)id, (byte)port); }

        [Fact]
        public void LinkShowsItsScreenReleasingTheOthersAndExitShowsTheBasePanel()
        {
            // Screen 1 has a link to screen 2 and a click button that writes 7 to 2.1. Screen 2
            // has a plain exit button and an exit button with a 300 ms timer.
            Ui.Load(Win(1, Btn(1, "B_LINK", "<Link>2</Link>") + Btn(2, "B_CLICK", Out(2, 1, 7)))
                  + Win(2, Btn(1, "B_EXIT", "") + Btn(2, "B_EXIT", "<ExitTimerInterval>300</ExitTimerInterval>")));
            // The click button is pressed and never released, so 7 stays on the output until
            // something else clears it.
            Ui.Run(() => { W(1).Show(); B(1, 2).MouseDownFunction(1); });
            Assert.Equal(7, Ut(2, 1));
            Ui.Run(() => B(1, 1).MouseDownFunction(1));
            Assert.True(Ui.Get(() => Front() == W(2)));
            // Following the link clears the held output to 0 even though the click button on
            // screen 1 was never released.
            Assert.Equal(0, Ut(2, 1));
            Ui.Run(() => { B(2, 2).MouseDownFunction(1); });
            // The timed exit does not act at once: screen 2 stays in front right after the press,
            // and the base panel only comes forward within 2 s.
            Assert.True(Ui.Get(() => Front() == W(2)));
            Assert.True(Ui.WaitFor(() => Front() == Ui.WB.GrundForm.Form1Panel, 2000));
            // Screen 2 is shown again so the plain exit can be checked apart from the timed one.
            // Its press and release show the base panel at once.
            Ui.Run(() => { B(2, 2).MouseUpFunction(); Ui.WB.P.ShowWindow(2); B(2, 1).MouseDownFunction(1); B(2, 1).MouseUpFunction(); });
            Assert.True(Ui.Get(() => Front() == Ui.WB.GrundForm.Form1Panel));
        }

        [Theory]
        [InlineData("hemligt", true)]
        [InlineData("fel", false)]
        [InlineData(null, false)]
        public void PasswordScreenOpensOnlyWithTheRightPassword(string password, bool opens)
        {
            // Screen 2 is guarded by the password "hemligt". A null password stands for pressing
            // Cancel instead of typing.
            Ui.Load(Win(1, Btn(1, "B_LINK", "<Link>2</Link>")) + Win(2, "<usePassword>-1</usePassword><Password>hemligt</Password>"));
            Ui.Run(() => W(1).Show());
            Buttons link = Ui.Get(() => B(1, 1));
            // BeginInvoke queues the press and returns at once. This leaves the test free to poll
            // for the password form that the press opens.
            link.BeginInvoke((MethodInvoker)delegate { link.MouseDownFunction(1); link.MouseUpFunction(); });
            Assert.True(Ui.WaitFor(() => Application.OpenForms.OfType<ControlPasswordForm>().Any()));
            Ui.Run(() =>
            {
                ControlPasswordForm f = Application.OpenForms.OfType<ControlPasswordForm>().First();
                if (password == null)
                    f.Cancel.PerformClick();
                else
                {
                    f.PasswordText.Text = password;
                    f.OK.PerformClick();
                }
            });
            // A wrong password brings up a message box, found by a type name containing
            // "MessageBox". It is closed here, before the check that the password form has gone.
            if (password != null && !opens)
            {
                Assert.True(Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name.Contains("MessageBox"))));
                Ui.Run(() => Application.OpenForms.Cast<Form>().First(f => f.GetType().Name.Contains("MessageBox")).Close());
            }
            Assert.True(Ui.WaitFor(() => !Application.OpenForms.OfType<ControlPasswordForm>().Any()));
            // The short pause gives the screen change time to take effect before Visible is read.
            Ui.Sleep(100);
            Assert.Equal(opens, Ui.Get(() => W(2).Visible));
        }

        [Fact]
        public void ClickAndFeedbackSendTheirValueWhilePressed()
        {
            // Click and feedback buttons both write their value only while held: 11 and 12 on
            // press, then 0 on release.
            Ui.Load(Win(1, Btn(1, "B_CLICK", Out(3, 1, 11)) + Btn(2, "B_FEEDBACK", Out(3, 2, 12))));
            Ui.Run(() => { B(1, 1).MouseDownFunction(1); B(1, 2).MouseDownFunction(1); });
            Assert.Equal(11, Ut(3, 1));
            Assert.Equal(12, Ut(3, 2));
            Ui.Run(() => { B(1, 1).MouseUpFunction(); B(1, 2).MouseUpFunction(); });
            Assert.Equal(0, Ut(3, 1));
            Assert.Equal(0, Ut(3, 2));
        }

        [Fact]
        public void GroupedButtonsOnTwoScreensActAsRadioButtonsOnOnePort()
        {
            // Both buttons share the group name and output 4.1 but live on different screens.
            // Pressing one returns the other to its first image, like radio buttons.
            string g = "<Group>Grupp3</Group>";
            Ui.Load(Win(1, Btn(1, "B_FEEDBACK", Out(4, 1, 1) + g)) + Win(2, Btn(1, "B_FEEDBACK", Out(4, 1, 2) + g)));
            Image off = Ui.Get(() => B(1, 1).Image);
            Ui.Run(() => { B(1, 1).MouseDownFunction(1); B(1, 1).MouseUpFunction(); });
            Assert.Equal(1, Ut(4, 1));
            Assert.NotSame(off, Ui.Get(() => B(1, 1).Image));
            Ui.Run(() => { B(2, 1).MouseDownFunction(1); B(2, 1).MouseUpFunction(); });
            Assert.Equal(2, Ut(4, 1));
            Assert.Same(off, Ui.Get(() => B(1, 1).Image));
            Assert.NotSame(Ui.Get(() => B(1, 1).Image), Ui.Get(() => B(2, 1).Image));
            // Output 4.1 is set back to 0 because Ui.WB outlives this test.
            Ui.Run(() => Ui.WB.SetDataToSend(4, 1, 0));
        }

        [Theory]
        [InlineData(new byte[] { 1, 1, 0 }, true)]   // (A and B) or C: the first group holds
        [InlineData(new byte[] { 1, 0, 0 }, false)]  // neither group holds
        [InlineData(new byte[] { 0, 0, 1 }, true)]   // only the group after OR holds
        public void LedRowsAreAndedInGroupsThatOrSeparates(byte[] inputs, bool lit)
        {
            // Rows 5.1 == 1 and 5.2 == 1 form the first AND group. The bare OR row starts a second
            // group, 5.3 > 0. With inputs {1,0,0}, the first group fails on 5.2 and the second
            // fails because 0 > 0 is false, so the LED stays off.
            Ui.Load(Win(1, Btn(1, "B_LED", Row("AND", 5, 1, "EQUALS", 1) + Row("AND", 5, 2, "EQUALS", 1)
                + "<Statement><Condition>OR</Condition></Statement>" + Row("AND", 5, 3, "GREATER_THEN", 0))));
            Image off = Ui.Get(() => B(1, 1).Image);
            Ui.Run(() => { for (int p = 0; p < 3; p++) Ui.WB.setInData(5, (byte)(p + 1), inputs[p]); });
            // The 700 ms wait gives the LED time to re-evaluate its rows before the image is
            // compared.
            Ui.Sleep(700);
            Assert.Equal(lit, Ui.Get(() => B(1, 1).Image != off));
            Ui.Run(() => { for (byte p = 1; p <= 3; p++) Ui.WB.setInData(5, p, 0); });
        }

        [Fact]
        public void OrWithNothingAfterItDoesNotLight()
        {
            // The OR row leaves an empty group after it, and that empty group does not light the
            // LED by itself.
            Ui.Load(Win(1, Btn(1, "B_LED", Row("AND", 5, 4, "EQUALS", 1) + "<Statement><Condition>OR</Condition></Statement>")));
            Image off = Ui.Get(() => B(1, 1).Image);
            Ui.Sleep(700);
            Assert.Same(off, Ui.Get(() => B(1, 1).Image));
        }

        [Fact]
        public void FeedbackSwitchesImageAfterItsFilterTime()
        {
            // The image switches only once 6.1 == 3 has held for FilterTimeMS 1200. At 500 ms it
            // must still show the off image.
            Ui.Load(Win(1, Btn(1, "B_FEEDBACK", Row("AND", 6, 1, "EQUALS", 3) + "<FilterTimeMS>1200</FilterTimeMS>")));
            Image off = Ui.Get(() => B(1, 1).Image);
            Ui.Run(() => Ui.WB.setInData(6, 1, 3));
            Ui.Sleep(500);
            Assert.Same(off, Ui.Get(() => B(1, 1).Image));
            Assert.True(Ui.WaitFor(() => B(1, 1).Image != off, 3000));
            Ui.Run(() => Ui.WB.setInData(6, 1, 0));
            Assert.True(Ui.WaitFor(() => B(1, 1).Image == off, 3000));
        }

        [Theory]
        [InlineData("-1", true)]
        [InlineData("0", false)]
        public void CaptionShowsTheTextWhileVisaText(string visa, bool shown)
        {
            // With VisaText -1 the caption label is visible, and with 0 it is hidden. Its text is
            // "Pump" in both cases.
            Ui.Load(Win(1, Btn(1, "B_CLICK", "<Text>Pump</Text><VisaText>" + visa + "</VisaText><Width>120</Width><Height>60</Height>")));
            Ui.Run(() => W(1).Show());
            Label l = Ui.Get(() => B(1, 1).Controls.OfType<Label>().Single());
            Assert.Equal("Pump", Ui.Get(() => l.Text));
            Assert.Equal(shown, Ui.Get(() => l.Visible));
            // On a button 120 wide, the visible label is 110 wide.
            if (shown)
                Assert.Equal(110, Ui.Get(() => l.Width));
        }

        [Fact]
        public void AnalyseShowsTheInAndOutTablesWhileOpen()
        {
            Ui.Load(Win(1, Btn(1, "B_ANALYSE", "")));
            // Output 7.2 = 9 and input 8.3 = 5 are set before the analyse window opens, so the
            // first fill must already show them.
            Ui.Run(() => { Ui.WB.SetDataToSend(7, 2, 9); Ui.WB.setInData(8, 3, 5); B(1, 1).MouseDownFunction(1); B(1, 1).MouseUpFunction(); });
            DataGridView t = Ui.Get(() => Ui.WB.Analys_fonster.Controls.OfType<DataGridView>().Single());
            // Rows are indexed by ID minus one. Inputs sit in column port and outputs in column 8
            // + port, so output 7.2 lands at row 6, column 10, and input 8.3 at row 7, column 3.
            Assert.True(Ui.WaitFor(() => Equals(t.Rows[6].Cells[8 + 2].Value, (byte)9) && Equals(t.Rows[7].Cells[3].Value, (byte)5)));
            Ui.Run(() => Ui.WB.SetDataToSend(7, 2, 4));
            // Changing output 7.2 to 4 while the window is open must show up in the same cell,
            // which proves the table refreshes.
            Assert.True(Ui.WaitFor(() => Equals(t.Rows[6].Cells[8 + 2].Value, (byte)4)));
            Ui.Run(() => Ui.WB.Analys_fonster.Close());
            // After Close, the analyse window must be hidden but not disposed.
            Assert.False(Ui.Get(() => Ui.WB.Analys_fonster.IsDisposed || Ui.WB.Analys_fonster.Visible));
            Ui.Run(() => { Ui.WB.SetDataToSend(7, 2, 0); Ui.WB.setInData(8, 3, 0); });
        }

        [Fact]
        public void SettingsEditSavesAndAppliesTheIniSettings()
        {
            WhiteBoard WB = Ui.WB;
            int baud = WB.COM.BaudRate;
            Ui.Load(Win(1, Btn(1, "B_SETTINGS", "")));
            // LoadIni runs first so the settings form opens with the current COM values. This is
            // why Baud must show the baud rate captured before the test.
            Ui.Run(() => { WB.P.LoadIni(); B(1, 1).MouseDownFunction(1); B(1, 1).MouseUpFunction(); });
            Assert.Equal(baud.ToString(), Ui.Get(() => WB.Setting.Baud.Text));
            // Pressing OK with valid fields applies 19200 baud and passkey 77 right away. It also
            // writes them to Ini.xml and hides the form.
            Ui.Run(() => { WB.Setting.Baud.Text = "19200"; WB.Setting.Passkey.Text = "77"; WB.Setting.OK.PerformClick(); });
            Assert.Equal(19200, WB.COM.BaudRate);
            Assert.Equal(77, WB.OutPasskey);
            Assert.Contains(">19200<", File.ReadAllText(Path.Combine(Ui.Dir, "Ini.xml")));
            Assert.False(Ui.Get(() => WB.Setting.Visible));
            string port = WB.COM.PortName;
            // A non-numeric baud keeps the form open and leaves both baud and port unchanged, even
            // though COM9 was typed.
            Ui.Run(() => { WB.Setting.Show(); WB.Setting.ComPort.Text = "COM9"; WB.Setting.Baud.Text = "abc"; WB.Setting.OK.PerformClick(); });
            Assert.True(Ui.Get(() => WB.Setting.Visible));
            Assert.Equal(new object[] { 19200, port }, new object[] { WB.COM.BaudRate, WB.COM.PortName });
            // The baud, passkey and COM state are restored because they live on the shared
            // WhiteBoard.
            Ui.Run(() => { WB.Setting.Hide(); WB.COM.BaudRate = baud; WB.OutPasskey = 0; WB.COM.Stop(); });
            File.Delete(Path.Combine(Ui.Dir, "Ini.xml"));
        }

        /// <summary>
        /// The alarm condition is input 9.1 greater than 0. It is shared by every alarm screen
        /// below.
        /// </summary>
        const string Larm = "<LarmID>9</LarmID><LarmPort>1</LarmPort><TriggVal>GREATER_THEN</TriggVal><LarmValue>0</LarmValue>";

        [Fact]
        public void AlarmScreenIsRaisedOnceWhileItsInputHolds()
        {
            Ui.Load(Win(1, "") + Win(2, Larm));
            Ui.Run(() => Ui.WB.P.ShowWindow(1));
            Ui.Run(() => Ui.WB.setInData(9, 1, 1));
            Assert.True(Ui.WaitFor(() => Front() == W(2), 2000));
            // After the alarm screen has been put back, it must stay away for 800 ms while 9.1
            // still holds: an alarm is raised once per rise of its input.
            Ui.Run(() => Ui.WB.P.ShowWindow(1));
            Ui.Sleep(800);
            Assert.True(Ui.Get(() => Front() == W(1)));
            Ui.Run(() => Ui.WB.setInData(9, 1, 0));
        }

        [Fact]
        public void AlarmWaitsForItsFilterTimeAndRepeatsEveryInterval()
        {
            // LarmFilterTime 1000 delays the first raise. With useLarmTimer on, LarmIntervall 2
            // raises the screen again while the input holds.
            Ui.Load(Win(1, "") + Win(2, Larm + "<LarmFilterTime>1000</LarmFilterTime><useLarmTimer>-1</useLarmTimer><LarmIntervall>2</LarmIntervall>"));
            Ui.Run(() => { Ui.WB.P.ShowWindow(1); Ui.WB.setInData(9, 1, 1); });
            Ui.Sleep(500);
            Assert.True(Ui.Get(() => Front() == W(1)));
            Assert.True(Ui.WaitFor(() => Front() == W(2), 2000));
            Ui.Run(() => Ui.WB.P.ShowWindow(1));
            // The 3500 ms wait allows for a second raise after screen 1 is shown again.
            Assert.True(Ui.WaitFor(() => Front() == W(2), 3500));
            Ui.Run(() => { Ui.WB.setInData(9, 1, 0); Ui.WB.P.ShowWindow(1); });
            // Once 9.1 is back at 0, no repeat may bring screen 2 forward within 2500 ms.
            Ui.Sleep(2500);
            Assert.True(Ui.Get(() => Front() == W(1)));
        }

        [Fact]
        public void LowestAlarmPriorityEndsOnTop()
        {
            // Three alarm screens watch the same input with priorities 2, 1 and 3. The test waits
            // until priorities 2 and 3 are up, then expects priority 1 in front.
            Ui.Load(Win(1, "") + Win(2, Larm + "<LarmPriority>2</LarmPriority>") + Win(3, Larm + "<LarmPriority>1</LarmPriority>")
                  + Win(4, Larm + "<LarmPriority>3</LarmPriority>"));
            Ui.Run(() => { Ui.WB.P.ShowWindow(1); Ui.WB.setInData(9, 1, 1); });
            Assert.True(Ui.WaitFor(() => W(2).Visible && W(4).Visible, 2000));
            Assert.True(Ui.Get(() => Front() == W(3)));
            Ui.Run(() => Ui.WB.setInData(9, 1, 0));
        }

        [Fact]
        public void AScreenShownAgainHidesAfterItsFullTimeAndItsSettingsFieldsAskTheCard()
        {
            // Screen 2 hides itself after AutomaticHideTime 2 and has one value-text field tied to
            // NedtrycktID 7.
            Ui.Load(Win(1, "") + Win(2, "<AutomaticHide>-1</AutomaticHide><AutomaticHideTime>2</AutomaticHideTime>" +
                "<ValueTextSettings><VTSNr>1</VTSNr><Text1>Av</Text1><Text2>På</Text2><NedtrycktID>7</NedtrycktID></ValueTextSettings>"));
            ComFunc f = Ui.Get(() => Ui.WB.COM.comFunc);
            Ui.Run(() => Ui.WB.P.ShowWindow(2));
            Ui.Sleep(1200);
            // The trigger field is cleared between the two shows. Finding it set again proves that
            // showing the screen asks the card for its value-text data.
            Ui.Run(() => { Ui.WB.P.ShowWindow(1); f.TriggaUppdateringAvValueTextSettingData = null; Ui.WB.P.ShowWindow(2); });
            Assert.NotNull(Ui.Get(() => f.TriggaUppdateringAvValueTextSettingData));
            Ui.Sleep(1200);
            // About 2.4 s have passed since the first show but only 1.2 s since the second. The
            // screen is still visible, so the hide time restarts on each show.
            Assert.True(Ui.Get(() => W(2).Visible));
            Assert.True(Ui.WaitFor(() => !W(2).Visible, 2000));
        }

        [Fact]
        public void KeyLockFromTheStartLocksUntilLockedFormUnlocks()
        {
            WhiteBoard WB = Ui.WB;
            string path = Ui.WriteProject(Win(1, Btn(1, "B_CLICK", Out(10, 1, 5))));
            global::JalnoNia.JalnoNia before = Ui.Get(() => WB.GrundForm);
            // The key lock flag is set and Ini.xml is deleted before start. This way the start
            // reads no stored settings file.
            Ui.Run(() => { WB.AnvändTangentlås = true; File.Delete(Path.Combine(Ui.Dir, "Ini.xml")); });
            global::JalnoNia.JalnoNia form = Ui.StartProgram(path);
            Assert.True(Ui.Get(() => WB.P.Locked && B(1, 1).Locked));
            Ui.Run(() => { B(1, 1).MouseDownFunction(1); });
            // While locked, a press writes nothing and brings up lockedForm.
            Assert.Equal(0, Ut(10, 1));
            Assert.True(Ui.Get(() => WB.lockedForm.Visible));
            Ui.Run(() => { B(1, 1).MouseUpFunction(); WB.lockedForm.UnlockButton.PerformClick(); });
            // Unlock clears the lock on both the project and the button and disposes lockedForm.
            Assert.True(Ui.Get(() => !WB.P.Locked && !B(1, 1).Locked && WB.lockedForm.IsDisposed));
            Ui.Run(() => { B(1, 1).MouseDownFunction(1); });
            Assert.Equal(5, Ut(10, 1));
            Ui.Run(() => { B(1, 1).MouseUpFunction(); });
            // EndProgram gets the form saved before the start, so later tests go back to it.
            Ui.EndProgram(form, before);
            File.Delete(Path.Combine(Ui.Dir, "Ini.xml"));
        }

        [Fact]
        public void ScreenShowsItsBackgroundImageAndColour()
        {
            Ui.Load(Win(1, "<BackColor><R>10</R><G>200</G><B>30</B></BackColor>") + Win(2, "<Img>b.png</Img>"));
            Ui.Run(() => Ui.WB.P.ShowWindow(1));
            // The centre pixel must match BackColor 10, 200, 30.
            Assert.Equal(Color.FromArgb(10, 200, 30).ToArgb(), Ui.Get(() => Pixel(W(1), 400, 240)));
            Ui.Run(() => Ui.WB.P.ShowWindow(2));
            // Point (50, 30) lies outside the 20x20 size of b.png, yet it must still read red.
            Assert.Equal(Color.Red.ToArgb(), Ui.Get(() => Pixel(W(2), 50, 30)));
        }

        [Fact]
        public void PdfOpensItsDocumentWithTheSystemsOpener()
        {
            // A fake xdg-open is put first on PATH. The script writes its first argument to
            // opened.txt, so the test can see which path the PDF button handed to the opener.
            string bin = Path.Combine(Path.GetTempPath(), "i3opener"), got = Path.Combine(bin, "opened.txt");
            Directory.CreateDirectory(bin);
            File.Delete(got);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + got + "\n");
            // Without the execute bit the fake opener could not be run from PATH.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            File.WriteAllText(Path.Combine(Ui.Dir, "doc.pdf"), "%PDF-1.0");
            Ui.Load(Win(1, Btn(1, "B_PDF", "<PDFPath>doc.pdf</PDFPath>")));
            Ui.Run(() => { B(1, 1).MouseDownFunction(1); B(1, 1).MouseUpFunction(); });
            Assert.True(Ui.WaitFor(() => File.Exists(got)));
            // The pause lets the script finish writing before the file is read.
            Ui.Sleep(200);
            Assert.Equal(Path.Combine(Ui.Dir, "doc.pdf"), File.ReadAllText(got).Trim());
        }

        /// <summary>
        /// Draws the whole control into a bitmap of its own size and returns the colour at (x, y).
        /// The point must lie inside Width and Height, or GetPixel throws.
        /// </summary>
        static int Pixel(Control c, int x, int y)
        {
            using (Bitmap bmp = new Bitmap(c.Width, c.Height))
            {
                c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
                return bmp.GetPixel(x, y).ToArgb();
            }
        }
    }
}
