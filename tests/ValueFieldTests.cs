// The value fields ValueText, ValueLabel, MessageBox, ValueTextImage, RemoteValueText,
// ValueTextTimeMode and ValueTextSettings, loaded from small project files and driven through
// the WhiteBoard's inputs and the controls' own press handlers.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Drives each kind of value field from a one-screen project that Ui.Load writes, then reads
    /// the field's labels on the UI thread. Inputs reach a field only through the WhiteBoard: Input
    /// stores a byte with setInData and then raises the link's input-changed handler. Outputs are
    /// read back with getUtData. Private press handlers and the middle label are reached by
    /// reflection. The WhiteBoard is one instance shared by all tests, so many tests end in a
    /// finally block that sets the inputs and outputs they touched back to 0.
    /// </summary>
    public class ValueFieldTests
    {
        /// <summary>
        /// Card ID for the inputs and outputs of most fields here; the TimeMode XML writes the same
        /// 23 as a literal, and the Settings XML uses card 7 instead.
        /// </summary>
        private const byte ID = 23;

        /// <summary>
        /// Screen 1 named V, which Find and the tests look up by WinID 1.
        /// </summary>
        private static string Win(string body)
        {
            return "<Window><WinID>1</WinID><WinName>V</WinName>" + body + "</Window>";
        }

        /// <summary>
        /// Matches GetType exactly, so an instance of a subclass of T is not found; if several
        /// controls match, the first in window 1's list wins.
        /// </summary>
        private static T Find<T>()
        {
            return (T)Ui.WB.P.getWindow(1).getAllControls().First(o => o.GetType() == typeof(T));
        }

        /// <summary>
        /// ValueText or ValueLabel XML on input port 1 that scales bits BitMin..BitMax onto -20..80
        /// between the texts Tryck and bar. For example, raw 100 of 0..200 is halfway, so the test
        /// expects it to show -20 + 50 = 30.
        /// </summary>
        private static string ValueText(string tag, int bitMin, int bitMax, int mean, int prohibit)
        {
            return "<" + tag + "><VTNr>1</VTNr><Text1>Tryck</Text1><Text2>bar</Text2><BitMin>" + bitMin + "</BitMin><BitMax>" + bitMax +
                "</BitMax><ValueMin>-20</ValueMin><ValueMax>80</ValueMax><IndataID>" + ID + "</IndataID><IndataPort>1</IndataPort>" +
                "<ProhibitUpdateMs>" + prohibit + "</ProhibitUpdateMs><MeanValueOf>" + mean + "</MeanValueOf><Width>300</Width><Height>30</Height></" + tag + ">";
        }

        /// <summary>Sets the input and hands the WhiteBoard's input event to the controls n times.</summary>
        private static void Input(byte port, byte value, int n = 1)
        {
            // setInData only stores the byte, and the fields pick it up when the event below
            // fires. Raising the event n times gives a field that takes a mean n samples of the
            // same value.
            Ui.WB.setInData(ID, port, value);
            for (int i = 0; i < n; i++)
                Ui.WB.COM.OnInDataChanged(new bool[25]);
        }

        /// <summary>
        /// cText2 is private, so it is read by reflection; it holds the text between the field's
        /// two labels.
        /// </summary>
        private static string Middle(CValueTextImg c)
        {
            return ((Label)typeof(CValueTextImg).GetField("cText2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).Text;
        }

        private static void Press(CValueTextImg c, string handler)
        {
            // Handlers whose names end in Click get plain EventArgs, and the mouse handlers get a
            // left-button MouseEventArgs; the control itself is passed as sender.
            object e = handler.EndsWith("Click") ? EventArgs.Empty : (object)new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            // The method is looked up on CValueTextImg, so a subclass instance such as the
            // settings field can be pressed the same way.
            typeof(CValueTextImg).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { c, e });
        }

        /// <summary>
        /// The last case has BitMin equal to BitMax, a zero range, and expects an empty middle
        /// text. ValueLabel over 50..150 puts 100 at the midpoint, which again shows 30.
        /// </summary>
        [Theory]
        [InlineData("ValueText", 0, 200, 0, "-20")]
        [InlineData("ValueText", 0, 200, 200, "80")]
        [InlineData("ValueText", 0, 200, 100, "30")]
        [InlineData("ValueLabel", 50, 150, 100, "30")]
        [InlineData("ValueText", 100, 100, 100, "")]
        public void ValueTextShowsTheInputScaledBetweenItsTexts(string tag, int bitMin, int bitMax, byte raw, string shown)
        {
            Ui.Load(Win(ValueText(tag, bitMin, bitMax, 1, 0)));
            try
            {
                Ui.Run(() => Input(1, raw));
                CValueText vt = Ui.Get(() => Find<CValueText>());
                // The field's child controls are the first text, the value and the second text, in
                // that order.
                Assert.Equal(new[] { "Tryck", shown, "bar" }, Ui.Get(() => vt.Controls.Cast<Control>().Select(c => c.Text).ToArray()));
            }
            finally { Ui.Run(() => Input(1, 0)); }
        }

        [Fact]
        public void ValueTextAveragesMeanValueOfSamples()
        {
            Ui.Load(Win(ValueText("ValueText", 0, 100, 4, 0)));
            CValueText vt = Ui.Get(() => Find<CValueText>());
            try
            {
                // With MeanValueOf 4, four samples of 100 fill the average, and 100 of 0..100
                // shows 80. Two samples of 0 then leave 100, 100, 0, 0 in the window, a mean of
                // 50, which shows as 30.
                Assert.Equal("80", Ui.Get(() => { Input(1, 100, 4); return vt.Controls[1].Text; }));
                Assert.Equal("30", Ui.Get(() => { Input(1, 0, 2); return vt.Controls[1].Text; }));
            }
            finally { Ui.Run(() => Input(1, 0)); }
        }

        [Fact]
        public void ValueTextHoldsTheShownValueForProhibitUpdateMs()
        {
            Ui.Load(Win(ValueText("ValueText", 0, 100, 1, 60000)));
            CValueText vt = Ui.Get(() => Find<CValueText>());
            try
            {
                // With ProhibitUpdateMs of a minute, 50 is shown as 30, and the 90 that follows at
                // once is held back.
                Assert.Equal("30", Ui.Get(() => { Input(1, 50); Input(1, 90); return vt.Controls[1].Text; }));
            }
            finally { Ui.Run(() => Input(1, 0)); }
        }

        [Fact]
        public void MessageBoxShowsTheMessageChosenByTheInput()
        {
            // Port 3 picks the message whose Value equals the input; the &amp; in the XML stands
            // for a single ampersand.
            Ui.Load(Win("<MessageBox><MBNr>1</MBNr><IndataID>" + ID + "</IndataID><IndataPort>3</IndataPort>" +
                "<Message><Value>0</Value><Text>Allt OK</Text></Message><Message><Value>1</Value><Text>Full &amp; stopp</Text></Message>" +
                "<Width>300</Width><Height>30</Height></MessageBox>"));
            CMessageBox mb = Ui.Get(() => Find<CMessageBox>());
            try
            {
                Assert.Equal("Allt OK", Ui.Get(() => { Input(3, 0); return mb.Text; }));
                // A Label treats a single & as a mnemonic, so the expected text doubles it. Value
                // 2 matches no message and shows nothing.
                Assert.Equal("Full && stopp", Ui.Get(() => { Input(3, 1); return mb.Text; }));
                Assert.Equal("", Ui.Get(() => { Input(3, 2); return mb.Text; }));
            }
            finally { Ui.Run(() => Input(3, 0)); }
        }

        private static string ValueTextImage(string tag, string extra)
        {
            // Shared XML for ValueTextImage (VTNr) and RemoteValueText (RVTNr). It maps bits
            // 10..20 onto 0..100, starts at 15, steps by 3 and sends on port 5 of ID.
            return "<" + tag + "><" + (tag == "ValueTextImage" ? "VTNr" : "RVTNr") + ">1</" + (tag == "ValueTextImage" ? "VTNr" : "RVTNr") +
                "><Text1>Fart</Text1><Text2>%</Text2><BitMin>10</BitMin><BitMax>20</BitMax><ValueMin>0</ValueMin><ValueMax>100</ValueMax>" +
                "<BitStart>15</BitStart><Step>3</Step><NedtrycktID>" + ID + "</NedtrycktID><NedtrycktPort>5</NedtrycktPort>" + extra +
                "<Width>300</Width><Height>40</Height></" + tag + ">";
        }

        /// <summary>
        /// Nej builds a ValueTextImage that is pressed once: 15 + 3 = 18 shows 80, and 15 - 3 = 12
        /// shows 20. The other cases build a RemoteValueText that is pressed twice, so the second
        /// step passes a limit. With Overflow -1 the test expects 21 to wrap to 10 and 9 to wrap to
        /// 20; with 0 it expects the value to stop at 20 or 10.
        /// </summary>
        [Theory]
        [InlineData("Nej", "cInc_Click", 18, "80")]
        [InlineData("Nej", "cDec_Click", 12, "20")]
        [InlineData("-1", "cInc_Click", 10, "0")]
        [InlineData("-1", "cDec_Click", 20, "100")]
        [InlineData("0", "cInc_Click", 20, "100")]
        [InlineData("0", "cDec_Click", 10, "0")]
        public void ValueTextImageStepsWithinItsLimitsAndSendsTheValue(string overflow, string press, byte after, string shown)
        {
            string tag = overflow == "Nej" ? "ValueTextImage" : "RemoteValueText";
            Ui.Load(Win(ValueTextImage(tag, overflow == "Nej" ? "" : "<Overflow>" + overflow + "</Overflow>")));
            // Taken by index rather than through Find, because Find matches only the exact type
            // and the tag here may build a different class.
            CValueTextImg v = Ui.Get(() => (CValueTextImg)Ui.WB.P.getWindow(1).getAllControls()[0]);
            try
            {
                Ui.Run(() =>
                {
                    Press(v, press);
                    if (overflow != "Nej")
                        Press(v, press);
                });
                // The field's bit and the byte waiting to go out on port 5 must both hold the new
                // value.
                Assert.Equal(after, Ui.Get(() => v.BitValue));
                Assert.Equal(after, Ui.Get(() => Ui.WB.getUtData(ID, 5)));
                Assert.Equal(shown, Ui.Get(() => Middle(v)));
            }
            finally { Ui.Run(() => Ui.WB.SetDataToSend(ID, 5, 0)); }
        }

        [Fact]
        public void ValueTextImageShowsDecimalSteps()
        {
            // Values 5..10 with DecimalStep 0.5 and Step 1. The test expects the field to start by
            // showing 5, and one step to send bit 11, shown as 5.5.
            Ui.Load(Win(ValueTextImage("ValueTextImage", "").Replace("<ValueMin>0</ValueMin><ValueMax>100</ValueMax>", "<ValueMin>5</ValueMin><ValueMax>10</ValueMax>" +
                "<Decimal>Ja</Decimal><DecimalStep>0.5</DecimalStep>").Replace("<Step>3", "<Step>1")));
            CValueTextImg v = Ui.Get(() => Find<CValueTextImg>());
            try
            {
                Assert.Equal("5", Ui.Get(() => Middle(v)));
                Ui.Run(() => Press(v, "cInc_Click"));
                Assert.Equal(new object[] { "5.5", (byte)11 }, Ui.Get(() => new object[] { Middle(v), Ui.WB.getUtData(ID, 5) }));
            }
            finally { Ui.Run(() => Ui.WB.SetDataToSend(ID, 5, 0)); }
        }

        [Fact]
        public void ValueTextImageRepeatsWhileHeldAndStopsWhenTheScreenIsLeft()
        {
            // BitMax 250 and Step 1 leave room to count the repeats of a held press.
            Ui.Load(Win(ValueTextImage("ValueTextImage", "").Replace("<BitMax>20", "<BitMax>250").Replace("<Step>3", "<Step>1")));
            CValueTextImg v = Ui.Get(() => Find<CValueTextImg>());
            try
            {
                Ui.Run(() => Press(v, "cInc_MouseDown"));
                // Starting from 15, at least 2 steps within a second and then 30 within five
                // seconds show that the press repeats while held.
                Assert.True(Ui.WaitFor(() => v.BitValue >= 17, 1000));
                Assert.True(Ui.WaitFor(() => v.BitValue >= 45, 5000));
                // Leaving the screen must stop the repeat without a mouse-up. During the 300 ms
                // sleep the UI thread is free to run its timers, yet the bit must stay where it
                // was and Pushed must be cleared.
                Ui.Run(() => Ui.WB.P.getWindow(1).releaseAllControlOnLeaveWindow());
                byte held = Ui.Get(() => v.BitValue);
                Ui.Sleep(300);
                Assert.Equal(held, Ui.Get(() => v.BitValue));
                Assert.False(Ui.Get(() => v.Pushed));
            }
            finally { Ui.Run(() => Ui.WB.SetDataToSend(ID, 5, 0)); }
        }

        [Fact]
        public void RemoteValueTextStepsWhileItsInputsMeetTheirConditions()
        {
            // Decrements while port 6 equals 1 and increments while port 7 is greater than 100;
            // Overflow 0 makes the value stop at the limits.
            Ui.Load(Win(ValueTextImage("RemoteValueText", "<Overflow>0</Overflow><RemoteDEC_ID>" + ID + "</RemoteDEC_ID><RemoteDEC_Port>6</RemoteDEC_Port>" +
                "<RemoteDEC_TriggVal>EQUALS</RemoteDEC_TriggVal><RemoteDEC_TriggValue>1</RemoteDEC_TriggValue><RemoteINC_ID>" + ID +
                "</RemoteINC_ID><RemoteINC_Port>7</RemoteINC_Port><RemoteINC_TriggVal>GREATER_THEN</RemoteINC_TriggVal>" +
                "<RemoteINC_TriggValue>100</RemoteINC_TriggValue>").Replace("<Step>3", "<Step>1")));
            CRemoteValueTextImg v = Ui.Get(() => Find<CRemoteValueTextImg>());
            try
            {
                // 101 on port 7 keeps the increment running until the field reaches BitMax 20.
                Ui.Run(() => Input(7, 101));
                Assert.True(Ui.WaitFor(() => v.BitValue == 20, 3000));
                // 100 no longer passes GREATER_THEN, and 1 on port 6 runs the decrement down to
                // BitMin 10, which is also sent on port 5.
                Ui.Run(() => { Input(7, 100); Input(6, 1); });
                Assert.True(Ui.WaitFor(() => v.BitValue == 10, 4000));
                Assert.Equal(10, Ui.Get(() => Ui.WB.getUtData(ID, 5)));
            }
            finally { Ui.Run(() => { Input(6, 0); Input(7, 0); Ui.WB.SetDataToSend(ID, 5, 0); }); }
        }

        /// <summary>
        /// Two times in minutes from midnight, 1200 for 20:00 and 360 for 06:00, stepped by 15
        /// minutes and sent on port 4 of card 23.
        /// </summary>
        private const string TimeMode =
            "<ValueTextTimeMode><VTTMNr>1</VTTMNr><Text1>Natt</Text1><Text2>a</Text2><Text3>Dag</Text3><Text4>b</Text4>" +
            "<Value1>1200</Value1><Value2>360</Value2><Step>15</Step><NedtrycktID>23</NedtrycktID><NedtrycktPort>4</NedtrycktPort>" +
            "<Width>500</Width><Height>80</Height></ValueTextTimeMode>";

        [Fact]
        public void ValueTextTimeModeStepsItsTwoClockTimesAndWraps()
        {
            Ui.Load(Win(TimeMode));
            CValueTextTimeMode t = Ui.Get(() => Find<CValueTextTimeMode>());
            try
            {
                // Child controls 1 and 6 are the labels of the two times.
                Assert.Equal("20:00 06:00", Ui.Get(() => t.Controls[1].Text + " " + t.Controls[6].Text));
                Ui.Run(() =>
                {
                    // Time 1 goes up one step: 1200 + 15 = 1215, which is 20:15. Time 2 is set to
                    // 10 and stepped down: 10 - 15 = -5, which the test expects to wrap to 1435,
                    // or 23:55.
                    t.MouseDownFunction(0, 1);
                    t.MouseUpFunction();
                    t.BitValue2 = 10;
                    t.MouseDownFunction(1, -1);
                    t.MouseUpFunction();
                });
                Assert.Equal("20:15 23:55", Ui.Get(() => t.Controls[1].Text + " " + t.Controls[6].Text));
                Assert.Equal(new[] { 1215, 1435 }, Ui.Get(() => new[] { t.BitValue1, t.BitValue2 }));
                // A press on a locked field leaves 1215 unchanged and opens the WhiteBoard's
                // lockedForm, which the finally block closes.
                Ui.Run(() => { t.Locked = true; t.MouseDownFunction(0, 1); t.MouseUpFunction(); t.Locked = false; });
                Assert.Equal(1215, Ui.Get(() => t.BitValue1));
                Assert.True(Ui.Get(() => Ui.WB.lockedForm != null && Ui.WB.lockedForm.Visible));
            }
            finally { Ui.Run(() => { Ui.WB.lockedForm.Close(); Ui.WB.SetDataToSend(ID, 4, 0); }); }
        }

        /// <summary>Night from BitValue1 to BitValue2 across midnight, given as minutes from now.</summary>
        [Theory]
        [InlineData(-1, 1, true)]
        [InlineData(0, 0, true)]
        [InlineData(1, 0, false)]
        [InlineData(-2, -1, true)]
        [InlineData(600, -1, false)]
        public void ValueTextTimeModeKeepsTheNightOutputCurrent(int fromNow1, int fromNow2, bool night)
        {
            // Minutes since midnight; near either end of the day the test returns early, so that
            // now - 2 and now + 1 stay within 0..1439.
            int now = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            if (now < 2 || now > 1437)
                return;
            Ui.Load(Win(TimeMode));
            CValueTextTimeMode t = Ui.Get(() => Find<CValueTextTimeMode>());
            try
            {
                // Both times are set and NightMode and the byte on port 4 are read in one call on
                // the UI thread, and both must match the expected case.
                Assert.Equal(new[] { night ? 1 : 0, night ? 1 : 0 }, Ui.Get(() =>
                {
                    t.BitValue1 = now + fromNow1;
                    t.BitValue2 = now + fromNow2;
                    return new[] { t.NightMode ? 1 : 0, (int)Ui.WB.getUtData(ID, 4) };
                }));
            }
            finally { Ui.Run(() => Ui.WB.SetDataToSend(ID, 4, 0)); }
        }

        /// <summary>
        /// Three texts for bits 0..2, on card 7.
        /// </summary>
        private const string Settings =
            "<ValueTextSettings><VTSNr>1</VTSNr><Text1>Av</Text1><Text2>Låg</Text2><Text3>Hög</Text3><NedtrycktID>7</NedtrycktID></ValueTextSettings>";

        [Fact]
        public void ValueTextSettingsAsksTheCardWhenShownAndSendsAChange()
        {
            Ui.Load(Win(Settings));
            CValueTextImgSettings s = Ui.Get(() => Find<CValueTextImgSettings>());
            ComFunc f = Ui.Get(() => Ui.WB.COM.comFunc);
            // The trigger is cleared first, so only ShowWindow can set it back to this field.
            Ui.Run(() => { f.TriggaUppdateringAvValueTextSettingData = null; Ui.WB.P.ShowWindow(1); });
            Assert.Same(s, Ui.Get(() => f.TriggaUppdateringAvValueTextSettingData));
            // The send slot is cleared before each press. A step from 0 to 1 shows Låg and must
            // leave this field in the slot.
            Ui.Run(() => { f.SendValueTextSettingDataToCard = null; Press(s, "cInc_Click"); });
            Assert.Equal(new object[] { (byte)1, "Låg", s }, Ui.Get(() => new object[] { s.BitValue, Middle(s), f.SendValueTextSettingDataToCard }));
            // Two more presses end at bit 2, the last text.
            Ui.Run(() => { f.SendValueTextSettingDataToCard = null; Press(s, "cInc_Click"); Press(s, "cInc_Click"); });
            Assert.Equal((byte)2, Ui.Get(() => s.BitValue));
            // One more press stays at 2, and with no change nothing is left in the send slot.
            Ui.Run(() => { f.SendValueTextSettingDataToCard = null; Press(s, "cInc_Click"); });
            Assert.Null(Ui.Get(() => f.SendValueTextSettingDataToCard));
        }

        [Fact]
        public void ValueTextSettingsMarksNoOutputModule()
        {
            // Card 7 is set to false before loading, and a press on the field must leave
            // getAktivaUt(7) false.
            Ui.Run(() => Ui.WB.setAktivaUt(7, false));
            Ui.Load(Win(Settings));
            CValueTextImgSettings s = Ui.Get(() => Find<CValueTextImgSettings>());
            Ui.Run(() => Press(s, "cInc_Click"));
            Assert.False(Ui.Get(() => Ui.WB.getAktivaUt(7)));
        }

        [Fact]
        public void ValueTextSettingsShowsTheCardsValueWithoutSendingItBack()
        {
            Ui.Load(Win(Settings));
            CValueTextImgSettings s = Ui.Get(() => Find<CValueTextImgSettings>());
            ComFunc f = Ui.Get(() => Ui.WB.COM.comFunc);
            // setCardValue shows the card's value 2, Hög, but must leave the send slot null.
            Ui.Run(() => { f.SendValueTextSettingDataToCard = null; s.setCardValue(2); });
            Assert.Equal(new object[] { (byte)2, "Hög", null }, Ui.Get(() => new object[] { s.BitValue, Middle(s), f.SendValueTextSettingDataToCard }));
            // The link's Online event, raised as Com raises it, without changing the link's state.
            Ui.Run(() =>
            {
                // Cleared so that the Online handler invoked below is what sets it back to this
                // field; Online is a private delegate field, so it is read by reflection.
                f.TriggaUppdateringAvValueTextSettingData = null;
                ((EventOnline)typeof(Com).GetField("Online", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ui.WB.COM))(Ui.WB.COM, EventArgs.Empty);
            });
            Assert.Same(s, Ui.Get(() => f.TriggaUppdateringAvValueTextSettingData));
        }
    }
}
