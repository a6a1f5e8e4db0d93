using System;
namespace DorroNix
{
	#region Event Arguements
	public class DorroNixStsEventArgs : System.EventArgs		//for status update event
	{
		// Readonly fields
		// can only assign value when constructed
		public readonly string m_strLogMsg;

		public DorroNixStsEventArgs(string strLog) : base()
		{
			//assigning value to fields
			m_strLogMsg = strLog;
		}   
	}//end class DorroNixStsEventArgs

	public class DorroNixDoEventsEventArgs : System.EventArgs		//for allow doEvents in Lib functions
	{
		public DorroNixDoEventsEventArgs() : base()
		{
		}   
	}//end class DorroNixDoEventsEventArgs

	public class DorroNixConnEventArgs : System.EventArgs		//for connection progress event
	{
		public readonly string m_strIPAddr;
		public readonly int m_iProgressCnt;

		public DorroNixConnEventArgs(string strIPAddr, int iProgressCnt) : base()
		{
			//assigning value to fields
			m_strIPAddr = strIPAddr;
			m_iProgressCnt = iProgressCnt;
		}   
	}//end class DorroNixConnEventArgs
	#endregion
}
