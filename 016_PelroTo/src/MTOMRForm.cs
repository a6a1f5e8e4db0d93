/*
 * Declares immutable event-argument types, each deriving from EventArgs and carrying a small
 * payload for one kind of notification. Every payload is held in public readonly fields that only
 * the constructor assigns, so a receiver cannot alter what the sender passed.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using DorroNix;

namespace PelroTo
{
    public class MTOMRDbgEventArgs : EventArgs
    {
        public readonly string m_strSts;

        /// <summary>
        /// Stores the text exactly as given; null is not checked.
        /// </summary>
        public MTOMRDbgEventArgs(string strSts)
        {
            m_strSts  = strSts;
        }
    }

    /// <summary>
    /// Carries a text value and a numeric value together, tagged with an eMTODataType.
    /// </summary>
    public class MTODataEventArgs : EventArgs
    {
        public readonly string m_strData;
        public readonly double m_dData;
        public readonly eMTODataType m_eDataType;

        /// <summary>
        /// Parameters run type, text, number, which is not the order the fields are declared in.
        /// </summary>
        public  MTODataEventArgs(eMTODataType eDataType, string strData, double dData)
        {
            m_dData = dData;
            m_strData = strData;
            m_eDataType = eDataType;
        }
    }

    /// <summary>
    /// Pairs an eControlProp with a bool flag and an int, all stored unchanged.
    /// </summary>
    public class MTOMRPropEventArgs : EventArgs
    {
        public readonly eControlProp m_eProp;
        public readonly bool m_bSet;
        public readonly int m_iValue;

        public MTOMRPropEventArgs(eControlProp eProp, bool bSet, int iValue)
        {
            m_eProp = eProp;
            m_bSet = bSet;
            m_iValue = iValue;
        }
    }

    /// <summary>
    /// Holds an eActiveLabel with two separate flags, m_bActState and m_bReset.
    /// </summary>
    public class MTOMRActLblEventArgs : EventArgs
    {
        public readonly eActiveLabel m_eActLbl;
        public readonly bool m_bActState;
        public readonly bool m_bReset;

        public MTOMRActLblEventArgs(eActiveLabel eActLbl, bool bActState, bool bReset)
        {
            m_eActLbl = eActLbl;
            m_bActState = bActState;
            m_bReset = bReset;
        }
    }

    public class MTOMRStsEventArgs : EventArgs
    {
        public readonly eStatusMsgs m_eStsMsg;

        public MTOMRStsEventArgs(eStatusMsgs eStsMsg)
        {
            m_eStsMsg = eStsMsg;
        }
    }

    /// <summary>
    /// Carries one double value.
    /// </summary>
    public class MTOMRGraphEventArgs : EventArgs
    {
        public readonly double m_dData;

        public MTOMRGraphEventArgs(double dData)
        {
            m_dData = dData;
        }
    }

    public class MTOMRBB4MEventArgs : EventArgs
    {
        public readonly eBB4M_Type m_eType;
        public MTOMRBB4MEventArgs(eBB4M_Type eType)
        {
            m_eType = eType;
        }
    }

    /// <summary>
    /// Carries one bool, m_bPRessed.
    /// </summary>
    public class MTOMRRemPressEventArgs : EventArgs
    {
        public readonly bool m_bPRessed;

        public MTOMRRemPressEventArgs(bool bPRessed)
        {
            m_bPRessed = bPRessed;
        }
    }
}
