/*
 * Selects which column type names ColumnAttribute.Schema produces for each engine.
 */
namespace Shared.Data
{
    public enum DbType { SQLite = 0 , SQL = 1, MySQL = 2}

   
}
