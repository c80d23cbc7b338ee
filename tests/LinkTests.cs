// The link to the machine controller, through Com.Start/Stop as the program joins them,
// against the stand-in controller (stubs/bin/controller) behind a socat pty pair and on the CAN
// driver stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// xunit builds a new instance for each test. The constructor and Dispose therefore give every
    /// test its own directory, free UDP port, socat pty pair and controller process.
    /// </summary>
    public class LinkTests : IDisposable
    {
        private const string Screen = "<Window><WinID>1</WinID><WinName>Link</WinName></Window>";
        /// <summary>
        /// Found relative to the test assembly's file, climbing back to the stubs folder.
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(new Uri(typeof(LinkTests).Assembly.CodeBase).LocalPath, "../../../../../stubs/bin"));
        private readonly string dir = Path.Combine(Path.GetTempPath(), "link" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The port goes to the program through CALNORIA_BUS and to the controller as an argument.
        /// </summary>
        private readonly int udp;
        /// <summary>
        /// The port name in use before the test, put back in Dispose.
        /// </summary>
        private readonly string oldPort;
        private Process socat, controller;
        /// <summary>
        /// The controller's standard output lines. They arrive on a reader thread, so every access
        /// takes the lock.
        /// </summary>
        private readonly List<string> lines = new List<string>();

        public LinkTests()
        {
            Directory.CreateDirectory(dir);
            // Binding to port 0 lets the system pick a free port. The client is closed so the port
            // can be used by the link.
            UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            udp = ((IPEndPoint)u.Client.LocalEndPoint).Port;
            u.Close();
            Environment.SetEnvironmentVariable("CALNORIA_BUS", "localhost:" + udp);
            // socat joins two ptys: dir/COM is the program's serial port and dir/PEER is the
            // controller's.
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + dir + "/COM pty,raw,echo=0,link=" + dir + "/PEER") { UseShellExecute = false });
            // Waits up to 50 × 50 ms for the links to appear, since the controller opens PEER.
            for (int i = 0; i < 50 && !File.Exists(dir + "/PEER"); i++) Thread.Sleep(50);
            StartController();
            // The CAN card's driver sits beside the program, here xunit's shadow copy of it (once: it may be loaded).
            if (!File.Exists(Path.Combine(Ui.Dir, "libcalnoria.so")))
                File.Copy(Stubs + "/libcalnoria.so", Path.Combine(Ui.Dir, "libcalnoria.so"));
            Ui.Load(Screen);
            // Earlier tests' outputs (a valdator's modules 5 and 6) would overwrite the inputs typed here, as the controller echoes its outputs.
            Ui.Run(() => { for (byte m = 1; m <= 25; m++) Ui.WB.setAktivaUt(m, false); });
            oldPort = Ui.Get(() => Ui.WB.COM.PortName);
        }

        /// <summary>
        /// The link is stopped before the processes are killed. Port name and passkey are restored,
        /// because the test checks that the passkey is set from the controller.
        /// </summary>
        public void Dispose()
        {
            Ui.Run(() =>
            {
                WhiteBoard WB = Ui.WB;
                WB.COM.Stop();
                WB.COM.PortName = oldPort;
                WB.InPasskey = 0;
            });
            controller.Kill();
            socat.Kill();
            // socat must have exited before its directory with the pty links is deleted.
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        private void StartController()
        {
            // The last argument, 4660, is the value the link test later expects in WB.InPasskey.
            ProcessStartInfo si = new ProcessStartInfo(Stubs + "/controller", dir + "/PEER " + udp + " 4660")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            controller = Process.Start(si);
            // A null line marks the end of the stream and is not stored.
            controller.OutputDataReceived += (s, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
            controller.BeginOutputReadLine();
        }

        /// <summary>
        /// Polls every 20 ms for an exact line until ms have passed.
        /// </summary>
        private bool Printed(string line, int ms)
        {
            int end = Environment.TickCount + ms;
            do
            {
                lock (lines) if (lines.Contains(line)) return true;
                Thread.Sleep(20);
            } while (Environment.TickCount - end < 0);
            return false;
        }

        /// <summary>
        /// "COM" stands for socat's pty link; other names such as CAN1 are used as given. The link
        /// is stopped first because it may already be running, and Start must return true before
        /// the wait for Online.
        /// </summary>
        private void Connect(string port)
        {
            Ui.Run(() =>
            {
                WhiteBoard WB = Ui.WB;
                WB.COM.Stop();
                WB.COM.PortName = port == "COM" ? dir + "/COM" : port;
                Assert.True(WB.COM.Start());
            });
            Assert.True(Ui.WaitFor(() => Ui.WB.COM.ComStatus == E_ComStatus.E_Online));
        }

        [Theory]
        [InlineData("COM")]
        [InlineData("CAN1")]
        public void OutputsReachTheControllerAndInputsComeBack(string port)
        {
            Connect(port);
            // A handler that throws does not stop the deliveries to the others.
            EventInDataChanged bad = ids => { throw new InvalidOperationException("fails"); };
            Ui.Run(() => Ui.WB.COM.InDataChanged += bad);
            // The failing handler stays subscribed for half a second so deliveries happen while it
            // throws.
            Ui.Sleep(500);
            Ui.Run(() => Ui.WB.COM.InDataChanged -= bad);
            bool raised = false;
            // Raised only once the flags at 5 are set and 24 clear while input (6,2) holds 77.
            EventInDataChanged h = ids => { if (ids[5] && !ids[24] && Ui.WB.getInData(6, 2) == 77) raised = true; };
            Ui.Run(() =>
            {
                Ui.WB.COM.InDataChanged += h;
                Ui.WB.SetDataToSend(5, 1, 200);
            });
            // The controller prints "ut module port value" for each output it receives.
            Assert.True(Printed("ut 5 1 200", 3000));
            // A line "module port value" on the controller's input is sent back to the program as
            // an input.
            controller.StandardInput.WriteLine("6 2 77");
            controller.StandardInput.Flush();
            Assert.True(Ui.WaitFor(() => raised));
            Assert.Equal(4660, Ui.Get(() => Ui.WB.InPasskey));
            Ui.Run(() =>
            {
                Ui.WB.COM.InDataChanged -= h;
                Ui.WB.SetDataToSend(5, 1, 0);
                Ui.WB.setAktivaUt(5, false);
                Ui.WB.setInData(6, 2, 0);
            });
        }

        [Fact]
        public void SilenceShowsTheTimeOutFormAndARestartedControllerBringsTheLinkBack()
        {
            Connect("COM");
            // With the controller gone the link goes quiet, and the timeout form must appear
            // within 15 s.
            controller.Kill();
            controller.WaitForExit();
            Assert.True(Ui.WaitFor(() => Ui.WB.TimeoutForm.Visible, 15000));
            Assert.NotEqual(E_ComStatus.E_Online, Ui.Get(() => Ui.WB.COM.ComStatus));
            StartController();
            Assert.True(Ui.WaitFor(() => Ui.WB.COM.ComStatus == E_ComStatus.E_Online && !Ui.WB.TimeoutForm.Visible));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WithTheChargerAwayOutputsStopOnlyWhenTheSettingSaysSo(bool stopSend)
        {
            Connect("COM");
            Ui.Run(() => Ui.WB.COM.StopSendWhenChargerDisconneced = stopSend);
            controller.StandardInput.WriteLine("charger 0");
            controller.StandardInput.Flush();
            Assert.True(Ui.WaitFor(() => !Ui.WB.COM.isChargerConnected));
            Ui.Run(() => Ui.WB.SetDataToSend(5, 3, 9));
            // With stopSend, nothing arrives within 800 ms while the charger is away. Without it,
            // the output still goes through.
            Assert.Equal(!stopSend, Printed("ut 5 3 9", 800));
            controller.StandardInput.WriteLine("charger 1");
            controller.StandardInput.Flush();
            Assert.True(Ui.WaitFor(() => Ui.WB.COM.isChargerConnected));
            // Once the charger is back, the held value reaches the controller in both cases.
            Assert.True(Printed("ut 5 3 9", 3000));
            Ui.Run(() =>
            {
                Ui.WB.COM.StopSendWhenChargerDisconneced = false;
                Ui.WB.SetDataToSend(5, 3, 0);
                Ui.WB.setAktivaUt(5, false);
            });
        }

        [Fact]
        public void AnUpdatedSettingIsWrittenToTheCardAndReadBack()
        {
            Connect("COM");
            CValueTextImgSettings asker = null;
            Ui.Run(() =>
            {
                CValueTextImgSettings s = new CValueTextImgSettings();
                s.BitMax = 255;
                s.NedtrycktID = 7;
                s.BitValue = 42;
                Ui.WB.COM.OnValueTextSettingUpdated(s, EventArgs.Empty);
            });
            // An updated setting is sent as "inst id value".
            Assert.True(Printed("inst 7 42", 3000));
            Ui.Run(() =>
            {
                asker = new CValueTextImgSettings();
                asker.BitMax = 255;
                asker.NedtrycktID = 7;
                Ui.WB.COM.OnAskForValueTextSettingData(asker, EventArgs.Empty);
            });
            // The request fills BitValue on the asking object from the card, which holds 42 from
            // the write above.
            Assert.True(Ui.WaitFor(() => asker.BitValue == 42, 3000));
        }

        [Fact]
        public void StopEndsTheLink()
        {
            Connect("COM");
            Ui.Run(() =>
            {
                // Stop sets the status to Offline at once, and an output set afterwards never
                // reaches the controller.
                Ui.WB.COM.Stop();
                Ui.WB.SetDataToSend(5, 4, 1);
            });
            Assert.Equal(E_ComStatus.E_Offline, Ui.Get(() => Ui.WB.COM.ComStatus));
            Assert.False(Printed("ut 5 4 1", 800));
            Ui.Run(() =>
            {
                Ui.WB.SetDataToSend(5, 4, 0);
                Ui.WB.setAktivaUt(5, false);
            });
        }
    }
}
