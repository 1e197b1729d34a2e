/*
 * Exercises parsing of a line-based key = value file into a SQL filter, a one-line summary and a
 * one-row table, then runs a location query against a SQLite file built on the spot. Read is the
 * entry point for every test: it writes the given lines to a temporary file and hands that path to
 * ControlFile. The last test seeds a database through Insert, so each place appears under one
 * shared ID in every table, before querying it.
 */
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using Xunit;

namespace GeoDB_Display_and_Edit.Tests
{
    public class ControlFileTests
    {
        // Only known keys and no blank line: an unknown item opens a modal MessageBox.
        private static ControlFile Read(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return new ControlFile(path);
        }

        private static void Insert(SqliteConnection connection, string table, params object[] values)
        {
            // Placeholders are positional, so the values must follow the table's column order;
            // three values give "VALUES (@p0, @p1, @p2)".
            SqliteCommand command = new SqliteCommand($"INSERT INTO {table} VALUES ({string.Join(", ", values.Select((value, i) => "@p" + i))})", connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            command.ExecuteNonQuery();
        }

        [Fact]
        public void WhereClause_FiltersOnEachUnitOfTheFile()
        {
            // "AL:GA" becomes a pair of inclusive bounds, while ":Dallas", with an empty lower
            // bound, becomes a plain equality; User does not take part in the filter.
            ControlFile controlFile = Read("User = Ann", "Country = USA", "State = AL:GA", "County = Jefferson", "City = :Dallas");
            Assert.Equal("WHERE Country = 'USA' AND (State >= 'AL' AND State <= 'GA') AND County = 'Jefferson' AND City = 'Dallas'",
                controlFile.WhereClause);
        }

        /// <summary>
        /// Cases cover trimming and quote stripping, doubling of a single quote, a later State line
        /// replacing an earlier one, and an absent Country still being emitted as empty.
        /// </summary>
        [Theory]
        [InlineData("WHERE Country = 'USA'", "Country = USA", "User = Ann")]
        [InlineData("WHERE Country = 'USA' AND City = 'Mobile'", "  Country =  \"USA\" ", "City =  \"Mobile\" ")]
        [InlineData("WHERE Country = 'USA' AND County = 'O''Brien'", "Country = USA", "County = O'Brien")]
        [InlineData("WHERE Country = 'USA' AND State = 'TX'", "Country = USA", "State = AL:GA", "State = TX")]
        [InlineData("WHERE Country = '' AND State = 'TX'", "State = TX")]
        public void WhereClause_FollowsTheRulesOfTheFile(string expected, params string[] lines)
        {
            Assert.Equal(expected, Read(lines).WhereClause);
        }

        [Fact]
        public void ToString_ShowsUserCountryAndUnitsInUse()
        {
            // The two spaces come from the unit part being appended with its leading " AND".
            Assert.Equal("Ann: USA  AND State = 'TX'", Read("User = Ann", "Country = USA", "State = :TX").ToString());
        }

        [Fact]
        public void DataTable_ShowsEveryBoundInUse()
        {
            DataRow row = Read("User = Ann", "Country = USA", "State = AL:GA", "County = Jefferson", "City = :Dallas").DataTable.Rows[0];
            // The table keeps each bound as written in the file, colon included.
            Assert.Equal(new object[] { "Ann", "USA", "AL:GA", "Jefferson", ":Dallas" }, row.ItemArray);
        }

        [Fact]
        public void GetLocations_ListsTheMatchingPlacesInOrder()
        {
            DbConnectionStringBuilder settings = new DbConnectionStringBuilder() { ConnectionString = MSAccessHelper.ConnectionString() };
            string database = settings["Data Source"].ToString().Replace('\\', '/');
            Directory.CreateDirectory(Path.GetDirectoryName(database));
            // Deleting first lets the schema script run against an empty file on every run.
            File.Delete(database);
            using (SqliteConnection connection = new SqliteConnection($"Data Source={database}"))
            {
                connection.Open();
                new SqliteCommand(File.ReadAllText("../../../../stubs/GeoDB.sql"), connection).ExecuteNonQuery();
                // Each place gets its own row, of the same ID, in every name table.
                foreach (object[] place in new[]
                {
                    new object[] { 1, "USA", "GA", "Fulton", "Atlanta", 33.75, -84.39 },
                    new object[] { 2, "USA", "AL", "Jefferson", "Birmingham", 33.52, -86.80 },
                    new object[] { 3, "USA", "TX", "Dallas", "Dallas", 32.78, -96.80 },
                    new object[] { 4, "Canada", "BC", "Metro Vancouver", "Vancouver", 49.28, -123.12 },
                    new object[] { 5, "USA", "AL", "Jefferson", "Bessemer", 33.40, -86.95 }
                })
                {
                    Insert(connection, "tblCountry", place[0], place[1]);
                    Insert(connection, "tblState", place[0], place[2]);
                    Insert(connection, "tblCounty", place[0], place[3]);
                    Insert(connection, "tblCity", place[0], place[4]);
                    Insert(connection, "tblPlace", place[0], place[0], place[0], place[0], place[0], place[5], place[6]);
                }
            }

            // AL:GA keeps the Alabama and Georgia places and drops Texas and Canada; the expected
            // order matches sorting by state, county, then city.
            DataTable places = MSAccessHelper.GetLocations(Read("Country = USA", "State = AL:GA"));
            Assert.Equal(new[] { "5 Bessemer Jefferson AL", "2 Birmingham Jefferson AL", "1 Atlanta Fulton GA" },
                places.Rows.Cast<DataRow>().Select(row => $"{row["IDPlace"]} {row["City"]} {row["County"]} {row["State"]}"));
        }
    }
}
