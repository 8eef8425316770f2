/*
 * Person is mapped to a table by Table, Column and Index attributes. One test drives the SQLite
 * wrapper over a temp database file through create, insert, select, update, update-or-insert and
 * delete. The other checks the SQL text built by SqlHelper and the column types that
 * ColumnAttribute.Schema gives for SQL Server.
 */
using Shared.Data;
using Shared.Data.SQLite;
using Xunit;

namespace FolderExplorer.Tests;

[Table(Name = "Person")]
public class Person
{
    [Column(Name = "ID", DataType = typeof(int), IsPrimaryKey = true)]
    public long ID { get; set; }
    [Column(Name = "Name", DataType = typeof(string))]
    [Index("Name")]
    public string Name { get; set; }
    [Column(Name = "Born", DataType = typeof(DateTime))]
    public DateTime Born { get; set; }
    [Column(Name = "Left", DataType = typeof(DateTime?), CanBeNull = true)]
    public DateTime? Left { get; set; }
    private int Visits { get; set; }
}

public class SQLiteTests
{
    [Fact]
    public void TableLifecycleOnAFile()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        try
        {
            using var db = new SQLite(file);
            Assert.False(db.IsTableExist(typeof(Person)));
            db.CreateTable(typeof(Person));
            Assert.True(db.IsTableExist(typeof(Person)));

            // Adding ticks gives Born a sub-second part, so the check after the update-or-insert
            // shows the value is kept to the tick.
            var born = new DateTime(1990, 5, 17, 8, 30, 15).AddTicks(1329935);
            db.Insert(new Person { Name = "Ann", Born = born });
            // Left was never set, so it reads back as null from the nullable column.
            Assert.Null(db.Select<Person>(" = 1").Single().Left);
            db.InsertRange(new object[] { new Person { Name = "Bob", Born = born.AddDays(1) }, new Person { Name = "Cid", Born = born.AddDays(2) } });
            Assert.Equal(3, db.Select<Person>().Count());

            var bob = Assert.Single(db.Select<Person>(" = 2"));
            Assert.Equal(("Bob", born.AddDays(1)), (bob.Name, bob.Born));

            bob.Name = "Bobby";
            db.Update(bob);
            Assert.Equal(new[] { "Ann", "Bobby", "Cid" }, db.Select<Person>().OrderBy(p => p.ID).Select(p => p.Name));

            // The lookup goes by key: a Person holding only ID 3 finds Cid.
            Assert.True(db.IsExist<Person>(new Person { ID = 3 }));
            // ID 3 exists, so it is updated to Cy; ID 9 does not, so the next call inserts it as a
            // fourth row.
            db.UpdateOrInsert<Person>(new Person { ID = 3, Name = "Cy", Born = born });
            db.UpdateOrInsert<Person>(new Person { ID = 9, Name = "Dee", Born = born });
            Assert.Equal(new[] { "Ann", "Bobby", "Cy", "Dee" }, db.Select<Person>().OrderBy(p => p.ID).Select(p => p.Name));
            Assert.Equal(born, Assert.Single(db.Select<Person>(new Person { ID = 3 })).Born);

            // Delete takes a raw clause and returns the number of rows removed, here only Ann.
            Assert.Equal(1, db.Delete<Person>(" WHERE Name = 'Ann'"));
            Assert.Equal(3, db.Select<Person>().Count());
        }
        finally
        {
            // Pooled connections would keep the file open and make File.Delete fail on Windows, so
            // the pools are cleared first.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(file);
        }
    }

    [Fact]
    public void SqlTextWritesNullsAndSqlServerTypes()
    {
        // The unset Born is the default DateTime; removing its text leaves ('Ann','',NULL), with
        // NULL for the unset Left.
        Assert.EndsWith("VALUES ('Ann','',NULL)", SqlHelper.BuildInsertQuery(typeof(Person), true, new Person { Name = "Ann" }).Replace(new DateTime().ToString(), ""));
        Assert.Contains("Name = NULL", SqlHelper.BuildUpdateQuery(typeof(Person), false, true, new Person()));
        // For DbType.SQL, long maps to bigint, and string with Length 20 maps to nvarchar(20).
        Assert.Equal("bigint", new ColumnAttribute { DataType = typeof(long) }.Schema(Shared.Data.DbType.SQL));
        Assert.Equal("nvarchar(20)", new ColumnAttribute { DataType = typeof(string), Length = 20 }.Schema(Shared.Data.DbType.SQL));
    }
}
