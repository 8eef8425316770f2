/*
 * Builds and caches a reflected description of an entity class from its Table, Database, Column,
 * Index and Description attributes, then turns that description into SQL text. Each builder calls
 * GetSchema first, and the result is kept in a static list keyed by the type's full name. The
 * builders walk TableSchema.Columns in the order GetSchema collected them and skip entries that
 * have no ColumnAttribute. The column flagged IsPrimaryKey is left out of INSERT and SET lists and
 * is used for WHERE clauses. Parameter markers use the @name form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Shared.Data
{
    /// <summary>
    /// Reflected description of one entity class. Table.Name is the table name that every builder
    /// writes into its SQL.
    /// </summary>
    public class TableSchema
    {
        public TableSchema()
        {
            this.Columns = new List<ColumnSchema>();
        }
        public TableAttribute Table
        {
            get;
            set;
        }

        public DatabaseAttribute Database
        {
            get;
            set;
        }

        public List<ColumnSchema> Columns
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One property that carries at least one of the three attributes. Column is null when only
    /// Index or Description is present, which is why the builders test col?.Column.
    /// </summary>
    public class ColumnSchema
    {
        public ColumnAttribute Column
        {
            get;
            set;
        }

        public IndexAttribute Index { get; set; }

        public DescriptionAttribute Description
        {
            get;
            set;
        }

        public PropertyInfo Property
        {
            get;
            set;
        }
    }

    public static class SqlHelper
    {
        /// <summary>
        /// Schemas cached by Type.FullName. Entries are added once and not removed.
        /// </summary>
        static SortedList<string, TableSchema> schemas = new SortedList<string, TableSchema>();
        /// <summary>
        /// Caches the key column per type name once GetPrimaryKey finds it. A type without a key is
        /// not cached, so it is scanned again on each call.
        /// </summary>
        static SortedList<string, ColumnSchema> primaries = new SortedList<string, ColumnSchema>();

        public static TableSchema GetSchema(Type type)
        {
            TableSchema _schema;
            MemberInfo[] members = null;
            // A cache hit returns the same TableSchema instance, so any change a caller makes to
            // it is seen by every later builder.
            if (schemas.TryGetValue(type.FullName, out _schema))
            {
                return _schema;
            }
            _schema = new TableSchema();
            // Takes public and non-public instance members, so private properties with column
            // attributes are mapped too. Static properties are not mapped.
            members = type.GetMembers(
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.Instance);
            foreach (var c in type.GetCustomAttributes())
            {
                if (c is TableAttribute)
                {
                    _schema.Table = c as TableAttribute;
                }
                if (c is DatabaseAttribute)
                {
                    _schema.Database = c as DatabaseAttribute;
                }
            }
            
            // get types
            foreach (PropertyInfo m in members.Where(f => f.MemberType == MemberTypes.Property))
            {
                ColumnAttribute att = m.GetCustomAttribute(typeof(ColumnAttribute)) as ColumnAttribute;
                DescriptionAttribute des = m.GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;
                IndexAttribute idx = m.GetCustomAttribute(typeof(IndexAttribute)) as IndexAttribute;
                // A property with none of the three attributes is not treated as a column and is
                // skipped.
                if (att!=null || des!=null || idx!=null)
                {
                    _schema.Columns.Add(
                    new ColumnSchema()
                    {
                        Column = att,
                        Index = idx,
                        Description = des,
                        Property = m
                    }
                  );
                }
                

            }
            schemas.Add(type.FullName, _schema);
            return _schema;
        }

        /// <summary>
        /// Returns the first column flagged IsPrimaryKey in schema order, or null when there is
        /// none.
        /// </summary>
        public static ColumnSchema GetPrimaryKey(Type type)
        {
            ColumnSchema col = null;
            if (primaries.TryGetValue(type.FullName, out col))
            {
                return col;
            }

            foreach (var c in GetSchema(type).Columns)
            {
                if (c?.Column != null && c.Column.IsPrimaryKey)
                {
                    primaries.Add(type.FullName, c);
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// DataType comes from the attribute, not from the property type. Example: table T with key
        /// Id (int) and Name (string, CanBeNull) under SQLite gives "CREATE TABLE T (Id INTEGER
        /// PRIMARY KEY AUTOINCREMENT,Name TEXT  NULL)".
        /// </summary>
        public static string BuildCreateTableQuery(Type type, Shared.Data.DbType db, string tablename = null)
        {
            StringBuilder query = new StringBuilder();
            TableSchema schema = SqlHelper.GetSchema(type);
            
            bool IsFirstKey =true;
            query.Append(string.Format("CREATE TABLE {0} (", schema.Table.Name));
            foreach (ColumnSchema col in schema.Columns)
            {
                if (col?.Column != null)
                {
                    if (!IsFirstKey)
                    {
                        query.Append(",");
                    }
                    else
                    {
                        IsFirstKey =false;
                    }
                    // Key columns get no NULL or NOT NULL suffix. AUTOINCREMENT is added whenever
                    // DataType is exactly int, whatever the DbType.
                    if (col.Column.IsPrimaryKey)
                    {
                        query.Append(string.Format("{0} {1} PRIMARY KEY", col.Column.Name, col.Column.Schema(db)));
                        if (col.Column.DataType == typeof(int))
                        {
                            query.Append(" AUTOINCREMENT");
                        }

                    }
                    else
                    {
                        query.Append(string.Format("{0} {1} ", col.Column.Name, col.Column.Schema(db)));
                    }
                    if (!col.Column.IsPrimaryKey)
                    {
                        if (col.Column.CanBeNull)
                        {
                            query.Append(" NULL");
                        }
                        else
                        {
                            query.Append(" NOT NULL");
                        }
                    }
                    
                }
            }
            query.Append(")");
            return query.ToString();
        }

        public static string BuildDropTableQuery(Type type)
        {
            StringBuilder query = new StringBuilder();
            TableSchema schema = SqlHelper.GetSchema(type);

            query.Append(string.Format("DROP TABLE {0} ", schema.Table.Name));
            return query.ToString();
        }

        /// <summary>
        /// Emits one CREATE INDEX statement per indexed column, each ending in a semicolon, all in
        /// one string. Example: "CREATE INDEX Users_ByEmail ON Users(Email);". With no indexed
        /// columns it returns an empty string.
        /// </summary>
        public static string BuildCreateIndexQuery(Type type)
        {
            StringBuilder query = new StringBuilder();
            TableSchema schema = SqlHelper.GetSchema(type);
            
            foreach (ColumnSchema col in schema.Columns)
            {
                if (col?.Index != null)
                {
                    query.Append($"CREATE INDEX {schema.Table.Name}_{col.Index.Name} ON {schema.Table.Name}({col.Column.Name});");
                }
            }
            return query.ToString();

        }
        public static string BuildInsertQuery(Type type, bool IsBracketOnly = false, object obj = null)
        {
            StringBuilder query = new StringBuilder();
            TableSchema schema = SqlHelper.GetSchema(type);

            query.Append($"INSERT INTO {schema.Table.Name} ");
            bool IsFirstKey;
            if (!IsBracketOnly)
            {
                IsFirstKey = true;
                query.Append("(");
                foreach (ColumnSchema col in schema.Columns)
                {
                    if (col?.Column != null && !col.Column.IsPrimaryKey)
                    {
                        if (!IsFirstKey)
                        {
                            query.Append(",");
                        }
                        else
                        {
                            IsFirstKey = false;
                        }
                        query.Append($"{col.Column.Name}");
                    }
                }
                query.Append(")");
            }
            

            if (obj == null)
            {
                IsFirstKey = true;
                query.Append(" VALUES (");
                foreach (ColumnSchema col in schema.Columns)
                {
                    if (col?.Column != null && !col.Column.IsPrimaryKey)
                    {
                        if (!IsFirstKey)
                        {
                            query.Append(",");
                        }
                        else
                        {
                            IsFirstKey = false;
                        }
                        query.Append($"@{col.Property.Name}");

                    }
                }
                query.Append(");");

                
            }
            else
            {
                
                IsFirstKey = true ;
                query.Append(" VALUES (");
                foreach (ColumnSchema col in schema.Columns)
                {
                    if (col?.Column != null && !col.Column.IsPrimaryKey)
                    {
                        Type t = col.Column.DataType;
                        if (!IsFirstKey)
                        {
                            query.Append(",");
                        }
                        else
                        {
                            IsFirstKey = false;
                        }
                        // int, long and bool values are written unquoted through ToString, so a
                        // bool appears as True or False.
                        if (t == typeof(int) || t == typeof(long) || t== typeof(bool))
                        {
                            query.Append($"{col?.Property.GetValue(obj)}");
                        }
                        else
                        {
                            // Other values are quoted with embedded single quotes doubled, so
                            // O'Brien becomes 'O''Brien', and a null becomes NULL. The text comes
                            // from ToString, so dates and decimals follow the current culture.
                            query.Append(col?.Property.GetValue(obj) is object v ? $"'{v.ToString().Replace("'", "''")}'" : "NULL");
                        }

                    }
                }
                // This branch closes with ")" and no semicolon, unlike the parameter branch.
                query.Append(")");
            }


                

            return query.ToString();
        }
        public static string BuildUpdateQuery(Type type, bool IsBracketOnly, bool IsAttachPrimaryCondition, object obj = null)
        {
            StringBuilder query = new StringBuilder();
            TableSchema schema = SqlHelper.GetSchema(type);
            ColumnSchema primaryKey = null;
            bool IsFirstKey = true;
            query.Append(@$"UPDATE {schema.Table.Name} SET ");
            foreach (ColumnSchema col in schema.Columns)
            {
                if (col?.Column != null && col.Column.IsPrimaryKey)
                {
                    primaryKey = col;
                    break;
                }
            }
            
            foreach (ColumnSchema col in schema.Columns)
            {
                if (col?.Column != null)
                {
                    if (col.Column.IsPrimaryKey)
                    {
                        primaryKey = col;
                    }
                    else
                    {
                        Type t = col.Column.DataType;
                        if (!IsFirstKey)
                        {
                            query.Append(",");
                        }
                        else
                        {
                            IsFirstKey = false;
                        }
                        if (IsBracketOnly)
                        {
                            query.Append($"{col.Column.Name} = @{col.Column.Name} ");
                        }
                        else
                        {
                            if (obj != null)
                            {
                                if (t == typeof(int) || t == typeof(long) || t == typeof(bool))
                                {
                                    query.Append($"{col.Column.Name} = {col?.Property.GetValue(obj)}");
                                }
                                else
                                {
                                    query.Append($"{col.Column.Name} = " + (col?.Property.GetValue(obj) is object v ? $"'{v.ToString().Replace("'", "''")}'" : "NULL"));
                                }
                            }
                        }

                    }
                }
            }
            // When obj is given, the WHERE clause uses @PropertyName for the key, so the key value
            // must still be supplied as a parameter with that name.
            if (obj != null)
            {
                if (primaryKey != null)
                {
                    query.Append(@$" WHERE {primaryKey.Column.Name} = @{primaryKey.Property.Name}");
                }
            }
            else
            {
                // With IsAttachPrimaryCondition, the text ends right after the key column name, as
                // in "UPDATE T SET ... WHERE Id", and the comparison must be appended to it.
                if (IsAttachPrimaryCondition && primaryKey != null)
                {
                    query.Append(@$" WHERE {primaryKey.Column.Name}");
                }

            }

            return query.ToString();
        }

        public static string BuildSelectQuery(Type type, bool IsBracket = false, bool isSimpleFilter = false, object obj = null)
        {
            StringBuilder query = new StringBuilder();
            TableSchema schema = SqlHelper.GetSchema(type);
            ColumnSchema primaryKey = null;

            bool IsFirstKey = true;
            query.Append(@$"SELECT ");

            if (IsBracket)
            {
                foreach (var col in schema.Columns)
                {
                    if (col?.Column != null)
                    {
                        if (!IsFirstKey)
                        {
                            query.Append(",");
                        }
                        else
                        {
                            IsFirstKey = false;
                        }
                        query.Append($"{col.Column.Name}");
                        if (col.Column.IsPrimaryKey)
                        {
                            primaryKey = col;
                        }
                    }
                }
            }
            else
            {
                // The key is still found without the column list because the WHERE forms below
                // need it.
                foreach (ColumnSchema col in schema.Columns)
                {
                    if (col?.Column != null && col.Column.IsPrimaryKey)
                    {
                        primaryKey = col;
                        break;
                    }
                }
                query.Append(" * ");
            }

            query.Append($@" FROM {schema.Table.Name}");

            if (obj != null)
            {
                if (primaryKey != null)
                {
                    query.Append(@$" WHERE {primaryKey.Column.Name} = @{primaryKey.Property.Name}");
                }
            }
            else
            {
                if (isSimpleFilter && primaryKey != null)
                {
                    query.Append(@$" WHERE {primaryKey.Column.Name}");
                }

            }


            return query.ToString();
        }
        /// <summary>
        /// Uses the last column flagged as key. A true flag ends the text after WHERE and the key
        /// column name, to be completed by the caller.
        /// </summary>
        public static string BuildMaxPrimaryQuery(Type type, bool IsAttachPrimaryCondition)
        {
            TableSchema schema = SqlHelper.GetSchema(type);
            ColumnSchema primaryKey = null;

            foreach (var col in schema.Columns)
            {
                if (col?.Column != null)
                {
                    if (col.Column.IsPrimaryKey)
                    {
                        primaryKey = col;
                    }
                }
            }


            if(IsAttachPrimaryCondition)
            {
                return $@"SELECT MAX({primaryKey.Column.Name}) FROM {schema.Table.Name} WHERE {primaryKey.Column.Name}";
            }
            else
            {
                return $"SELECT MAX({primaryKey.Column.Name}) FROM {schema.Table.Name}";
            }
            
            
        }

        /// <summary>
        /// Same as BuildMaxPrimaryQuery, but with MIN.
        /// </summary>
        public static string BuildMinPrimaryQuery(Type type, bool IsAttachPrimaryCondition)
        {
            TableSchema schema = SqlHelper.GetSchema(type);
            ColumnSchema primaryKey = null;

            foreach (var col in schema.Columns)
            {
                if (col?.Column != null)
                {
                    if (col.Column.IsPrimaryKey)
                    {
                        primaryKey = col;
                    }
                }
            }


            if (IsAttachPrimaryCondition)
            {
                return $@"SELECT MIN({primaryKey.Column.Name}) FROM {schema.Table.Name} WHERE {primaryKey.Column.Name}";
            }
            else
            {
                return $"SELECT MIN({primaryKey.Column.Name}) FROM {schema.Table.Name}";
            }


        }
        /// <summary>
        /// Counts every row of the mapped table. The key column is not consulted.
        /// </summary>
        public static string BuildCountPrimaryQuery(Type type)
        {
            TableSchema schema = SqlHelper.GetSchema(type);
            

            return $"SELECT COUNT(*) FROM {schema.Table.Name}";
            

        }

        /// <summary>
        /// Without obj or the flag, the result is "DELETE FROM T", which removes every row.
        /// </summary>
        public static string BuildDeleteQuery(Type type, bool IsAttachPrimaryCondition = false, object obj = null)
        {
            StringBuilder query = new StringBuilder();
            TableSchema schema = SqlHelper.GetSchema(type);
            ColumnSchema primaryKey = null;

            foreach (ColumnSchema col in schema.Columns)
            {
                if (col?.Column != null)
                {
                    if (col.Column.IsPrimaryKey)
                    {
                        primaryKey = col;
                    }
                }
            }

            
            query.Append($"DELETE FROM {schema.Table.Name}");

            // obj only turns on the key = @PropertyName clause. Its values are not read here.
            if (obj != null)
            {
                if (primaryKey != null)
                {
                    query.Append(@$" WHERE {primaryKey.Column.Name} = @{primaryKey.Property.Name}");
                }
            }
            else
            {
                if (IsAttachPrimaryCondition && primaryKey != null)
                {
                    query.Append(@$" WHERE {primaryKey.Column.Name}");
                }

            }


            return query.ToString();
        }
    }
}
