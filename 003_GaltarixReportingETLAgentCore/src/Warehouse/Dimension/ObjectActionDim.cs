namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of object_action_dim dimension from datawarehouse.
    /// </summary>
    internal class ObjectActionDim : Base.ObjectActionDimBase
    {
    }
}
