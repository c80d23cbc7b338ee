/*
 * Watches the link: the GUI and the input path stamp that they are alive.
 */
using System;

namespace JalnoNia
{
    public class CWatchDog
    {
        private WhiteBoard WB;

        public CWatchDog(WhiteBoard wb)
        {
            WB = wb;
        }

        public void GUI_IS_ALIVE() { }
        public void Indata_IS_ALIVE() { }
        public void startWatchDog() { }
        public void stopWatchDog() { }
    }
}
