using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CRegulator
    {
        public byte InCURRENT_TEMPdataID, InCURRENT_TEMPdataPort, InDAY_TEMPdataID, InDAY_TEMPdataPort, InNIGHT_TEMPdataID, InNIGHT_TEMPdataPort;
        public byte InDAY_TEMP_STEPdataID, InDAY_TEMP_STEPdataPort, InNIGHT_TEMP_STEPdataID, InNIGHT_TEMP_STEPdataPort;
        public byte InDAY_MODEdataID, InDAY_MODEdataPort, InNIGHT_MODEdataID, InNIGHT_MODEdataPort, InAUTO_MODEdataID, InAUTO_MODEdataPort;
        public byte InNIGHT_INTERVALLdataID, InNIGHT_INTERVALLdataPort, InBOILERdataID, InBOILERdataPort, InBOILER_MIN_TEMP;
        public byte UtHEATERdataID, UtHEATERdataPort, Temp_Tollerans;
    }
}
