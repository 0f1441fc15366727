/*
 * Concrete admin audit fact type; all of its column handling comes from its base class.
 */
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact
{
    internal class AdminAuditFact : AdminAuditFactBase
    {
    }
}
