using System;

namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// Names the staging table column, and its type, that a message property fills.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnAttributes : Attribute
    {
        public ColumnAttributes(string columnName, Type dataType)
        {
            this.ColumnName = columnName;
            this.DataType = dataType;
        }

        public string ColumnName { get; private set; }

        public Type DataType { get; private set; }
    }
}
