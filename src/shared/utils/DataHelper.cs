/*
 * Returns a full copy of a table under a new name, because Copy keeps the old name and the target
 * set may already hold it.
 */
using System.Data;

namespace jalvivik.shared.utils
{
    public static class DataHelper
    {
        /// <summary>
        /// 复制表的结构和数据，并以 tableName 命名，使其可加入另一个 DataSet。
        /// </summary>
        public static DataTable CopyDataTable(DataTable table, string tableName)
        {
            DataTable copy = table.Copy();
            copy.TableName = tableName;
            return copy;
        }
    }
}
