// The handheld's own devices, reached through the program's controls: sound and clock
// through the coredll stand-in, display rotation, the backlight button and the video panel.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    public class DeviceTests
    {
        private static string Log { get { return Path.Combine(Ui.Dir, "coredll.log"); } }

        /// <summary>Runs action on the UI thread and returns the lines the coredll stand-in logged meanwhile.</summary>
        private static string[] Logged(Action action)
        {
            // A missing file counts as 0 lines. For example, 4 lines before the action and 6 after
            // gives back only the last 2.
            int before = File.Exists(Log) ? File.ReadAllLines(Log).Length : 0;
            Ui.Run(action);
            // The file is read only after Ui.Run returns, so it includes the lines the action
            // logged on the UI thread.
            return File.ReadAllLines(Log).Skip(before).ToArray();
        }

        /// <summary>
        /// Finds the first control of type T in window win, reading it on the UI thread. First
        /// throws if the window has no such control.
        /// </summary>
        private static T Control<T>(int win)
        {
            return Ui.Get(() => Ui.WB.P.getWindow(win).getAllControls().OfType<T>().First());
        }

        [Fact]
        public void ButtonPressAndReleasePlayAndStopItsSound()
        {
            // A minimal file is enough because the test checks the logged PlaySound call, not any
            // sound.
            File.WriteAllText(Path.Combine(Ui.Dir, "Press.wav"), "RIFF");
            Ui.Load("<Window><WinID>1</WinID><Btn><BtnNr>1</BtnNr><Type>B_CLICK</Type><Sound>Press.wav</Sound></Btn></Window>");
            Buttons b = Control<Buttons>(1);
            // Counts the "PDA" entries in the error log before the press. The check at the end
            // then shows that neither the press nor the release added one.
            int pda = Regex.Matches(Ui.Errors(), "PDA").Count;
            string[] lines = Logged(() => { b.MouseDownFunction(1); b.MouseUpFunction(); });
            // The press logs a play call with the file's full path and flags 0x22003. The release
            // logs a stop call with 0x20001.
            Assert.Equal(new[] { "PlaySound play " + Ui.Dir + "\\Press.wav 0x22003", "PlaySound stop 0x20001" }, lines);
            Assert.Equal(pda, Regex.Matches(Ui.Errors(), "PDA").Count);
        }

        [Fact]
        public void DisplayOrientationIsKeptAndOnlyRealRotationsAreTaken()
        {
            // The orientation read here is set again at the end, so later tests find the display
            // as it was.
            DisplayOrientation.Orientation orig = DisplayOrientation.GetOrientation();
            Assert.Equal(DisplayOrientation.Orientation.DO90 | DisplayOrientation.Orientation.DO180 | DisplayOrientation.Orientation.DO270,
                DisplayOrientation.GetSupportedOrientation());
            DisplayOrientation.SetOrientation(DisplayOrientation.Orientation.DO270);
            Assert.Equal(DisplayOrientation.Orientation.DO270, DisplayOrientation.GetOrientation());
            // A value that is not one of the named rotations must throw with this message and
            // leave the orientation at DO270.
            Exception e = Assert.Throws<Exception>(() => DisplayOrientation.SetOrientation((DisplayOrientation.Orientation)3));
            Assert.Equal("Rotation not supported", e.Message);
            Assert.Equal(DisplayOrientation.Orientation.DO270, DisplayOrientation.GetOrientation());
            DisplayOrientation.SetOrientation(orig);
        }

        /// <summary>
        /// Runs twice. With VisaSekunder set to Yes the label shows hh:mm:ss; with No it shows
        /// hh:mm.
        /// </summary>
        [Theory]
        [InlineData("Yes", @"^\d\d:\d\d:\d\d$")]
        [InlineData("No", @"^\d\d:\d\d$")]
        public void ClockShowsTheTimeAndATapSetsTheHandheldsClock(string sekunder, string pattern)
        {
            Ui.Load("<Window><WinID>1</WinID><SetTime><STNr>1</STNr><Width>100</Width><Height>30</Height><VisaSekunder>" + sekunder + "</VisaSekunder></SetTime></Window>");
            SetTime clock = Control<SetTime>(1);
            Label text = Ui.Get(() => (Label)clock.Controls[0]);
            // The label starts empty and is filled later, so the test polls until it has text
            // instead of reading it at once.
            Assert.True(Ui.WaitFor(() => text.Text != ""));
            Assert.Matches(pattern, Ui.Get(() => text.Text));
            // The label takes the 100x30 size given to the control in the project.
            Assert.Equal(new Size(100, 30), Ui.Get(() => text.Size));

            // A tap on the label opens the one dialog, also when tapped again.
            MethodInfo press = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            // OnMouseDown is protected, so it is called through reflection to act as a tap on the
            // label itself.
            Ui.Run(() => press.Invoke(text, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) }));
            SetDateTime form = Ui.Get(() => Ui.WB.SetTimeForm);
            Ui.Run(() => press.Invoke(text, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) }));
            // A second tap must reuse the same SetTimeForm and leave it visible, not open another
            // one.
            Assert.Same(form, Ui.Get(() => Ui.WB.SetTimeForm));
            Assert.True(Ui.Get(() => form.Visible));

            string[] lines = Logged(() =>
            {
                // The date and the time are set on two separate pickers. The logged value must
                // join the date from Datum with the time from Tid.
                form.Datum.Value = new DateTime(2031, 2, 28);
                form.Tid.Value = new DateTime(2031, 2, 28, 7, 8, 9);
                form.OK.PerformClick();
            });
            Assert.Equal(new[] { "SetLocalTime 2031-02-28 07:08:09" }, lines);
            Assert.False(Ui.Get(() => form.Visible));
            Assert.NotEqual(2031, DateTime.Now.Year);
        }

        [Theory]
        [InlineData(false, 40)]
        [InlineData(true, 100)]
        public void BacklightButtonPressSetsTheLevelUnlessLocked(bool locked, int level)
        {
            Ui.Load("<Window><WinID>1</WinID><BacklightBtn><BacklightBtnNr>1</BacklightBtnNr><Sound>Press.wav</Sound><BacklightPercent>40</BacklightPercent></BacklightBtn></Window>");
            File.WriteAllText(Path.Combine(Ui.Dir, "Press.wav"), "RIFF");
            CBacklightButton b = Control<CBacklightButton>(1);
            LockedForm before = Ui.Get(() => Ui.WB.lockedForm);
            // full presses once at 100% and then sets the percentage back to 40. This leaves
            // backlight.level at 100, so the next press shows whether 40 was written.
            Action full = () => { b.BacklightPercent = 100; b.MouseDownFunction(); b.BacklightPercent = 40; };
            // Locked is set only after the baseline press, so it affects only the press under
            // test.
            Ui.Run(() => { full(); Ui.WB.P.Locked = locked; });
            string[] lines = Logged(() => b.MouseDownFunction());
            // Unlocked, the press writes 40. Locked, the file keeps the baseline's 100.
            Assert.Equal(level + "\n", File.ReadAllText(Path.Combine(Ui.Dir, "backlight.level")));
            Assert.Equal(locked ? new string[0] : new[] { "PlaySound play " + Ui.Dir + "\\Press.wav 0x22003" }, lines);
            // A press while locked replaces WB.lockedForm with a new form; an unlocked press
            // leaves it alone.
            Assert.Equal(locked, Ui.Get(() => Ui.WB.lockedForm != before));
            // Unlocks, restores the baseline level, and disposes any locked form this test
            // created.
            Ui.Run(() =>
            {
                Ui.WB.P.Locked = false;
                full();
                if (Ui.WB.lockedForm != before) Ui.WB.lockedForm.Dispose();
            });
        }

        [Fact]
        public void VideoPanelShowsFramesOnlyWhileItsScreenIsShown()
        {
            // A second window is needed so the video's screen can be hidden by showing another
            // one.
            Project p = Ui.Load("<Window><WinID>1</WinID><VideoPanelCE><Nr>1</Nr><Width>80</Width><Height>60</Height></VideoPanelCE></Window>" +
                "<Window><WinID>2</WinID></Window>");
            CVideoCE v = Control<CVideoCE>(1);
            // Two rounds check that frames start again after the screen has been hidden once.
            for (int round = 0; round < 2; round++)
            {
                // Each window is shown twice, which checks that showing an already shown screen
                // does no harm.
                Ui.Run(() => { p.ShowWindow(1); p.ShowWindow(1); });
                Assert.True(Ui.WaitFor(() => v.BackgroundImage != null));
                Image first = Ui.Get(() => v.BackgroundImage);
                // A different image object proves that frames keep arriving, not just one picture.
                Assert.True(Ui.WaitFor(() => v.BackgroundImage != first));
                Ui.Run(() => { p.ShowWindow(2); p.ShowWindow(2); });
                // After 300 ms with window 2 on show, the panel must have cleared its picture.
                Ui.Sleep(300);
                Assert.Null(Ui.Get(() => v.BackgroundImage));
            }
        }
    }
}
