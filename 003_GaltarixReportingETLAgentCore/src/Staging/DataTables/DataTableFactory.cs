/*
 * Builds the in-memory staging tables that the load tasks fill and bulk-copy. CreateTable turns
 * the scalar properties of a type into columns through their ColumnAttributes and adds an is_dupl
 * flag. The AddColumns overloads widen one table with columns taken from another. The provider
 * passed to the constructor goes to every DataTableEx it creates.
 */
using System;
using System.Linq;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Reflection;
using Galtarix.Reporting.Integration.DTO;
using Galtarix.Reporting.Common.Logging;


namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    internal class DataTableFactory
    {
        IDBMSProvider _provider = null;
        public DataTableFactory(IDBMSProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Generic and array properties are skipped. Every other public property must carry a
        /// ColumnAttributes, because the first one is read by index and an unmarked property
        /// throws.
        /// </summary>
        public DataTableEx CreateTable(Type type, string tableName)
        {
            DataTableEx table = new DataTableEx(tableName, _provider);
            // Reserves room for 500,000 rows up front.
            table.MinimumCapacity = 500000;
            PropertyInfo[] fields = type.GetProperties();
            foreach (PropertyInfo field in fields)
            {
                if ((!field.PropertyType.IsGenericType) && (!field.PropertyType.IsArray))
                {
                    object[] attributes = field.GetCustomAttributes(typeof(ColumnAttributes), false);
                    ColumnAttributes attr = (ColumnAttributes)attributes[0];
                    table.Columns.Add(attr.ColumnName, attr.DataType);
                };
            }
            // is_dupl always comes after the mapped columns. The update statements of the load
            // tasks set it to 1 in the temp table.
            DataColumn col = table.Columns.Add("is_dupl", typeof(bool));
            col.DefaultValue = 0;
            return table;
        }
       
        /// <summary>
        /// Names are split on commas and trimmed, so "a, b" adds a and b. A name already in dest is
        /// kept without comparing types. A name missing from source yields a null column and
        /// throws.
        /// </summary>
        public void AddColumns(DataTable dest, DataTable source, string columnList)
        {
            string[] list = columnList.Split(',');
            foreach (string item in list)
            {
                 string name = item.Trim();
                 if(!dest.Columns.Contains(name))
                 {
                    DataColumn col = source.Columns[name];
                     dest.Columns.Add(col.ColumnName, col.DataType);
                 }
             }
        }

        public void AddColumns(DataTable dest, DataTable source)
        {
            foreach(DataColumn col in source.Columns)
            {
                 if(!dest.Columns.Contains(col.ColumnName))
                 {
                     dest.Columns.Add(col.ColumnName, col.DataType);
                 }
             }
        }

    }
}
