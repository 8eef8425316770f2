/*
 * Holds a data file name, its table schemas, an open SQLite connection and a count, plus one
 * static list of such entries for the whole process.
 */
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Shared.Data.SQLite
{
    public class ConnectionItem
    {
        public string FileName;
        public List<TableSchema> Schemas;
        public SqliteConnection Connection;
        public int Count;

        public ConnectionItem()
        {
            this.Schemas = new List<TableSchema>();
        }

        public static List<ConnectionItem> ConnectionList = new List<ConnectionItem>();
    }
}
