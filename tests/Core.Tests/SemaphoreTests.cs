namespace Galtarix.Reporting.Tests.Core
{
    using System.Reflection;
    using System.Threading;

    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.Tasks;

    using Moq;

    using Xunit;

    using Semaphore = Galtarix.Reporting.ETLAgent.Core.Threading.Semaphore;

    /// <summary>
    /// The Semaphore is one instance per process, so every test that changes it stays in this class.
    /// </summary>
    public class SemaphoreTests
    {
        [Fact]
        public void WarehouseLoadWaitsForTheStagingRunAndStagingGivesWayToTheLoad()
        {
            var semaphore = Semaphore.GetInstance();
            Assert.True(semaphore.Mq2StagingGetLock());

            var warehouse = new Thread(semaphore.WhETLGetLock);
            warehouse.Start();
            Assert.False(warehouse.Join(1500));
            semaphore.UnlockMq2Staging();
            Assert.True(warehouse.Join(5000));

            Assert.True(semaphore.IsWhETLLocked());
            Assert.False(semaphore.Mq2StagingGetLock());
            semaphore.UnlockWhETL();
            Assert.True(semaphore.Mq2StagingGetLock());
            semaphore.UnlockMq2Staging();
        }

        [Fact]
        public void AStopRequestEndsBothDataTasks()
        {
            var config = new Mock<IConfiguration>().Object;
            Semaphore.GetInstance().SetManualServiceStopRequest();
            try
            {
                Assert.Equal(TaskExitCode.Stop, EtlTaskFactory.CreateMqStagingTask(config).Execute());
                Assert.Equal(TaskExitCode.Stop, EtlTaskFactory.CreateWarehouseTask(config).Execute());
            }
            finally
            {
                typeof(Semaphore).GetField("_isManualServiceStopRequested", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(Semaphore.GetInstance(), false);
            }
        }
    }
}
