/*
 * Builds objects from DataTable rows by reflection: each column goes to the public property of the
 * same name. ConvertTo runs a whole table through CreateItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;

namespace jalvivik.shared.utils
{
    /// <summary>
    /// 把 DataRow 转成实体：每一列赋给同名的公共属性，没有同名属性的列被忽略。
    /// </summary>
    public static class CollectionHelper
    {
        public static T CreateItem<T>(DataRow row) where T : new()
        {
            T item = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                // The name must match exactly, case included. Cells with no writable match, or
                // holding DBNull, leave the property at its default.
                PropertyInfo property = typeof(T).GetProperty(column.ColumnName);
                object value = row[column];
                if (property == null || !property.CanWrite || value == DBNull.Value)
                {
                    continue;
                }
                // Nullable properties convert to their base type, so a long cell bound for an int?
                // becomes an int through ChangeType. Guid and enum values convert from the cell's
                // string form.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (!type.IsInstanceOfType(value))
                {
                    // 例如 Guid 以字符串返回、int 以 long 返回
                    value = type == typeof(Guid) || type.IsEnum
                        ? TypeDescriptor.GetConverter(type).ConvertFrom(Convert.ToString(value))
                        : Convert.ChangeType(value, type);
                }
                property.SetValue(item, value, null);
            }
            return item;
        }

        public static T CreateItem<T>(DataTable table, int rowIndex) where T : new()
        {
            // A rowIndex outside the table's rows throws from the Rows indexer.
            return CreateItem<T>(table.Rows[rowIndex]);
        }

        public static IList<T> ConvertTo<T>(DataTable table) where T : new()
        {
            List<T> list = new List<T>();
            // A null table yields an empty list, not null.
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    list.Add(CreateItem<T>(row));
                }
            }
            return list;
        }
    }
}
