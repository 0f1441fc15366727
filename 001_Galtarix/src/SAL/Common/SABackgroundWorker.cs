using System;
using System.Threading;

namespace Galtarix.SAL.Common
{
	/// <summary>
	/// Runs DoWork on its own background thread once per delay, from OnStart until Dispose. When
	/// DoWork returns true it runs again at once; exceptions go to HandleException.
	/// </summary>
	public abstract class SABackgroundWorker : IDisposable
	{
		private readonly TimeSpan m_delay;
		private readonly ThreadPriority m_priority;
		private readonly ManualResetEvent m_stop = new ManualResetEvent(false);
		private Thread m_thread;

		protected SABackgroundWorker(TimeSpan delay)
			: this(delay, ThreadPriority.Normal)
		{
		}

		protected SABackgroundWorker(TimeSpan delay, ThreadPriority priority)
		{
			m_delay = delay;
			m_priority = priority;
		}

		protected abstract void HandleException(Exception oException);

		protected abstract string GetBackgroundThreadName();

		protected virtual bool DoWork()
		{
			return false;
		}

		protected void OnStart()
		{
			lock (m_stop)
			{
				if (m_thread != null)
					return;
				m_thread = new Thread(Run) { IsBackground = true, Name = GetBackgroundThreadName(), Priority = m_priority };
				m_thread.Start();
			}
		}

		private void Run()
		{
			bool again = false;
			while (again ? !m_stop.WaitOne(0) : !m_stop.WaitOne(m_delay))
			{
				try
				{
					again = DoWork();
				}
				catch (Exception e)
				{
					again = false;
					HandleException(e);
				}
			}
		}

		/// <summary>Stops the thread; a run in progress completes first.</summary>
		public void Dispose()
		{
			m_stop.Set();
		}
	}
}
