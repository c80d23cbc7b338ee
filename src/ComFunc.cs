/*
 * The serial link to the machine's controller, run by Com on its ComThread.
 */
using System;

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
        public CValueTextImgSettings SendValueTextSettingDataToCard;
        public CValueTextImgSettings TriggaUppdateringAvValueTextSettingData;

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
        }

        public void StopCom()
        {
        }
    }
}
