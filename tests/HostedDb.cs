using System;
using Mono.Data.Sqlite;
using MyUtilSpace;

namespace Tests
{
    // The running stand-in of the hosted server (tests/run.sh starts it): UtilWeb's proxy
    // points at it, and the tests put their rows straight into its SQLite files.
    static class HostedDb
    {
        public static readonly string m_strDataDir = Environment.GetEnvironmentVariable("HOSTED_DATA");
        public static readonly int m_nPort = int.Parse(Environment.GetEnvironmentVariable("HOSTED_PORT"));

        static HostedDb()
        {
            UtilWeb.m_bUseProxy = true;
            UtilWeb.m_strProxyAddress = "127.0.0.1";
            UtilWeb.m_nProxyPort = m_nPort;
            UtilWeb.m_strProxyUsername = "";
            UtilWeb.m_strProxyPassword = "";
        }

        // A new database of its own for a test (or the named one), made by the stand-in from the schema.
        public static string NewDb(string strDb = null)
        {
            strDb = strDb ?? "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
            int nRows = 0;
            if (!UtilWeb.DoCommands(new string[0], strDb, "", ref nRows))
                throw new Exception("the stand-in did not answer");
            return strDb;
        }

        public static void Run(string strDb, string strSql, params object[] arrValues)
        {
            using (var db = new SqliteConnection("Data Source=" + System.IO.Path.Combine(m_strDataDir, strDb + ".sqlite")))
            {
                db.Open();
                using (var cmd = new SqliteCommand(strSql, db))
                {
                    for (int i = 0; i < arrValues.Length; ++i)
                        cmd.Parameters.AddWithValue("@p" + i, arrValues[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
