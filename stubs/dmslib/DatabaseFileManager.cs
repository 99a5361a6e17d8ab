/*
 * Stand-in for dmslib's writer of the FACT database file, a Microsoft Access file that can't be
 * written here: a SQLite file under the given .mdb name, with a table of the records (Data) and the
 * unit chosen for each enabled channel (Units). FACT itself can't open it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace dmslib
{
    public class DatabaseFileManager
    {
        public class MedcoDataFormat
        {
            public DateTime dateTime;
            public float depth;
            public float tubePressure;
            public float wellHeadPressure;
            public float weight;
            public float pumpRate;
            public float pumpTotal;
            public float n2Rate;
            public float n2Total;
            public float flowbackRate;
            public float speed;
        }

        static readonly FieldInfo[] fields = typeof(MedcoDataFormat).GetFields();

        string filename;
        string connectionString;

        public DatabaseFileManager(string filename)
        {
            this.filename = filename;
            // Without pooling no connection keeps the file open, so it can be replaced.
            connectionString = new SqliteConnectionStringBuilder { DataSource = filename, Pooling = false }.ToString();
        }

        public bool CreateDatabaseFile(out string message, bool overwrite, CoiledTubingSettings coiledTubingSettings)
        {
            return Try(out message, () =>
            {
                if (File.Exists(filename))
                {
                    if (!overwrite) throw new IOException("File '" + filename + "' already exists");
                    File.Delete(filename);
                }

                Write(command =>
                {
                    command.CommandText = "CREATE TABLE Data (" + string.Join(", ", fields.Select(f => f.Name + (f.FieldType == typeof(DateTime) ? " TEXT" : " REAL"))) + ");"
                        + "CREATE TABLE Units (channel TEXT, unit TEXT)";
                    command.ExecuteNonQuery();

                    command.CommandText = "INSERT INTO Units (channel, unit) VALUES (@channel, @unit)";
                    foreach (CoiledTubingSettings.CTFChannelData channel in coiledTubingSettings.Channels.Where(x => x.isEnabled))
                    {
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@channel", channel.Channel.ToString());
                        command.Parameters.AddWithValue("@unit", (object)channel.SelectedUnit ?? DBNull.Value);
                        command.ExecuteNonQuery();
                    }
                });
            });
        }

        public bool ClearDataInDbFile(out string message)
        {
            return Try(out message, () => Write(command =>
            {
                command.CommandText = "DELETE FROM Data";
                command.ExecuteNonQuery();
            }));
        }

        public bool AddRecordToDbFile(MedcoDataFormat record, CoiledTubingSettings coiledTubingSettings, out string message)
        {
            return AddRecordToDbFile(new List<MedcoDataFormat> { record }, coiledTubingSettings, out message);
        }

        /// <summary>
        /// Adds the records in one transaction.
        /// </summary>
        public bool AddRecordToDbFile(List<MedcoDataFormat> records, CoiledTubingSettings coiledTubingSettings, out string message)
        {
            return Try(out message, () => Write(command =>
            {
                command.CommandText = "INSERT INTO Data VALUES (" + string.Join(", ", fields.Select(f => "@" + f.Name)) + ")";
                foreach (MedcoDataFormat record in records)
                {
                    command.Parameters.Clear();
                    foreach (FieldInfo field in fields)
                        command.Parameters.AddWithValue("@" + field.Name, field.GetValue(record));
                    command.ExecuteNonQuery();
                }
            }));
        }

        void Write(Action<SqliteCommand> write)
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    SqliteCommand command = connection.CreateCommand();
                    command.Transaction = transaction;
                    write(command);
                    transaction.Commit();
                }
            }
        }

        static bool Try(out string message, Action action)
        {
            message = "";
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
