/*
 * Declares RejectNoteDim, taking all behaviour from RejectNoteDimBase unchanged.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class RejectNoteDim : Base.RejectNoteDimBase
    {
    }

   
}
