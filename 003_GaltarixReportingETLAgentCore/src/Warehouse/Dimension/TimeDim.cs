using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Time dimension; all of its behaviour comes from TimeDimBase.
    /// </summary>
    internal class TimeDim : TimeDimBase
    {
    }
}
