using System;
using DorroNix;

namespace PelroTo
{
    /// <summary>
    /// Register ports that clsMTOReadWrite writes and reads through clsHWIO.iSend/iRead.
    /// </summary>
    public static class Registers
    {
        public const UInt16 SetIRef = clsHWIO.c_uAddr0x300;         // current reference DAC
        public const UInt16 WrZeroCalib = clsHWIO.c_uAddr0x302;     // ADC reset (with c_uiADCReset)
        public const UInt16 SetIRlys = clsHWIO.c_uAddr0x306;        // current relays
        public const UInt16 SetVRlys = clsHWIO.c_uAddr0x308;        // voltage relays
        public const UInt16 SetPower = clsHWIO.c_uAddr0x30C;        // power supply control
        public const UInt16 SetVicor = clsHWIO.c_uAddr0x30E;        // power supply voltage
        public const UInt16 CurrCtrl = clsHWIO.c_uAddr0x310;        // current control, voltage gain
        public const UInt16 SetSnsResist = clsHWIO.c_uAddr0x312;    // current sense control
        public const UInt16 RdStatus = clsHWIO.c_uAddr0x320;        // input status (INP)
    }

    /// <summary>
    /// Register ports of the firmware with a mux.
    /// </summary>
    public static class ftFWRegisters
    {
        public const UInt16 SetMux = clsHWIO.c_uAddr0x314;
    }

    /// <summary>
    /// ADC channels: 1 voltage (H), 2 positive supply voltage, 3 current, 4 voltage (X, drain).
    /// </summary>
    public enum ADCChannel : ushort
    {
        Unipolar = clsHWIO.c_uChannel1,
        Bipolar = clsHWIO.c_uChannel2,
        ISense = clsHWIO.c_uChannel3,
        Drain = clsHWIO.c_uChannel4,
        Invalid = clsHWIO.c_uInvChannel
    }

    /// <summary>
    /// Bits of the input status register (INP).
    /// </summary>
    public enum HardwareStsAndCtrl : ushort
    {
        UndervoltageBit = clsHWIO.c_uUnderBit,
        ESD_Bit = clsHWIO.c_uESDMask,
        DisSenseBit = clsHWIO.c_uDischargeSense,
        SenseResistorBit = clsHWIO.c_uISENSEBit
    }

    /// <summary>
    /// Bits of the power supply control register.
    /// </summary>
    public enum PwrSupplyControl : ushort
    {
        CPLOff = clsHWIO.c_uCPLOffBit,
        FaultLoopOff = clsHWIO.c_uLOOPOffBit,
        HVOnControlBit3 = clsHWIO.c_uVICORBit,
        SnubberOffState = clsHWIO.c_uSnubOffBit
    }

    /// <summary>
    /// Current ranges of the control register: 10 mA, 100 mA (310 mA on the 250),
    /// 1 A, 10 A (50 A on the 250).
    /// </summary>
    public enum ISenseGain : ushort
    {
        Gain10mA = clsHWIO.c_uCurrentControlLow,
        Gain310mA = clsHWIO.c_uCurrentControlMedL,
        Gain1A = clsHWIO.c_uCurrentControlMedH,
        Gain50 = clsHWIO.c_uCurrentControlHigh
    }

    /// <summary>
    /// Voltage mux input of the positive supply voltage.
    /// </summary>
    public enum ADCInputMuxSetup : ushort
    {
        CH8 = clsHWIO.c_uVMUXPosVolt
    }

    /// <summary>
    /// Fields of the mux register.
    /// </summary>
    public enum MTO25XVMuxControl : ushort
    {
        VoltageMuxBitMask = clsHWIO.c_uVMUXMask,
        InternalMuxSetupMask = clsHWIO.c_uVMUXIMMask
    }

    /// <summary>
    /// Low gain settings of the voltage/reference gain bits: 25 V reference, no gain.
    /// </summary>
    public enum VoltRefGain : ushort
    {
        AuxHV = clsHWIO.c_uRefGain,
        Gain40 = 0
    }

    /// <summary>
    /// ADC mode register: bits 0-2 hold the update rate.
    /// </summary>
    public enum ADCMODECONTROL : ushort
    {
        ModeBits0_2Mask = clsHWIO.c_uADCUpdateRate
    }

    /// <summary>
    /// Relay of the 250's test lamp.
    /// </summary>
    public enum VoxRly : uint
    {
        HighVoxRelayA = clsHWIO.c_uTestLampMask250
    }

    /// <summary>
    /// Simulator modes (clsSimulate.eSimulateNumbers) clsMTOReadWrite tests for: no simulation,
    /// and 7, which records data without reading the current.
    /// </summary>
    public enum eSimulate
    {
        NoSimulation = (int)clsSimulate.eSimulateNumbers.SIM_NUM_LIVE_DATA,
        ForceDataRec = (int)clsSimulate.eSimulateNumbers.SIM_DRAW_TAP_GRAPH + 1
    }
}
