/*
 * Builds the three service tasks from shared configuration: the failover check, which also needs
 * the running instance's name, the MQ-to-staging task and the staging-to-warehouse task, each
 * returned as IServiceTask.
 */
using Galtarix.Reporting.ETLAgent.Core.Config;

namespace Galtarix.Reporting.ETLAgent.Core.Tasks
{
  /// <summary>
  /// Factory for ETL services like DB failover, MQ2Staging, Staging2Warehouse.
  /// </summary>
  public static class EtlTaskFactory
  {
    public static IServiceTask CreateFailoverTask(IConfiguration config, string serviceName)
    {
      return new FailoverTask(config, serviceName);
    }

    public static IServiceTask CreateMqStagingTask(IConfiguration config)
    {
      return new MqStagingTask(config);
    }

    public static IServiceTask CreateWarehouseTask(IConfiguration config)
    {
      return new WarehouseEtlTask(config);
    }
  }
}
