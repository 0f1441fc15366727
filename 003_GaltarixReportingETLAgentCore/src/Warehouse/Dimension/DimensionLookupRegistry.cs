/*
 * Keeps in-memory lookups from dimension names to warehouse surrogate keys, and refreshes them
 * from the warehouse. A fixed array of dimension instances drives every operation.
 * PreLoadDimensions bulk-copies each pre-updatable dimension's source rows into a temporary
 * warehouse table, merges new names into the dimension table, then reloads that dimension's
 * lookup. Reloadregistry reloads every cached dimension, and UpdateSCD writes slowly changing
 * dimensions back. Each reload also fills the dimension's SCD cache, which the shown UpdateSCD
 * implementations iterate, so a reload has to come before UpdateSCD. All lookups are static and
 * shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Staging;
using Galtarix.Reporting.Common.Logging;


namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class DimensionLookupRegistry
    {
    	#region constants

        #endregion

        #region fields

    	/// <summary>
    	/// Shared by all the static methods below for progress messages.
    	/// </summary>
    	private static ILogger _logger = LogRegistry.LoggerInstance;


        /// <summary>
        /// The order of this array is the order in which dimensions are preloaded, reloaded and
        /// SCD-updated. Each entry is a single instance, and its GetRegistry supplies the
        /// dictionary that ReloadDimension fills. Dimensions not listed here are never reloaded by
        /// this class.
        /// </summary>
        private static IDimension [] _cachedDims = 
        {
            new UserDim(),
            new FieldDim(),
            new BatchClassDim(),
            new MachineDim(),
            new ModDim(),
            new RejectNoteDim(),
            new StationDim(),
            new AdminValueDim(),
            new TsfClassDim(),
            new DocClassDim(),
            new GroupValueDim(),
            new FormTypeDim(),
            new ProductDim(),
            new TaCategoriesDim(),
            new TaClassificationGroupDim()
        }; 

        /// <summary>
        /// Name-to-key lookups, one per dimension table. The reload methods here fill only those
        /// returned by a listed dimension's GetRegistry. Any others keep whatever other code puts
        /// in them.
        /// </summary>
        public static IDictionary<string, int> BatchClassDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> BatchDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> ClassAccurDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> DateDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> DocDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> FieldDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> FolderDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> MachineDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> ModDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> ObjectActionDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> PageDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> RejectNoteDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> StationDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> TimeDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> TsfClassDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> TsfProjectDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> UserDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> FieldRecogStatusDimRegistry = new Dictionary<string, int>();

        #endregion

        #region constructor

        #endregion

        #region properties
        #endregion

        #region public methods


        /// <summary>
        /// Updates SCD registry with new information
        /// </summary>
        /// <param name="provider"> provider for SCD updates</param>
        public static void UpdateSCD(IDBMSProvider provider)
        {
            foreach (IDimension dim in _cachedDims)
            {
                // Only dimensions implementing ISCDim take part; the rest are skipped. Each one's
                // SCD cache must already be loaded through ReloadDimension, because the shown
                // implementations iterate it and the cache starts out null.
                if (dim is ISCDim)
                {
                    ISCDim scd = (ISCDim)dim;
                    scd.UpdateSCD(provider);
                }

            }
        }

        /// <summary>
        /// Further name-to-key lookups, declared and shared the same way as those above.
        /// </summary>
        public static IDictionary<string, int> AdminContextDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> AdminParamDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> AdminTextDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> AdminTypeDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> AdminValueDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> DocClassDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> FormTypeDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> GroupValueDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> ProductDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> FieldColumnDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> TaCategoriesDimRegistry = new Dictionary<string, int>();
        public static IDictionary<string, int> TaClassificationGroupDimRegistry = new Dictionary<string, int>();
        
        /// <summary>
        /// Preloads and upates all dims which can be preloaded. Update is made directly from staging data. 
        /// </summary>
        /// <param name="whProvider">  warehouse provider </param>
        /// <param name="stagingProvider"> staging provider </param>
        /// <param name="wsaTask"> receive task - when set, dimensions are loaded from its mapped tables instead of staging data</param>
        /// <param name="etlJobKey"> etl job key </param>
        public static void PreLoadDimensions(IDBMSProvider whProvider, IDBMSProvider stagingProvider, ReceiveWSADataTask wsaTask, int etlJobKey)
        {
            foreach (IDimension dim in _cachedDims)
            {
                // Dimensions that do not implement IPreUpdatebleDim are neither merged nor
                // reloaded here.
                if (dim is IPreUpdatebleDim)
                {
                    IPreUpdatebleDim preUpdate = (IPreUpdatebleDim)dim;
                    
                    IDataReader dr = null;
                    // With no receive task, the rows come from a staging query for this job.
                    // Otherwise the task's in-memory table is wrapped in a reader that exposes the
                    // listed source columns. Both paths must yield the columns that the bulk-copy
                    // mappings expect.
                    if (wsaTask == null)
                    {
                        _logger.LogInfo(typeof(DimensionLookupRegistry), "Updating pre-updatable dimensions from staging data ... {0}", dim.GetType().Name);
                        dr = stagingProvider.Select(preUpdate.GetStagingQuery(etlJobKey));
                    }
                    else
                    {
                        _logger.LogInfo(typeof(DimensionLookupRegistry), "Updating pre-updatable dimensions from mapped tables ... {0}", dim.GetType().Name);
                        dr = new SimpleDimensionReader(preUpdate.GetMemoryTable(wsaTask), preUpdate.GetSourceColumnNames(), etlJobKey);
                    }

                    // The merge runs before the reload, so the refreshed lookup includes the keys
                    // the merge just inserted.
                    BulkLoadSmallDimension(dr, whProvider, dim, etlJobKey);
                    ReloadDimension(whProvider, dim);

                }
            }
        }

        /// <summary>
        /// Stages reader rows in a temporary table shaped by the dimension's schema, then runs the
        /// dimension's merge to insert names not yet present. The reader is closed and disposed
        /// here, so callers must not reuse it. The merge returns the count of inserted rows, which
        /// is only logged.
        /// </summary>
        static void BulkLoadSmallDimension(IDataReader dr, IDBMSProvider whProvider, IDimension dim, int etlJobKey)
        {
            DataTable tempTableSchema = dim.CreateTableSchema();
            string tempTableName = whProvider.GetTempTableName(dim.GetTableName());
            whProvider.CreateTempTable(tempTableName, tempTableSchema);
            whProvider.ExecuteBulkCopyTask(tempTableName, dr, ((IPreUpdatebleDim)dim).GetColumnMappings());
            dr.Close();
            dr.Dispose();

            int inserted = whProvider.ExecuteMergeQuery(((IPreUpdatebleDim)dim).GetMergeQuery(whProvider, etlJobKey));
            _logger.LogInfo(typeof(DimensionLookupRegistry), "Loaded {0} new dimension records", inserted.ToString());
        }

        /// <summary>
        /// Reloads dimension registry
        /// </summary>
        /// <param name="provider"> db access provider</param>
        public static void Reloadregistry(IDBMSProvider provider)
        {
            // Reloads every cached dimension in array order; each one is cleared before it is
            // refilled.
            foreach (IDimension dim in _cachedDims)
            {
                ReloadDimension(provider, dim);
            }
        }
        
        private static void ReloadDimension(IDBMSProvider provider, IDimension d)
        {
            // Clearing first lets a reload replace earlier contents instead of colliding with them
            // in Add.
            d.GetRegistry().Clear();
            _logger.LogInfo(typeof(DimensionLookupRegistry), "Loading {0} dimension into registry ...", d.GetTableName());


            IDictionary<string, int> reg = d.GetRegistry();
            // The key > -1 filter leaves out rows whose key is -1 or lower, and also rows with a
            // null key, because a SQL comparison with null is not true. Example: with name column
            // n, key column k and table t, the query is 'select n, k from t where k > -1'.
            String query = String.Format("select {0}, {1} from {2} where {3} > -1", d.GetNameColumnName(), d.GetKeyColumnName(), d.GetTableName(), d.GetKeyColumnName());
            IDataReader dr = provider.Select(query);
            int ct = 0;
            while (dr.Read())
            {
                // Names are read through ToString, so a null name becomes an empty string. Two
                // rows with the same name text make Add throw and stop the reload. The key must
                // parse as a 32-bit integer.
                reg.Add(dr[0].ToString(), Int32.Parse(dr[1].ToString()));
                ct++;
            }
            dr.Close();
            _logger.LogInfo(typeof(DimensionLookupRegistry), String.Format("{0} records loaded for dimension {1}", ct, d.GetTableName()));
            // SCD dimensions also rebuild their detailed cache, which UpdateSCD later walks.
            if (d is ISCDim)
            {
                ISCDim scd = (ISCDim)d;
                scd.LoadSCDRegistry(provider);
            }
        }

        #endregion

        #region private methods

        #endregion
    }
}
