/************************************************************************
 *
 * FILE NAME:   MTOTypes.cs
 *
 * DESCRIPTION: This file contains definitions and enums shared between the
 * CCSUtilities (CapCharUtilities) and MTOConsole programs.  This will likely need
 * to eventually be moved into the MAConstants file in the Fireworks project, since
 * that project also shares these constants, albeit by defining separate enums
 * within not only that project but also in this project.
 *
 ***********************************************************************/



namespace DorroNix
{
  public enum RegisterSelect : int
  {
    STATUS = 0x00,
    MODE = 0x08,
    CONFIG = 0x10,
    DATA = 0x18,
    OFFSET = 0x30,
    FULLSCALE = 0x38,
  } // End enum

  public enum eEEPROMData
  {
    EEP_SN = 1,
    EEP_CAL_10MA,
    EEP_CAL_100MA,
    EEP_CAL_1A,
    EEP_CAL_10A,
    EEP_CAL_2_5V,
    EEP_CAL_25V,
    EEP_CAL_DATE,
    EEP_IP_ADDR,
    EEP_CAL_50A,
    EEP_CAL_2_5V_LOWSIDE,
    EEP_CAL_25V_LOWSIDE,
    EEP_CAL_25A,
  }

  public enum eError
  {
    ERR_NONE = 0,

    // ********* The range 100-199 comes from the PIN MTO program
    ERR_ETHERNET_NO_LINK = 101,       // network cable or adapter issues
    ERR_ETHERNET_ABORTED,             // Software issue
    ERR_ETHERNET_WRONG_SWITCH_POS,    // TCP/IP switch not in correct spot
    ERR_ETHERNET_RESP_INVALID,        // Software issue, the message was invalid
    ERR_ETHERNET_RESP_BAD_VALUE,      // Software issue, the value was bad
    ERR_ETHERNET_CMD_FAIL,            // Hardware issue, command did not work


    // ********* The range 200-299 comes from the PIN MTO program
    ERR_ADC_SYS_ZERO_CAL = 201,
    ERR_ADC_SYS_FS_CAL,
    ERR_ONBOARD_5V_OUT_OF_RANGE,
    ERR_ONBOARD_10V_OUT_OF_RANGE_HIGH,
    ERR_ONBOARD_28V_OUT_OF_RANGE_HIGH,
    ERR_VICOR_TEMP_OUT_OF_RANGE_LOW,
    ERR_DISCHARGE_TEMP_OUT_OF_RANGE_LOW,
    ERR_OUT_OF_RANGE_2_5V,
    ERR_GRND_BOUNCE_TOO_HIGH,
    ERR_OUT_OF_RANGE_25V,
    ERR_VICOR_FAILED_5V,
    ERR_VICOR_FAILED_20V,
    ERR_VICOR_FAILED_40V,
    ERR_ESD_DOWN_MOVE_ON,
    ERR_VICOR_FAIL_LOOP_TEST,
    ERR_TOO_MUCH_RIPPLE_ONBOARD_5V,
    ERR_TOO_MUCH_RIPPLE_ONBOARD_10V,
    ERR_TOO_MUCH_RIPPLE_ONBOARD_28V,
    ERR_TOO_MUCH_RIPPLE_2_5V = 221,
    ERR_TOO_MUCH_RIPPLE_25V,
    ERR_TOO_MUCH_RIPPLE_VICOR_5V,
    ERR_TOO_MUCH_RIPPLE_VICOR_20V,
    ERR_TOO_MUCH_RIPPLE_VICOR_40V,
    ERR_UNDER_FAIL,
    ERR_OVER_FAIL,
    ERR_EEPROM_BYTE_WRITE,
    ERR_EEPROM_BYTE_READ,
    ERR_EEPROM_UNINITIALIZED,
    ERR_TOO_MUCH_RIPPLE_DISCHARGE_TEMP,
    ERR_OUT_OF_RANGE_VNOISE_HIGH,
    ERR_TOO_MUCH_RIPPLE_VNOISE,
    ERR_VICOR_FAILED_5V_HIGH,
    ERR_VICOR_FAILED_5V_LOW,
    ERR_VICOR_FAILED_20V_HIGH,
    ERR_VICOR_FAILED_20V_LOW,
    ERR_VICOR_FAILED_40V_HIGH,
    ERR_VICOR_FAILED_40V_LOW,
    ERR_VICOR_FAIL_LOOP_TEST_LOW,
    ERR_ONBOARD_10V_OUT_OF_RANGE_LOW,
    ERR_ONBOARD_28V_OUT_OF_RANGE_LOW,
    ERR_DISCHARGE_TEMP_OUT_OF_RANGE_HIGH,
    ERR_VICOR_TEMP_OUT_OF_RANGE_HIGH,
    ERR_OUT_OF_RANGE_VNOISE_LOW,
    ERR_TOO_MUCH_RIPPLE_VICOR_TEMP,
    ERR_5V_TOO_LOW,
    ERR_5V_TOO_HIGH,
    ERR_5V_EXCESSIVE_RIPPLE,
    ERR_ONBOARD_12V_OUT_OF_RANGE_HIGH,
    ERR_ONBOARD_12V_OUT_OF_RANGE_LOW,
    ERR_TOO_MUCH_RIPPLE_ONBOARD_12V,



