/*
 * Event argument classes that carry status to the forms: a status text, an eStatusMsgs value, a
 * 16-bit status register value, or an eSetFormField choice with its flag. The MTOFnc and MTORW
 * classes come in matching pairs of the same shape. Each class sets its readonly fields once in
 * its constructor and never changes them.
 */
using System;
using DorroNix;

namespace PelroTo
{
    public class MTOFncStsEventArgs : EventArgs
    {
        public readonly string m_strSts;

        public MTOFncStsEventArgs(string strSts)
        {
            m_strSts = strSts;
        }
    }

    public class MTOFncExtTestStsEventArgs : EventArgs
    {
        public readonly eStatusMsgs m_eStsMsg;

        public MTOFncExtTestStsEventArgs(eStatusMsgs eStsMsg)
        {
            m_eStsMsg = eStsMsg;
        }
    }

    public class MTORWStsEventArgs : EventArgs
    {
        public readonly string m_strSts;

        public MTORWStsEventArgs(string strSts)
        {
            m_strSts = strSts;
        }
    }

    public class MTORWExtTestStsEventArgs : EventArgs
    {
        public readonly eStatusMsgs m_eStsMsg;

        public MTORWExtTestStsEventArgs(eStatusMsgs eStsMsg)
        {
            m_eStsMsg = eStsMsg;
        }
    }

    public class MTORWStsRegsEventArgs : EventArgs
    {
        /// <summary>
        /// Raw register value, passed on as read; the bits are not decoded here.
        /// </summary>
        public readonly ushort m_uStsReg;

        public MTORWStsRegsEventArgs(ushort uStsReg)
        {
            m_uStsReg = uStsReg;
        }
    }

    public class MTORWSetFrmFldEventArgs : EventArgs
    {
        public readonly eSetFormField m_eSetFrmFld;
        /// <summary>
        /// On or off setting for the field named by m_eSetFrmFld.
        /// </summary>
        public readonly bool m_bEnable;

        public MTORWSetFrmFldEventArgs(eSetFormField eSetFrmFld, bool bEnable)
        {
            m_eSetFrmFld = eSetFrmFld;
            m_bEnable = bEnable;
        }
    }
}
