using System;
using DorroNix;

namespace PelroTo
{
    /// <summary>
    /// Kind of value an MTO data event carries to the form.
    /// </summary>
    public enum eMTODataType
    {
        MRD_NONE,
        MRD_I,
        MRD_I_LABEL,
        MRD_VX,
        MRD_POLARITY_X,
        MRD_RX,
        MRD_RX_SETTLE,
        MRD_VX_WINDING_2,
        MRD_RX_WINDING_2,
        MRD_RX_SETTLE_WINDING_2,
        MRD_VH,
        MRD_POLARITY_H,
        MRD_RH,
        MRD_RH_SETTLE,
        MRD_VH_WINDING_2,
        MRD_RH_WINDING_2,
        MRD_RH_SETTLE_WINDING_2,
        MRD_BB4M_LONG_H,
        MRD_BB4M_LONG_X,
        MRD_BB4M_SHORT_H,
        MRD_BB4M_SHORT_X,
        MRD_BB4M_PASS_H,
        MRD_BB4M_PASS_X,
        MRD_GAINX,
        MRD_GAINH,
        MRD_EXT_RH_SETTLE,
        MRD_EXT_RH_SETTLED,
        MRD_EXT_RH_NOT_SETTLED,
        MRD_EXT_RH_SETTLE_WINDING_2,
        MRD_EXT_RH_SETTLED_WINDING_2,
        MRD_EXT_RH_NOT_SETTLED_WINDING_2,
        MRD_EXT_RX_SETTLE,
        MRD_EXT_RX_SETTLED,
        MRD_EXT_RX_NOT_SETTLED,
        MRD_EXT_RX_SETTLE_WINDING_2,
        MRD_EXT_RX_SETTLED_WINDING_2,
        MRD_EXT_RX_NOT_SETTLED_WINDING_2,
        MRD_DEMAG_TARGET_I_LABEL,
        MRD_DEMAG_TARGET_I,
        MRD_STATUS,
        MRD_STATUS_TEST,
        MRD_STATUS_BLINK,
        MRD_TEST_BUTTON,
        MRD_TARGET_CURRENT_H,
        MRD_TARGET_CURRENT_X,
        MRD_ERROR,
        MRD_VERSION,
        MRD_FORM_TITLE,
        MRD_TIME,
        MRD_TAP_NUMBER,
        MRD_TAP_DESCRIPTION,
        MRD_DBG_RESET_H,
        MRD_DBG_RESET_X
    }

    /// <summary>
    /// Control property that a form's SetProp sets from another thread.
    /// </summary>
    public enum eControlProp
    {
        FP_ENABLE,
        FP_ENABLE_ABORT,
        FP_ENABLE_TEST,
        FP_FOCUS,
        FP_TOP_MOST,
        FP_IMAGE,
        FP_BRING_TO_FRONT,
        FP_BACKCOLOR,
        FP_BACKCOLOR_SETTLED,
        FP_BACKCOLOR_BTN,
        FP_FORECOLOR,
        FP_FORM_ACTIVATE,
        FP_VISIBLE,
        FP_LEFT,
        FP_TOP,
        FP_REMOTE_LIGHT_TIMER
    }

    /// <summary>
    /// Status line messages of the test forms.
    /// </summary>
    public enum eStatusMsgs
    {
        SM_CLEAR,
        SM_CONNECTING,
        SM_WAITING_FOR_TEST,
        SM_TEST_BUTTON,
        SM_SETUP_H,
        SM_SETUP_X,
        SM_CHARGING,
        SM_TESTING,
        SM_WAIT_FOR_STABLE,
        SM_MONITOR_TAP_TRANS,
        SM_TURN_OFF_TEST_LAMP,
        SM_TURN_OFF_VICOR,
        SM_DISCHARGE,
        SM_DEMAG_COMPLETE,
        SM_AUTO_DATA_RECORD_DISABLED
    }

    /// <summary>
    /// State of a form's Test button sequence.
    /// </summary>
    public enum eTestState
    {
        TS_NONE,
        TS_START,
        TS_T0,
        TS_NEXT_TEST,
        TS_NEXT_TAP,
        TS_NEXT_TAP_TEST,
        TS_CHANGE_TAP,
        TS_STOP,
        TS_STOP1,
        TS_STOP3,
        TS_FINISH,
        TS_CLOSE,
        TS_LAST
    }

    /// <summary>
    /// Reading that clsMeasResistance takes next in its measurement cycle.
    /// </summary>
    public enum eMeterState
    {
        MS_NONE,
        MS_CURRENT,
        MS_POS_VOLT_X,
        MS_NEG_VOLT_X,
        MS_POS_VOLT_X_WINDING_2,
        MS_NEG_VOLT_X_WINDING_2,
        MS_POS_VOLT_H,
        MS_NEG_VOLT_H,
        MS_POS_VOLT_H_WINDING_2,
        MS_NEG_VOLT_H_WINDING_2,
        MS_POS_VOLT_H_X,
        MS_NEG_VOLT_H_X
    }

