/*
 * ETL task with one Execute step that returns an integer.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse
{
	internal interface IETLTask
	{
		int Execute();
	}
}
