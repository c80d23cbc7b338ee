/*
 * The CAN path to the machine's controller (PortName CAN1..CAN3), through the CAN card's driver
 * (calnoria). Start opens the card's channel and runs the link on its own thread: every 100 ms one
 * frame 0x200+ID per active module (its eight ports), then a head frame 0x000 (the panel's passkey)
 * that asks the controller for its inputs; it answers with a head frame 0x080 (passkey, charger)
 * and one frame 0x100+ID per module, which go into the in table as on the serial link (ComFunc).
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace JalnoNia
{
    public class CALNORIA_wrapper
    {
        private WhiteBoard WB;
        private volatile object körning;
        private int handle;
        private Thread tråd;

        [DllImport("calnoria")] private static extern int CAN_Open(uint channel);
        [DllImport("calnoria")] private static extern int CAN_Write(int handle, uint id, byte dlc, byte[] data);
        [DllImport("calnoria")] private static extern int CAN_Read(int handle, out uint id, out byte dlc, byte[] data, int timeoutMs);
        [DllImport("calnoria")] private static extern void CAN_Close(int handle);

        public CALNORIA_wrapper(WhiteBoard wb)
        {
            WB = wb;
        }

        /// <summary>Opens channel port and starts the link; false when the card or its driver can't be opened.</summary>
        public bool Start(uint port)
        {
            if (körning != null) return true;
            try
            {
                handle = CAN_Open(port);
            }
            catch (Exception)
            {
                return false;
            }
            if (handle < 0) return false;
            object run = new object();
            körning = run;
            tråd = new Thread(() => Run(run, handle));
            tråd.IsBackground = true;
            tråd.Name = "CanThread";
            tråd.Start();
            return true;
        }

        public void Stop(uint port)
        {
            if (körning == null) return;
            körning = null;
            tråd.Join(500);
            CAN_Close(handle);
        }

        private void Run(object run, int h)
        {
            ComFunc cf = WB.COM.comFunc;
            Func<bool> giltig = () => körning == run;
            bool online = false;
            int laddare = -1;
            byte[] data = new byte[8];
            ComFunc.Raise(WB, giltig, () => WB.COM.OnConnecting(EventArgs.Empty));
            while (giltig())
            {
                foreach (byte[] b in cf.Utdata())
                {
                    Array.Copy(b, 1, data, 0, 8);
                    CAN_Write(h, 0x200u + b[0], 8, data);
                }
                CAN_Write(h, 0x000, 2, new byte[] { (byte)WB.OutPasskey, (byte)(WB.OutPasskey >> 8) });
                int slut = Environment.TickCount + 100;
                while (giltig() && Environment.TickCount - slut < 0)
                {
                    uint id;
                    byte dlc;
                    int r = CAN_Read(h, out id, out dlc, data, 50);
                    if (r < 0) Thread.Sleep(10);
                    if (r != 1) continue;
                    if (id == 0x080 && dlc == 3)
                        cf.Huvud((ushort)(data[0] | data[1] << 8), data[2] != 0, ref laddare, ref online, giltig);
                    if (id > 0x100 && id <= 0x100 + 25 && dlc == 8)
                    {
                        byte[] b = new byte[9];
                        b[0] = (byte)(id - 0x100);
                        data.CopyTo(b, 1);
                        cf.Indata(b, 0);
                    }
                }
            }
        }
    }
}
