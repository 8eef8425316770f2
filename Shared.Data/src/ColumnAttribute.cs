/*
 * Marks a property as a table column and holds the metadata that the SQL builders read: column
 * name, primary-key and nullability flags, a CLR data type and a length. Schema turns this
 * metadata into a column type string for one DbType by matching DataType against fixed lists of
 * CLR types. A type outside those lists gives null, and string.Format writes that null into CREATE
 * TABLE text as an empty type. Each instance returns its own GUID as TypeId, so instances are told
 * apart instead of being grouped by attribute class.
 */
using System;

namespace Shared.Data
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        private string _name;
        /// <summary>
        /// Created in the constructor and returned from TypeId.
        /// </summary>
        protected Guid instanceGUID;

        public ColumnAttribute()
        {
            this.instanceGUID = Guid.NewGuid();
        }

        public string Name { 
            get { return this._name; }
            set { this._name = value; }
        }

        public virtual bool IsPrimaryKey { get; set; }
        public virtual bool CanBeNull { get; set; }
        /// <summary>
        /// Schema compares DataType by exact Type identity, so int? matches none of the integer
        /// entries and gives null. DateTime? and DateTimeOffset? are listed only under SQLite.
        /// </summary>
        public virtual Type DataType { get; set; }
        /// <summary>
        /// Schema reads Length only for string, char[] and byte[] under DbType.SQL. -1 means max,
        /// any other nonzero value is the declared size, and 0 leaves the type unresolved.
        /// </summary>
        public virtual int Length { get; set; }
        /// <summary>
        /// Attribute.TypeId normally returns the attribute's class. A per-instance GUID means that
        /// collections which de-duplicate attributes by TypeId, such as TypeDescriptor's
        /// AttributeCollection, keep each instance.
        /// </summary>
        public override object TypeId
        {
            get
            {
                return this.instanceGUID;
            }
        }

        /// <summary>
        /// Returns the column type text for the target engine, or null when the engine or DataType
        /// has no mapping. The caller puts the result directly into CREATE TABLE text.
        /// </summary>
        public string Schema(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.SQLite:
                    // Under SQLite all of these integral types, including bool and the unsigned
                    // 64-bit type, are stored as INTEGER.
                    if (this.DataType == typeof(bool) ||
                        this.DataType == typeof(byte) ||
                        this.DataType == typeof(int) ||
                        this.DataType == typeof(long) ||
                        this.DataType == typeof(ulong) ||
                        this.DataType == typeof(Int16) ||
                        this.DataType == typeof(Int32) ||
                        this.DataType == typeof(Int64) ||
                        this.DataType == typeof(SByte) ||
                        this.DataType == typeof(UInt16) ||
                        this.DataType == typeof(UInt32) ||
                        this.DataType == typeof(UInt64))
                    {
                        return "INTEGER";
                    }
                    else if (this.DataType == typeof(Char) ||
                        this.DataType == typeof(DateTime?) ||
                        this.DataType == typeof(DateTime) ||
                        this.DataType == typeof(DateTimeOffset?) ||
                        this.DataType == typeof(DateTimeOffset) ||
                        this.DataType == typeof(decimal) ||
                        this.DataType == typeof(System.Guid) ||
                        this.DataType == typeof(TimeSpan))
                    {
                        // Under SQLite, dates, offsets, time spans, decimals and GUIDs are stored
                        // as TEXT. The date type handlers in this library parse such strings when
                        // they read values back.
                        return "TEXT";
                    }
                    else if (this.DataType == typeof(double) ||
                        this.DataType == typeof(Single))
                    {
                        return "real";
                    }
                    else if (this.DataType == typeof(Byte[]))
                    {
                        return "BLOB";
                    }
                    else if (this.DataType == typeof(string) ||
                        this.DataType == typeof(String))
                    {
                        return "TEXT";
                    }
                    else if (this.DataType == typeof(byte[]))
                    {
                        return "BLOB";
                    }
                    else
                    {
                        // Any other type, such as float? or an enum, falls through to null.
                        return null;
                    }
                // These are SQL Server type names. bool, short, byte and other unlisted types give
                // null.
                case DbType.SQL:
                    if (this.DataType == typeof(int))
                    {
                        return "int";
                    }
                    else if (this.DataType == typeof(Int64) ||
                        this.DataType == typeof(ulong) ||
                        this.DataType == typeof(UInt32) ||
                        this.DataType == typeof(UInt64))
                    {
                        return "bigint";
                    }
                    else if (this.DataType == typeof(DateTime))
                    {
                        return "datetime";
                    }
                    else if (this.DataType == typeof(decimal))
                    {
                        return "decimal";
                    }
                    else if (this.DataType == typeof(double))
                    {
                        return "float";
                    }
                    else if (this.DataType == typeof(DateTimeOffset))
                    {
                        return "datetimeoffset";
                    }
                    else if (
                        this.DataType == typeof(string) ||
                        this.DataType == typeof(String))
                    {
                        // Example: Length 50 gives nvarchar(50) and Length -1 gives nvarchar(max).
                        // Length 0 skips both returns and reaches the final return null.
                        if (this.Length!=0)
                        {
                            if(this.Length == -1)
                            {
                                return "nvarchar(max)";
                            }
                            else
                            {
                                return string.Format("nvarchar({0})", this.Length);
                            }
                            
                        }
                    }
                    else if (
                        this.DataType == typeof(char[]) ||
                        this.DataType == typeof(System.Char[]))
                    {
                        if (this.Length != 0)
                        {
                            if(this.Length == -1)
                            {
                                return "nvarchar(max)";
                            }
                            else
                            {
                                return string.Format("nvarchar({0})", this.Length);
                            }
                            
                        }
                    }
                    else if (
                        this.DataType == typeof(byte[]))
                    {
                        // byte[] follows the same Length rule, producing varbinary(n) or
                        // varbinary(max).
                        if(this.Length!=0)
                        {
                            if (this.Length == -1)
                            {
                                return "varbinary(max)";
                            }
                            else
                            {
                                return string.Format("varbinary({0})", this.Length);
                            }
                        }
                        
                    }
                    else if (this.DataType == typeof(System.Guid))
                    {
                        return "UNIQUEIDENTIFIER";
                    }
                    else
                    {
                        return null;
                    }
                    break;
                // MySQL and any other DbType value have no mapping here and return null.
                default:
                    return null;
            }
            return null;
        }
    }
}
