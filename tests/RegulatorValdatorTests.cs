// The thermostat (Regulator), BerlexSettings and the implement sequences
// (ValdatorAutoSettings, Valdator2023AutoSettings), loaded from a project and driven through the
// WhiteBoard's inputs, the button code on output (1, 1) and the bus events.
using System;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    public class RegulatorValdatorTests
    {
        // Inputs on module 10 (current, day, day step, night, night step, day/night/auto mode,
        // night interval), the boiler on (11, 1) with minimum 40, the heater on (12, 1).
        private const string Regulator =
            "<Window><WinID>1</WinID><WinName>R</WinName><Regulator><RNr>1</RNr><Temp_Tollerans>{0}</Temp_Tollerans>" +
            "<InCURRENT_TEMPdataID>10</InCURRENT_TEMPdataID><InCURRENT_TEMPdataPort>1</InCURRENT_TEMPdataPort>" +
            "<InDAY_TEMPdataID>10</InDAY_TEMPdataID><InDAY_TEMPdataPort>2</InDAY_TEMPdataPort>" +
            "<InDAY_TEMP_STEPdataID>10</InDAY_TEMP_STEPdataID><InDAY_TEMP_STEPdataPort>3</InDAY_TEMP_STEPdataPort>" +
            "<InNIGHT_TEMPdataID>10</InNIGHT_TEMPdataID><InNIGHT_TEMPdataPort>4</InNIGHT_TEMPdataPort>" +
            "<InNIGHT_TEMP_STEPdataID>10</InNIGHT_TEMP_STEPdataID><InNIGHT_TEMP_STEPdataPort>5</InNIGHT_TEMP_STEPdataPort>" +
            "<InDAY_MODEdataID>10</InDAY_MODEdataID><InDAY_MODEdataPort>6</InDAY_MODEdataPort>" +
            "<InNIGHT_MODEdataID>10</InNIGHT_MODEdataID><InNIGHT_MODEdataPort>7</InNIGHT_MODEdataPort>" +
            "<InAUTO_MODEdataID>10</InAUTO_MODEdataID><InAUTO_MODEdataPort>8</InAUTO_MODEdataPort>" +
            "<InNIGHT_INTERVALLdataID>11</InNIGHT_INTERVALLdataID><InNIGHT_INTERVALLdataPort>2</InNIGHT_INTERVALLdataPort>" +
            "<InBOILERdataID>11</InBOILERdataID><InBOILERdataPort>1</InBOILERdataPort><InBOILERmintemp>40</InBOILERmintemp>" +
            "<UtHEATERdataID>12</UtHEATERdataID><UtHEATERdataPort>1</UtHEATERdataPort></Regulator></Window>";

        /// <summary>Sets the inputs (module, port, value…), raises a bus event and returns the heater output.</summary>
        private static byte Heater(params byte[] set)
        {
            return Ui.Get(() =>
            {
                for (int i = 0; i < set.Length; i += 3)
                    Ui.WB.setInData(set[i], set[i + 1], set[i + 2]);
                Ui.WB.COM.OnInDataChanged(new bool[25]);
                return Ui.WB.getUtData(12, 1);
            });
        }

        /// <summary>Unhooks the screen's objects from the bus, so they stop acting, and zeroes the given modules.</summary>
        private static void Drop(params byte[] modules)
        {
            Ui.Run(() =>
            {
                foreach (object o in Ui.WB.P.getWindow(1).getAllControls())
                    Ui.WB.COM.InDataChanged -= (EventInDataChanged)Delegate.CreateDelegate(typeof(EventInDataChanged), o, "WB_InChanged");
                foreach (byte m in modules)
                    for (byte p = 1; p <= 8; p++)
                    {
                        if (Ui.WB.getUtData(m, p) != 0)
                            Ui.WB.SetDataToSend(m, p, 0);
                        Ui.WB.setInData(m, p, 0);
                    }
            });
        }

        [Fact]
        public void RegulatorHeatsWithTolleransAsHysteresis()
        {
            Ui.Load(string.Format(Regulator, 2));
            try
            {
                // Day mode, setpoint 20 whole degrees, boiler warm enough.
                Heater(10, 2, 20, 10, 3, 0, 10, 6, 1, 11, 1, 50, 10, 1, 20);
                Assert.Equal(0, Heater(10, 1, 18));
                Assert.Equal(1, Heater(10, 1, 17));
                Assert.Equal(1, Heater(10, 1, 19));
                Assert.Equal(0, Heater(10, 1, 20));
                Assert.Equal(0, Heater(10, 1, 18));
                Assert.Equal(1, Heater(10, 1, 17));
            }
            finally { Drop(10, 11, 12); }
        }

        // Day setpoint 215 with step code 1 is 21.5, night 36 with step code 5 is 18; no tolerance.
        [Theory]
        [InlineData(1, 0, 0, 0, 50, 21, 1)] // day mode: under 21.5
        [InlineData(1, 0, 0, 0, 50, 22, 0)] // day mode: the setpoint is scaled, not 215
        [InlineData(0, 1, 0, 0, 50, 17, 1)] // night mode: under 18
        [InlineData(0, 1, 0, 0, 50, 19, 0)] // night mode: 36 × 0.5, not the day's 21.5
        [InlineData(0, 0, 1, 0, 50, 19, 1)] // auto outside the night interval: day
        [InlineData(0, 0, 1, 1, 50, 19, 0)] // auto inside the night interval: night
        [InlineData(0, 0, 0, 0, 50, 10, 0)] // no mode: off
        [InlineData(1, 0, 0, 0, 39, 10, 0)] // boiler under its minimum: off
        public void RegulatorModesStepCodesAndBoiler(byte day, byte night, byte auto, byte interval, byte boiler, byte current, byte heater)
        {
            Ui.Load(string.Format(Regulator, 0));
            try
            {
                Assert.Equal(heater, Heater(10, 2, 215, 10, 3, 1, 10, 4, 36, 10, 5, 5, 10, 6, day, 10, 7, night, 10, 8, auto,
                    11, 2, interval, 11, 1, boiler, 10, 1, current));
            }
            finally { Drop(10, 11, 12); }
        }

        [Fact]
        public void BerlexSettingsIsRegisteredAndLogsNoError()
        {
            string before = Ui.Errors();
            Ui.Load("<Window><WinID>1</WinID><WinName>B</WinName><BerlexSettings><BerlexNr>3</BerlexNr><Name>B</Name></BerlexSettings></Window>");
            Assert.IsType<CBerlex>(Ui.Get(() => Ui.WB.P.getWindow(1).getAllControls()[0]));
            Assert.Equal(before, Ui.Errors());
        }

        private const byte IN = 24, OUT = 23, OFF = 20;

        /// <summary>Puts a button code on (1, 1), as a click button does, and raises a bus event.</summary>
        private static void Button(byte code)
        {
            Ui.Run(() => { Ui.WB.SetDataToSend(1, 1, code); Ui.WB.COM.OnInDataChanged(new bool[25]); });
        }

        private static void Input(byte id, byte port, byte v)
        {
            Ui.Run(() => { Ui.WB.setInData(id, port, v); Ui.WB.COM.OnInDataChanged(new bool[25]); });
        }

        private static byte Out(byte id, byte port)
        {
            return Ui.Get(() => Ui.WB.getUtData(id, port));
        }

        /// <summary>
        /// Selects the implement on (21, 3), presses the button (held past LONG_CLICK or released at
        /// once), sees the sequence's status code on (5, 1) and its output (oid, oport) go on, gives
        /// it the top position when it waits for one, and sees it end: stopped, with every output
        /// off, or (endStep >= 0) resting at that step until the off button stops it.
        /// </summary>
        private static void Sequence(string element, byte redskap, byte button, bool hold, byte status, byte oid, byte oport, bool top, int endStep)
        {
            Ui.Load("<Window><WinID>1</WinID><WinName>V</WinName><" + element + "><VALDATORNr>1</VALDATORNr></" + element + "></Window>");
            try
            {
                // Delays in tenths that keep the outputs seen: (3, 4), (2, 3), (1, 6), (4, 8); the rest are 0.
                Ui.Run(() =>
                {
                    Ui.WB.setInData(3, 4, 5); Ui.WB.setInData(2, 3, 5); Ui.WB.setInData(1, 6, 5); Ui.WB.setInData(4, 8, 5);
                });
                Input(21, 3, redskap);
                Button(button);
                if (hold)
                    Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 1) == status, 4000));
                else
                    Ui.Sleep(100);
                Button(0);
                if (status == 0)
                {
                    Ui.Sleep(2500);
                    Assert.Equal(0, Out(5, 1));
                    Assert.Equal(0, Out(5, 4));
                    return;
                }
                Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 1) == status, 1000));
                Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(oid, oport) == 1, 2000));
                if (top)
                    Input(19, 5, 1);
                if (endStep == -2)
                {
                    // The off button mid-run.
                    Button(OFF);
                    Button(0);
                }
                if (endStep < 0)
                {
                    Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 1) == 0, 9000));
                    foreach (byte[] o in new[] { new byte[] { 5, 3 }, new byte[] { 5, 4 }, new byte[] { 5, 5 }, new byte[] { 5, 6 },
                        new byte[] { 5, 7 }, new byte[] { 5, 8 }, new byte[] { 6, 1 }, new byte[] { 6, 2 }, new byte[] { 6, 6 } })
                        Assert.Equal(0, Out(o[0], o[1]));
                }
                else
                {
                    Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 2) == endStep, 9000), "step " + Out(5, 2));
                    Ui.Sleep(300);
                    Assert.Equal(endStep, Out(5, 2));
                    Assert.Equal(status, Out(5, 1));
                    Button(OFF);
                    Button(0);
                    Assert.True(0 == Out(5, 1), "off");
                }
            }
            finally { Drop(1, 2, 3, 4, 5, 6, 19, 21); }
        }

        // Implements on (21, 3): 20 ramp, 60 svartjordsmyllare, 120 skivmyllare, 160 ramp XL, 180 BOMECH.
        [Theory]
        [InlineData(20, OUT, true, 1, 5, 4, true, 5)]     // ramp out: lift to the top, out, down, unload
        [InlineData(20, OUT, false, 0, 0, 0, false, 0)]   // ramp out needs the long press
        [InlineData(20, IN, false, 2, 5, 4, true, -1)]    // ramp in: lift to the top, pull in, stop
        [InlineData(60, OUT, false, 3, 5, 6, false, 2)]
        [InlineData(60, IN, true, 4, 5, 4, true, -1)]
        [InlineData(60, IN, false, 5, 5, 4, false, -1)]
        [InlineData(120, OUT, false, 6, 5, 3, false, 4)]
        [InlineData(120, IN, true, 7, 5, 4, true, -1)]    // through the slave cylinder step after the top
        [InlineData(120, IN, false, 8, 5, 4, false, -1)]
        [InlineData(160, OUT, true, 9, 6, 1, false, -1)]
        [InlineData(160, OUT, false, 0, 0, 0, false, 0)]
        [InlineData(160, IN, false, 10, 5, 4, true, -1)]
        [InlineData(180, OUT, false, 11, 5, 8, false, 2)]
        [InlineData(180, IN, true, 12, 5, 4, true, -1)]
        [InlineData(180, IN, false, 13, 5, 4, false, -1)]
        public void ValdatorAutoSequences(byte redskap, byte button, bool hold, byte status, byte oid, byte oport, bool top, int endStep)
        {
            Sequence("ValdatorAutoSettings", redskap, button, hold, status, oid, oport, top, endStep);
        }

        [Theory]
        [InlineData(20, OUT, true, 1, 5, 4, true, 1)]     // steps past zero delays at once, showing step 1
        [InlineData(20, OUT, false, 0, 0, 0, false, 0)]
        [InlineData(20, IN, false, 2, 5, 4, true, -1)]
        [InlineData(60, OUT, false, 3, 5, 6, false, 0)]
        [InlineData(60, IN, true, 4, 5, 4, true, -1)]
        [InlineData(60, IN, false, 5, 5, 4, false, -1)]
        [InlineData(120, OUT, false, 6, 6, 1, false, 2)]
        [InlineData(120, OUT, false, 6, 6, 1, false, -2)] // the off button clears spreading-open
        [InlineData(120, IN, true, 7, 5, 4, true, -1)]
        [InlineData(120, IN, false, 8, 5, 4, false, -1)]
        [InlineData(160, OUT, true, 9, 6, 1, false, -1)]
        [InlineData(160, OUT, false, 0, 0, 0, false, 0)]
        [InlineData(160, IN, false, 10, 5, 4, true, -1)]
        [InlineData(180, OUT, false, 11, 5, 8, false, 1)]
        [InlineData(180, IN, true, 12, 5, 4, false, -1)]
        [InlineData(180, IN, false, 13, 5, 4, false, -1)]
        public void Valdator2023AutoSequences(byte redskap, byte button, bool hold, byte status, byte oid, byte oport, bool top, int endStep)
        {
            Sequence("Valdator2023AutoSettings", redskap, button, hold, status, oid, oport, top, endStep);
        }

        // The top position already reached before an in-run: the run does not wait for a new edge.
        [Theory]
        [InlineData("ValdatorAutoSettings", 160, false, 10)]
        [InlineData("ValdatorAutoSettings", 180, true, 12)]
        [InlineData("Valdator2023AutoSettings", 60, true, 4)]
        [InlineData("Valdator2023AutoSettings", 120, true, 7)]
        [InlineData("Valdator2023AutoSettings", 160, false, 10)]
        public void InRunsEndWithTheTopAlreadyReached(string element, byte redskap, bool hold, byte status)
        {
            Ui.Load("<Window><WinID>1</WinID><WinName>V</WinName><" + element + "><VALDATORNr>1</VALDATORNr></" + element + "></Window>");
            try
            {
                Ui.Run(() => { Ui.WB.setInData(2, 1, 5); Ui.WB.setInData(4, 5, 5); Ui.WB.setInData(4, 6, 5); });
                Input(19, 5, 1);
                Ui.Sleep(2500);
                Input(21, 3, redskap);
                Button(IN);
                Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 1) == status, hold ? 4000 : 1000));
                Button(0);
                Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 1) == 0 && Ui.WB.getUtData(5, 4) == 0, 6000));
            }
            finally { Drop(1, 2, 3, 4, 5, 6, 19, 21); }
        }

        // A long in-press during a BOMECH out-run starts the in-run clean: the out-run's ramp-down
        // (10 s) stops.
        [Theory]
        [InlineData("ValdatorAutoSettings")]
        [InlineData("Valdator2023AutoSettings")]
        public void LongInPressDuringAnOutRunClearsTheOutRun(string element)
        {
            Ui.Load("<Window><WinID>1</WinID><WinName>V</WinName><" + element + "><VALDATORNr>1</VALDATORNr></" + element + "></Window>");
            try
            {
                Ui.Run(() => { Ui.WB.setInData(4, 8, 100); Ui.WB.setInData(3, 4, 5); });
                Input(21, 3, 180);
                Button(OUT);
                Button(0);
                Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 8) == 1, 1000));
                Button(IN);
                Assert.True(Ui.WaitFor(() => Ui.WB.getUtData(5, 1) == 12, 4000));
                Assert.Equal(0, Out(5, 8));
                Button(OFF);
                Button(0);
            }
            finally { Drop(1, 2, 3, 4, 5, 6, 19, 21); }
        }
    }
}
