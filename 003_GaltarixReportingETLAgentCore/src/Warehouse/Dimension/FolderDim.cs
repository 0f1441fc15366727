namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of folder_dim dimension from datawarehouse.
    /// </summary>
    internal class FolderDim : Base.FolderDimBase
    {
    }
}
