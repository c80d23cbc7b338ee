// Gauge, bar graph, interval log, joystick, product drop-downs, chambers, each
// loaded from a small project file and driven through WhiteBoard's inputs and the controls' own
// handlers.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Each test loads its own one- or two-screen project through Ui.Load. It then drives the
    /// controls by setting inputs, raising the bus event, or calling their handlers, and resets the
    /// inputs it used so later tests start from zero.
    /// </summary>
    public class GaugeGraphComboChamberTests
    {
        /// <summary>
        /// Writes a solid-colour PNG into Ui.Dir and returns only its file name, which the project
        /// XML refers to.
        /// </summary>
        private static string Png(string name, Color c, int w = 100, int h = 100)
        {
            using (Bitmap b = new Bitmap(w, h))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(c);
                b.Save(Path.Combine(Ui.Dir, name), ImageFormat.Png);
            }
            return name;
        }

        /// <summary>
        /// Does not switch threads, so callers wrap it in Ui.Get or Ui.Run. The i argument picks
        /// the i-th control of type T in the window.
        /// </summary>
        private static T Find<T>(int win, int i = 0)
        {
            return Ui.WB.P.getWindow(win).getAllControls().OfType<T>().ElementAt(i);
        }

        /// <summary>
        /// Sets the input and then raises InDataChanged with 25 cleared flags, so subscribed
        /// controls react to the new value on the UI thread.
        /// </summary>
        private static void Input(byte id, byte port, byte v)
        {
            Ui.Run(() => { Ui.WB.setInData(id, port, v); Ui.WB.COM.OnInDataChanged(new bool[25]); });
        }

        private static Bitmap Shot(Control c)
        {
            // DrawToBitmap runs on the UI thread, so the snapshot shows the control as drawn now.
            return Ui.Get(() => { Bitmap b = new Bitmap(c.Width, c.Height); c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height)); return b; });
        }

        /// <summary>
        /// A pixel counts as needle or line colour only when all three channels are below 60.
        /// </summary>
        private static bool Dark(Color c) { return c.R < 60 && c.G < 60 && c.B < 60; }

        // A needle of length 40 from (50,50) turning clockwise from left (180) to right (0) over
        // 0..100; above 80 the alarm background (red) is shown.
        [Theory]
        [InlineData(0, 15, 50, false)]
        [InlineData(50, 50, 15, false)]
        [InlineData(80, 74, 32, false)]
        [InlineData(100, 85, 50, true)]
        [InlineData(200, 85, 50, true)]
        public void GaugeNeedleFollowsItsInputWithTheAlarmBackgroundUnderItsCondition(byte value, int tipX, int tipY, bool alarm)
        {
            // Angle = 180 − value/100 × 180. For 80 this is 36°, so a point 30 along the needle is
            // (50+30·cos36, 50−30·sin36) = (74, 32). A value of 200 is held at BitMax and draws
            // like 100.
            Bitmap shot = GaugeShot(true, value);
            Assert.True(Dark(shot.GetPixel(tipX, tipY)), "needle tip at " + tipX + "," + tipY);
            // The corner at (5,95) is away from every needle position, so it shows the background:
            // red only when the value is above 80.
            Assert.Equal(alarm ? Color.Red.ToArgb() : Color.White.ToArgb(), shot.GetPixel(5, 95).ToArgb());
        }

        // With no alarm image the frame on show stays under the alarm condition.
        [Fact]
        public void GaugeWithoutAlarmImageKeepsItsFrameUnderItsCondition()
        {
            // The gauge starts at 0, with the needle pointing left. At 100 it would point right,
            // so a dark pixel at (15,50) shows that the frame drawn for 0 stayed on show.
            Bitmap shot = GaugeShot(false, 100);
            Assert.True(Dark(shot.GetPixel(15, 50)));
        }

        private static Bitmap GaugeShot(bool alarmImage, byte value)
        {
            // The alarm watches the same input (3,1) as the needle, with GREATER_THEN 80. Centre
            // 50,50, needle length 40, angles 180 down to 0 over BitMin 0 to BitMax 100.
            Ui.Load("<Window><WinID>1</WinID><Gauge><Nr>1</Nr><Background1>" + Png("g1.png", Color.White) + "</Background1>" +
                (alarmImage ? "<Background2>" + Png("g2.png", Color.Red) + "</Background2>" : "") + "<ID>3</ID><Port>1</Port><LarmID>3</LarmID><LarmPort>1</LarmPort>" +
                "<TriggVal>GREATER_THEN</TriggVal><LarmValue>80</LarmValue><Origo_X>50</Origo_X><Origo_Y>50</Origo_Y><RotationMedurs>-1</RotationMedurs>" +
                "<BitMin>0</BitMin><BitMax>100</BitMax><MinVinkel>180</MinVinkel><MaxVinkel>0</MaxVinkel><NeedleLength>40</NeedleLength>" +
                "<Width>100</Width><Height>100</Height></Gauge></Window>");
            Cgauge gauge = Ui.Get(() => Find<Cgauge>(1));
            Input(3, 1, value);
            // The image is copied so that setting the input back to 0 next does not change the
            // returned picture.
            Bitmap shot = Ui.Get(() => new Bitmap(((PictureBox)gauge.Controls[0]).Image));
            // Resets the input, so the next GaugeShot starts from 0 again.
            Input(3, 1, 0);
            return shot;
        }

        /// <summary>
        /// The bar starts at X 10, Y 50 with a full size of 100x100, so its edges are 10, 110
        /// (right) and 150 (bottom).
        /// </summary>
        private static CBarGraph Bar(string dir, byte min, byte max)
        {
            Ui.Load("<Window><WinID>1</WinID><BarGraph><BarGraphNr>1</BarGraphNr><Img>" + Png("bar.png", Color.Green, 10, 10) + "</Img>" +
                "<IndataID>3</IndataID><IndataPort>2</IndataPort><BitMin>" + min + "</BitMin><BitMax>" + max + "</BitMax>" +
                "<IncreasDirection>" + dir + "</IncreasDirection><X>10</X><Y>50</Y><Width>100</Width><Height>100</Height></BarGraph></Window>");
            return Ui.Get(() => Find<CBarGraph>(1));
        }

        [Fact]
        public void BarGraphIsShownByItsScreenAndFollowsItsInputBetweenBitMinAndBitMax()
        {
            CBarGraph bar = Bar("DIR_UP", 0, 200);
            Assert.True(Ui.Get(() => bar.Parent == Ui.WB.P.getWindow(1)));
            Input(3, 2, 50);
            // 50 out of 0..200 is a quarter of 100, so the height is 25. The bottom stays at 150,
            // so Top = 150 − 25 = 125.
            Assert.Equal(new[] { 25, 125 }, Ui.Get(() => new[] { bar.Height, bar.Top }));
            Input(3, 2, 0);
        }

        // Extremes and reversed scales. The far edge stays put: the bottom of an upward bar (150),
        // the right of a leftward bar (110), the left of a rightward one (10).
        [Theory]
        [InlineData("DIR_UP", 0, 200, 250, 100, 150)]
        [InlineData("DIR_UP", 0, 200, 0, 0, 0)]
        [InlineData("DIR_UP", 200, 0, 50, 75, 150)]
        [InlineData("DIR_RIGHT", 200, 0, 50, 75, 10)]
        [InlineData("DIR_RIGHT", 200, 0, 0, 100, 10)]
        [InlineData("DIR_LEFT", 0, 100, 250, 100, 110)]
        [InlineData("DIR_LEFT", 200, 20, 10, 100, 110)]
        public void BarGraphExtremesAndReversedScale(string dir, byte min, byte max, byte input, int length, int edge)
        {
            CBarGraph bar = Bar(dir, min, max);
            // Going through 40 first means every tested input is a move from a known, non-extreme
            // bar.
            Input(3, 2, 40);
            Input(3, 2, input);
            // Measures the length along the bar's direction, together with the edge that must stay
            // put: the bottom for up, the right for left, the left for right.
            int[] got = Ui.Get(() => dir == "DIR_UP" ? new[] { bar.Height, bar.Top + bar.Height } : new[] { bar.Width, dir == "DIR_LEFT" ? bar.Left + bar.Width : bar.Left });
            Input(3, 2, 0);
            Assert.Equal(length, got[0]);
            // The edge is checked only when the bar has some length. For example, reversed 200..0
            // at 50 gives (200−50)/200 × 100 = 75.
            Assert.True(length == 0 || edge == got[1], "edge " + got[1]);
        }

        [Fact]
        public void IntervalLogDrawsTheRecentSamplesOfItsInputBetweenItsLimits()
        {
            // Black line, limits 0..100, a sample every Intervall 20, and Antal 5 samples kept.
            Ui.Load("<Window><WinID>1</WinID><IntervalLog><IntervalLogNr>1</IntervalLogNr><IndataID>3</IndataID><IndataPort>3</IndataPort>" +
                "<BitMin>0</BitMin><BitMax>100</BitMax><Intervall>20</Intervall><Antal>5</Antal><FrontColor><R>0</R><G>0</G><B>0</B></FrontColor>" +
                "<Width>100</Width><Height>100</Height></IntervalLog></Window>");
            CIntervalLog log = Ui.Get(() => Find<CIntervalLog>(1));
            Ui.Run(() => Ui.WB.setInData(3, 3, 100));
            // The wait lets samples at the new level be taken, so the line at x 50 has reached it.
            Ui.Sleep(300);
            Bitmap top = Shot(log);
            Ui.Run(() => Ui.WB.setInData(3, 3, 50));
            Ui.Sleep(300);
            Bitmap middle = Shot(log);
            Ui.Run(() => Ui.WB.setInData(3, 3, 0));
            // At 100 the line lies on the top row. At 50 it has moved to the middle row, and the
            // top row is clear.
            Assert.True(Dark(top.GetPixel(50, 0)) && !Dark(top.GetPixel(50, 50)));
            Assert.True(Dark(middle.GetPixel(50, 50)) && !Dark(middle.GetPixel(50, 0)));
        }

        /// <summary>
        /// The mouse handlers are private. They are invoked with the joystick as sender and a
        /// left-button event at x, y.
        /// </summary>
        private static void Drag(CJoyStick js, string handler, int x, int y)
        {
            typeof(CJoyStick).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(js, new object[] { js, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        private static CJoyStick JoyStick()
        {
            // X spans 100..200 on output (4,1) and Y spans 0..100 on (4,2). ReturnToCenter −1
            // makes a release recentre. Window 2 lets another screen be shown.
            Ui.Load("<Window><WinID>1</WinID><JoyStick><Nr>1</Nr><X_BitMin>100</X_BitMin><X_BitMax>200</X_BitMax><X_NedtrycktID>4</X_NedtrycktID>" +
                "<X_NedtrycktPort>1</X_NedtrycktPort><Y_BitMin>0</Y_BitMin><Y_BitMax>100</Y_BitMax><Y_NedtrycktID>4</Y_NedtrycktID><Y_NedtrycktPort>2</Y_NedtrycktPort>" +
                "<Img>" + Png("js.png", Color.Gray) + "</Img><CursorImg>" + Png("jsm.png", Color.Black, 10, 10) + "</CursorImg><ReturnToCenter>-1</ReturnToCenter>" +
                "<Width>100</Width><Height>100</Height></JoyStick></Window><Window><WinID>2</WinID></Window>");
            return Ui.Get(() => Find<CJoyStick>(1));
        }

        /// <summary>
        /// Reads the outputs of module id at the given ports on the UI thread, as ints so they
        /// compare with int arrays.
        /// </summary>
        private static int[] Out(byte id, params byte[] ports)
        {
            return Ui.Get(() => ports.Select(p => (int)Ui.WB.getUtData(id, p)).ToArray());
        }

        [Fact]
        public void JoyStickDragSendsXAndYWithinTheirRangesAndReleaseRecentres()
        {
            CJoyStick js = JoyStick();
            // Before any drag, both outputs sit at the middle of their ranges.
            Assert.Equal(new[] { 150, 50 }, Out(4, 1, 2));
            // The marker (10x10) sits at 45,45; its events come relative to it.
            Ui.Run(() => Drag(js, "cMarker_MouseMove", 30, -20));
            // The marker moves to 45+30 = 75 across and 45−20 = 25 down. X = 100 + 75% × 100 =
            // 175. Y counts upward, so it is 100 − 25 = 75.
            Assert.Equal(new[] { 175, 75 }, Out(4, 1, 2));
            Ui.Run(() => Drag(js, "cMarker_MouseMove", 500, -500));
            // A drag far outside the field is held at each range's maximum.
            Assert.Equal(new[] { 200, 100 }, Out(4, 1, 2));
            Ui.Run(() => Drag(js, "Marker_MouseUp", 0, 0));
            // The release recentres both outputs because ReturnToCenter is set.
            Assert.Equal(new[] { 150, 50 }, Out(4, 1, 2));
            Ui.Run(() => js.setNewXYValues(25, 50));
            // Setting 25, 50 directly gives X = 100 + 25 = 125 and Y = 50.
            Assert.Equal(new[] { 125, 50 }, Out(4, 1, 2));
        }

        [Fact]
        public void JoyStickRecentresWhenAnotherScreenIsShown()
        {
            CJoyStick js = JoyStick();
            // Window 1 is shown first so it is the screen on show. The drag to 5, 85 gives X = 105
            // and Y = 100 − 85 = 15.
            Ui.Run(() => { Ui.WB.P.ShowWindow(1); Drag(js, "cMarker_MouseMove", -40, 40); });
            Assert.Equal(new[] { 105, 15 }, Out(4, 1, 2));
            Ui.Run(() => Ui.WB.P.ShowWindow(2));
            // Leaving the screen recentres the joystick even without a release.
            Assert.Equal(new[] { 150, 50 }, Out(4, 1, 2));
        }

        /// <summary>
        /// Every box sends on module 5. With all set, the items are an empty one, Vete (V1) and
        /// Korn (K2) at positions 0, 1 and 2. Without it, there is only Vete.
        /// </summary>
        private static string Box(int nr, int port, string chamber, string maker, bool all = true)
        {
            return "<ComboBox><ComboBoxNr>" + nr + "</ComboBoxNr><UtdataID>5</UtdataID><UtdataPort>" + port + "</UtdataPort><ChamberType>" + chamber +
                "</ChamberType><MakerType>" + maker + "</MakerType>" + (all ? "<Item><Text></Text><Code></Code></Item>" : "") +
                "<Item><Text>Vete</Text><Code>V1</Code></Item>" + (all ? "<Item><Text>Korn</Text><Code>K2</Code></Item>" : "") + "</ComboBox>";
        }

        [Fact]
        public void ComboBoxChoiceSendsItsPositionAndTheBoxesOfItsChamberAndMakerFollow()
        {
            // Window 2 holds a box that matches window 1's chamber and maker, one with another
            // maker, one with another chamber, and a matching box that has no Korn.
            Ui.Load("<Window><WinID>1</WinID>" + Box(1, 1, "TypeA", "Maker1") + "</Window><Window><WinID>2</WinID>" + Box(1, 2, "TypeA", "Maker1") +
                Box(2, 3, "TypeA", "Maker2") + Box(3, 4, "TypeB", "Maker1") + Box(4, 5, "TypeA", "Maker1", false) + "</Window>");
            string before = Ui.Errors();
            Ui.Run(() => Ui.WB.P.getWindow(1).getComboBox(1).SelectedItem = "Korn");
            string chosen = Ui.Get(() => Ui.WB.Product_Chosen_A + Ui.WB.Product_Chosen_B);
            string[] texts = Ui.Get(() => Enumerable.Range(1, 4).Select(n => Ui.WB.P.getWindow(2).getComboBox(n).Text).ToArray());
            // Choosing Korn sends its position 2 on port 1. Only the matching box on port 2
            // follows; the boxes with another maker or chamber stay at 0.
            int[] sent = Out(5, 1, 2, 3, 4);
            // Unmark sends 0 and Mark sends the chosen position again.
            Ui.Run(() => Ui.WB.P.getWindow(1).getComboBox(1).Unmark(EventArgs.Empty));
            int unmarked = Out(5, 1)[0];
            Ui.Run(() => Ui.WB.P.getWindow(1).getComboBox(1).Mark(EventArgs.Empty));
            int marked = Out(5, 1)[0];
            // After its first item becomes Råg/R3, Mark leaves only Råg in the list with an empty
            // text and an empty code at 1, which gives "Råg||".
            string refilled = Ui.Get(() => { CComboBox b = Ui.WB.P.getWindow(1).getComboBox(1); b.setMessage(0, "Råg"); b.setCode(0, "R3"); Ui.WB.Product_Chosen_A = "K2";
                b.Mark(EventArgs.Empty); return string.Join("|", b.Items.Cast<string>()) + "|" + b.Text + "|" + b.getCode(1); });
            // Clears the chosen product and zeroes module 5's ports 1 to 5, so later tests start
            // with no choice.
            Ui.Run(() => { Ui.WB.Product_Chosen_A = ""; Ui.WB.P.getWindow(2).getComboBox(4).Mark(EventArgs.Empty); for (byte p = 1; p <= 5; p++) Ui.WB.SetDataToSend(5, p, 0); });
            Assert.Equal("K2", chosen);
            Assert.Equal(new[] { "Korn", "", "", "" }, texts);
            Assert.Equal(new[] { 2, 2, 0, 0 }, sent);
            Assert.Equal(new[] { 0, 2 }, new[] { unmarked, marked });
            Assert.Equal("Råg||", refilled);
            // The error log must be unchanged by all of this.
            Assert.Equal(before, Ui.Errors());
        }

        [Fact]
        public void ChamberChoiceIsStoredAndShownByTheTextsOfItsChamber()
        {
            // Two choosers share chamber 3. Window 2 has a text for chamber 3 and one for chamber
            // 4, which has no choice.
            Ui.Load("<Window><WinID>1</WinID><Chamber><ChamberNr>1</ChamberNr><Chamber>3</Chamber><Product>Raps</Product><Product>Vete</Product></Chamber>" +
                "<Chamber><ChamberNr>2</ChamberNr><Chamber>3</Chamber><Product>Vete</Product></Chamber></Window>" +
                "<Window><WinID>2</WinID><ChamberText><ChamberTextNr>1</ChamberTextNr><Chamber>3</Chamber></ChamberText>" +
                "<ChamberText><ChamberTextNr>2</ChamberTextNr><Chamber>4</Chamber></ChamberText></Window>");
            // Index 1 of the first chooser is Vete.
            Ui.Run(() => ((ListBox)Find<CChamber>(1).Controls[0]).SelectedIndex = 1);
            string product = Ui.Get(() => Ui.WB.Chamber3_Product);
            // The chamber 3 text shows Vete, the chamber 4 text shows Empty, and the other chamber
            // 3 chooser selects Vete too.
            string[] texts = Ui.Get(() => new[] { Find<CChamberText>(2).Text, Find<CChamberText>(2, 1).Text, (string)((ListBox)Find<CChamber>(1, 1).Controls[0]).SelectedItem });
            // Puts chamber 3 back to empty and raises the change, so the screens follow.
            Ui.Run(() => { Ui.WB.Chamber3_Product = Ui.WB.Empty; Ui.WB.OnProductChamberChanged(Find<CChamber>(1), EventArgs.Empty); });
            Assert.Equal("Vete", product);
            Assert.Equal(new[] { "Vete", "Empty", "Vete" }, texts);
        }
    }
}
