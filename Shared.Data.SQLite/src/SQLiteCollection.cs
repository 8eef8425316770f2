using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Shared.Data.SQLite
{
    /// <summary>
    /// One table of an SQLite file, typed by its [Table] model. Rows given to AddRange are written
    /// in one transaction that Commit ends; IDs are given by the table in insertion order.
    /// </summary>
    public class SQLiteCollection<T> : IDisposable where T : class, new()
    {
        private SQLite _database;
        private DbTransaction _transaction;

        /// <summary>
        /// Opens (or creates) the file; with fReset the table is dropped first if it exists.
        /// </summary>
        public void OpenDatabase(string fileName, bool fReset)
        {
            Dispose();
            _database = new SQLite(fileName);
            if (fReset && IsTableExist())
            {
                _database.DropTable(typeof(T));
            }
        }

        public bool IsTableExist() => _database.IsTableExist(typeof(T));

        public void CreateTable() => _database.CreateTable(typeof(T));

        /// <summary>
        /// Writes one row at once and returns its ID.
        /// </summary>
        public long Add(T item)
        {
            _database.Insert(item, _transaction);
            return _database.Query<long>("SELECT last_insert_rowid()", null, _transaction).First();
        }

        public void AddRange(IEnumerable<T> items)
        {
            if (!items.Any())
            {
                return;
            }
            _transaction ??= (DbTransaction)_database.BeginTransaction();
            _database.InsertRange(items, _transaction);
        }

        public void Commit()
        {
            if (_transaction != null)
            {
                _database.Commit(_transaction);
                _transaction.Dispose();
                _transaction = null;
            }
        }

        public int Count() => (int)_database.Query<long>(SqlHelper.BuildCountPrimaryQuery(typeof(T)), null, _transaction).First();

        /// <summary>
        /// Appends up to count rows whose ID is startId or above, in ID order, and returns how many
        /// were read. The next page starts one past the last ID read.
        /// </summary>
        public int CopyTo(List<T> target, int startId, int count)
        {
            var id = SqlHelper.GetPrimaryKey(typeof(T)).Column.Name;
            var query = SqlHelper.BuildSelectQuery(typeof(T), isSimpleFilter: true) + $" >= @startId ORDER BY {id} LIMIT @count";
            var rows = _database.Query<T>(query, new { startId, count }, _transaction).ToList();
            target.AddRange(rows);
            return rows.Count;
        }

        /// <summary>
        /// Rolls back rows not committed, closes the file and releases its pooled connection, so
        /// the file can be deleted or replaced.
        /// </summary>
        public void Dispose()
        {
            _transaction?.Dispose();
            _transaction = null;
            if (_database != null)
            {
                _database.Dispose();
                SqliteConnection.ClearPool(new SqliteConnection(_database.ConnectionString));
                _database = null;
            }
        }
    }
}
