/*
 * Pulls batches of messages from a WSA or Azure receiver and settles them by correlation id, as
 * confirm, delay or quarantine. A settle call that fails is logged and rethrown as
 * WSAConfirmException. The Setup*Retry methods then record the ids as rows in the
 * wsa_confirm_retry table of the staging database, keyed by id, action and this receiver's url;
 * ProcessRetryQueues itself also calls them. ProcessRetryQueues later re-sends each action's
 * queue, counts attempts in retry_number and purges rows that reach the configured maximum. The
 * retry timer is static, so all instances in the process share one interval.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galtarix.Reporting.Integration.DTO;
using Galtarix.Reporting.Integration;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Config;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    class DataReceiver : IDataReceiver
    {
        /// <summary>
        /// Set by one of the two constructors and used for every receive and settle call.
        /// </summary>
        private Receiver _receiver;
        /// <summary>
        /// Static, so all DataReceiver instances share the time of the last retry pass. It starts
        /// at MinValue, so the first ProcessRetryQueues call always runs a pass.
        /// </summary>
        private static DateTime _lastConfirmRetry = DateTime.MinValue;
        private ILogger _logger = LogRegistry.LoggerInstanceEx;
        /// <summary>
        /// Starts as a template with two placeholders. Each constructor replaces it with the
        /// formatted text, and later uses log that text as is.
        /// </summary>
        private readonly string MSG_ERROR_CONFIRM_MESSAGES = "Could not confirm messages. Setting up retry in {0} minutes. The max number of retries for each message is {1} ...";

        private IConfiguration _config;

        /// <summary>
        /// The value written to and matched against the url column of wsa_confirm_retry, which
        /// keeps the retry rows of different receivers apart.
        /// </summary>
        private string _wsaUrl;

        public DataReceiver(IConfiguration config, string wsaUrl)
        {
            _config = config;

            _wsaUrl = wsaUrl;

            // WSA
            _receiver = Receiver.CreateWsaReceiver(_wsaUrl, _config.GetConfigurationPath());
            // Fills in the retry interval and the maximum from config. For example, 5 and 3 give
            // "...retry in 5 minutes. The max number of retries for each message is 3 ...".
            MSG_ERROR_CONFIRM_MESSAGES = String.Format(MSG_ERROR_CONFIRM_MESSAGES, _config.GetConfirmRetryIntervalMinutes(), _config.GetMaxConfirmRetries());
        }

        // Azure
        public DataReceiver(IConfiguration config)
        {
            _config = config;

            // The tenant code takes the url's place as the retry-table key, so Azure retry rows
            // are scoped per tenant and GetUrl returns the tenant code.
            _wsaUrl = config.TenantCode;

            _receiver = Receiver.CreateAzureReceiver(_config.TenantCode);
            MSG_ERROR_CONFIRM_MESSAGES = String.Format(MSG_ERROR_CONFIRM_MESSAGES, _config.GetConfirmRetryIntervalMinutes(), _config.GetMaxConfirmRetries());


        }

        /// <summary>
        /// Both out lists are assigned on every path. The second list holds the correlation ids
        /// that are later passed to Confirm, Delay or Reject.
        /// </summary>
        public void Receive(out List<object> outData, out List<string> correlData)
        {
            try
            {
               // Requests at most the configured batch size.
               _receiver.ReceiveBulkData(_config.GetWSABatchSize(), out outData, out correlData);
            }
            catch (Exception ex)
            {
                // On any failure both lists are set empty and the error is only logged, so callers
                // see an empty batch rather than an exception.
                correlData = new List<string>();
                outData = new List<object>();
                // Reads the same registry logger as the field.
                ILogger _logger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
                _logger.LogError(this.GetType(), "Error receiving data from WSA", ex, 8);
            }
        }

        public void Confirm(List<string> correlData)
        {
            try
            {
                // A false return is turned into an exception, so it takes the same log-and-wrap
                // path as a thrown error.
                if (!_receiver.ConfirmMessages(correlData, ConfirmActions.Confirm))
                    throw new Exception("Could not confirm messages");
            }
            catch (Exception ex)
            {
                ILogger _logger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
                _logger.LogError(this.GetType(), MSG_ERROR_CONFIRM_MESSAGES, ex, 6);
                // Wraps the original error. ProcessRetryQueues relies on this throw to queue the
                // ids again.
                throw new WSAConfirmException(ex);
            }
        }


        public void Delay(List<string> correlData)
        {
            try
            {
                if (!_receiver.ConfirmMessages(correlData, ConfirmActions.Delay))
                    throw new Exception("Could not delay messages");
            }
            catch (Exception ex)
            {
                ILogger _logger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
                _logger.LogError(this.GetType(), MSG_ERROR_CONFIRM_MESSAGES, ex, 6);
                throw new WSAConfirmException(ex);
            }
        }

        public void Reject(List<string> correlData)
        {
            try
            {
                // Quarantine is the action used for rejection, and its int value is the
                // confirm_action key of the reject queue.
                if (!_receiver.ConfirmMessages(correlData, ConfirmActions.Quarantine))
                    throw new Exception("Could not reject messages");
            }
            catch (Exception ex)
            {
                ILogger _logger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
                _logger.LogError(this.GetType(), MSG_ERROR_CONFIRM_MESSAGES, ex, 6);
                throw new WSAConfirmException(ex);
            }
        }


        /// <summary>
        /// Builds its own provider from a new factory, so it does not depend on any connection the
        /// caller holds. The connection is closed in finally even when the insert fails.
        /// </summary>
        public void SetupConfirmRetry(List<string> correlData)
        {
            DBProviderFactory factory = new DBProviderFactory(_config);
            IDBMSProvider provider = factory.GetStagingDatabaseProvider();
            try
            {
                provider.GetConnection();

                CreateDBRetryList(correlData, provider, (int)ConfirmActions.Confirm);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed insert leaves the ids unqueued
                // without telling the caller.
                _logger.LogError(this.GetType(), "Could not create confirm retry list.", ex);
            }
            finally
            {
                provider.CloseConnection();
            }
        }

        public void SetupDelayRetry(List<string> correlData)
        {
            DBProviderFactory factory = new DBProviderFactory(_config);
            IDBMSProvider provider = factory.GetStagingDatabaseProvider();
            try
            {
                provider.GetConnection();

                CreateDBRetryList(correlData, provider, (int)ConfirmActions.Delay);
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Could not create delay retry list. ", ex);
            }
            finally
            {
                provider.CloseConnection();
            }
        }

        public void SetupRejectRetry(List<string> correlData)
        {
            DBProviderFactory factory = new DBProviderFactory(_config);
            IDBMSProvider provider = factory.GetStagingDatabaseProvider();
            try
            {
                provider.GetConnection();

                CreateDBRetryList(correlData, provider, (int)ConfirmActions.Quarantine);
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Could not create reject retry list. ", ex);
            }
            finally
            {
                provider.CloseConnection();
            }
        }

        /// <summary>
        /// Re-sends this url's confirm, delay and reject queues in that order on one staging
        /// connection, then purges exhausted rows.
        /// </summary>
        public void ProcessRetryQueues()
        {
            // Runs at most once per configured interval. For example, a last pass at 10:00 with a
            // 5-minute interval skips every call before 10:05.
            if (_lastConfirmRetry.AddMinutes(_config.GetConfirmRetryIntervalMinutes()) <= DateTime.Now)
            {
                _logger.LogInfo(this.GetType(), "Checking if there are messages for which the confirmation failed and should be retried ...");
                // Stamped before the work, so a pass that fails still waits a full interval before
                // the next try.
                _lastConfirmRetry = DateTime.Now;
                DBProviderFactory factory = new DBProviderFactory(_config);
                IDBMSProvider provider = factory.GetStagingDatabaseProvider();
                try
                {
                    provider.GetConnection();

                    // Confirm retry processing
                    List<string> confirmMsgs = GetRetryQueue((int)ConfirmActions.Confirm, provider);
                    try
                    {
                        if (confirmMsgs.Count > 0)
                        {
                            _logger.LogInfo(this.GetType(), "{0} messages found in confirm retry queue ...", confirmMsgs.Count.ToString());
                            // The attempt is counted before sending, and if Confirm throws the
                            // rows keep the raised count. With a maximum of 3, a row read at 0, 1
                            // and 2 is sent three times. After the third failure it sits at 3, is
                            // no longer selected, and DeleteMessagesWithMaxRetries removes it.
                            IncrementRetryQueue((int)ConfirmActions.Confirm, provider);
                            Confirm(confirmMsgs);
                            // Reached only when Confirm returned normally. It removes the rows
                            // just sent, whose counts are now at most the maximum.
                            DeleteRetryQueue((int)ConfirmActions.Confirm, provider);
                        }
                        else
                        {
                            _logger.LogInfo(this.GetType(), "No messages found in confirm retry queue.");

                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(this.GetType(), "Confirm retry failed. Setting up retry ....", ex);
                        // Ids still queued are skipped by CreateDBRetryList, so an id that hit the
                        // limit on this pass is not queued again and is dropped below.
                        SetupConfirmRetry(confirmMsgs);
                    }

                    // Delay retry processing
                    List<string> delayMsgs = GetRetryQueue((int)ConfirmActions.Delay, provider);
                    // Each action has its own try, so a failed confirm pass does not stop the
                    // delay and reject passes.
                    try
                    {
                        if (delayMsgs.Count > 0)
                        {
                            _logger.LogInfo(this.GetType(), "{0} messages found in delay retry queue ...", delayMsgs.Count.ToString());
                            IncrementRetryQueue((int)ConfirmActions.Delay, provider);
                            Delay(delayMsgs);
                            DeleteRetryQueue((int)ConfirmActions.Delay, provider);
                        }
                        else
                        {
                            _logger.LogInfo(this.GetType(), "No messages found in delay retry queue.");

                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(this.GetType(), "Delay retry failed. Setting up retry ....", ex);
                        SetupDelayRetry(delayMsgs);
                    }

                    // Rejection retry processing
                    List<string> rejectMsgs = GetRetryQueue((int)ConfirmActions.Quarantine, provider);
                    try
                    {
                        if (rejectMsgs.Count > 0)
                        {
                            _logger.LogInfo(this.GetType(), "{0} messages found in reject retry queue ...", rejectMsgs.Count.ToString());
                            IncrementRetryQueue((int)ConfirmActions.Quarantine, provider);
                            Reject(rejectMsgs);
                            DeleteRetryQueue((int)ConfirmActions.Quarantine, provider);
                        }
                        else
                        {
                            _logger.LogInfo(this.GetType(), "No messages found in reject retry queue.");
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(this.GetType(), "Reject retry failed. Setting up retry ....", ex);
                        SetupRejectRetry(rejectMsgs);
                    }

                    // delete messages that have reach max retries
                    try
                    {
                        // Purges rows across all urls and actions, not only this receiver's.
                        DeleteMessagesWithMaxRetries(provider);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(this.GetType(), "Could not delete messages with max number of retries from retry queue ....", ex);
                    }

                }
                catch (Exception ex)
                {
                    // Reached when opening the connection or a GetRetryQueue call fails; the
                    // remaining queues are skipped for this pass.
                    _logger.LogError(this.GetType(), "Could not process retry queues ... ", ex);
                }
                finally
                {
                    provider.CloseConnection();
                }
            }
        }

        private void DeleteMessagesWithMaxRetries(IDBMSProvider provider)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("delete from wsa_confirm_retry where retry_number >= {0}");
            // Matches rows at or above the maximum, for example retry_number 3 when the maximum is
            // 3.
            int rows = provider.ExecuteNonQuery(String.Format(sql.ToString(), _config.GetMaxConfirmRetries()));
            if (rows > 0)
            {
                ILogger _logger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
                _logger.LogWarning(this.GetType(), "Deleted {0} messages from confirm retry queue that have reached the max number of retries ...", rows.ToString(), 1102);
            }
        }

        private void DeleteRetryQueue(int action, IDBMSProvider provider)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("delete from wsa_confirm_retry where retry_number <= {0} and confirm_action = {1} and url='{2}'");
            // The <= bound matches every row just incremented, including ids that reached the
            // maximum on this pass.
            provider.ExecuteNonQuery(String.Format(sql.ToString(), _config.GetMaxConfirmRetries(), action, _wsaUrl));
        }

        private void IncrementRetryQueue(int action, IDBMSProvider provider)
        {
            StringBuilder sql = new StringBuilder();
            // The < bound leaves rows already at the maximum untouched, so counts never go past
            // it.
            sql.Append("update wsa_confirm_retry set retry_number = retry_number + 1 where retry_number < {0} and confirm_action = {1} and url='{2}' ");
            provider.ExecuteNonQuery(String.Format(sql.ToString(), _config.GetMaxConfirmRetries(), action, _wsaUrl));
        }

        private List<string> GetRetryQueue(int action, IDBMSProvider provider)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select correl_id from wsa_confirm_retry where confirm_action = {0} and retry_number < {1} and url='{2}'");
            // Reads only ids below the maximum, the same bound IncrementRetryQueue uses, so the
            // ids read are the ones whose count is then raised.
            System.Data.IDataReader reader = provider.Select(String.Format(sql.ToString(), action, _config.GetMaxConfirmRetries(), _wsaUrl));
            List<string> retryQueue = new List<string>();
            while (reader.Read())
            {
                string corrid = reader["correl_id"].ToString();
                // An id stored in several rows is returned once.
                if (!retryQueue.Contains(corrid))
                    retryQueue.Add(corrid);
            }
            reader.Close();
            return retryQueue;
        }

        /// <summary>
        /// Adds a row with retry_number 0 for each id that has no row. The check ignores action and
        /// url, so an id already queued under another action is not added again.
        /// </summary>
        private void CreateDBRetryList(List<string> correlData, IDBMSProvider provider, int action)
        {
            foreach (string corrid in correlData)
            {
                var idParam = provider.CreateParameter("correl_id", corrid);
                // A null or empty result means there is no row. The id is passed as a parameter.
                string id = provider.ExecuteScalarString(String.Format("select correl_id from wsa_confirm_retry where correl_id = {0}", provider.FormatParamPlaceHolder(idParam.ParameterName)), new System.Data.IDataParameter[] { idParam });
                if (string.IsNullOrEmpty(id))
                {
                    // FormatParamPlaceHolder supplies the placeholders, so the provider decides
                    // the parameter syntax. retry_number starts at 0, meaning no retry pass has
                    // sent the id yet.
                    StringBuilder sql = new StringBuilder("insert into wsa_confirm_retry ");
                    sql.Append(" (correl_id, confirm_action, retry_number, url) ");
                    sql.Append(" values ({0}, {1}, {2}, {3})");
                    var corrIdParam = provider.CreateParameter("correl_id", corrid);
                    var actionParam = provider.CreateParameter("confirm_action", action);
                    var retryNumberParam = provider.CreateParameter("retry_number", 0);
                    var urlParam = provider.CreateParameter("url", _wsaUrl);
                    provider.ExecuteNonQuery(String.Format(sql.ToString(),
                        provider.FormatParamPlaceHolder(corrIdParam.ParameterName),
                        provider.FormatParamPlaceHolder(actionParam.ParameterName),
                        provider.FormatParamPlaceHolder(retryNumberParam.ParameterName),
                        provider.FormatParamPlaceHolder(urlParam.ParameterName)),
                        corrIdParam, actionParam, retryNumberParam, urlParam);
                }
            }
        }

        public string GetUrl()
        {
            // Returns the WSA url, or the tenant code when the Azure constructor built this
            // receiver.
            return _wsaUrl;
        }

    }
}
