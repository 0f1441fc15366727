namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of doc_dim dimension from datawarehouse.
    /// </summary>
    internal class DocDim : Base.DocDimBase
    {
    }
}
