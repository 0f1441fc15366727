namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of etl_job dimension from datawarehouse.
    /// </summary>
    internal class EtlJob : Base.EtlJobBase
    {
    }
}
