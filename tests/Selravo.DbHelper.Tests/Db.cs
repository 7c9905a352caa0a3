using System;
using System.Configuration;
using System.Data.Common;
using MySqlConnector;

// The tests share one database and the test host's config file, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Selravo.DbHelper.Tests
{
    /// <summary>
    /// MariaDB stands in for SQL Server: MySqlConnector's factory is registered under SQL Server's
    /// invariant name, so DbHelper takes its "@" prefix and SQL Server branches.
    /// </summary>
    public static class Db
    {
        static Db()
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", MySqlConnectorFactory.Instance);
        }

        public static ConnectionStringSettings Settings
        {
            get
            {
                string conn = Environment.GetEnvironmentVariable("SELRAVO_DB") ?? "Server=localhost;Database=selravo;User ID=selravo;Password=selravo";
                return new ConnectionStringSettings("selravo", conn, "System.Data.SqlClient");
            }
        }

        public static DbHelper Helper() { return new DbHelper(Settings); }

        public static DbParameter Param(string name, object value)
        {
            return new MySqlParameter(name, value);
        }

        /// <summary>
        /// A fresh Person table with five known rows.
        /// </summary>
        public static void ResetPeople()
        {
            DbHelper db = Helper();
            db.QueryNon("drop table if exists Person");
            db.QueryNon("create table Person(Id int primary key, Name varchar(50), Salary decimal(10,2), Dept varchar(20), Born datetime)");
            db.QueryNon("insert into Person values (1,'Ann',100,'Sales','1990-01-01'), (2,'Bob',200,'Dev','1985-05-05'), (3,'Cid',300,'Dev','2000-03-03'), (4,'Dee',null,'Ops',null), (5,'Eve',500,'Sales','1995-07-07')");
        }
    }

    /// <summary>
    /// Sets appSettings keys in the test host's own config file, as a program's App.config does,
    /// and removes them again on Dispose so that they reach no other test.
    /// </summary>
    public sealed class AppSettings : IDisposable
    {
        private readonly string[] keys;

        public AppSettings(params string[] keysAndValues)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            keys = new string[keysAndValues.Length / 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = keysAndValues[2 * i];
                config.AppSettings.Settings.Add(keys[i], keysAndValues[2 * i + 1]);
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public void Dispose()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (string key in keys)
            {
                config.AppSettings.Settings.Remove(key);
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
