/*
 * A CValueTextImg that sets one current limit of the inverter/charger (Type: the shore current or
 * the maximum current) instead of an output port. Every BitValue the base accepts within
 * BitMin..BitMax is handed to WB.Victron, which sends it in its next state frame. The control may
 * be built before WB.Victron exists: on every input update it checks WB.Victron and, when that is
 * new, hands it the value the control holds.
 */
using System;

namespace JalnoNia
{
    public class CVictronValueTextImg : CValueTextImg
    {
        public VitronSettingsType Type;
        private CVictron Victron;

        public CVictronValueTextImg() : base()
        {
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
            if (WB.Victron == Victron)
                return;
            Victron = WB.Victron;
            SendToVictron();
        }

        /// <summary>DataUpdated follows every BitValue set, also a dropped one, so the stored value is sent.</summary>
        public override void OnDataUpdated(EventArgs e)
        {
            base.OnDataUpdated(e);
            SendToVictron();
        }

        private void SendToVictron()
        {
            try
            {
                if (Victron == null)
                    return;
                if (Type == VitronSettingsType.SHORE_CURRENT)
                    Victron.setShoreAmp(BitValue);
                else
                    Victron.setMaxAmp(BitValue);
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.SendToVictron", Ex.Message);
            }
        }
    }
}
