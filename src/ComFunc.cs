/*
 * The serial link to the machine's controller, run by Com on its ComThread. Every 100 ms it sends
 * the out table of the modules marked active and reads the controller's answers into the in table.
 * The CAN wrapper uses the same module mapping (Utdata, Indata, Huvud). Events are raised on the
 * UI thread through WB.GrundForm, and only while the run that queued them is still the current one.
 *
 * Frames, both ways, in CVictron's style: LEN CMD PKlo PKhi DATA.. CS
 *   LEN = number of bytes between LEN and CS (3 + DATA), CS makes the whole frame sum to 0 mod 256,
 *   PK = the sender's passkey (the panel's WB.OutPasskey, the controller's kept in WB.InPasskey).
 *   'U' panel -> controller, every cycle: a block ID port1..port8 per active module (none: a poll).
 *   'I' controller -> panel, the answer to 'U': charger (1 connected, 0 not), then blocks as above.
 *   'W' panel -> controller: setting number, value.  'R' panel -> controller: setting number.
 *   'S' controller -> panel, the answer to 'W' and 'R': setting number, the value the card holds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace JalnoNia
{
    public class ComFunc
    {
        private WhiteBoard WB;
        private Com COM;
        public string PortName;
        public int BaudRate;
        public TransferMode Transfer;
        public PRIORITY Priority;
        public DuplexMode Duplex;
        private ConcurrentQueue<CValueTextImgSettings> skrivna = new ConcurrentQueue<CValueTextImgSettings>();
        private ConcurrentQueue<CValueTextImgSettings> frågade = new ConcurrentQueue<CValueTextImgSettings>();

        /// <summary>A settings field whose value goes to the card in the next cycle; each one handed over is sent. Gives the last one not yet sent; null clears them.</summary>
        public CValueTextImgSettings SendValueTextSettingDataToCard
        {
            get { return Sist(skrivna); }
            set { Lägg(skrivna, value); }
        }

        /// <summary>A settings field that asks the card for its value in the next cycle, the same way.</summary>
        public CValueTextImgSettings TriggaUppdateringAvValueTextSettingData
        {
            get { return Sist(frågade); }
            set { Lägg(frågade, value); }
        }

        private static CValueTextImgSettings Sist(ConcurrentQueue<CValueTextImgSettings> kö)
        {
            CValueTextImgSettings sist = null;
            foreach (CValueTextImgSettings s in kö) sist = s;
            return sist;
        }

        private static void Lägg(ConcurrentQueue<CValueTextImgSettings> kö, CValueTextImgSettings s)
        {
            CValueTextImgSettings bort;
            if (s == null)
                while (kö.TryDequeue(out bort)) { }
            else if (!kö.Contains(s))
                kö.Enqueue(s);
        }

        /// <summary>The current run; StopCom clears it and so ends RunCom and silences its queued events.</summary>
        private volatile object körning;

        public ComFunc(WhiteBoard wb, Com com, string portName, TransferMode transfer, PRIORITY priority, int baudRate)
        {
            WB = wb;
            COM = com;
            PortName = portName;
            Transfer = transfer;
            Priority = priority;
            BaudRate = baudRate;
        }

        public void RunCom()
        {
            object run = new object();
            körning = run;
            Func<bool> giltig = () => körning == run;
            bool online = false;
            int laddare = -1;
            List<CValueTextImgSettings> väntande = new List<CValueTextImgSettings>();
            List<byte> buf = new List<byte>();
            byte[] tmp = new byte[512];
            SerialPort port = null;
            Raise(WB, giltig, () => COM.OnConnecting(EventArgs.Empty));
            try
            {
                while (giltig())
                {
                    try
                    {
                        if (port == null)
                        {
                            port = new SerialPort(PortName, BaudRate, Parity.None, 8, StopBits.One);
                            port.ReadTimeout = 50;
                            port.WriteTimeout = 500;
                            port.Open();
                            port.DiscardInBuffer();
                        }
                        List<byte> data = new List<byte>();
                        foreach (byte[] block in Utdata()) data.AddRange(block);
                        Skicka(port, 'U', data.ToArray());
                        // The card's answer to a write is not applied: the field may have stepped on since.
                        CValueTextImgSettings s;
                        while (skrivna.TryDequeue(out s))
                            Skicka(port, 'W', new byte[] { s.NedtrycktID, s.BitValue });
                        while (frågade.TryDequeue(out s))
                        {
                            väntande.Add(s);
                            Skicka(port, 'R', new byte[] { s.NedtrycktID });
                        }
                        int slut = Environment.TickCount + 100;
                        while (giltig() && Environment.TickCount - slut < 0)
                        {
                            try
                            {
                                int n = port.Read(tmp, 0, tmp.Length);
                                for (int i = 0; i < n; i++) buf.Add(tmp[i]);
                            }
                            catch (TimeoutException) { }
                            // Takes every whole frame off the buffer; a bad checksum drops one byte to find the next frame.
                            while (buf.Count >= 2 && buf.Count >= buf[0] + 2)
                            {
                                int len = buf[0], sum = 0;
                                for (int i = 0; i < len + 2; i++) sum += buf[i];
                                if (len < 3 || (sum & 255) != 0)
                                {
                                    buf.RemoveAt(0);
                                    continue;
                                }
                                byte[] f = buf.GetRange(0, len + 2).ToArray();
                                buf.RemoveRange(0, len + 2);
                                if (f[1] == 'I' && len >= 4)
                                {
                                    Huvud((ushort)(f[2] | f[3] << 8), f[4] != 0, ref laddare, ref online, giltig);
                                    for (int i = 5; i + 9 <= len + 1; i += 9) Indata(f, i);
                                }
                                if (f[1] == 'S' && len == 5)
                                    foreach (CValueTextImgSettings c in väntande.FindAll(p => p.NedtrycktID == f[4]))
                                    {
                                        väntande.Remove(c);
                                        byte v = f[5];
                                        Raise(WB, giltig, () => c.setCardValue(v));
                                    }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The port is missing or gone: close it and try again in a second; the watchdog reports the silence.
                        if (port != null) port.Close();
                        port = null;
                        for (int i = 0; i < 10 && giltig(); i++) Thread.Sleep(100);
                    }
                }
            }
            finally
            {
                if (port != null) port.Close();
            }
        }

        public void StopCom()
        {
            körning = null;
        }

        private void Skicka(SerialPort port, char cmd, byte[] data)
        {
            byte[] f = new byte[data.Length + 5];
            f[0] = (byte)(data.Length + 3);
            f[1] = (byte)cmd;
            f[2] = (byte)WB.OutPasskey;
            f[3] = (byte)(WB.OutPasskey >> 8);
            data.CopyTo(f, 4);
            int sum = 0;
            for (int i = 0; i < f.Length - 1; i++) sum += f[i];
            f[f.Length - 1] = (byte)((256 - sum % 256) % 256);
            port.Write(f, 0, f.Length);
        }

        /// <summary>The blocks (ID, port1..port8) of the active modules; none while the charger is away and StopSendWhenChargerDisconneced is set.</summary>
        internal List<byte[]> Utdata()
        {
            List<byte[]> blocks = new List<byte[]>();
            if (COM.StopSendWhenChargerDisconneced && !COM.isChargerConnected)
                return blocks;
            for (byte ID = 1; ID <= 25; ID++)
            {
                if (!WB.getAktivaUt(ID)) continue;
                byte[] b = new byte[9];
                b[0] = ID;
                for (byte p = 1; p <= 8; p++) b[p] = WB.getUtData(ID, p);
                blocks.Add(b);
            }
            return blocks;
        }

        /// <summary>Takes a block (ID, port1..port8) at off into the in table and flags the module when a port changed.</summary>
        internal void Indata(byte[] b, int off)
        {
            byte ID = b[off];
            if (ID < 1 || ID > 25) return;
            for (byte p = 1; p <= 8; p++)
            {
                if (WB.getInData(ID, p) == b[off + p]) continue;
                WB.setInData(ID, p, b[off + p]);
                COM.nyIndataID[ID - 1] = true;
                COM.NyIndataFinns = true;
            }
        }

        /// <summary>A valid frame from the controller: keeps its passkey, reports charger changes, feeds the watchdog and goes Online at the run's first.</summary>
        internal void Huvud(ushort pk, bool laddar, ref int laddare, ref bool online, Func<bool> giltig)
        {
            WB.InPasskey = pk;
            if (laddare != (laddar ? 1 : 0) && Raise(WB, giltig, laddar ? (MethodInvoker)(() => COM.OnChargerConnected(this, EventArgs.Empty)) : () => COM.OnChargerDisconnected(this, EventArgs.Empty)))
                laddare = laddar ? 1 : 0;
            COM.WatchDog.Indata_IS_ALIVE();
            if (!online)
                online = Raise(WB, giltig, () => COM.OnOnline(EventArgs.Empty));
        }

        /// <summary>Queues a on the UI thread, to run if giltig still holds there; false (not queued) while the main form has no handle.</summary>
        internal static bool Raise(WhiteBoard WB, Func<bool> giltig, MethodInvoker a)
        {
            try
            {
                Form f = WB.GrundForm;
                if (f == null || !f.IsHandleCreated) return false;
                f.BeginInvoke((MethodInvoker)delegate { if (giltig()) a(); });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
