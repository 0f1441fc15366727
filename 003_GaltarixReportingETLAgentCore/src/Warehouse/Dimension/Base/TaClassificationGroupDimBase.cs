using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Base for one row of the classification group dimension. Each settable column pairs a value
    /// with an Is...Specified flag, so updates can write only the columns that were assigned, while
    /// inserts write every column.
    /// </summary>
    internal abstract class TaClassificationGroupDimBase : IDimension
    {
        private string _classificationGroupName;

        private string _classificationGroupId;

        private string _classificationGroupVersion;

        private string _classificationGroupIdVersion;

        private int _classificationGroupCategoryKey;

        private DateTime _dtLastChange;

        private int _etlJobKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaClassificationGroupDimBase" /> class.
        /// </summary>
        public TaClassificationGroupDimBase()
        {
            // Every setter also raises its Specified flag, so each assignment here is followed by
            // resetting that flag to false. If you reorder these pairs, a default will look like a
            // caller-supplied value and leak into updates.
            Key = -1;
            IsKeySpecified = false;
            ClassificationGroupName = null;
            IsClassificationGroupNameSpecified = false;
            // This placeholder, not null, is the default id. An insert made without assigning the
            // id still stores a non-null value.
            ClassificationGroupId = "Not set";
            IsClassificationGroupIdSpecified = false;
            ClassificationGroupVersion = null;
            IsClassificationGroupVersionSpecified = false;
            // The id/version string is also the name column used for registry lookups in GetKey.
            // An instance that never sets it is looked up under this placeholder.
            ClassificationGroupIdVersion = "Not set";
            IsClassificationGroupIdVersionSpecified = false;
            // -1 marks an unassigned key. The constrained schema forbids nulls in this column, so
            // the sentinel keeps inserts non-null.
            ClassificationGroupCategoryKey = -1;
            IsClassificationGroupCategoryKeySpecified = false;
            // This fixed early date is the default for the non-null change-date column. It is
            // stored as written if the caller never assigns a date.
            DtLastChange = new System.DateTime(1753, 1, 1, 0, 0, 0);
            IsDtLastChangeSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
        }

        #region Properties

        /// <summary>
        /// Private and set only through SetKeyValue. -1 means unknown, and GetKey then falls back
        /// to the registry.
        /// </summary>
        private int Key { get; set; }

        public bool IsKeySpecified { get; set; }

        /// <summary>
        /// . The name of the container of the domain classification in the case of unordered group.
        /// The name of sorted bin class if the class is part of a virtual sorting or document type if the class is a physical document that is native to the mid tier.
        /// </summary>
        public bool IsClassificationGroupNameSpecified { get; set; }

        public string ClassificationGroupName
        {
            get
            {
                return _classificationGroupName;
            }
            set
            {
                _classificationGroupName = value;
                IsClassificationGroupNameSpecified = true;
            }
        }

        /// <summary>
        /// . A classification group is the name of a Fulcrum classification name (domain class), or the name of a Keyview document type.
        /// </summary>
        public bool IsClassificationGroupIdSpecified { get; set; }

        public string ClassificationGroupId
        {
            get
            {
                return _classificationGroupId;
            }
            set
            {
                _classificationGroupId = value;
                IsClassificationGroupIdSpecified = true;
            }
        }

        /// <summary>
        /// . This is nullable.  It's location is project_version of the standard_project_item_ref table, but the domain class name and the project name are not supplied in the data elements referenced in throughput_tracking data.
        /// </summary>
        public bool IsClassificationGroupVersionSpecified { get; set; }

        public string ClassificationGroupVersion
        {
            get
            {
                return _classificationGroupVersion;
            }
            set
            {
                _classificationGroupVersion = value;
                IsClassificationGroupVersionSpecified = true;
            }
        }

        /// <summary>
        ///  . Derived
        /// </summary>
        public bool IsClassificationGroupIdVersionSpecified { get; set; }

        public string ClassificationGroupIdVersion
        {
            get
            {
                return _classificationGroupIdVersion;
            }
            set
            {
                _classificationGroupIdVersion = value;
                IsClassificationGroupIdVersionSpecified = true;
            }
        }

        public bool IsClassificationGroupCategoryKeySpecified { get; set; }

        public int ClassificationGroupCategoryKey
        {
            get
            {
                return _classificationGroupCategoryKey;
            }
            set
            {
                _classificationGroupCategoryKey = value;
                IsClassificationGroupCategoryKeySpecified = true;
            }
        }

        /// <summary>
        /// . Common change date/time attribute that tracks the runtime last updated date/time.
        /// </summary>
        public bool IsDtLastChangeSpecified { get; set; }

        public DateTime DtLastChange
        {
            get
            {
                return _dtLastChange;
            }
            set
            {
                _dtLastChange = value;
                IsDtLastChangeSpecified = true;
            }
        }

        /// <summary>
        /// . Key to the ETL job that created or last updated this row.
        /// </summary>
        public bool IsEtlJobKeySpecified { get; set; }

        public int EtlJobKey
        {
            get
            {
                return _etlJobKey;
            }
            set
            {
                _etlJobKey = value;
                IsEtlJobKeySpecified = true;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// To be called during extract setting.
        /// </summary>
        /// <param name="key"></param>
        public void SetKeyValue(int key)
        {
            // The key flag is raised only here. Update parameters add the key, and thereby a real
            // WHERE clause, only after this call.
            Key = key;
            IsKeySpecified = true;
        }

        public string GetNameColumnValue()
        {
            // The id/version value doubles as the natural key. The registry maps it to the
            // surrogate key.
            return ClassificationGroupIdVersion;
        }

        public void SetNameColumnValue(string s)
        {
            ClassificationGroupIdVersion = s;
        }

        public string GetNameColumnName()
        {
            return "classification_group_id_vers";
        }

        public string GetKeyColumnName()
        {
            return "classification_group_key";
        }

        public string GetTableName()
        {
            return "ta_classif_group_dim";
        }

        /// <summary>
        /// Sample insert SQL String.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The column order must match the parameter order from GetInsertParameters, because
            // placeholders are filled positionally from paramList. The surrogate key is not among
            // the inserted columns.
            return string.Format("insert into ta_classif_group_dim (" +
                                     "classification_group_name, " +
                                     "classification_group_id, " +
                                     "classification_group_version, " +
                                     "classification_group_id_vers, " +
                                     "classif_group_cat_key, " +
                                     "dt_last_change, " +
                                     "etl_job_key" +
                           ") values ({0}) ", provider.GetInsertParameterVarsString(paramList));
        }

        /// <summary>
        /// Retrieves params for the inserts
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // Every column is sent regardless of its Specified flag, so unassigned fields insert
            // their constructor defaults. Keep this order in step with the column list in
            // GetInsertString.
            return new List<IDataParameter>{provider.CreateParameter( "classification_group_name", ClassificationGroupName),
            provider.CreateParameter( "classification_group_id", ClassificationGroupId),
            provider.CreateParameter( "classification_group_version", ClassificationGroupVersion),
            provider.CreateParameter( "classification_group_id_vers", ClassificationGroupIdVersion),
            provider.CreateParameter( "classif_group_cat_key", ClassificationGroupCategoryKey),
            provider.CreateParameter( "dt_last_change", DtLastChange),
            provider.CreateParameter( "etl_job_key", EtlJobKey)
            }.ToArray();
        }

        /// <summary>
        /// Retrieves all specified params.
        /// </summary>
        /// <param name="provider"></param>

        /// <returns></returns>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            // Only columns whose flag is set are included. This lets a partial update leave the
            // other columns untouched.
            var rv = new List<IDataParameter>();
            if (IsClassificationGroupNameSpecified)
            {
                rv.Add(provider.CreateParameter( "classification_group_name", ClassificationGroupName));
            }
            if (IsClassificationGroupIdSpecified)
            {
                rv.Add(provider.CreateParameter( "classification_group_id", ClassificationGroupId));
            }
            if (IsClassificationGroupVersionSpecified)
            {
                rv.Add(provider.CreateParameter( "classification_group_version", ClassificationGroupVersion));
            }
            if (IsClassificationGroupIdVersionSpecified)
            {
                rv.Add(provider.CreateParameter( "classification_group_id_vers", ClassificationGroupIdVersion));
            }
            if (IsClassificationGroupCategoryKeySpecified)
            {
                rv.Add(provider.CreateParameter( "classif_group_cat_key", ClassificationGroupCategoryKey));
            }
            if (IsDtLastChangeSpecified)
            {
                rv.Add(provider.CreateParameter( "dt_last_change", DtLastChange));
            }
            if (IsEtlJobKeySpecified)
            {
                rv.Add(provider.CreateParameter( "etl_job_key", EtlJobKey));
            }

            //Finally add key
            if (IsKeySpecified)
            {
                // The key goes last, and GetUpdateString turns it into the WHERE clause instead of
                // a SET item. Without SetKeyValue the update gets no key parameter.
                rv.Add(provider.CreateParameter( "classification_group_key", Key));
            }

            return rv.ToArray();
        }

        /// <summary>
        /// Sample update string.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // Every non-key parameter becomes "name = placeholder," in the SET list. The parameter
            // named after the key column becomes the WHERE condition.
            var rv = new System.Text.StringBuilder(string.Format("update {0} set ", this.GetTableName()));
            // This is the default when paramList has no key parameter. "1 = 2" matches no rows, so
            // a keyless update changes nothing instead of every row.
            var whereClause = string.Format(" where 1 = 2 ");

            foreach (var param in paramList)
            {
                if (param.ParameterName != this.GetKeyColumnName())
                {
                    rv.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    whereClause = string.Format(
                        " where {0} = {1} ",
                        param.ParameterName,
                        provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }

            // This drops the trailing comma from the last SET item. It needs at least one non-key
            // parameter to end with a comma.
            return rv.ToString().Remove(rv.Length - 1) + whereClause;
        }

        public int GetKey()
        {
            // An explicitly set key wins. The registry is consulted only while Key is still the -1
            // sentinel.
            if (Key != -1)
            {
                return Key;
            }
            // The lookup is by id/version string. Two groups sharing that string resolve to the
            // same key.
            if (DimensionLookupRegistry.TaClassificationGroupDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.TaClassificationGroupDimRegistry[GetNameColumnValue()];
            }
            // -1 means no key is known either locally or in the shared registry.
            return -1;
        }

        /// <summary>
        /// Attaches new data row.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public DataRow MapNewDataRow(DataTable table)
        {
            // Every column is written, including defaults and a -1 key, because the new row has no
            // prior values. The row is added to the table before it is returned.
            var rv = table.NewRow();
            rv["classification_group_key"] = Key;
            rv["classification_group_name"] = ClassificationGroupName;
            rv["classification_group_id"] = ClassificationGroupId;
            rv["classification_group_version"] = ClassificationGroupVersion;
            rv["classification_group_id_vers"] = ClassificationGroupIdVersion;
            rv["classif_group_cat_key"] = ClassificationGroupCategoryKey;
            rv["dt_last_change"] = DtLastChange;
            rv["etl_job_key"] = EtlJobKey;
            table.Rows.Add(rv);
            return rv;
        }

        /// <summary>
        ///  Modifies an existing row.
        /// </summary>
        /// <param name="row"></param>
        public void MapUpdateDataRow(DataRow row)
        {
            // Only assigned fields overwrite the row. Unassigned ones keep whatever the row
            // already held.
            if (IsKeySpecified)
            {
                row["classification_group_key"] = Key;
            }
            if (IsClassificationGroupNameSpecified)
            {
                row["classification_group_name"] = ClassificationGroupName;
            }
            if (IsClassificationGroupIdSpecified)
            {
                row["classification_group_id"] = ClassificationGroupId;
            }
            if (IsClassificationGroupVersionSpecified)
            {
                row["classification_group_version"] = ClassificationGroupVersion;
            }
            if (IsClassificationGroupIdVersionSpecified)
            {
                row["classification_group_id_vers"] = ClassificationGroupIdVersion;
            }
            if (IsClassificationGroupCategoryKeySpecified)
            {
                row["classif_group_cat_key"] = ClassificationGroupCategoryKey;
            }
            if (IsDtLastChangeSpecified)
            {
                row["dt_last_change"] = DtLastChange;
            }
            if (IsEtlJobKeySpecified)
            {
                row["etl_job_key"] = EtlJobKey;
            }
        }

        /// <summary>
        /// Creates a new <see cref="DataTable"/> with this table's columns.
        /// </summary>
        /// <returns>
        /// The <see cref="DataTable"/>.
        /// </returns>
        public DataTable CreateTableSchema()
        {
            // The column layout comes from the overload below, so the two stay identical.
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Initializes the specified data table with relevant columns.
        /// </summary>
        /// <param name="rv">
        /// The data table to initialize.
        /// </param>
        /// <returns>
        /// The <see cref="DataTable"/>.
        /// </returns>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // The table name is forced even on a table passed in, and the columns are appended. A
            // table that already has these columns will fail on the duplicate names.
            rv.TableName = this.GetTableName();
            rv.Columns.Add("classification_group_key", typeof(int));
            rv.Columns.Add("classification_group_name", typeof(string));
            rv.Columns.Add("classification_group_id", typeof(string));
            rv.Columns.Add("classification_group_version", typeof(string));
            rv.Columns.Add("classification_group_id_vers", typeof(string));
            rv.Columns.Add("classif_group_cat_key", typeof(int));
            rv.Columns.Add("dt_last_change", typeof(DateTime));
            rv.Columns.Add("etl_job_key", typeof(int));

            return rv;
        }

        /// <summary>
        /// Creates a new <see cref="DataTable"/> with this table's columns, where the columns
        /// have constraints on them that mimic those of the analytic warehouse database.  To
        /// aid with debugging this will cause an <see cref="InvalidConstraintException"/> to be
        /// thrown if the constraint is violated, as opposed to a
        /// <see cref="T:System.Data.SqlClient.SqlException"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="DataTable"/>.
        /// </returns>
        /// <exception cref="InvalidConstraintException">
        /// Thrown if the constraint is violated.
        /// </exception>
        public DataTable CreateTableSchemaWithConstraints()
        {
            // Nullability here follows the warehouse table. The keys, change date and job key are
            // non-null, and the descriptive strings are nullable.
            var rv = new DataTable(GetTableName());

            var classification_group_key = rv.Columns.Add("classification_group_key", typeof(int));
            // Values left at -1 still pass this check because -1 is not null. Only DBNull is
            // rejected.
            classification_group_key.AllowDBNull = false;

            var classification_group_name = rv.Columns.Add("classification_group_name", typeof(string));
            classification_group_name.AllowDBNull = true;

            var classification_group_id = rv.Columns.Add("classification_group_id", typeof(string));
            classification_group_id.AllowDBNull = true;

            var classification_group_version = rv.Columns.Add("classification_group_version", typeof(string));
            classification_group_version.AllowDBNull = true;

            var classification_group_id_vers = rv.Columns.Add("classification_group_id_vers", typeof(string));
            classification_group_id_vers.AllowDBNull = true;

            var classif_group_cat_key = rv.Columns.Add("classif_group_cat_key", typeof(int));
            classif_group_cat_key.AllowDBNull = false;

            var dt_last_change = rv.Columns.Add("dt_last_change", typeof(DateTime));
            dt_last_change.AllowDBNull = false;

            var etl_job_key = rv.Columns.Add("etl_job_key", typeof(int));
            etl_job_key.AllowDBNull = false;

            return rv;
        }

        public IDictionary<string, int> GetRegistry()
        {
            // This is the same shared dictionary that GetKey reads, so entries added through it
            // are seen by every instance.
            return DimensionLookupRegistry.TaClassificationGroupDimRegistry;
        }
        #endregion
    }
}
