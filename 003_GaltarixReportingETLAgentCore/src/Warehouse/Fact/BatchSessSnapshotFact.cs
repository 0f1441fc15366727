/*
 * Concrete subclass of BatchSessSnapshotFactBase that adds no members, only a public constructor.
 */
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact
{
    class BatchSessSnapshotFact : BatchSessSnapshotFactBase
    {
        public BatchSessSnapshotFact()
            : base()
        {
        }
    }
}
