/*
 * Stand-in for dmslib's unit converter: reads the unit table of a server's DMS database, a SQLite
 * file here (see DB). value in base unit = value × factor + offset.
 */
using System.Collections.Generic;

namespace dmslib
{
    public class UnitConverter
    {
        public class unitType
        {
            public double factor;
            public double offset;
        }

        string connectionString;
        string table;

        /// <summary>
        /// SQLite keeps one database a file, so databaseName has nothing to select.
        /// </summary>
        public UnitConverter(string connectionString, string databaseName, string tableName)
        {
            this.connectionString = connectionString;
            table = "\"" + tableName.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The category's units as { name, description } in table order.
        /// </summary>
        public List<string[]> GetUnitNames(string category)
        {
            return DB.Read(connectionString, "SELECT name, description FROM " + table + " WHERE category = @p0 ORDER BY rowid",
                r => new string[] { r.GetString(0), r.GetString(1) }, category);
        }

        /// <summary>
        /// null when the table has no such unit.
        /// </summary>
        public unitType GetUnitParameters(string unit)
        {
            List<unitType> list = DB.Read(connectionString, "SELECT factor, \"offset\" FROM " + table + " WHERE name = @p0",
                r => new unitType { factor = r.GetDouble(0), offset = r.GetDouble(1) }, unit);
            return list.Count > 0 ? list[0] : null;
        }
    }
}
