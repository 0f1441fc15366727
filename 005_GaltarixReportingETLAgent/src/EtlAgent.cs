using System;
using System.Collections.Generic;
using System.Threading;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.Licensing;
using Galtarix.Reporting.ETLAgent.Core.Tasks;
using Semaphore = Galtarix.Reporting.ETLAgent.Core.Threading.Semaphore;

namespace Galtarix.Reporting.ETLAgent
{
    /// <summary>
    /// The agent's service: runs the failover, MQ-to-staging and staging-to-warehouse tasks, each on
    /// its own thread, from Start until Stop.
    /// </summary>
    public class EtlAgent
    {
        /// <summary>
        /// Longest wait between two failover checks, and the warehouse task's tick; the warehouse
        /// task keeps its operating window and wait time between jobs itself.
        /// </summary>
        private const int TickSeconds = 5;

        /// <summary>
        /// How long Stop waits for a thread to end before it interrupts it.
        /// </summary>
        private const int StopWaitMilliseconds = 60000;

        private readonly IConfiguration _config;
        private readonly string _serviceName;
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private readonly List<IServiceTask> _tasks = new List<IServiceTask>();
        private readonly List<Thread> _threads = new List<Thread>();
        private ILogger _logger;

        /// <param name="config">the agent's settings</param>
        /// <param name="serviceName">names this agent in the failover record</param>
        public EtlAgent(IConfiguration config, string serviceName)
        {
            _config = config;
            _serviceName = serviceName;
        }

        public void Start()
        {
            LogRegistry.ConfigureLogger(_config.GetLogConfigPath(), _config.GetLogFilePath());
            _logger = LogRegistry.LoggerInstanceEx;
            _logger.LogInfo(GetType(), "ETL agent " + _serviceName + " started.", (int)LogErrorCode.InfoServiceStart);

            // The failover check runs every few seconds, well inside the failover timeout, so a
            // standby never takes over from this agent while it runs.
            Run(EtlTaskFactory.CreateFailoverTask(_config, _serviceName),
                Math.Max(1, Math.Min(TickSeconds, _config.GetFailoverTimeoutSeconds() / 3)), () => true);
            if (_config.GetMQ2StagingServiceEnabled())
            {
                Run(EtlTaskFactory.CreateMqStagingTask(_config), _config.GetMQ2StagingPollIntervalSec(), IsLicenseOk);
            }
            else
            {
                _logger.LogWarning(GetType(), "MQ to staging is disabled.", (int)LogErrorCode.WarningMq2StagingDisabled);
            }
            if (_config.GetETLServiceEnabled())
            {
                Run(EtlTaskFactory.CreateWarehouseTask(_config), TickSeconds, () => true);
            }
            else
            {
                _logger.LogWarning(GetType(), "Staging to warehouse ETL is disabled.", (int)LogErrorCode.WarningETLDisabled);
            }
        }

        /// <summary>
        /// Asks the tasks to stop, waits for their threads, then finalizes each task once, the
        /// failover task last so that a standby can take over at once.
        /// </summary>
        public void Stop()
        {
            Semaphore.GetInstance().SetManualServiceStopRequest();
            _stopEvent.Set();
            foreach (var thread in _threads)
            {
                if (!thread.Join(StopWaitMilliseconds))
                {
                    thread.Interrupt();
                    thread.Join(StopWaitMilliseconds);
                }
            }
            for (int i = _tasks.Count - 1; i >= 0; i--)
            {
                try
                {
                    _tasks[i].FinalizeTask();
                }
                catch (Exception e)
                {
                    _logger.LogError(GetType(), "Finalizing " + _tasks[i].GetType().Name + " failed.", e);
                }
            }
            _logger.LogInfo(GetType(), "ETL agent " + _serviceName + " stopped.", (int)LogErrorCode.InfoServiceStop);
        }

        private void Run(IServiceTask task, int intervalSeconds, Func<bool> mayRun)
        {
            _tasks.Add(task);
            var thread = new Thread(() => Loop(task, intervalSeconds, mayRun)) { IsBackground = true, Name = task.GetType().Name };
            _threads.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Runs the task, then waits for its next turn; Retry, too, means wait and try again. Ends
        /// when the task answers Stop or Stop is called.
        /// </summary>
        private void Loop(IServiceTask task, int intervalSeconds, Func<bool> mayRun)
        {
            try
            {
                do
                {
                    if (mayRun() && task.Execute() == TaskExitCode.Stop)
                    {
                        break;
                    }
                }
                while (!_stopEvent.WaitOne(TimeSpan.FromSeconds(intervalSeconds)));
            }
            catch (ThreadInterruptedException)
            {
                // Stop interrupts a thread that did not end in time.
            }
        }

        private bool IsLicenseOk()
        {
            if (LicensePool.IsLicenseOk())
            {
                return true;
            }
            _logger.LogError(GetType(), "No valid licence: MQ to staging run skipped.", (int)LogErrorCode.ErrorNoLicense);
            return false;
        }
    }
}
