/*
 * Declares MachineDim, taking all behaviour from MachineDimBase unchanged.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class MachineDim : Base.MachineDimBase
    {
    }   
}
