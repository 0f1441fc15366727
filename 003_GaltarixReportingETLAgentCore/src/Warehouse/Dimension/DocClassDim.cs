/*
 * Declares DocClassDim, taking all behaviour from DocClassDimBase unchanged.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class DocClassDim : Base.DocClassDimBase
    {
    }
}
