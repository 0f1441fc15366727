namespace Galtarix.Reporting.Tests.Core
{
    using System;

    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.Tasks;

    using Moq;

    using Xunit;

    public class WarehouseEtlTaskTests
    {
        private class Probe : WarehouseEtlTask
        {
            public Probe(IConfiguration config) : base(config)
            {
            }

            public bool InOperatingTime() => IsOperatingTime();

            public bool WaitTimeElapsed(out long secondsToGo) => IsWaitTimeElapsed(out secondsToGo);
        }

        private static Probe TaskWithWindow(TimeSpan startFromNow, TimeSpan endFromNow)
        {
            var config = new Mock<IConfiguration>();
            config.Setup(c => c.GetOperatingTimeStart()).Returns(DateTime.Now + startFromNow);
            config.Setup(c => c.GetOperatingTimeEnd()).Returns(DateTime.Now + endFromNow);
            config.Setup(c => c.GetWaitTimeBetweenJobsSec()).Returns(600);
            return new Probe(config.Object);
        }

        [Fact]
        public void OperatingWindowMayWrapMidnight()
        {
            Assert.True(TaskWithWindow(TimeSpan.FromHours(-1), TimeSpan.FromHours(1)).InOperatingTime());
            // start after end: the window runs from start over midnight to end
            Assert.True(TaskWithWindow(TimeSpan.FromHours(-1), TimeSpan.FromHours(-2)).InOperatingTime());
            Assert.False(TaskWithWindow(TimeSpan.FromHours(1), TimeSpan.FromHours(-1)).InOperatingTime());
        }

        [Fact]
        public void TheFirstJobDoesNotWait()
        {
            long secondsToGo;
            Assert.True(TaskWithWindow(TimeSpan.Zero, TimeSpan.Zero).WaitTimeElapsed(out secondsToGo));
            Assert.True(secondsToGo < 0);
        }
    }
}
