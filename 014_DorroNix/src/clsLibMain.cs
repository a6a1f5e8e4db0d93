/*
 * Holds library-wide static state: a number format, a socket timeout in milliseconds, one shared
 * simulator instance, a progress counter and a flag.
 */
using System.Windows.Forms;
using System.Net.Sockets;

namespace DorroNix
{
	public class clsLibMain
	{
		#region Variable Declarations
		public static System.Globalization.NumberFormatInfo s_nfiUS;
		public static int s_iSocketTimeout = 1000;	//millisecond
		public static clsSimulate s_clsSim = new clsSimulate();

		public static int s_iProgressCnt = 1;
		public static bool s_bStandaloneDryOut = false;
		#endregion
	}	//end clsLibMain
}	//end namespace DorroNix
