// The inverter/charger's port, buttons, LEDs and current fields, and CVictron's frame
// parsers, each against a test-side peer on the other end of a socat pty pair.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Checks CVictron's serial exchange, and the controls that show and change it, against a far
    /// end the test holds itself, using socat to link two pseudo-terminals. Pair owns that link: it
    /// starts socat, opens the peer end at 2400 baud, writes checksummed frames to the program and
    /// collects what the program writes. Its Dispose stops each CVictron, closes the windows and
    /// removes the link. A test either loads a screen whose VictronComPort opens the port through
    /// the WhiteBoard, or starts a CVictron of its own on it. The program's answers arrive over
    /// time, so they are awaited with Ui.WaitFor.
    /// </summary>
    public class VictronTests
    {
        /// <summary>A socat pty pair in a temp folder: the program's end is Dir/COM7, the test's end Peer.</summary>
        private class Pair : IDisposable
        {
            /// <summary>
            /// A fresh folder for each Pair, so each one gets its own COM7 link.
            /// </summary>
            public string Dir = Path.Combine(Path.GetTempPath(), "vic" + Guid.NewGuid().ToString("N"));
            public string Port;
            public SerialPort Peer;
            public CVictron Victron;
            private Process socat;
            /// <summary>
            /// Bytes already drained from Peer; Got keeps them, so each call returns everything
            /// sent so far.
            /// </summary>
            private List<byte> got = new List<byte>();

            public Pair()
            {
                Directory.CreateDirectory(Dir);
                Port = Path.Combine(Dir, "COM7");
                // socat links two raw pty ends with echo off and creates Port and Port + peer as
                // symbolic links to them.
                socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + Port + "peer") { UseShellExecute = false });
                // Waits up to 100 × 20 ms, two seconds, for both links to appear before the peer
                // is opened.
                for (int i = 0; i < 100 && !(File.Exists(Port) && File.Exists(Port + "peer")); i++)
                    Thread.Sleep(20);
                Peer = new SerialPort(Port + "peer", 2400);
                Peer.Open();
            }

            /// <summary>Starts a CVictron of the test's own on the pair, not as WB.Victron.</summary>
            public CVictron Start()
            {
                Ui.Run(() => { Victron = new CVictron(Port); Victron.Start(); });
                return Victron;
            }

            /// <summary>Loads screen 1 with a VictronComPort of number 7, opened in Dir as the program's working folder.</summary>
            public Project Load(string controls)
            {
                // The working folder is set to Dir only for the load, where COM7 is the program's
                // end of the link, and is restored even if loading throws.
                string cwd = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(Dir);
                try { return Ui.Load("<Window><WinID>1</WinID><VictronComPort><ComPort>7</ComPort></VictronComPort>" + controls + "</Window>"); }
                finally { Directory.SetCurrentDirectory(cwd); }
            }

            /// <summary>Sends one frame: LEN, body and the checksum that makes it sum to 0.</summary>
            public void Send(params byte[] body)
            {
                byte[] f = new byte[body.Length + 2];
                f[0] = (byte)body.Length;
                body.CopyTo(f, 1);
                // The checksum is the negated byte sum. For the body FF 4C the frame starts with
                // 02, and 2 + 255 + 76 = 333, so the last byte is -333 & 255 = 179, or 0xB3, as in
                // the LED request 02-FF-4C-B3.
                f[f.Length - 1] = (byte)(-f.Sum(b => (int)b) & 255);
                Peer.Write(f, 0, f.Length);
            }

            /// <summary>All that the program sent so far, as hex "07-FF-53-…".</summary>
            public string Got()
            {
                // Reads only the bytes already waiting, so it does not block.
                int n = Peer.BytesToRead;
                for (int i = 0; i < n; i++)
                    got.Add((byte)Peer.ReadByte());
                return BitConverter.ToString(got.ToArray());
            }

            /// <summary>
            /// Drains first, so bytes that arrived before Clear do not show up in the next Got.
            /// </summary>
            public void Clear() { Got(); got.Clear(); }

            public void Dispose()
            {
                // The test's own CVictron and the WhiteBoard's are stopped on the UI thread before
                // the peer is closed and socat killed. WB.Victron is set to null so the next test
                // starts without one.
                Ui.Run(() =>
                {
                    if (Victron != null) Victron.Stop();
                    if (Ui.WB.Victron != null) Ui.WB.Victron.Stop();
                    Ui.WB.Victron = null;
                    if (Ui.WB.P != null) Ui.WB.P.CloseAllWindows();
                });
                Peer.Close();
                socat.Kill();
                socat.WaitForExit();
                Directory.Delete(Dir, true);
            }
        }

        /// <summary>
        /// Shared image names and 40 × 40 bounds; Lit samples the centre pixel of these images.
        /// </summary>
        private const string Imgs = "<Img>vic_off.png</Img><Img2>vic_on.png</Img2><X>10</X><Y>10</Y><Width>40</Width><Height>40</Height>";

        /// <summary>Dark and lit images beside the program, as the tests run it.</summary>
        static VictronTests()
        {
            // Draws the two images, lime for on and dim gray for off.
            foreach (string name in new[] { "vic_off", "vic_on" })
                using (Bitmap b = new Bitmap(40, 40))
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(name == "vic_on" ? Color.Lime : Color.DimGray);
                    b.Save(Path.Combine(Ui.Dir, name + ".png"), System.Drawing.Imaging.ImageFormat.Png);
                }
        }

        /// <summary>True when the control shows vic_on.png (green), false for vic_off.png.</summary>
        private static bool Lit(System.Windows.Forms.PictureBox p)
        {
            // Lime has a green of 255 and dim gray a green of 105 (0x69), so 0x80 separates them.
            return ((Bitmap)p.Image).GetPixel(20, 20).G > 0x80;
        }

        private static T Ctl<T>(int win = 1)
        {
            // OfType also matches subclasses; the first such control in window win is returned.
            return Ui.Get(() => Ui.WB.P.getWindow(win).getAllControls().OfType<T>().First());
        }

        private static string Leds(CVictron v)
        {
            // One digit per LED, its status cast to int, in E_LedType order 0 to 7.
            return string.Concat(Enumerable.Range(0, 8).Select(i => (int)v.getLed((E_LedType)i)));
        }

        [Fact]
        public void ComPortElementStartsThePollingAndParsesTheAnswers()
        {
            using (Pair p = new Pair())
            {
                p.Load("");
                CVictron v = Ui.WB.Victron;
                // The test expects the bare name COM7, not the full path in Dir.
                Assert.Equal("COM7", Ui.Get(() => v.getPortName(null)));
                // An LED request and the state frame: OFF, no limit, no maximum.
                Assert.True(Ui.WaitFor(() => p.Got().Contains("02-FF-4C-B3") && p.Got().Contains("07-FF-53-04-00-00-01-01-A1")));
                int changed = 0;
                // Counts the VictronDataChanged events raised by the LED frame that is sent next.
                Ui.Run(() => v.VictronDataChanged += () => changed++);
                p.Send(0xFF, (byte)'L', 0x01, 0x00, 0x00);
                Assert.True(Ui.WaitFor(() => v.getLed(E_LedType.LED_MAINS) == E_LED_status.LED_ON));
                Assert.True(changed > 0);
            }
        }

        [Fact]
        public void LedShowsImg2WhileItsLedIsLitAndBlinksWithIt()
        {
            using (Pair p = new Pair())
            {
                p.Load("<VictronLed><Nr>1</Nr><Type>LED_INVERTER</Type>" + Imgs + "</VictronLed>");
                CVictronLed led = Ctl<CVictronLed>();
                Assert.True(Ui.WaitFor(() => !Lit(led)));
                // The inverter bit on, then blinking in its dark and its lit phase; the mains bit is not this LED's.
                byte[][] frames = { new byte[] { 0x10, 0x00 }, new byte[] { 0x00, 0x10 }, new byte[] { 0x10, 0x10 }, new byte[] { 0x01, 0x00 } };
                bool[] lit = { true, false, true, false };
                for (int i = 0; i < frames.Length; i++)
                {
                    p.Send(0xFF, (byte)'L', frames[i][0], frames[i][1], 0x00);
                    // Ui.Sleep lets the UI thread run its timers before the check, so the state
                    // left by the previous frame has time to change; the frame index is put in the
                    // failure message.
                    Ui.Sleep(400);
                    Assert.True(Ui.WaitFor(() => Lit(led) == lit[i]), "frame " + i);
                }
            }
        }

        [Fact]
        public void ButtonAsksForItsStateAndOnlyThePresentStatesButtonShowsImg2()
        {
            using (Pair p = new Pair())
            {
                p.Load("<VictronButton><Nr>1</Nr><Type>On</Type>" + Imgs + "</VictronButton>" +
                       "<VictronButton><Nr>2</Nr><Type>Off</Type>" + Imgs + "</VictronButton>");
                // Ctl returns the first button, On, and Last gives the Off button.
                CVictronButtons on = Ctl<CVictronButtons>(), off = Ui.Get(() => Ui.WB.P.getWindow(1).getAllControls().OfType<CVictronButtons>().Last());
                // The starting state is OFF, so only the Off button shows its lit image.
                Assert.True(Ui.WaitFor(() => Lit(off) && !Lit(on)));
                Ui.Run(() => on.MouseDownFunction());
                Assert.Equal(E_VictronState.ON, Ui.Get(() => Ui.WB.Victron.getState()));
                Assert.True(Ui.Get(() => Lit(on) && !Lit(off)));
                // After the press, the test expects the state frame that the polling sends to
                // carry 03 in its fourth byte.
                Assert.True(Ui.WaitFor(() => p.Got().Contains("07-FF-53-03")));

                // Locked: the press shows the LockedForm and the state stays.
                Ui.Run(() => { Ui.WB.P.getWindow(1).Lock(); off.MouseDownFunction(); });
                Assert.Equal(E_VictronState.ON, Ui.Get(() => Ui.WB.Victron.getState()));
                Assert.True(Ui.Get(() => Ui.WB.lockedForm.Visible));
                // Closed and unlocked again so that later tests, which share the WhiteBoard, start
                // unlocked with no lockedForm showing.
                Ui.Run(() => { Ui.WB.lockedForm.Close(); Ui.WB.P.getWindow(1).UnLock(); });
            }
        }

        [Fact]
        public void CurrentFieldsStepTheLimitsThatTheInverterReceives()
        {
            using (Pair p = new Pair())
            {
                // Both fields map 0..32 bits onto 0..32 amps.
                const string range = "<BitMin>0</BitMin><BitMax>32</BitMax><ValueMin>0</ValueMin><ValueMax>32</ValueMax><X>10</X><Y>10</Y><Width>300</Width><Height>40</Height>";
                p.Load("<VictronValueText><Nr>1</Nr><Type>MaxCurrent</Type>" + range + "<BitStart>32</BitStart></VictronValueText>" +
                       "<VictronValueText><Nr>2</Nr><Type>ShoreCurrent</Type>" + range + "<BitStart>16</BitStart></VictronValueText>");
                // Shore 16 of maximum 32 is half: limit 0x80, maximum 0x20.
                Assert.True(Ui.WaitFor(() => p.Got().Contains("07-FF-53-04-80-20")));
                CVictronValueTextImg shore = Ui.Get(() => Ui.WB.P.getWindow(1).getAllControls().OfType<CVictronValueTextImg>().Last());
                // Looked up on CValueTextImg rather than on the field's own type, because
                // reflection does not return a base class's private methods from a derived type.
                MethodInfo inc = typeof(CValueTextImg).GetMethod("cInc_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                Ui.Run(() => inc.Invoke(shore, new object[] { null, EventArgs.Empty }));
                // One step from 16 raises the Victron's shore current to 17. The test then expects
                // the limit byte to go from 0x80 to 0x87 while the maximum stays 0x20.
                Assert.Equal(17, Ui.Get(() => Ui.WB.Victron.getShoreAmp()));
                Assert.True(Ui.WaitFor(() => p.Got().Contains("07-FF-53-04-87-20")));
            }
        }

        [Fact]
        public void ControlsBuiltBeforeTheVictronAttachWhenItExists()
        {
            using (Pair p = new Pair())
            {
                // Loaded without a VictronComPort, so WB.Victron is still null while the controls
                // are built and the first press is made.
                Ui.Load("<Window><WinID>1</WinID><VictronLed><Nr>1</Nr><Type>LED_MAINS</Type>" + Imgs + "</VictronLed>" +
                        "<VictronButton><Nr>1</Nr><Type>Charger only</Type>" + Imgs + "</VictronButton>" +
                        "<VictronValueText><Nr>1</Nr><Type>ShoreCurrent</Type><BitMin>0</BitMin><BitMax>32</BitMax><BitStart>12</BitStart></VictronValueText></Window>");
                CVictronButtons btn = Ctl<CVictronButtons>();
                CVictronLed led = Ctl<CVictronLed>();
                // A press made before any Victron exists must not throw.
                Ui.Run(() => btn.MouseDownFunction());
                // Started directly on the full Port path, not through the working folder.
                Ui.Run(() => { Ui.WB.Victron = new CVictron(p.Port); Ui.WB.Victron.Start(); });
                // The shore field's BitStart of 12 must reach the new Victron.
                Assert.True(Ui.WaitFor(() => Ui.WB.Victron.getShoreAmp() == 12));
                Ui.Run(() => btn.MouseDownFunction());
                Assert.True(Ui.Get(() => Ui.WB.Victron.getState() == E_VictronState.CHARGE_ONLY && Lit(btn)));
                p.Send(0xFF, (byte)'L', 0x01, 0x00, 0x00);
                Assert.True(Ui.WaitFor(() => Lit(led)));
            }
        }

        [Fact]
        public void StopSendsTheStopFrameAndEndsThePolling()
        {
            using (Pair p = new Pair())
            {
                CVictron v = p.Start();
                Assert.True(Ui.WaitFor(() => p.Got().Contains("02-FF-4C-B3")));
                // Ticks whose writes fail, the port closed under them, do not end the polling.
                System.IO.Ports.SerialPort port = (System.IO.Ports.SerialPort)typeof(CVictron).GetField("serialPort1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(v);
                Ui.Run(() => port.Close());
                Thread.Sleep(300);
                Ui.Run(() => port.Open());
                // Cleared so that the next LED request seen is one sent after the port was
                // reopened.
                p.Clear();
                Assert.True(Ui.WaitFor(() => p.Got().Contains("02-FF-4C-B3"), 1000));
                Ui.Run(() => v.Stop());
                // Set to null so that Pair.Dispose does not stop it a second time.
                p.Victron = null;
                // The last bytes written must be the stop frame, which sums to 0 mod 256: 7 + 255
                // + 83 + 4 + 1 + 22 + 140 = 512.
                Assert.EndsWith("07-FF-53-04-00-00-01-16-8C", p.Got());
                p.Clear();
                // Half a second with nothing sent shows that no timer is left polling.
                Thread.Sleep(500);
                Assert.Equal("", p.Got());
            }
        }

        /// <summary>
        /// Each valid frame sums to 0 mod 256; for example, 5 + 255 + 76 + 17 + 16 + 0 + 143 = 512.
        /// Each bad case adds one to the last byte, and must leave all LEDs off and all three DC
        /// values at 0.
        /// </summary>
        [Theory]
        [InlineData("05-FF-4C-11-10-00-8F", "10002000|0|0|0")]                          // LED v1: mains on, inverter blinking lit
        [InlineData("04-FF-4C-05-04-A8", "10200000|0|0|0")]                             // LED v2 alone
        [InlineData("0A-FF-4C-40-00-00-00-48-00-00-00-23", "00030020|0|0|0")]           // LED v3: blink bits in byte 7
        [InlineData("0F-20-00-00-00-00-00-20-05-D2-04-00-37-02-00-00-9D", "00000000|13.12|12.34|5.67")] // DC
        [InlineData("05-FF-4C-11-10-00-90", "00000000|0|0|0")]                          // LED v1, bad checksum
        [InlineData("0F-20-00-00-00-00-00-20-05-D2-04-00-37-02-00-00-9E", "00000000|0|0|0")] // DC, bad checksum
        public void ParsersTakeValidFramesOnly(string frame, string expected)
        {
            using (Pair p = new Pair())
            {
                CVictron v = p.Start();
                // Frames are written raw with their checksum included, so the bad cases can carry
                // a wrong last byte.
                byte[] f = frame.Split('-').Select(h => Convert.ToByte(h, 16)).ToArray();
                p.Peer.Write(f, 0, f.Length);
                Ui.Sleep(500);
                Func<string> seen = () => Leds(v) + "|" + v.getDcVolage() + "|" + v.getDcCurrentUsed() + "|" + v.getDcCurrentFromCharger();
                // The result of WaitFor is not checked; the Assert that follows reports the actual
                // string when it differs.
                Ui.WaitFor(() => seen() == expected, 2000);
                Assert.Equal(expected, Ui.Get(seen));
            }
        }

        [Fact]
        public void LedsGoOffTwoSecondsAfterTheLastLedFrame()
        {
            using (Pair p = new Pair())
            {
                CVictron v = p.Start();
                p.Send(0xFF, (byte)'L', 0x01, 0x00, 0x00);
                Assert.True(Ui.WaitFor(() => v.getLed(E_LedType.LED_MAINS) == E_LED_status.LED_ON));
                // Timed from the moment the LED is seen on; with no further LED frame sent, the
                // test expects it to go off 1 to 3 seconds later.
                Stopwatch sw = Stopwatch.StartNew();
                Assert.True(Ui.WaitFor(() => v.getLed(E_LedType.LED_MAINS) == E_LED_status.LED_OFF, 4000));
                Assert.InRange(sw.ElapsedMilliseconds, 1000, 3000);
            }
        }
    }
}
