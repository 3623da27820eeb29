using FuncLib.PublicService;
using Microsoft.Data.Sqlite;
using System;
using System.Data;
using System.IO;

namespace Core.MobileService
{
    /// <summary>
    /// Phone number segments: table t_telnum(num, telecom, province, city) of an SQLite database in
    /// the data folder, made at first use from Res/Mobile/telnum.sql.
    /// </summary>
    public static class MobileService
    {
        public static DataTable Query(string sql)
        {
            using (var connection = Open())
            using (var command = new SqliteCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        public static int QueryCount(string sql)
        {
            using (var connection = Open())
            using (var command = new SqliteCommand(sql, connection))
            {
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        private static SqliteConnection Open()
        {
            var connection = new SqliteConnection("Data Source=" + PathService.DataFile("mobile.db"));
            connection.Open();
            using (var check = new SqliteCommand("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 't_telnum'", connection))
            {
                if (Convert.ToInt32(check.ExecuteScalar()) == 0)
                {
                    using (var transaction = connection.BeginTransaction())
                    using (var create = new SqliteCommand(File.ReadAllText(Path.Combine(PathService.ResPath, "Mobile", "telnum.sql")), connection, transaction))
                    {
                        create.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
            }
            return connection;
        }
    }
}
