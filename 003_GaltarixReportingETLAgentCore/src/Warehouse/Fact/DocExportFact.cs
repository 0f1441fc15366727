/*
 * Concrete subclass of DocExportFactBase that adds no members, only a public constructor.
 */
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact
{
    class DocExportFact : DocExportFactBase
    {
        public DocExportFact()
            : base()
        {
        }
    }
}