    // ********* The range 300-399 comes from the CapChar program
    ERR_ADC_COMM_FAIL = 302,
    ERR_ADC_SAMPLE_RATE_SET_FAIL,
    ERR_ADC_INT_ZEOR_CAL_FAIL,
    ERR_ADC_INT_FS_CAL_FAIL,
    ERR_ADC_SET_TO_NORM_MODE_FAIL,
    ERR_HW_ADC_CHAN_1,
    ERR_HW_ADC_CHAN_2,
    ERR_HW_ADC_CHAN_3,
    ERR_HW_TOO_MUCH_RIPPLE,
    ERR_ADC,
    ERR_HW_ADC,
    ERR_ADC_LOCK_UP,
    ERR_HW_ADC_CHAN_4,
    ERR_HW_TOO_MUCH_RIPPLE_CHAN_1,
    ERR_HW_TOO_MUCH_RIPPLE_CHAN_2,
    ERR_HW_TOO_MUCH_RIPPLE_CHAN_3,
    ERR_HW_TOO_MUCH_RIPPLE_CHAN_4,
    ERR_HW_DISCHARGE_TOO_LONG = 401,
    ERR_HW_DISCHARGE = 401,   // 3.1 software error name
    ERR_HW_VICOR_PROT_MED_LOW_TOO_LONG,
    ERR_HW_VICOR_PROT_MED_LOW_1_TOO_LONG,
    ERR_HW_FAST_VICOR_PROT_HIGH,
    ERR_HW_FAST_VICOR_PROT_HIGH_1_TOO_LONG,
    ERR_HW_IREG_DAC0,
    ERR_HW_IREG_10MA_HIGH,
    ERR_HW_IREG_100MA_HIGH,
    ERR_HW_IREG_1A_HIGH,
    ERR_HW_IREG_10A_HIGH,
    ERR_HW_I_NOT_HIGH_ENOUGH,
    ERR_HW_LAMP_ON_TOO_MUCH_RIPPLE,
    ERR_HW_LAMP_OFF_TOO_MUCH_RIPPLE,
    ERR_HW_TEST_LAMP_V_LOW,
    ERR_HW_TEST_LAMP_V_HIGH,
    ERR_HW_WARN_LAMP,
    ERR_HW_REM_LAMP,
    ERR_HW_RLY_K1_K2_HIGH,
    ERR_HW_RLY_K1_OFF,
    ERR_HW_RLY_K2_OFF,
    ERR_HW_RLY_K3_K4_HIGH,
    ERR_HW_K3_OFF,
    ERR_HW_K4_OFF,
    ERR_HW_H0_P,
    ERR_HW_H0_P_K5,
    ERR_HW_H0_P_K8,
    ERR_HW_H0_P_VRLY1,
    ERR_HW_HO_N_VRLY2_LOW,
    ERR_HW_HO_N_VRLY2_HIGH,
    ERR_HW_H1_P,
    ERR_HW_H1_P_K14,
    ERR_HW_H1_N,
    ERR_HW_H1_N_VRLY4,
    ERR_HW_H2_P,
    ERR_HW_H2_P_VRLY5,
    ERR_HW_H2_N,
    ERR_HW_H2_N_K6,
    ERR_HW_H2_N_VRLY6,
    ERR_HW_H3_P,
    ERR_HW_H3_P_K7,
    ERR_HW_H3_P_VRLY7,
    ERR_HW_H3_N,
    ERR_HW_H3_N_VRLY8,
    ERR_HW_X0_P,
    ERR_HW_X0_P_K12,
    ERR_HW_X0_P_VRLY15,
    ERR_HW_X0_N,
    ERR_HW_X0_N_VRLY16,
    ERR_HW_X1_P,
    ERR_HW_X1_P_K13,
    ERR_HW_X1_P_VRLY13,
    ERR_HW_X1_N,
    ERR_HW_X1_N_VRLY14,
    ERR_HW_X2_P,
    ERR_HW_X2_P_K9,
    ERR_HW_X2_P_K10,
    ERR_HW_X2_P_VRLY11,
    ERR_HW_X2_N,
    ERR_HW_X2_N_VRLY12,
    ERR_HW_X3_P,
    ERR_HW_X3_P_K11,
    ERR_HW_X3_P_VRLY9,
    ERR_HW_X3_N,
    ERR_HW_X3_N_VRLY10,
    ERR_HW_OVER_UNDER,
    ERR_HW_I_CAL,
    ERR_HW_VOLT_CAL,
    ERR_HW_RCVD_ABORT,
    ERR_HW_IREG_SYS_ZERO_CAL,
    ERR_NO_CURRENT_CNTRL,
    ERR_HW_I_SLOPE,
    ERR_HW_I_BRK_B4_MAKE,
    ERR_HW_H1_P_VRLY3,
    ERR_HW_X3_P_K9,
    ERR_ISENSE_FAIL,
    ERR_RESISTANCE_TOO_HI,
    ERR_HW_FAIL_I_AVG,
    ERR_HW_FAIL_I_STDDEV,
    ERR_VOLT_TOO_LOW,
    ERR_NO_CURRENT,
    ERR_NORM_PROT_OVER_RESET,
    ERR_FAST_PROT_OVER_RESET,
    ERR_HW_VICOR_PROT_MED_LOW_TOO_SHORT,
    ERR_HW_VICOR_PROT_MED_LOW_1_TOO_SHORT,
    ERR_HW_FAST_VICOR_PROT_HIGH_1_TOO_SHORT,
    ERR_HW_FAST_VICOR_PROT_HIGH_2_TOO_LONG,
    ERR_HW_FAST_VICOR_PROT_HIGH_2_TOO_SHORT,
    ERR_HW_IREG_10MA_LOW,
    ERR_HW_IREG_100MA_LOW,
    ERR_HW_IREG_1A_LOW,
    ERR_HW_IREG_10A_LOW,
    ERR_HW_RLY_K1_K2_LOW,
    ERR_HW_RLY_K3_K4_LOW,
    ERR_HW_RCVD_ABORT_ESD,
    ERR_HW_SHORT_I_BRK_B4_MAKE,
    ERR_VICOR_FAIL_I_RAMPUP,
    ERR_CURRENT_RISING_TOO_FAST,
    ERR_TIMEOUT,
    ERR_IAM,
    ERR_HW_RLY_Q100_Q103_LOW,
    ERR_HW_RLY_Q101_Q102_LOW,
    ERR_HW_RLY_Q100_Q103_HIGH,
    ERR_HW_RLY_Q101_Q102_HIGH,
    ERR_HW_RLY_Q100_Q103_OFF,
    ERR_HW_RLY_Q101_Q102_OFF,
    ERR_VOX_POS_VOLT_OUT_OF_RANGE_MOD_1_1,
    ERR_VOX_POS_VOLT_OUT_OF_RANGE_MOD_1_2,
    ERR_VOX_POS_VOLT_OUT_OF_RANGE_MOD_1_1_1_2,
    ERR_VOX_POS_VOLT_OUT_OF_RANGE_MOD_2_1_2_2,
    ERR_VOX_POS_VOLT_OUT_OF_RANGE_MOD_ALL,
    ERR_HW_IREG_50A_LOW,
    ERR_HW_IREG_50A_HIGH,
    ERR_HW_IREG_1A_TOO_MUCH_RIPPLE,
    ERR_HW_IREG_10A_TOO_MUCH_RIPPLE,
    ERR_HW_IREG_50A_TOO_MUCH_RIPPLE,
    ERR_HW_IREG_SYS_FS_CAL,
    ERR_HW_ABORT_INTERLOCK,
    ERR_INSTRUMENT_BUSY,
    ERR_MISSING_DATA_FOR_TEST,
    ERR_SERIAL_PORT,
    // test cable faults that the dry-out form clears with a new IAM before a test
    TST_CBL_FLY_CNXN,
    TST_CBL_VLTG_FBCK_WIRE,
    TST_CBL_SURGE_FBCK_WIRE,

