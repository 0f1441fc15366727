using System;
using System.Reflection;
using System.Data;
using Galtarix.Reporting.Integration.DTO;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the reflection information of an object
	/// </summary>
    internal class MapDatarowByReflection : IMapDataTask
    {
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
	    public MapDatarowByReflection(Object o)
	    {
		    _o = o;
	    }

		/// <summary>
		/// Returns the underlying object.
		/// </summary>
		/// <returns>The underlying object.</returns>
	    public Object GetObject() { return _o; }

		/// <summary>
		/// Expands the specified table object with a new row based on reflection of the object.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <returns>The new row or null.</returns>
	    public DataRow MapDataRow(ref DataTable table)
	    {
		    // The row is added to the table before any column is set, so an exception part way
		    // through leaves a partly filled row in the table.
		    DataRow newRow = table.NewRow();
			table.Rows.Add(newRow);

	        PropertyInfo[] propertyInfos = _o.GetType().GetProperties();
			
			foreach (PropertyInfo prop in propertyInfos)
		    {
			    // Generic and array properties are skipped; every other public property needs a
			    // ColumnAttributes attribute, or attributes[0] throws.
			    if (!prop.PropertyType.IsGenericType && !prop.PropertyType.IsArray)
			    {
				    Object[] attributes = prop.GetCustomAttributes(typeof (ColumnAttributes), false);
				    ColumnAttributes attr = (ColumnAttributes) attributes[0];
				    newRow[attr.ColumnName] = prop.GetValue(_o,null);
				    
					// Fix min/max date values...
				    if (attr.DataType == typeof (DateTime))
				    {
						// A DateTime column holding DBNull fails this cast, so a null date value
						// throws here.
						if ((DateTime)newRow[attr.ColumnName] < new DateTime(1753, 1, 1, 0, 0, 0))
					    {
						    // Dates are clamped to 1753-01-01 through 9999-12-31 23:59:59, the
						    // range of a SQL Server datetime; DateTime.MinValue, for example,
						    // becomes 1753-01-01.
						    newRow[attr.ColumnName] = new DateTime(1753, 1, 1, 0, 0, 0);
					    }
						if ((DateTime)newRow[attr.ColumnName] > new DateTime(9999, 12, 31, 23, 59, 59))
					    {
						    newRow[attr.ColumnName] = new DateTime(9999, 12, 31, 23, 59, 59);
					    }
				    }
			    }
		    }
			
		    return newRow;
	    }

	    private Object _o;
	}
}
