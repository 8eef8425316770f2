/*
 * Contract for a data access layer. It covers raw Execute and Query, transactions, creating and
 * dropping tables, compaction and index rebuild, and entity reads and writes keyed by the type
 * parameter tc. Write methods take an optional transaction that defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Shared.Data
{
    public interface ISql
    {
        void Execute(string query);
        IEnumerable<T> Query<T>(string query);
        IDbTransaction BeginTransaction();
        /// <summary>
        /// BeginTransaction returns IDbTransaction, but Commit and the transaction parameters take
        /// DbTransaction. The returned object must therefore be cast before it is passed back.
        /// </summary>
        void Commit(DbTransaction tran);
        void CreateTable(Type type);
        void CompactDatabase();
        void RebuildIndex();
        void DropTable(Type type);
        bool IsTableExist(Type type);
        bool IsExist<tc>(object obj, DbTransaction transaction = null);
        void UpdateOrInsert<tc>(object obj, DbTransaction transaction = null);
        void Insert(object obj, DbTransaction transaction = null);
        void InsertRange(IEnumerable<object> objects, DbTransaction transaction = null);
        void Update(object obj, string condition, DbTransaction transaction = null);
        void Update(object obj, DbTransaction transaction = null);
        IEnumerable<tc> Select<tc>(string condition = null, string table = null);
        IEnumerable<tc> Select<tc>(object obj, string table = null);
        int Delete<tc>(string condition = null, DbTransaction transaction = null);
    }

    
}