    /// <summary>
    /// Voltage label that the form highlights while that channel is read.
    /// </summary>
    public enum eActiveLabel
    {
        AL_NONE,
        AL_RESET,
        AL_VH,
        AL_VX,
        AL_VH_VX,
        AL_VH_WINDING_2,
        AL_VX_WINDING_2
    }

    /// <summary>
    /// Status of a stored measurement.
    /// </summary>
    public enum eMeasurementStatus
    {
        MS_NONE,
        MS_GOOD,
        MS_ABORTED
    }

    /// <summary>
    /// H (primary) or X (secondary) side resistance.
    /// </summary>
    public enum eResistanceType
    {
        RT_RH,
        RT_RX
    }

    /// <summary>
    /// Kind of break-before-make that was detected.
    /// </summary>
    public enum eBB4M_Type
    {
        HARD,
        SOFT
    }

    /// <summary>
    /// Change of the voltage/reference gain before the next reading.
    /// </summary>
    public enum eVoltRefGainChange
    {
        VRGC_NONE,
        VRGC_TO_HIGHER,
        VRGC_TO_LOWER
    }

    /// <summary>
    /// Form field that clsMTOReadWrite asks the form to set.
    /// </summary>
    public enum eSetFormField
    {
        TEST_BUTTON_ENABLE,
        TEST_BUTTON_FOCUS,
        TEST_BUTTON_ENABLE_FOCUS,
        HAVE_REMOTE,
        SIM_REMOTE_PRESSED
    }

    /// <summary>
    /// Kind of reading taken by the resistance meter.
    /// </summary>
    public enum eMeasType
    {
        MT_CURRENT,
        MT_POS_VOLT,
        MT_NEG_VOLT
    }

    /// <summary>
    /// Setting the user is changing on a form.
    /// </summary>
    public enum eSettingChange
    {
        None,
        Current,
        Stability,
        ResistanceStableTime,
        BreakMakeSensitivity,
        AutoDataRecord,
        AutoProgramClose,
        HeatRunMode,
        HeatRunInterval,
        HeatRunDuration,
        DryOutWinding,
        DryOutInterval,
        DryOutDuration,
        AmbTemperature,
        AmbResistance,
        Material,
        DegreesC,
        Ohms,
        OhmsSettings,
        MilliOhmsSettings,
        MicroOhmsSettings
    }

    /// <summary>
    /// Phase bits of a winding column.
    /// </summary>
    [Flags]
    public enum ePhase
    {
        A = 1,
        B = 2,
        C = 4
    }

    /// <summary>
    /// Row of the dry-out result table.
    /// </summary>
    public enum eTransfomerPart
    {
        TP_1,
        TP_2,
        TP_3,
        TP_4,
        TP_LAST
    }

    /// <summary>
    /// Kind of control a heat-run setting is shown on, as the value SetProp takes for it:
    /// a button, or a checkbox picture box that is enabled.
    /// </summary>
    public enum eControlType
    {
        CONTROL_BUTTON = 0,
        CONTROL_PICTUREBOX = 4
    }

    /// <summary>
    /// Phase bits of a heat run's winding columns.
    /// </summary>
    [Flags]
    public enum eTestPhase
    {
        PHASE_NONE = 0,
        PHASE_1 = 1,
        PHASE_2 = 2,
        PHASE_3 = 4
    }

    /// <summary>
    /// Buttons of the heat-run form in the order the arrow keys move through them.
    /// </summary>
    public enum HeatRunControlDefinitions
    {
        CTRL_REFERENCE_TIME,
        CTRL_TEST,
        CTRL_CANCEL,
        CTRL_RECORD_READING,
        CTRL_RECORD_READING_STOP,
        CTRL_DISABLE_BB4M,
        CTRL_LAST
    }

    /// <summary>
    /// Errors that end a resistance measurement, with the values of the eError codes they stand for.
    /// </summary>
    public enum MTOErr
    {
        RC_ESD = (int)eError.ERR_HW_RCVD_ABORT_ESD,
        RC_INTERLOCK = (int)eError.ERR_HW_ABORT_INTERLOCK,
        RC_RES_TOO_HIGH = (int)eError.ERR_RESISTANCE_TOO_HI,
        RC_BB4M_LONG = (int)eError.ERR_HW_I_BRK_B4_MAKE,
        RC_CANCEL_TEST = (int)eError.ERR_HW_RCVD_ABORT
    }

    /// <summary>
    /// Remote test lamp command, numbered as clsHWIO.eRemoteLampStates.
    /// </summary>
    public enum brTestLampCmd
    {
        OFF = (int)clsHWIO.eRemoteLampStates.OFF,
        ON_STEADY = (int)clsHWIO.eRemoteLampStates.ON_STEADY,
        AUDIO_STEADY = (int)clsHWIO.eRemoteLampStates.BLINK_CONSTANT
    }

    /// <summary>
    /// Error the firmware reports in its data lines, with the value of its eError code.
    /// </summary>
    public enum eMTODataSpyErr
    {
        MTO_LC_OVER_LEVEL = (int)eError.ERR_HW_I_NOT_HIGH_ENOUGH
    }
}
