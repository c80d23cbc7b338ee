/*
 * The enums and delegates that the screens, controls and the bus layer share. Where a value goes
 * on the wire or indexes a table, the numbers are fixed: E_LedType is the bit of CVictron's LED
 * frame, E_VictronState the switch code of its state frame. The first member of each enum is the
 * value that a missing or unknown element in a project file leaves.
 */
using System;

namespace JalnoNia
{
    public enum BtnType { B_CLICK, B_FEEDBACK, B_LINK, B_PDF, B_LED, B_SETTINGS, B_ANALYSE, B_EXIT, B_BACK }

    public enum GroupType
    {
        NO_GROUP = 0, Ingen = NO_GROUP,
        Grupp1, Grupp2, Grupp3, Grupp4, Grupp5, Grupp6, Grupp7, Grupp8, Grupp9, Grupp10,
        Grupp11, Grupp12, Grupp13, Grupp14, Grupp15, Grupp16, Grupp17, Grupp18, Grupp19, Grupp20
    }

    public enum ETriggVal { EQUALS, GREATER_THEN, LESS_THEN, NOT_EQUAL_TO }

    /// <summary>How a condition row joins the rows before it: E_OCH (and) or E_ELLER (or).</summary>
    public enum EVillkor { E_OCH, E_ELLER }

    /// <summary>Decimal step of a value field: 0.1, 0.2 or 0.5.</summary>
    public enum TDecimalSteg { TKommaEtt, TKommaTva, TKommaFem }

    public enum E_ComStatus { E_Offline, E_Connecting, E_Online, E_Disconnecting, E_Timeout }

    public enum DuplexMode { DUPLEX_FULL, DUPLEX_HALF }

    public enum TransferMode { TRANSFERMODE_BT, TRANSFERMODE_CABLE }

    public enum PRIORITY { CAN, BT }

    public enum IncreasDirection_t { DIR_UP, DIR_DOWN, DIR_LEFT, DIR_RIGHT }

    public enum E_INCDEC { INC, DEC }

    public enum ChamberType { TypeA, TypeB }

    public enum MakerType { Maker1, Maker2 }

    public enum E_Tidienhet { E_MINUTER, E_SEKUNDER }

    public enum E_LED_status { LED_OFF, LED_ON, LED_BLINK_FASE, LED_BLINK_OFF_FASE }

    /// <summary>The bit of each LED in the inverter's LED frame.</summary>
    public enum E_LedType { LED_MAINS, LED_ABSTORTION, LED_BULK, LED_FLOAT, LED_INVERTER, LED_OVERLOAD, LED_LOW_BAT, LED_TEMP }

    /// <summary>The inverter's switch codes, sent as they are in the state frame.</summary>
    public enum E_VictronState { CHARGE_ONLY = 1, INVERTER_ONLY = 2, ON = 3, OFF = 4 }

    public enum VitronSettingsType { MAX_CURRENT, SHORE_CURRENT }

    public enum Redskap_t { TANKVAGN, RAMP, SVARTJORDSMYLLARE, SKIVMYLLARE, RAMP_XL, BOMECH }

    public enum SequenceStatus_t { STOPPED, RUNNING_OUT, RUNNING_IN, RUNNING_IN_SHORT }

    public delegate void EventComStatusChanged(object sender, EventArgs e, E_ComStatus status);
    public delegate void EventConnecting(object sender, EventArgs e);
    public delegate void EventDisconnecting(object sender, EventArgs e);
    public delegate void EventInDataChanged(bool[] nyIndataID);
    public delegate void EventOffline(object sender, EventArgs e);
    public delegate void EventOnline(object sender, EventArgs e);
    public delegate void EventTimeOut(object sender, EventArgs e);
    public delegate void EventAskForValueTextSettingData(object o, object sender, EventArgs e);
    public delegate void EventValueTextSettingUpdated(object o, object sender, EventArgs e);
    public delegate void EventChargerConnected(object sender, EventArgs e);
    public delegate void EventChargerDisconnected(object sender, EventArgs e);
    public delegate void EventVictronDataChanged();
    public delegate void ChangedEventHandler(object sender, EventArgs e);
    public delegate void CIndexComboBoxChanged(object sender, EventArgs e);
    public delegate void CProductChamberChanged(object sender, EventArgs e);

    public class MyComboboxEventArgs : EventArgs
    {
        public int value;
    }

    /// <summary>One condition row of a LED or feedback button.</summary>
    public class TVillkor
    {
        public EVillkor Villkor;
        public byte ID;
        public byte Port;
        public ETriggVal Operand;
        public byte Value;
    }
}
