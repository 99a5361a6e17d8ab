/*
 * Stand-in for dmslib's DMS database access. The DMS database is an SQL Server that can't be had
 * here: each server is a SQLite file, <main folder>/<server>.db, made from dms.sql (copied beside
 * the program) when it doesn't exist yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using dct;

namespace dmslib
{
    public class DB
    {
        MainData mainData;
        string connectionString;

        /// <summary>
        /// Reads the local server's jobs, devices and channels.
        /// </summary>
        public DB(MainData mainData)
        {
            this.mainData = mainData;
            connectionString = GetConnectionString(Environment.MachineName, mainData);
        }

        public static string GetConnectionString(string ip, MainData mainData)
        {
            return new SqliteConnectionStringBuilder { DataSource = Path.Combine(mainData.mainDirectoryPath, ip + ".db") }.ToString();
        }

        /// <summary>
        /// Machine name first, then primary, secondary and each connected server; empty names and
        /// repeats are left out.
        /// </summary>
        public static List<ServerIpAndPortType> GetServerList(string machineName, string primaryServer, string secondaryServer, List<string> serverIpList, string sqlServerName)
        {
            List<string> ips = new List<string> { machineName, primaryServer, secondaryServer };
            ips.AddRange(serverIpList);

            List<ServerIpAndPortType> serverList = new List<ServerIpAndPortType>();
            foreach (string ip in ips)
            {
                if (!string.IsNullOrEmpty(ip) && !serverList.Exists(x => string.Equals(x.ip, ip, StringComparison.OrdinalIgnoreCase)))
                    serverList.Add(new ServerIpAndPortType { ip = ip, port = sqlServerName });
            }
            return serverList;
        }

        /// <summary>
        /// Runs a query with the values as parameters @p0, @p1, … and gives one item a row.
        /// </summary>
        internal static List<T> Read<T>(string connectionString, string sql, Func<SqliteDataReader, T> row, params object[] values)
        {
            string filepath = new SqliteConnectionStringBuilder(connectionString).DataSource;
            string schema = File.Exists(filepath) ? null : File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dms.sql"));

            List<T> list = new List<T>();
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                if (schema != null)
                {
                    command.CommandText = schema;
                    command.ExecuteNonQuery();
                }

                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read()) list.Add(row(reader));
                }
            }
            return list;
        }

        internal static List<JobType> ReadJobs(string connectionString)
        {
            return Read(connectionString, "SELECT identifier, name, startJob, stopJob FROM jobs ORDER BY startJob", r => new JobType
            {
                identifier = r.GetString(0),
                name = r.GetString(1),
                startJob = r.GetDateTime(2),
                stopJob = r.IsDBNull(3) ? default(DateTime) : r.GetDateTime(3)
            });
        }

        public List<JobType> ReadJobList()
        {
            return ReadJobs(connectionString);
        }

        /// <summary>
        /// The stand-in's names are kept as they are shown, so the dictionary has nothing to translate.
        /// </summary>
        public List<UnitType> ReadUnitList(string identifier, LngDictionary dictionary)
        {
            return Read(connectionString, "SELECT connection, nameUser FROM units WHERE jobIdentifier = @p0 ORDER BY rowid",
                r => new UnitType { connection = r.GetString(0), nameUser = r.GetString(1) }, identifier);
        }

        public List<ChannelType> ReadChannelList(string identifier, string connection, LngDictionary dictionary)
        {
            return Read(connectionString, "SELECT name, nameUser, unit, unitUser FROM channels WHERE jobIdentifier = @p0 AND unitConnection = @p1 ORDER BY rowid",
                r => new ChannelType { name = r.GetString(0), nameUser = r.GetString(1), unit = r.GetString(2), unitUser = r.GetString(3) }, identifier, connection);
        }

        /// <summary>
        /// The highest data line id of the channels' job on the channels' server, 0 when there is none.
        /// </summary>
        public int ReadTheHighestId(List<ChannelViewType> channelList)
        {
            return Read(GetConnectionString(channelList[0].serverIp, mainData), "SELECT IFNULL(MAX(lineId), 0) FROM data WHERE jobIdentifier = @p0",
                r => r.GetInt32(0), channelList[0].identifier)[0];
        }

        /// <summary>
        /// The first line with an id above lastId, one value a channel in channelList order, each
        /// converted to the channel's chosen unit; false when there is no such line. A channel the
        /// line has no value for gives 0.
        /// </summary>
        public bool ReadDataLineAllChannels(int lastId, List<ChannelViewType> channelList, bool exportModifiedData, out List<float> aRecord, out DateTime dt, out int newLastId, out int theHighestId)
        {
            theHighestId = ReadTheHighestId(channelList);
            aRecord = new List<float>();
            dt = default(DateTime);
            newLastId = lastId;

            var rows = Read(GetConnectionString(channelList[0].serverIp, mainData),
                "SELECT lineId, dateTime, unitConnection, channelName, value, modifiedValue FROM data WHERE jobIdentifier = @p0 AND lineId = "
                + "(SELECT MIN(lineId) FROM data WHERE jobIdentifier = @p0 AND lineId > @p1)",
                r => (id: r.GetInt32(0), dt: r.GetDateTime(1), unitConnection: r.GetString(2), channelName: r.GetString(3),
                    value: exportModifiedData && !r.IsDBNull(5) ? r.GetDouble(5) : r.GetDouble(4)),
                channelList[0].identifier, lastId);
            if (rows.Count == 0) return false;

            newLastId = rows[0].id;
            dt = rows[0].dt;
            foreach (ChannelViewType channel in channelList)
            {
                int i = rows.FindIndex(x => x.unitConnection == channel.unitConnection && x.channelName == channel.channelName);
                double value = i == -1 ? 0 : rows[i].value;
                aRecord.Add((float)(((value * channel.A0 + channel.B0) - channel.B1) / channel.A1));
            }
            return true;
        }
    }
}
