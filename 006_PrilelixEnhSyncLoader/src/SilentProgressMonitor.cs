/*
 * Gives long operations a cancellation token and a progress sink that discards every report, so
 * they can run with no visible progress.
 */
using log4net;
using System;
using System.Threading;

namespace PrilelixEnhSyncLoader
{
	class SilentProgressMonitor : IDisposable
	{
		private ILog log;
		private CancellationTokenSource m_CancellationSource = new CancellationTokenSource();
		public IProgress<float> Marshaller { get; private set; }
		public CancellationToken CancelToken { get { return m_CancellationSource.Token; } }

		public SilentProgressMonitor(ILog log)
		{
			this.log = log;
			Marshaller = new Progress(log);
		}

		private class Progress : IProgress<float>
		{
			private ILog log;

			public Progress(ILog log)
			{
				this.log = log;
			}

			/// <summary>
			/// Intentionally empty: progress values are dropped.
			/// </summary>
			public void Report(float value)
			{
			}
		}

		#region IDisposable Support
		private bool disposedValue = false; // This code added to correctly implement the disposable pattern.

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// After this, reading CancelToken throws ObjectDisposedException, so callers
					// must finish with the token first.
					m_CancellationSource.Dispose();
				}

				disposedValue = true;
			}
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
