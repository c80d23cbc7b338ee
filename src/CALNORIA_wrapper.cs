/*
 * The CAN path to the machine's controller (PortName CAN1..CAN3).
 */
using System;

namespace JalnoNia
{
    public class CALNORIA_wrapper
    {
        private WhiteBoard WB;

        public CALNORIA_wrapper(WhiteBoard wb)
        {
            WB = wb;
        }

        public bool Start(uint port) { return false; }
        public void Stop(uint port) { }
    }
}
