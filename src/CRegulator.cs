/*
 * A thermostat with no screen of its own. On every bus input change it picks the setpoint: the
 * day one in day mode, or in auto mode outside the night interval; the night one in night mode,
 * or in auto mode inside the night interval; with no mode on, the heater stays off. A setpoint
 * is its raw byte scaled by its step code (1, 2 or 5 for 0.1, 0.2 or 0.5, anything else whole
 * units), as a value stepper sends them. The heater output UtHEATERdataID/Port goes on when the
 * current temperature falls below setpoint - Temp_Tollerans and off when it reaches the setpoint,
 * and stays off while a configured boiler input is below InBOILER_MIN_TEMP. An ID of 0 is an
 * input that is not configured, which reads as 0.
 */
using System;

namespace JalnoNia
{
    public class CRegulator
    {
        public byte InCURRENT_TEMPdataID, InCURRENT_TEMPdataPort, InDAY_TEMPdataID, InDAY_TEMPdataPort, InNIGHT_TEMPdataID, InNIGHT_TEMPdataPort;
        public byte InDAY_TEMP_STEPdataID, InDAY_TEMP_STEPdataPort, InNIGHT_TEMP_STEPdataID, InNIGHT_TEMP_STEPdataPort;
        public byte InDAY_MODEdataID, InDAY_MODEdataPort, InNIGHT_MODEdataID, InNIGHT_MODEdataPort, InAUTO_MODEdataID, InAUTO_MODEdataPort;
        public byte InNIGHT_INTERVALLdataID, InNIGHT_INTERVALLdataPort, InBOILERdataID, InBOILERdataPort, InBOILER_MIN_TEMP;
        public byte UtHEATERdataID, UtHEATERdataPort, Temp_Tollerans;
        private bool Värme;
        private WhiteBoard WB;

        public CRegulator()
        {
            WB = WhiteBoard.GetInstance();
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                bool auto = WB.getInData(InAUTO_MODEdataID, InAUTO_MODEdataPort) != 0;
                bool natt = WB.getInData(InNIGHT_INTERVALLdataID, InNIGHT_INTERVALLdataPort) != 0;
                double börvärde;
                if (WB.getInData(InDAY_MODEdataID, InDAY_MODEdataPort) != 0 || (auto && !natt))
                    börvärde = Temp(InDAY_TEMPdataID, InDAY_TEMPdataPort, InDAY_TEMP_STEPdataID, InDAY_TEMP_STEPdataPort);
                else if (WB.getInData(InNIGHT_MODEdataID, InNIGHT_MODEdataPort) != 0 || auto)
                    börvärde = Temp(InNIGHT_TEMPdataID, InNIGHT_TEMPdataPort, InNIGHT_TEMP_STEPdataID, InNIGHT_TEMP_STEPdataPort);
                else
                    börvärde = -1;

                double ärvärde = WB.getInData(InCURRENT_TEMPdataID, InCURRENT_TEMPdataPort);
                if (börvärde < 0 || (InBOILERdataID != 0 && WB.getInData(InBOILERdataID, InBOILERdataPort) < InBOILER_MIN_TEMP))
                    Värme = false;
                else if (ärvärde < börvärde - Temp_Tollerans)
                    Värme = true;
                else if (ärvärde >= börvärde)
                    Värme = false;
                WB.SetDataToSend(UtHEATERdataID, UtHEATERdataPort, (byte)(Värme ? 1 : 0));
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("CRegulator.WB_InChanged", e.Message);
            }
        }

        /// <summary>A setpoint's raw byte times the step its code gives.</summary>
        private double Temp(byte ID, byte Port, byte StepID, byte StepPort)
        {
            switch (WB.getInData(StepID, StepPort))
            {
                case 1: return WB.getInData(ID, Port) / 10.0;
                case 2: return WB.getInData(ID, Port) / 5.0;
                case 5: return WB.getInData(ID, Port) / 2.0;
                default: return WB.getInData(ID, Port);
            }
        }
    }
}
