/*
 * Kinds of data source: none, table, view, stored procedure or function.
 */
namespace Shared.Data
{
    public enum SourceType { NA, Table, View, StoredProcedure, Function }

    
    
}