    // ********* The range 600-699 comes from the Test Box program
    ERR_TEST_I_RELAY_CURRENT = 600,
    ERR_TEST_I_RELAY_POS_VOLT,

    // ********* The range 900-999 comes from both programs
    ERR_SCRIPT = 900,           // Combination error 
    ERR_INV_DATA,
    ERR_NO_CMD_READY_FILE,
    ERR_READ_CMD_READY_FILE,
    ERR_NO_CMD_FILE,
    ERR_READ_CMD_FILE,
    ERR_CMD_FILE_NO_XFRMR_STD,
    ERR_CMD_FILE_NO_ACTION,
    ERR_CMD_FILE_NO_I_CTRL,
    ERR_CMD_FILE_INV_I_CTRL,
    ERR_CMD_FILE_NO_VECTOR_GRP,
    ERR_REG_ROOTKEY_NOT_DEFINED,
    ERR_REG_TCP_KEY_NOT_FOUND,
    ERR_REG_TCPACKFREQ_SET_WRONG,
    ERR_REG_TCPACKFREQ_NOT_FOUND,
    ERR_REG_TCPIPADDR_NOT_FOUND,
    ERR_MTO_BREAKB4MAKE_TIME,
    ERR_MTO_BREAKB4MAKE_BIT,
    ERR_CONFIG_FILE,
    ERR_DATA_FILE,
    ERR_DATA_READY_FILE,
    ERR_DRM_BUFFER_FULL,
    ERR_UNKNOWN_MTO_MODEL,
    ERR_ENET_MSGS_TOO_SLOW,
  }

