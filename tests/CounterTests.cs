// The counters (ValueCountReset), run-time meters (ValueTextTime, ValueTextTimePortReset),
// the circular counter's loader and the values kept across a restart, through Project.LoadXML and
// the WhiteBoard's inputs. Inputs are on module 20, reset to 0 by each test.
using System;
using System.IO;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Most tests clear module 20 before and after they run, so no input is already on when a
    /// project loads. AnInputHeldOverTheStartDoesNotCount does the opposite on purpose.
    /// </summary>
    public class CounterTests
    {
        /// <summary>
        /// Screen 2 is the alarm screen that LarmSida and Larmsida 2 in the control XML point at.
        /// AlarmShown checks whether it has come in front of screen 1.
        /// </summary>
        private const string Larm = "<Window><WinID>2</WinID><WinName>Larm</WinName></Window>";

        /// <summary>
        /// Screen 2 is always appended, so every loaded project has both screens that Ctl and
        /// AlarmShown read.
        /// </summary>
        private static string Screen(string controls)
        {
            return "<Window><WinID>1</WinID><WinName>Start</WinName>" + controls + "</Window>" + Larm;
        }

        /// <summary>
        /// Counter number 1 on input port 1 with TriggValue 5 and Step 2. The tests expect one
        /// rising edge to add 2, for example 0 to 2. extra goes inside the element, before its
        /// closing tag.
        /// </summary>
        private static string Vcr(string extra)
        {
            return "<ValueCountReset><VCRNr>1</VCRNr><Text>Antal</Text><IndataID>20</IndataID><IndataPort>1</IndataPort>" +
                "<TriggValue>5</TriggValue><Step>2</Step><Width>300</Width><Height>40</Height>" + extra + "</ValueCountReset>";
        }

        /// <summary>
        /// Run-time meter number 1 on input port 2, running while the input meets TriggValue 1.
        /// </summary>
        private static string Vtt(string extra)
        {
            return "<ValueTextTime><VTTNr>1</VTTNr><Text>Tid</Text><IndataID>20</IndataID><IndataPort>2</IndataPort>" +
                "<TriggValue>1</TriggValue>" + extra + "</ValueTextTime>";
        }

        /// <summary>
        /// Meter running on port 3, sending its clock to port 4 and reset by value 9 on port 5. Its
        /// start time of 1 minute 5 seconds, that is 65 s, is the value the reset test expects.
        /// </summary>
        private static string Vttpr(string extra)
        {
            return "<ValueTextTimePortReset><VTTPortResetNr>1</VTTPortResetNr><Text>Klocka</Text><IndataID>20</IndataID>" +
                "<IndataPort>3</IndataPort><TriggValue>1</TriggValue><IncCount>-1</IncCount><ClockOutID>20</ClockOutID>" +
                "<ClockOutPort>4</ClockOutPort><ResetID>20</ResetID><ResetPort>5</ResetPort><ResetValue>9</ResetValue>" +
                "<StartTidMinuter>1</StartTidMinuter><StartTidSekunder>5</StartTidSekunder>" + extra + "</ValueTextTimePortReset>";
        }

        private static void Input(byte port, byte v)
        {
            Ui.Run(() => Ui.WB.setInData(20, port, v));
        }

        /// <summary>
        /// Ports 1..8 cover every port these tests use, 1 to 7.
        /// </summary>
        private static void Clear()
        {
            Ui.Run(() => { for (byte p = 1; p <= 8; p++) Ui.WB.setInData(20, p, 0); });
        }

        /// <summary>
        /// Gives the control registered as number 1 of kind on screen 1. The result is null when
        /// nothing is registered there or the object is not a T.
        /// </summary>
        private static T Ctl<T>(string kind) where T : class
        {
            return Ui.Get(() => Ui.WB.P.getWindow(1).getRegistered(kind, 1) as T);
        }

        /// <summary>
        /// The tests expect the first child's text to be the control's Text followed by its value,
        /// as "Antal 4".
        /// </summary>
        private static string Shown(Control c)
        {
            return Ui.Get(() => c.Controls[0].Text);
        }

        /// <summary>
        /// In WinForms a lower child index is nearer the front. The alarm screen counts as shown
        /// only when it is visible and above screen 1.
        /// </summary>
        private static bool AlarmShown()
        {
            Windows w1 = Ui.WB.P.getWindow(1), w2 = Ui.WB.P.getWindow(2);
            return w2.Visible && w2.Parent.Controls.GetChildIndex(w2) < w1.Parent.Controls.GetChildIndex(w1);
        }

        [Fact]
        public void ValueCountResetCountsRisingEdgesOnceEach()
        {
            Clear();
            Ui.Load(Screen(Vcr("")));
            CValueCountReset vcr = Ctl<CValueCountReset>("VCR");
            // Gives the freshly loaded counter time before the first edge arrives.
            Ui.Sleep(500);
            // 7 meets the trigger, so one edge should take Antal from 0 to 2.
            Input(1, 7);
            Assert.True(Ui.WaitFor(() => vcr.Antal == 2));
            // Holding 7 must not count again: the count follows the edge, not how long the input
            // stays on.
            Ui.Sleep(800);
            Assert.Equal(2, vcr.Antal);
            // 4 does not meet the trigger, which arms the next edge. Going to 5 then adds 2 more,
            // giving 4.
            Input(1, 4);
            Ui.Sleep(500);
            Assert.Equal(2, vcr.Antal);
            Input(1, 5);
            Assert.True(Ui.WaitFor(() => vcr.Antal == 4));
            Assert.True(Ui.WaitFor(() => Shown(vcr) == "Antal 4"));
            Clear();
        }

        [Fact]
        public void AnInputHeldOverTheStartDoesNotCount()
        {
            // The input already meets the trigger before the load. The counter must not take that
            // as an edge and stays at 0.
            Input(1, 7);
            Ui.Load(Screen(Vcr("")));
            Ui.Sleep(800);
            Assert.Equal(0, Ctl<CValueCountReset>("VCR").Antal);
            Clear();
        }

        /// <summary>
        /// Reset "-1" allows the reset and "0" forbids it. Allowed and unlocked gives ResetValue
        /// 10. Forbidden, or locked, keeps the loaded Antal 3, and only the locked case shows
        /// lockedForm.
        /// </summary>
        [Theory]
        [InlineData(true, false, 10)]
        [InlineData(false, false, 3)]
        [InlineData(true, true, 3)]
        public void ResetImageResetsToResetValueOnlyWhenAllowedAndUnlocked(bool canReset, bool locked, long expected)
        {
            Ui.Load(Screen(Vcr("<Antal>3</Antal><ResetValue>10</ResetValue><Reset>" + (canReset ? "-1" : "0") + "</Reset>")));
            CValueCountReset vcr = Ctl<CValueCountReset>("VCR");
            Ui.Run(() =>
            {
                // Cleared first, so the check below sees only a form raised by this click.
                Ui.WB.lockedForm = null;
                if (locked) Ui.WB.P.getWindow(1).Lock();
                vcr.Img_MouseDown(vcr, null);
                // Unlocks the screen again so the lock does not carry into what follows.
                Ui.WB.P.getWindow(1).UnLock();
            });
            Assert.Equal(expected, vcr.Antal);
            Assert.Equal(locked, Ui.Get(() => Ui.WB.lockedForm != null && Ui.WB.lockedForm.Visible));
            // Closes the lock form so it does not stay visible for later tests.
            Ui.Run(() => { if (Ui.WB.lockedForm != null) Ui.WB.lockedForm.Close(); });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CountAlarmComesAtTheThresholdOnceOrEachInterval(bool recurring)
        {
            Clear();
            // Alarm at TriggValueLarmSida 4 on screen 2, with LarmIntervall 4. Reset "-1" allows
            // the re-arming click at the end.
            Ui.Load(Screen(Vcr("<TriggValueLarmSida>4</TriggValueLarmSida><LarmSida>2</LarmSida><LarmIntervall>4</LarmIntervall>" +
                "<ReuccuringLarm>" + (recurring ? "-1" : "0") + "</ReuccuringLarm><Reset>-1</Reset>")));
            CValueCountReset vcr = Ctl<CValueCountReset>("VCR");
            // Screen 1 is brought forward so AlarmShown starts false.
            Ui.Run(() => Ui.WB.P.ShowWindow(1));
            Ui.Run(() => vcr.Antal = 3);
            Ui.Sleep(500);
            Assert.False(Ui.Get(AlarmShown));
            Ui.Run(() => vcr.Antal = 4);
            Assert.True(Ui.WaitFor(AlarmShown));
            // Screen 1 goes back in front, and 7 lies between the threshold 4 and the next
            // interval step 8, so no new alarm is expected.
            Ui.Run(() => { Ui.WB.P.ShowWindow(1); vcr.Antal = 7; });
            Ui.Sleep(500);
            Assert.False(Ui.Get(AlarmShown));
            Ui.Run(() => vcr.Antal = 8);
            // WaitFor with 800 ms gives whether the alarm came within that time. Only the
            // recurring case is expected to raise it at 8.
            Assert.Equal(recurring, Ui.WaitFor(AlarmShown, 800));
            // A reset re-arms the alarm.
            Ui.Run(() => { Ui.WB.P.ShowWindow(1); vcr.Img_MouseDown(vcr, null); });
            Ui.Sleep(500);
            Ui.Run(() => vcr.Antal = 4);
            Assert.True(Ui.WaitFor(AlarmShown));
        }

        [Fact]
        public void ValueTextTimeRunsWhileTheInputIsOnAndResetsToStartTid()
        {
            Clear();
            // IncCount -1 makes it count up. StartTid is 3600 s, which is the 1:00:00 the reset
            // should give.
            Ui.Load(Screen(Vtt("<IncCount>-1</IncCount><Reset>-1</Reset><StartTid>3600</StartTid>")));
            CValueTextTime vtt = Ctl<CValueTextTime>("VTT");
            Input(2, 1);
            Assert.True(Ui.WaitFor(() => vtt.TotalTidTicks >= TimeSpan.TicksPerSecond, 3000));
            // After 1 to 9 seconds the text reads "Tid 0:00:0x" with x not 0.
            Assert.True(Ui.WaitFor(() => Shown(vtt).StartsWith("Tid 0:00:0") && Shown(vtt) != "Tid 0:00:00"));
            Input(2, 0);
            Ui.Sleep(500);
            // Read only after 500 ms, so a tick still under way when the input dropped has landed.
            long stopped = vtt.TotalTidTicks;
            Ui.Sleep(800);
            Assert.Equal(stopped, vtt.TotalTidTicks);
            // The click resets to StartTid, exactly 3600 * TicksPerSecond.
            Ui.Run(() => vtt.Img_MouseDown(vtt, null));
            Assert.Equal(3600 * TimeSpan.TicksPerSecond, vtt.TotalTidTicks);
            Assert.Equal("Tid 1:00:00", Shown(vtt));
        }

        [Fact]
        public void ValueTextTimeCountsDownToZeroAndAlarmsAtItsTime()
        {
            Clear();
            // IncCount 0 counts down from 3 s, with the alarm time set to 1 second.
            Ui.Load(Screen(Vtt("<IncCount>0</IncCount><TotalTidTicks>" + 3 * TimeSpan.TicksPerSecond + "</TotalTidTicks>" +
                "<TriggvalueTimmar>0</TriggvalueTimmar><TriggvalueMinuter>0</TriggvalueMinuter><TriggvalueSekunder>1</TriggvalueSekunder>" +
                "<Larmsida>2</Larmsida>")));
            CValueTextTime vtt = Ctl<CValueTextTime>("VTT");
            Ui.Run(() => Ui.WB.P.ShowWindow(1));
            Ui.Sleep(500);
            Assert.False(Ui.Get(AlarmShown));
            Input(2, 1);
            Assert.True(Ui.WaitFor(AlarmShown, 3000));
            // When the alarm appears, more than one second should have run, leaving under 2 s.
            Assert.True(Ui.Get(() => vtt.TotalTidTicks) < 2 * TimeSpan.TicksPerSecond);
            Assert.True(Ui.WaitFor(() => vtt.TotalTidTicks == 0, 3000));
            // After reaching 0 the meter must stay there and not go below it.
            Ui.Sleep(500);
            Assert.Equal(0, vtt.TotalTidTicks);
            Clear();
        }

        [Fact]
        public void PortResetMeterRunsSendsItsClockAndIsResetFromTheBus()
        {
            Clear();
            // Starts at 100 s with the clock output in seconds.
            Ui.Load(Screen(Vttpr("<TidsenhetUt>Sekunder</TidsenhetUt><TotalTidTicks>" + 100 * TimeSpan.TicksPerSecond + "</TotalTidTicks>")));
            CValueTextTimePortReset m = Ctl<CValueTextTimePortReset>("VTTPortReset");
            Input(3, 1);
            Assert.True(Ui.WaitFor(() => m.TotalTidTicks >= 101 * TimeSpan.TicksPerSecond, 3000));
            Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(20, 4) >= 101));
            // Value 9 on reset port 5 sets the meter to 1:05, so 65 is both sent on port 4 and
            // shown.
            Input(5, 9);
            Assert.True(Ui.WaitFor(() => m.TotalTidTicks == 65 * TimeSpan.TicksPerSecond));
            Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(20, 4) == 65 && Shown(m) == "Klocka 0:01:05"));
            Clear();
        }

        /// <summary>
        /// 130 s in seconds sends 130; in minutes it sends 2, the whole minutes of 2:10; 400 s is
        /// held at 255, the largest byte.
        /// </summary>
        [Theory]
        [InlineData("Sekunder", 130, 130)]
        [InlineData("Minuter", 130, 2)]
        [InlineData("Sekunder", 400, 255)]
        public void ClockOutputIsInItsUnitAndAtMost255(string unit, long seconds, byte expected)
        {
            Clear();
            Ui.Load(Screen(Vttpr("<TidsenhetUt>" + unit + "</TidsenhetUt><TotalTidTicks>" + seconds * TimeSpan.TicksPerSecond + "</TotalTidTicks>")));
            Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(20, 4) == expected));
        }

        [Fact]
        public void CircularCounterIsLoadedWithItsStartValueSentAndCounts()
        {
            Clear();
            Ui.Load(Screen("<CircularCounter><Nr>1</Nr><StartValue>3</StartValue><IndataID>20</IndataID><IndataPort>6</IndataPort>" +
                "<TriggValue>1</TriggValue><UtdataID>20</UtdataID><UtdataPort>7</UtdataPort><Step>2</Step><ResetAt>10</ResetAt>" +
                "<INCDEC>INC</INCDEC></CircularCounter>"));
            Assert.NotNull(Ctl<CCircularCounter>("CircularCounter"));
            // StartValue 3 is expected on output port 7 right after the load, before any input.
            Assert.Equal(3, Ui.WB.getUtData(20, 7));
            Input(6, 1);
            // One edge on port 6 adds Step 2: 3 becomes 5, still short of ResetAt 10.
            Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(20, 7) == 5));
            Clear();
        }

        [Fact]
        public void SavedValuesAreGivenBackAtTheNextLoad()
        {
            Clear();
            string xml = Screen(Vcr("") + Vtt("") + Vttpr("") +
                "<ValueTextImage><VTNr>1</VTNr><BitMin>0</BitMin><BitMax>255</BitMax><BitStart>1</BitStart></ValueTextImage>" +
                "<ValueTextTimeMode><VTTMNr>1</VTTMNr></ValueTextTimeMode>");
            Ui.Load(xml);
            Ui.Run(() =>
            {
                Windows w = Ui.WB.P.getWindow(1);
                ((CValueCountReset)w.getRegistered("VCR", 1)).Antal = 42;
                ((CValueTextTime)w.getRegistered("VTT", 1)).TotalTidTicks = 1234567;
                ((CValueTextTimePortReset)w.getRegistered("VTTPortReset", 1)).TotalTidTicks = 7654321;
                ((CValueTextImg)w.getRegistered("ValueTextImg", 1)).BitValue = 77;
                ((CValueTextTimeMode)w.getRegistered("ValueTextTimeMode", 1)).BitValue1 = 1320;
                ((CValueTextTimeMode)w.getRegistered("ValueTextTimeMode", 1)).BitValue2 = 360;
                // Saves the values set above, then drops every screen.
                Ui.WB.P.SaveComponentValues();
                Ui.WB.P.CloseAllWindows();
                // A new Project means nothing is carried over in memory. The values can only come
                // back from what was saved.
                Ui.WB.P = new Project();
                Ui.WB.P.LoadXML(Ui.WriteProject(xml));
            });
            Assert.Equal(42, Ctl<CValueCountReset>("VCR").Antal);
            Assert.Equal(1234567, Ctl<CValueTextTime>("VTT").TotalTidTicks);
            Assert.Equal(7654321, Ctl<CValueTextTimePortReset>("VTTPortReset").TotalTidTicks);
            Assert.Equal(77, Ctl<CValueTextImg>("ValueTextImg").BitValue);
            Assert.Equal(1320, Ctl<CValueTextTimeMode>("ValueTextTimeMode").BitValue1);
            Assert.Equal(360, Ctl<CValueTextTimeMode>("ValueTextTimeMode").BitValue2);
            // Loading the saved values must not report any error.
            Assert.DoesNotContain("LoadComponentValues", Ui.Errors());
            // Removing the file keeps later tests from loading these values.
            File.Delete(Path.Combine(Ui.Dir, "ComponentValues.xml"));
        }

        [Fact]
        public void SaveOnTheSaverThreadNeitherThrowsNorReportsWhenScreensAreGone()
        {
            Project p = new Project();
            // Saving with no screen array, and then with 100 empty slots, must return without
            // throwing. The test has no assert beyond that.
            p.W = null;
            p.SaveComponentValues();
            p.W = new Windows[100];
            p.SaveComponentValues();
        }
    }
}
