using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Util;


namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    #region class TaCategoriesHolder
    /// <summary>
    /// Helper class to wrap the TaCategories Table operations
    /// </summary>
    public class TaCategoriesHolder
    {     
        /// <summary>
        /// In Memory Data Table instance for ta_categories table
        /// </summary>
        private DataTable _tTaCategoriesDim;

        /// <summary>
        /// DB util instance to cross check null and empty conditions
        /// </summary>
        private DBDataUtil _dbUtil = new DBDataUtil();


        private TaCategoriesDim _taCategoriesDim = new TaCategoriesDim();

        /// <summary>
        /// HashSet to cache the inserted guids.
        /// </summary>   
        private HashSet<Guid> _insertedTaCategoryIds = new HashSet<Guid>();
       
        public TaCategoriesHolder()
        {
            _tTaCategoriesDim = new DataTable();
            // A large minimum capacity allocates room for many rows ahead of a bulk load.
            _tTaCategoriesDim.MinimumCapacity = 1000000;
            _taCategoriesDim.CreateTableSchema(_tTaCategoriesDim);
        }

        /// <summary>
        /// Method to achieve Bulk Loading
        /// </summary>
        public void BeginLoadData()
        {
            _tTaCategoriesDim.BeginLoadData();
        }

        /// <summary>
        /// Method to Achieve Bulk Loading
        /// </summary>
        public void EndLoadData()
        {
            _tTaCategoriesDim.AcceptChanges();
            _tTaCategoriesDim.EndLoadData();
        }

        /// <summary>
        /// Method to remove the unwanted object from the instance
        /// </summary>
        public void Clear()
        {
            // remove the main key at first 
            _tTaCategoriesDim.PrimaryKey = null;
            _tTaCategoriesDim.Clear();
            _tTaCategoriesDim.Columns.Clear();
        }

        /// <summary>
        /// Property to let other classes access the inmemory dataserver instance
        /// </summary>
        public DataTable Data
        {
            get
            {
                return _tTaCategoriesDim;
            }
        }

        /// <summary>
        /// Helper method to generate and insert the row in to the ta_categories in memory datatable.
        /// </summary>
        public void StoreDataRow(IDataReader sourceData, string categoryId,string categoryName, int etlJobKey)
        {   
            _taCategoriesDim = new TaCategoriesDim();

            // "Not set" is skipped, and each category GUID is added only once per holder; any
            // other value that is not a GUID makes Guid.Parse throw.
            if (!categoryId.Equals("Not set", StringComparison.OrdinalIgnoreCase) && !_insertedTaCategoryIds.Contains(Guid.Parse(categoryId)))
            {
                _taCategoriesDim.CategoryId = categoryId;           
                _taCategoriesDim.CategoryName = categoryName;              
                _taCategoriesDim.EtlJobKey = etlJobKey;
                _taCategoriesDim.MapNewDataRow(_tTaCategoriesDim);              
                this._insertedTaCategoryIds.Add(Guid.Parse(_taCategoriesDim.CategoryId));
            }
        }
    }
    #endregion

}
