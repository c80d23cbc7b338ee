/*
 * Mirrors one front-panel LED of the inverter/charger: shows Img while CVictron reports the LED of
 * LedType dark and Img2 while it reports it lit, so a blinking LED blinks with CVictron's polling.
 * The attach to WB.Victron and the images are CVictronPicture's.
 */
using System;

namespace JalnoNia
{
    public class CVictronLed : CVictronPicture
    {
        public E_LedType LedType;

        /// <summary>LED_ON and the lit phase of a blinking LED show Img2; off and the dark phase show Img.</summary>
        protected override void Victron_DataChanged()
        {
            try
            {
                E_LED_status s = Victron == null ? E_LED_status.LED_OFF : Victron.getLed(LedType);
                Image = (s == E_LED_status.LED_ON || s == E_LED_status.LED_BLINK_FASE) ? Bild2 : Bild1;
            }
            catch (Exception Ex)
            {
                WB.NotifyAboutError("CVictronLed.Victron_DataChanged", Ex.Message);
            }
        }
    }
}
