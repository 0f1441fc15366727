/*
 * Builds the extract tasks for one ETL job, choosing for each table between a task that reads the
 * staging database and one that wraps rows already received through a ReceiveWSADataTask. The
 * constructor used decides the mode. The first stores a bulk staging provider and leaves the
 * received-data task null, so every Create method goes to the database. The second stores the
 * received-data task, and each Create method hands one of its tables to a new WSA task and then
 * clears that field on the receive task. Because of that hand-off, a repeat call for the same kind
 * passes the cleared field, null, unless it has been set again.
 */
using System;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Microsoft.Practices.TransientFaultHandling;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    internal class ExtractActionFactory
    {
        // provider for staging DB
        private IDBMSProvider _stagingProvider;

        /// <summary>
        /// Warehouse provider, passed only to the three tasks that check the warehouse for rows it
        /// already holds: KC batch action, batch edit and admin action.
        /// </summary>
        private IDBMSProvider _whProvider;

        /// <summary>
        /// Set only by the first constructor and passed to the same three tasks; it stays null when
        /// the factory is built around received data.
        /// </summary>
        private IDBMSProvider _bulkStagingProvider;

        // id of ETL job instance associated with the data to be extracted
        private Int32 _etlJobKey;

        /// <summary>
        /// Read only for the ETL batch size handed to those three warehouse-checking tasks.
        /// </summary>
        private Galtarix.Reporting.ETLAgent.Core.Config.IConfiguration _config;

        //table with recieved data
        private Staging.ReceiveWSADataTask _receiveWSATask;

        /// <summary>
        /// Database mode: no received-data task is stored, so every Create method takes its
        /// staging-backed branch.
        /// </summary>
        public ExtractActionFactory(IDBMSProvider stagingProvider, IDBMSProvider whProvider, IDBMSProvider bulkStagingProvider,
            Int32 etlJobKey, IConfiguration config)
        {
            _stagingProvider = stagingProvider;
            _whProvider = whProvider;
            _etlJobKey = etlJobKey;
            _config = config;
            _bulkStagingProvider = bulkStagingProvider;
        }


        /// <summary>
        /// Returns the task given to the second constructor, or null when the first constructor was
        /// used; tables already handed out by Create methods read as null on it.
        /// </summary>
        public Staging.ReceiveWSADataTask GetWSAReceiveTask()
        {
            return _receiveWSATask;
        }

        /// <summary>
        /// Received-data mode: the bulk staging provider is not set here, and the Create methods
        /// use the received task whenever it is non-null.
        /// </summary>
        public ExtractActionFactory(IDBMSProvider stagingProvider, IDBMSProvider whProvider, 
            Staging.ReceiveWSADataTask receiveWSATask, Int32 etlJobKey, IConfiguration config)
        {
            _stagingProvider = stagingProvider;
            _whProvider = whProvider;
            _etlJobKey = etlJobKey;
            _config = config;
            _receiveWSATask = receiveWSATask;
        }

        #region KC Batch Action
        public IExtractDataTask CreateExtractKCBatchAction()
        {
            // This null check on the received-data task is the mode switch repeated in every
            // Create method below.
            if (_receiveWSATask == null)
            {
                // Passes -1 as the job key rather than the stored _etlJobKey, together with the
                // configured batch size.
                return new ExtractKCBatchAction(_stagingProvider, _whProvider, _bulkStagingProvider,
                    -1, _config.GetETLBatchSize());
            }
            else
            {
                var wsa = new Extract.WSA.ExtractKCBatchActionWSA(_receiveWSATask.t_kc_batch_action);
                // Clearing the field hands the table over to the new task, so the receive task
                // stops holding it and a second call would pass null.
                _receiveWSATask.t_kc_batch_action = null;
                return wsa;
            }
        }
        #endregion

        #region KC Status

        public IExtractDataTask CreateExtractStatusKcDoc()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractStatusKcDoc(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractStatusKcDocWSA(_receiveWSATask.t_status_kc_doc);
                _receiveWSATask.t_status_kc_doc = null;
                return wsa;
            }
        }

        public IExtractDataTask CreateExtractStatusKcDocPage()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractStatusKcDocPage(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractStatusKcDocPageWSA(_receiveWSATask.t_status_kc_doc_page);
                _receiveWSATask.t_status_kc_doc_page = null;
                return wsa;
            }
        }

        public IExtractDataTask CreateExtractStatusKcDocField()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractStatusKcDocField(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractStatusKcDocFieldWSA(_receiveWSATask.t_status_kc_doc_field);
                _receiveWSATask.t_status_kc_doc_field = null;
                return wsa;
            }
        }

        #endregion

        #region KC Batch Field

        public IExtractDataTask CreateExtractBatchFielfField()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractBatchField(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractBatchFieldWSA(_receiveWSATask.t_batch_field);
                _receiveWSATask.t_batch_field = null;
                return wsa;
            }
        }

        #endregion

        #region KC Batch Edit

        public IExtractDataTask CreateExtractBatchEdit()
        {
            if (_receiveWSATask == null)
            {
                // Like the KC batch action, this passes -1 rather than the stored job key.
                // ExtractBatchEdit's ExecuteReader stamps whatever key it holds onto the rows it
                // extracts, so SetEtlJobKey has to be called before that for the real key to be
                // written.
                return new ExtractBatchEdit(_stagingProvider, _whProvider, _bulkStagingProvider, -1, _config.GetETLBatchSize());
            }
            else
            {
                var wsa = new Extract.WSA.ExtractBatchEditWSA(_receiveWSATask.t_batch_edit);
                _receiveWSATask.t_batch_edit = null;
                return wsa;
            }
        }

        #endregion

        #region Change details batch action

        public IExtractDataTask CreateExtractExtractChangeDetailBatchAction()
        {
            if (_receiveWSATask == null)
            {
                // The change-detail tasks get only the staging provider and the stored job key,
                // with no warehouse check and no batch size.
                return new ExtractChangeDetailBatchAction(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractChangeDetailBatchActionWSA(_receiveWSATask.t_change_details_batch_act);
                _receiveWSATask.t_change_details_batch_act = null;
                return wsa;
            }
        }

        public IExtractDataTask CreateExtractExtractChangeDetailDocAction()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractChangeDetailDocAction(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractChangeDetailDocActionWSA(_receiveWSATask.t_change_details_doc_act);
                _receiveWSATask.t_change_details_doc_act = null;
                return wsa;
            }
        }

        public IExtractDataTask CreateExtractExtractChangeDetailPageAction()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractChangeDetailPageAction(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractChangeDetailPageActionWSA(_receiveWSATask.t_change_details_page_act);
                _receiveWSATask.t_change_details_page_act = null;
                return wsa;
            }
        }

        public IExtractDataTask CreateExtractExtractChangeDetailFolderAction()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractChangeDetailFolderAction(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractChangeDetailFolderActionWSA(_receiveWSATask.t_change_details_folder_act);
                _receiveWSATask.t_change_details_folder_act = null;
                return wsa;
            }
        }

        public IExtractDataTask CreateExtractExtractChangeDetailFieldAction()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractChangeDetailFieldAction(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractChangeDetailFieldActionWSA(_receiveWSATask.t_change_details_field_act);
                _receiveWSATask.t_change_details_field_act = null;
                return wsa;
            }
        }

        public IExtractDataTask CreateExtractExtractChangeDetailGenAction()
        {
            if (_receiveWSATask == null)
            {
                return new ExtractChangeDetailGenAction(_stagingProvider, _etlJobKey);
            }
            else
            {
                var wsa = new Extract.WSA.ExtractChangeDetailGenActionWSA(_receiveWSATask.t_change_details_general_act);
                _receiveWSATask.t_change_details_general_act = null;
                return wsa;
            }
        }

        #endregion

        #region Admin Action

        public IExtractDataTask CreateExtractAdminAction()
        {
            if (_receiveWSATask == null)
            {
                // Unlike the other two warehouse-checking tasks, admin action receives the stored
                // job key.
                return new ExtractAdminAction(_stagingProvider, _whProvider, _bulkStagingProvider, _etlJobKey,
                    _config.GetETLBatchSize());
            }
            else
            {
                var wsa = new Extract.WSA.ExtractAdminActionWSA(_receiveWSATask.t_admin_action);
                _receiveWSATask.t_admin_action = null;
                return wsa;
            }
        }

        #endregion
   }
}
