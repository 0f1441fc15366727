/*
 * Declares FieldDim, taking all behaviour from FieldDimBase unchanged.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;



namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class FieldDim : Base.FieldDimBase
    {
    }
}
