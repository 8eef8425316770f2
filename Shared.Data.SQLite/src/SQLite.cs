/*
 * Wraps one SQLite connection that the constructor opens and every method then shares, until
 * Dispose closes it. Create, drop, insert, update, select and delete statements come from
 * SqlHelper, built from a model type or from an object's runtime type. Dapper runs them and binds
 * the object's properties as parameters. Before the connection opens, the constructor registers
 * Dapper handlers for DateTime, DateTimeOffset and Guid. Most data methods take the same lock
 * around building and running their query, and an optional transaction passes through to Dapper.
 */
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using System;
using System.Reflection;
using Dapper;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Data.SQLite
{
    public class SQLite : IDisposable, ISql
    {
        public string ConnectionString { get; set; }
        private readonly SqliteConnection _sqliteConnection;

        /// <summary>
        /// If Open fails, the constructor throws and no usable instance exists.
        /// </summary>
        public SQLite(string datafile)
        {
            // Dapper's type handlers are static, so this registration applies to every Dapper call
            // in the process, not just this instance.
            SqlMapper.AddTypeHandler(new DateTimeTypeHandler());
            SqlMapper.AddTypeHandler(new DateTimeOffsetTypeHandler());
            SqlMapper.AddTypeHandler(new GuidTypeHandler());

            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = datafile,
                Pooling = true,
            };

            // Setting ConnectionString later does not change the connection, which is created from
            // the value held at this point.
            this.ConnectionString = builder.ToString();

            _sqliteConnection = new SqliteConnection(ConnectionString);
            _sqliteConnection.Open();
        }

        /// <summary>
        /// Pooling is on, so Close hands the underlying handle back to the pool before Dispose
        /// releases the object.
        /// </summary>
        public void Dispose()
        {
            if (_sqliteConnection != null)
            {
                _sqliteConnection.Close();
                _sqliteConnection.Dispose();
            }
        }

        public void GetTables()
        {
            // ORDER BY 1 sorts by the first selected column, which is name.
            const string sql = "SELECT name FROM sqlite_master WHERE type = 'table'ORDER BY 1";
            var results = _sqliteConnection.Query(sql).AsList();
        }

        // One lock for every command, since the one connection serves one command at a time.
        private readonly object lockConnection = new object();
        /// <summary>
        /// Runs the raw SQL text with no parameters and no transaction, and discards the
        /// affected-row count.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Execute(string query)
        {
            using (var command = new SqliteCommand(query, _sqliteConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Dapper buffers by default, so all rows are read before this returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<T> Query<T>(string query)
        {
            return _sqliteConnection.Query<T>(query);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<T> Query<T>(string query, object param, DbTransaction transaction = null)
        {
            return _sqliteConnection.Query<T>(query, param, transaction);
        }

        /// <summary>
        /// The other methods take DbTransaction, so callers cast this result; a SqliteTransaction
        /// is a DbTransaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IDbTransaction BeginTransaction()
        {
            return _sqliteConnection.BeginTransaction();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Commit(DbTransaction tran)
        {
            tran.Commit();
        }

        /// <summary>
        /// The table command runs before the index command because the index is built on that
        /// table.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CreateTable(Type type)
        {
            var createTableQuery = SqlHelper.BuildCreateTableQuery(type, Shared.Data.DbType.SQLite);
            var createIndexQuery = SqlHelper.BuildCreateIndexQuery(type);

            using (var createTableCommand = new SqliteCommand(createTableQuery, _sqliteConnection))
            {
                createTableCommand.ExecuteNonQuery();
            }
            using (var createIndexCommand = new SqliteCommand(createIndexQuery, _sqliteConnection))
            {
                createIndexCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// VACUUM rewrites the file to reclaim free pages, and SQLite refuses it while a
        /// transaction is open.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CompactDatabase()
        {
            using (var command = new SqliteCommand("VACUUM", _sqliteConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// REINDEX with no argument rebuilds every index in the database.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RebuildIndex()
        {
            using (var command = new SqliteCommand("REINDEX", _sqliteConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DropTable(Type type)
        {
            var dropTableQuery = SqlHelper.BuildDropTableQuery(type);

            using (var dropTableCommand = new SqliteCommand(dropTableQuery, _sqliteConnection))
            {
                dropTableCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The type must carry a TableAttribute; without one, tableAttribute is null and reading
        /// Name throws. The result is true only when exactly one table row has that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsTableExist(Type type)
        {
            var tableAttribute = (TableAttribute)type.GetCustomAttribute(typeof(TableAttribute));
            return _sqliteConnection.Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name = @name;", new { name = tableAttribute.Name }).AsList().Count == 1;
        }

        /// <summary>
        /// Builds the filter from tc and obj, binds obj as parameters, and Any stops reading after
        /// the first row.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsExist<tc>(object obj, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                return Query<tc>(SqlHelper.BuildSelectQuery(typeof(tc), false, isSimpleFilter: false, obj), obj, transaction).Any();
            }
        }

        /// <summary>
        /// The existence check and the write each take the lock on their own, one after the other.
        /// A match routes to the obj-filtered Update.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void UpdateOrInsert<tc>(object obj, DbTransaction transaction = null)
        {
            if (IsExist<tc>(obj, transaction))
            {
                Update(obj, transaction);
            }
            else
            {
                Insert(obj, transaction);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Insert(object obj, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                // The runtime type of obj, not a generic argument, decides the table and columns.
                var query = SqlHelper.BuildInsertQuery(obj.GetType());
                _sqliteConnection.Execute(query, obj, transaction);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void InsertRange(IEnumerable<object> objects, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                // Every item must share the first item's type, since the query comes from that
                // type alone; an empty sequence makes First throw.
                string query = SqlHelper.BuildInsertQuery(objects.First().GetType());

                // Given an array, Dapper runs the command once per element, so three objects mean
                // three executions of the same insert.
                if (objects.Count() == 1)
                    _ = _sqliteConnection.Execute(query, objects.First(), transaction);
                else
                    _ = _sqliteConnection.Execute(query, objects.ToArray(), transaction);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Update(object obj, string condition, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                // A blank condition adds no WHERE here. A condition such as "Id = @Id" yields "...
                // WHERE Id = @Id;", with @Id bound from obj.
                string query = SqlHelper.BuildUpdateQuery(obj.GetType(), true, false);
                if (!string.IsNullOrWhiteSpace(condition))
                {
                    query += " WHERE " + condition + ";";
                }
                _sqliteConnection.Execute(query, obj, transaction);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Update(object obj, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                // Passing obj lets SqlHelper shape the update and its filter from that object.
                string query = SqlHelper.BuildUpdateQuery(obj.GetType(), true, true, obj);
                _sqliteConnection.Execute(query, obj, transaction);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<tc> Select<tc>(string condition = null, string table = null)
        {
            lock (lockConnection)
            {
                // The condition is appended as is, followed only by ";", so it must begin with
                // whatever text the built query needs before it.
                string query = SqlHelper.BuildSelectQuery(typeof(tc), isSimpleFilter: true);
                if (!string.IsNullOrWhiteSpace(condition))
                {
                    query += condition + ";";
                }

                var items = _sqliteConnection.Query<tc>(query);
                return items;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<tc> Select<tc>(object obj, string table = null)
        {
            lock (lockConnection)
            {
                // The same obj both shapes the filter and supplies its parameter values.
                string query = SqlHelper.BuildSelectQuery(typeof(tc), false, isSimpleFilter: false, obj);

                var items = _sqliteConnection.Query<tc>(query, obj);
                return items;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Delete<tc>(string condition = null, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                // The condition is appended right after the built query with no separator or
                // semicolon added. The return value is Dapper's count of affected rows.
                string query = SqlHelper.BuildDeleteQuery(typeof(tc));
                if (!string.IsNullOrWhiteSpace(condition))
                {
                    query += condition;
                }

                return _sqliteConnection.Execute(query, transaction: transaction);
            }
        }
    }
}
