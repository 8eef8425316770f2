/*
 * Keeps one SQL Server connection, opened with Windows integrated security in the constructor and
 * held until Dispose, and runs schema, maintenance and CRUD commands over it. The CRUD methods get
 * their SQL text from SqlHelper builders keyed on the entity type and hand the entity object to
 * Dapper, which binds its properties to the query's parameters. Insert, update, select, delete and
 * existence calls take one shared lock, while the raw, schema and maintenance methods run without
 * it. UpdateOrInsert chains IsExist with Update or Insert, taking the lock once for each step.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using Shared.Data;
using System.Runtime.CompilerServices;
using System.Data.SqlClient;

namespace Shared.Data.SQL
{
    public class SQL : IDisposable , ISql
    {
        /// <summary>
        /// Opened once in the constructor and reused by every method; nothing reopens it, so calls
        /// made after Dispose fail on the closed connection.
        /// </summary>
        private readonly SqlConnection _SqlConnection;

        public string ConnectionString { get; set; }



        private Dictionary<string, string> dicInsertQuery = new Dictionary<string, string>();
        private Dictionary<string, QueryPair> dicUpdateQuery = new Dictionary<string, QueryPair>();
        private Dictionary<string, QueryPair> dicSelectObjQuery = new Dictionary<string, QueryPair>();
        private Dictionary<string, QueryPair> dicSelectStrQuery = new Dictionary<string, QueryPair>();
        private Dictionary<string, QueryPair> dicDeleteQuery = new Dictionary<string, QueryPair>();

        // One lock for every command, since the one connection serves one command at a time.
        private readonly object lockConnection = new object();
      

        public SQL(string server, string initialcatalogue)
        {
            // AddTypeHandler registers with Dapper's static SqlMapper, so these handlers apply to
            // all Dapper calls in the process, and each new instance registers them again.
            SqlMapper.AddTypeHandler(new DateTimeTypeHandler());
            SqlMapper.AddTypeHandler(new DateTimeOffsetTypeHandler());
            SqlMapper.AddTypeHandler(new GuidTypeHandler());
            // The builder parses the formatted string, then sets intent and integrated security
            // explicitly; its ToString output is the normalized string stored in ConnectionString.
            var builder = new SqlConnectionStringBuilder()
            {
                ConnectionString = $@"server={server};Integrated Security=SSPI;Initial Catalog={initialcatalogue}",
                ApplicationIntent = ApplicationIntent.ReadWrite,    
                IntegratedSecurity = true
            };
            ConnectionString = builder.ToString();
            _SqlConnection = new SqlConnection(ConnectionString);
            _SqlConnection.Open();
        }

        public void Dispose()
        {
            if (_SqlConnection != null)
            {
                _SqlConnection.Close();
                _SqlConnection.Dispose();
            }
        }
        public void GetTables()
        {
            const string sql = "SELECT name FROM sys.tables ORDER BY 1";
            _SqlConnection.Query(sql).AsList();
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Execute(string query)
        {
            // While a local transaction from BeginTransaction is pending on this connection,
            // SqlClient rejects commands that are not enlisted in it, and this command never is.
            using var c = new SqlCommand(query, _SqlConnection);
            c.ExecuteNonQuery();
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public object ExecuteScalar(string query)
        {
            return _SqlConnection.ExecuteScalar(query);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<T> Query<T>(string query)
        {
            // The true argument makes Dapper buffer every row into a list before returning, so the
            // reader is closed and the connection is free for the next command.
            return _SqlConnection.Query<T>(query, null, null, true, null, null);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IDbTransaction BeginTransaction()
        {
            // The object returned is a SqlTransaction, which derives from DbTransaction, so it can
            // be cast and passed to the CRUD methods that take a DbTransaction.
            return _SqlConnection.BeginTransaction();
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Commit(DbTransaction tran)
        {
            tran.Commit();
        }

        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CreateTable(Type type)
        {
            // The table statement runs before the index statement because the index needs the
            // table to exist.
            string CreateTableQuery = SqlHelper.BuildCreateTableQuery(type, Shared.Data.DbType.SQL);
            string CreateIndexQuery = SqlHelper.BuildCreateIndexQuery(type);
            using (var c = new SqlCommand(CreateTableQuery, _SqlConnection ))
            {
                c.ExecuteNonQuery();
            }

            using (var c = new SqlCommand(CreateIndexQuery, _SqlConnection ))
            {
                c.ExecuteNonQuery();
            }

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CompactDatabase()
        {
            // Database id 0 tells DBCC SHRINKDATABASE to shrink the database this connection is
            // using.
            using (var c = new SqlCommand("DBCC SHRINKDATABASE(0)", _SqlConnection))
            {
                c.ExecuteNonQuery();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RebuildIndex()
        {
            // The SELECT appends one statement per row of sys.tables into @sql, and sp_executesql
            // runs them all as one batch; for tables dbo.A and dbo.B, @sql becomes "ALTER INDEX
            // ALL ON [dbo].[A] REBUILD;ALTER INDEX ALL ON [dbo].[B] REBUILD;".
            using (var c = new SqlCommand("DECLARE @sql nvarchar(max) = N''; SELECT @sql += N'ALTER INDEX ALL ON ' + QUOTENAME(SCHEMA_NAME(schema_id)) + N'.' + QUOTENAME(name) + N' REBUILD;' FROM sys.tables; EXEC sp_executesql @sql;", _SqlConnection))
            {
                c.ExecuteNonQuery();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DropTable(Type type)
        {
            using (var c = new SqlCommand(SqlHelper.BuildDropTableQuery(type), _SqlConnection ))
            {
                c.ExecuteNonQuery();
            }

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsTableExist(Type type)
        {
            // The type must carry TableAttribute; without it the cast yields null and reading Name
            // throws.
            TableAttribute attribute = (TableAttribute)type.GetCustomAttribute(typeof(TableAttribute));
            return _SqlConnection.Query(
                "SELECT name FROM sys.tables WHERE name = @name;",
                new { name = attribute.Name }
                ).AsList().Count == 1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsExist<tc>(object obj, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                // obj both shapes the WHERE part built by SqlHelper and supplies its parameter
                // values; Any is true once one buffered row came back.
                return _SqlConnection.Query<tc>(SqlHelper.BuildSelectQuery(typeof(tc), false, false, obj), obj, transaction).Any();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void UpdateOrInsert<tc>(object obj, DbTransaction transaction = null)
        {
            // A matching row sends obj to the keyed Update overload, and no match inserts it.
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
                var query = SqlHelper.BuildInsertQuery(obj.GetType());
                _SqlConnection.Execute(query, obj, transaction);
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void InsertRange(IEnumerable<object> objects, DbTransaction transaction = null)
        {
            lock (lockConnection)
            { 
                // The first element's type picks the insert text for every element, and First
                // throws on an empty sequence; with an array, Dapper runs the command once per
                // element, so three objects give three executions of the same statement.
                var query = SqlHelper.BuildInsertQuery(objects.First().GetType());
                if(objects.Count() == 1)
                {
                    _SqlConnection.Execute(query, objects.First(), transaction);
                }
                else
                {
                    _SqlConnection.Execute(query, objects.ToArray(), transaction);
                }
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Update(object obj, string condition, DbTransaction transaction = null)
        {
            lock (lockConnection)
            { 
                // A non-blank condition is added with " WHERE " and a semicolon, so "Id = 5" ends
                // the query as "WHERE Id = 5;"; a blank one leaves the builder's text unchanged.
                var query = SqlHelper.BuildUpdateQuery(obj.GetType(), true, false);
                if (!string.IsNullOrWhiteSpace(condition))
                {
                    query += " WHERE " + condition + ";";
                }
                _SqlConnection.Execute(query, obj, transaction);
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Update(object obj, DbTransaction transaction = null)
        {
            lock (lockConnection)
            { 
                var query = SqlHelper.BuildUpdateQuery(obj.GetType(),true, true, obj);
                _SqlConnection.Execute(query, obj, transaction);
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<tc> Select<tc>(string condition = null, string table = null)
        {
            lock (lockConnection)
            { 
                // Unlike Update, the condition is appended exactly as given, with only a semicolon
                // and no added keyword or space, so its text must fit directly after the builder's
                // output.
                var query = SqlHelper.BuildSelectQuery(typeof(tc), false, true);
                if (!string.IsNullOrWhiteSpace(condition))
                {
                    query += condition + ";";
                }
                // Dapper buffers by default here, so all rows are read before the lock is
                // released.
                return _SqlConnection.Query<tc>(query);
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<tc> Select<tc>(object obj,string table = null)
        {
            lock (lockConnection)
            { 
                // obj supplies the parameter values for the filter the builder derives from it.
                var query = SqlHelper.BuildSelectQuery(typeof(tc), false, false, obj);
                return _SqlConnection.Query<tc>(query, obj);
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int Delete<tc>(string condition = null, DbTransaction transaction = null)
        {
            lock (lockConnection)
            {
                // The condition is appended raw with no semicolon; Execute returns the number of
                // rows deleted, and with no condition the builder's statement runs alone.
                var query = SqlHelper.BuildDeleteQuery(typeof(tc));
                if (!string.IsNullOrWhiteSpace(condition))
                {
                    query += condition;
                }
                return _SqlConnection.Execute(query, null, transaction);
            }
        }



        /// <summary>
        /// Holds query text together with a primary-key name and two type flags; the dictionaries
        /// at the top of the class store it as their values.
        /// </summary>
        public class QueryPair
        {
            public string Query { get; set; }
            public string PrimaryKey { get; set; }
            public bool IsDateTime { get; set; }
            public bool IsString { get; set; }
        }




    }
}
