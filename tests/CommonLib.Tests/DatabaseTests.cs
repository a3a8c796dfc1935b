/*
 * Integration tests for Database against the server named by LOGBOOK_CONNSTRING. Each test works
 * on rows under a fresh unique name, so tests and repeated runs don't see each other's data. They
 * check what each query helper returns: new ids, affected-row counts, scalars, tables, or null
 * when nothing comes back. ModelTests reuses the helpers here.
 */
using CommonLib.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace CommonLib.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the connection string is set before each
        /// one.
        /// </summary>
        public DatabaseTests()
        {
            useLocalServer();
        }

        internal static void useLocalServer()
        {
            // Throwing here stops every test with one clear message when the variable is missing.
            Database.connString = Environment.GetEnvironmentVariable("LOGBOOK_CONNSTRING")
                ?? throw new InvalidOperationException("LOGBOOK_CONNSTRING is not set: run the tests through scripts/with-db.sh");
        }

        internal static string uniqueName()
        {
            // The N format gives 32 hex digits without hyphens, so names from separate tests and
            // runs don't collide.
            return "t-" + Guid.NewGuid().ToString("N");
        }

        internal static int insertAircraft(string name)
        {
            // Values bind by position: the first array element fills @param0, the next @param1,
            // and so on.
            return new Database().insertCommand("INSERT INTO aircraft(name) VALUES(@param0);", new string[] { name });
        }

        [Fact]
        public void queryCommandAndScalarTakeParameters()
        {
            string name = uniqueName();
            int id = insertAircraft(name);

            DataTable dt = new Database().queryCommand("SELECT id, name FROM aircraft WHERE name = @param0", new string[] { name });
            Assert.Single(dt.Rows);
            Assert.Equal(id, Convert.ToInt32(dt.Rows[0]["id"]));
            Assert.Equal(name, new Database().queryCommandScalar("SELECT name FROM aircraft WHERE id = @param0", new string[] { id.ToString() }));
            // An id with no matching row gives null rather than an empty string.
            Assert.Null(new Database().queryCommandScalar("SELECT name FROM aircraft WHERE id = @param0", new string[] { "-1" }));
        }

        [Fact]
        public void insertCommandReturnsNewId()
        {
            string name = uniqueName();
            int first = insertAircraft(name);
            int second = insertAircraft(name);

            // The same name can be inserted twice without error, and each insert gets a larger id.
            Assert.True(second > first);
            Assert.Equal(name, new Database().queryScalar("SELECT name FROM aircraft WHERE id = " + second));
        }

        [Fact]
        public void nonQueryCommandReturnsRowsTouched()
        {
            string name = uniqueName();
            insertAircraft(name);
            insertAircraft(name);

            // Both rows carry the name, so the update reports 2; the final delete finds nothing
            // left and reports 0.
            Assert.Equal(2, new Database().nonQueryCommand("UPDATE aircraft SET name = @param0 WHERE name = @param1", new string[] { name + "-x", name }));
            Assert.Equal(2, new Database().nonQueryCommand("DELETE FROM aircraft WHERE name = @param0", new string[] { name + "-x" }));
            Assert.Equal(0, new Database().nonQueryCommand("DELETE FROM aircraft WHERE name = @param0", new string[] { name + "-x" }));
        }

        [Fact]
        public void insertUpdateDictionaryInsertsThenUpdates()
        {
            string name = uniqueName();
            // With no condition the dictionary keys become columns of a new row; adding a
            // condition below turns the call into an update of the matching rows.
            new Database().insertUpdateDictionary("aircraft", new Dictionary<string, object> { { "name", name } });
            string id = new Database().queryCommandScalar("SELECT id FROM aircraft WHERE name = @param0", new string[] { name });
            Assert.NotNull(id);

            new Database().insertUpdateDictionary("aircraft", new Dictionary<string, object> { { "name", name + "-x" } }, "id = " + id);
            Assert.Equal(name + "-x", new Database().queryCommandScalar("SELECT name FROM aircraft WHERE id = @param0", new string[] { id }));
        }

        [Fact]
        public void plainSqlQueries()
        {
            string name = uniqueName();
            // A statement with no result set makes query return null instead of an empty table.
            Assert.Null(new Database().query("INSERT INTO aircraft(name) VALUES('" + name + "')"));
            Assert.Single(new Database().query("SELECT id FROM aircraft WHERE name = '" + name + "'").Rows);
            Assert.Equal(1, new Database().nonQueryUpdate("UPDATE aircraft SET name = '" + name + "-x' WHERE name = '" + name + "'"));
            // The trailing % lets LIKE match the renamed row, since the suffix was appended to the
            // name.
            Assert.Equal(name + "-x", new Database().queryScalar("SELECT name FROM aircraft WHERE name LIKE '" + name + "%'"));
            Assert.Null(new Database().queryScalar("DELETE FROM aircraft WHERE name = '" + name + "-x'"));
        }

        [Fact]
        public void severalCommandsOnOneConnection()
        {
            string name = uniqueName();
            // The In variants run on the connection opened here, which stays open until close.
            Database db = new Database();
            db.open();
            int id = db.insertCommandIn("INSERT INTO aircraft(name) VALUES(@param0);", new string[] { name });
            Assert.Equal(1, db.nonQueryCommandIn("UPDATE aircraft SET name = @param0 WHERE id = @param1", new string[] { name + "-x", id.ToString() }));
            Assert.Single(db.queryCommandIn("SELECT id FROM aircraft WHERE id = @param0", new string[] { id.ToString() }).Rows);
            Assert.Equal(name + "-x", db.queryCommandScalarIn("SELECT name FROM aircraft WHERE id = @param0", new string[] { id.ToString() }));
            Assert.Equal(name + "-x", db.queryScalarIn("SELECT name FROM aircraft WHERE id = " + id));
            Assert.Single(db.queryIn("SELECT id FROM aircraft WHERE id = " + id).Rows);
            Assert.Equal(1, db.nonQueryUpdateIn("DELETE FROM aircraft WHERE id = " + id));
            db.close();
        }

        [Fact]
        public void generateMd5GivesUpperCaseHex()
        {
            // The digest is expected as 32 uppercase hex characters.
            Assert.Equal("5D41402ABC4B2A76B9719D911017C592", Database.GenerateMd5("hello"));
        }
    }
}
