/*
 * Keeps a borderless "Processing..." window up while a helper operation runs, and polls the
 * operation on a timer. Once the operation is complete, it asks for activation permission,
 * activates itself, tells the helper to close its window, and closes. Until then, activation is
 * forwarded to the helper.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using log4net;

namespace PrilelixSyncClientLib
{
	internal partial class ClientParentForm : Form
	{
		private IBaseIPC			m_OperationInterface;
		private Guid				m_OperationID;
		private Timer				m_Timer;

		private static ILog			log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


		public ClientParentForm(IBaseIPC operationInterface, Guid operationID)
		{
			InitializeComponent();

			m_OperationInterface = operationInterface;
			m_OperationID = operationID;
		}

		private void ClientParentForm_Load(object sender, EventArgs e)
		{
			m_Timer = new Timer();
			// A 250 ms interval gives four completion checks per second.
			m_Timer.Interval = 250;
			m_Timer.Tick += Timer_Tick;
			m_Timer.Start();
			log.Info("ClientParentForm_Load - timer started");
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			var	operationInterface = m_OperationInterface;
			if (operationInterface != null && operationInterface.IsComplete(m_OperationID))
			{
				log.Info("Timer_Tick - operation complete; closing form");

				// Cleared before the remote calls so that later ticks and the Activated and
				// WndProc handlers, which Activate() and Close() can trigger, find null and stop.
				m_OperationInterface = null;
				operationInterface.GetActivatePermission(m_OperationID, Extensions.ProcessID);
				Activate();
				operationInterface.CloseWindow(m_OperationID);
				Close();
			}
		}

		private void ClientParentForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			m_Timer.Stop();
			m_OperationInterface = null;
		}

		private void ClientParentForm_Activated(object sender, EventArgs e)
		{
			if (m_OperationInterface != null)
			{
				Trace.WriteLine("Activating server window due to client window activated");
				m_OperationInterface.DoActivate(m_OperationID);
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == /*WM_ACTIVATEAPP*/ 0x001C && m.WParam != IntPtr.Zero && m_OperationInterface != null)
			{
				Trace.WriteLine("Activating server window due to WM_ACTIVATEAPP");
				m_OperationInterface.DoActivate(m_OperationID);
			}
			base.WndProc(ref m);
		}
	}
}
