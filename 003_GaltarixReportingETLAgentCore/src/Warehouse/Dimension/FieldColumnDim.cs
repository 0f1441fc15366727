/*
 * Declares FieldColumnDim, taking all behaviour from FieldColumnDimBase unchanged.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class FieldColumnDim : Base.FieldColumnDimBase
    {
    }
}
