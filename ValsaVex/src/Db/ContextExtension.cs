/*
 * Deletes rows by primary key through any LINQ to SQL table, building the DELETE statement from
 * the mapping attributes on the element type. The table name comes from its TableAttribute and the
 * key column from the property marked as primary key, each falling back to the CLR name when the
 * attribute Name is empty.
 */
namespace ValsaVex.Db
{
    using System;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Reflection;

    public static class ContextExtension
    {
        public static int DeleteByPrimaryKey(this ITable table, object value)
        {
            table.ThrowIfNull<ArgumentNullException>("table");
            string tableName = string.Empty, keyName = string.Empty;

            Type elemType = table.ElementType;

            tableName = (elemType.GetCustomAttributes(typeof(TableAttribute), true)[0] as TableAttribute).Name;

            if (string.IsNullOrEmpty(tableName))
                tableName = elemType.Name;


            foreach (var prop in elemType.GetProperties())
            {
                object[] attributes = prop.GetCustomAttributes(typeof(ColumnAttribute), true);

                if (attributes.Length != 0)
                {
                    ColumnAttribute column = attributes[0] as ColumnAttribute;

                    if (column.IsPrimaryKey)
                    {
                        keyName = column.Name;

                        if (string.IsNullOrEmpty(keyName))
                            keyName = prop.Name;
                    }

                }
            }


            // Dots become bracket boundaries, so 'dbo.Sale' turns into [dbo].[Sale].
            string sql = string.Format("DELETE FROM [{0}] WHERE [{1}] = ", tableName.Replace(".", "].["), keyName);

            // The value goes in as the {0} parameter of ExecuteCommand rather than into the text,
            // and the result is the affected row count.
            return table.Context.ExecuteCommand(sql + "{0}", value);
        }
    }
}
