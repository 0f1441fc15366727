using System.Collections.Generic;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
	/// <summary>
	/// Batch message source: each received item has a correlation entry that is later passed to
	/// Confirm, Delay or Reject.
	/// </summary>
	public interface IDataReceiver
	{
		/// <summary>
		/// Receives the data in batch mode.
		/// </summary>
		/// <param name="outData">The out data.</param>
		/// <param name="correlData">The correl data.</param>
		void Receive(out List<object> outData, out List<string> correlData);
		
		/// <summary>
		/// Confirms receive of all objects in the passed correlData collection and removes them from data stream source
		/// </summary>
		/// <param name="correlData">Correl data.</param>
		void Confirm(List<string> correlData);

		/// <summary>
		/// Notifies the system that we can't process all elements in the list and sets them to be retried later.
		/// </summary>
		/// <param name="correlData">The correl data.</param>
		/// <returns></returns>
		void Delay(List<string> correlData);

		/// <summary>
		/// Notifies the system that we can't process all elements in the list and want them to be deleted.
		/// </summary>
		/// <param name="correlData">The correl data.</param>
		/// <returns></returns>
		void Reject(List<string> correlData);

		/// <summary>
		/// Setups the message (depending on the different MQ(WCF) service implementations) to be retried later
		/// </summary>
		/// <param name="correlData">The correl data.</param>
		void SetupConfirmRetry(List<string> correlData);

		/// <summary>
		/// Setups the message (depending on the different MQ(WCF) service implementations) to be retried later
		/// </summary>
		/// <param name="correlData">The correl data.</param>
		void SetupDelayRetry(List<string> correlData);

		/// <summary>
		/// Setups the message (depending on the different MQ(WCF) service implementations) to be retried later
		/// </summary>
		/// <param name="correlData">The correl data.</param>
		void SetupRejectRetry(List<string> correlData);

		/// <summary>
		/// Processes all retry entries.
		/// </summary>
		void ProcessRetryQueues();

		/// <summary>
		/// Gets the URL.
		/// </summary>
		/// <returns></returns>
		string GetUrl();
	}
}