  public enum eMTOModel
  {
    MODEL_MTO_NONE = 1000,
    MODEL_MTO_210,      // name in MNP is not used besides diag_log.txt
    MODEL_MTO_300,
    MODEL_MTO_330,
    MODEL_MTO_250,
    MODEL_MWA,
    MODEL_MTO_UNKNOWN   // name in MNP is not used besides diag_log.txt
  }

  public enum eMTOType
  {
    MTO_NONE = 0,
    MTO_210P,         // Model 210 (formerly PIN I or M2, has a pulser)
    MTO_3XX ,         // Model 300, 320, and 330, which are the HPP I and MTO-2
    MTO_250           // Model 250 which is an enhanced version of the HPP I
  }

  // NOTE: IF YOU ADD AN ENUM HERE, UPDATE ALL MATCHING ENUMS & USAGE IN BOTH PROGRAMS

  public enum eMTOTypeFW
  {
    MTO_NONE = -1,
    MTO_3XX = 0,          // Names come from MNP project (Model 330 .elf)
    MTO_210P,             // Model 210 with pulser in closed chamber 
    MTO_210_PC,           // Model 210 with pulser in pulse chamber
    MTO_250,             // Model 250
    MTO_250_PC     // Model 250 with pulser in pulse chamber
  }

  // Also exit codes for shutdown of MTO com app when settingthe mwa types. Was in MTOCon code
  public enum eProgramExitCodes
  {
    ADAPTER_NOT_FOUND = -1,
    ADAPTER_CHANGED = 2,
    NONE = 0,
    MWA_MTO_RESTARTED = 1,
    ADAPTER_CANT_BE_CHANGED = -2
  };

  // ADC channels and current-control levels that the simulator compares with
  // m_uActiveAdcChannel and m_uCurrentCtrlLevel (clsHWIO c_uChannel1/4, c_uCurrentControlXXX).
  public enum eADCChannel
  {
    PHASE_IMP_HIMP = 1,   // Ch 1 - H winding
    PHASE_IMP_XIMP = 4,   // Ch 4 - X winding
    CURRENT_10_MA = 0x01,
    CURRENT_100_MA = 0x02,
    CURRENT_1_A = 0x04,
    CURRENT_10_A = 0x08
  }

  // Gain bits of control reg2 at 0x310 (clsHWIO c_uRefGain, c_uVoltGain, c_uVoltGainCh2).
  public enum eVoltGain
  {
    VOLTAGE_GAIN_LOW = 0x40,      // 25V reference
    VOLTAGE_GAIN_MEDIUM = 0x80,   // 2.5V, Ch1 gain
    VOLTAGE_GAIN_HIGH = 0x90      // 2.5V, Ch1 and Ch2 gain
  }

  // Current-control relay bits that the simulator strips from the relay word.
  public enum eControlRelay : uint
  {
    ICTRL_RLY_RNG_BIT = 0x20000000,
    ICTRL_RLY_L_BIT = 0x40000000,
    ICTRL_RLY_H_BIT = 0x80000000
  }


} // End Namespace
