/*
 * Outcome a service task reports: Success starts at 1, so Stop is 2 and Retry is 3.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Tasks
{
	public enum TaskExitCode
	{
		Success = 1,
		Stop,
		Retry
	}
}
