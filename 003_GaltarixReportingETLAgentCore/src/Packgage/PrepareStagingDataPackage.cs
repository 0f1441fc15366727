/*
 * Runs one staging task per WSA receiver, skips receivers whose entry in the load array is zero,
 * and returns the total row count. After each task the receiver's entry is overwritten with the
 * rows that task handled. GetResult hands back the same array, so a receiver that yields zero rows
 * is skipped by later runs that reuse it. A service stop is rethrown; any other error is logged
 * and the run returns 0.
 */
using System;
using Galtarix.Reporting.Common.Logging;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Staging;
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;

namespace Galtarix.Reporting.ETLAgent.Core.Packgage
{
    class PrepareStagingDataPackage : IETLPackage
    {
         private IConfiguration _config;
        /// <summary>
        /// Indexed in the same order as the receivers from GetWSAReceiver, so it needs at least as
        /// many entries as there are receivers.
        /// </summary>
        private int[] _receiverLoad;
        private ILogger _logger = LogRegistry.LoggerInstance;

        public PrepareStagingDataPackage(IConfiguration config, int[] receiverLoad)
         {
             _config = config;
             _receiverLoad = receiverLoad;
         }

         public object GetResult()
         {
             return _receiverLoad;
         }


        public int Execute()
        {
            try
            {
                int rows = 0;
                DBProviderFactory factory = new DBProviderFactory(_config);
                // Taken once, so each finish message shows the time since Execute began. For
                // example, tasks of 4 and 3 seconds log 4 and then 7.
                long start = Environment.TickCount;
                IDataReceiver[] receiver = factory.GetWSAReceiver();
                _logger.LogInfo(this.GetType(), "Number of WSA services : {0} .", receiver.Length.ToString());
                // Counts only the receivers that run, so the logged task number can differ from i.
                int k = 0;
                for (int i = 0; i < receiver.Length; i++)
                {
                    if (_receiverLoad[i] != 0) //Default value 0 to prevent possible infinite PrepareStagingData loop
                    {
                        IDataReceiver currReceiver = receiver[i];
                        _logger.LogMemory(this.GetType(), "before preparing staging data task ...");
                        _logger.LogInfo(this.GetType(), "Starting prepare staging data task for WSA service ... {0}", (k++).ToString());
                        _logger.LogInfo(this.GetType(), "WSA batch size={0}", _config.GetWSABatchSize().ToString());
                        _logger.LogInfo(this.GetType(), "WSA ={0}", currReceiver.GetUrl());
                        PrepareStagingDataTask task = new PrepareStagingDataTask(factory.GetStagingDatabaseProvider(), currReceiver, _config);
                        int count = 0;
                        // Adds this receiver's rows to the total and keeps them in count for the
                        // load array.
                        rows += count = task.Execute();
                        task.Cleanup();
                        // A zero here excludes this receiver from later runs that are given the
                        // same array.
                        _receiverLoad[i] = count;
                        GC.Collect(3);
                        _logger.LogDebug(this.GetType(), "Running garbage collection ...");
                        _logger.LogMemory(this.GetType(), "Memory usage after garbage collection ...");
                        _logger.LogInfo(this.GetType(), "Finished prepare staging data task ... {0} seconds", ((Environment.TickCount - start) / 1000).ToString());
                    }
                }
                return rows;
            }
            catch (ServiceStoppingException)
            {
                _logger.LogInfo(this.GetType(), "Interrupting prepare staging data package ...");
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Could not execute the prepare staging data task, because an exception has occured", ex);
                // Rows already staged by earlier receivers in this run are not included in the
                // return value.
                return 0;
            }
            finally
            {
                GC.Collect(3);
            }
        }

        public string GetLastError()
        {
            // Always throws. This package reports errors only through the log and a zero return.
            throw new NotSupportedException();
        }
    }
}
