namespace Galtarix.Reporting.ETLAgent.Core.Tasks
{
	/// <summary>
	/// Scheduled unit of service work; FinalizeTask is called before the next run or at service
	/// end.
	/// </summary>
	public interface IServiceTask
	{
		/// <summary>
		/// Executes this instance.
		/// </summary>
		/// <returns></returns>
		TaskExitCode Execute();

		/// <summary>
		/// Finalizes the task - cleans up/releases temporary data and performs finalization before service task is performed next time or service ends.
		/// </summary>
		void FinalizeTask();
	}
}
