/*
 * Checks the file and table logging that DbHelper turns on through app settings. logSqlPath writes
 * each statement to a file; dalErrorlogPath turns failures into files instead of exceptions;
 * logSqlPathCUD sends changes to their own folder and reads to a log table. Each test sets the
 * keys only inside a using block, writes under a unique temporary root and removes that root in
 * Dispose, so runs never see each other's files. A log file holds the SQL on its first line, then
 * one name-and-value line per parameter, each ending in CRLF.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Selravo.DbHelper.Tests
{
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid per test instance keeps parallel or repeated runs apart.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "selravo-" + Guid.NewGuid().ToString("N"));

        public LoggingTests()
        {
            Db.ResetPeople();
        }

        public void Dispose()
        {
            // The check is needed because a test may fail before creating any folder.
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        /// <summary>
        /// A folder as the settings want it: the library joins it to a file name, so it ends in a separator.
        /// </summary>
        private string Folder(string name)
        {
            string folder = Path.Combine(root, name) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string[] Texts(string folder, string pattern = "*")
        {
            // Reads whole files so assertions match on content, not on file names.
            return Directory.GetFiles(folder, pattern).Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void LogSqlPathWritesAFilePerStatement()
        {
            string logs = Folder("sql");
            using (new AppSettings("logSqlPath", logs))
            {
                DbHelper db = Db.Helper();
                db.QueryDataTable("select Name from Person where Id = @Id", Db.Param("@Id", 2));
                db.QueryNon("update Person set Salary = @Salary where Id = @Id", Db.Param("@Salary", 7m), Db.Param("@Id", 3));
            }

            // The select's file name starts with the table name and today's date. The update is
            // found by content instead, with only the total file count checked.
            string select = File.ReadAllText(Assert.Single(Directory.GetFiles(logs, "Person" + DateTime.Today.ToString("yyyyMMdd") + "*.sql")));
            Assert.Equal("select Name from Person where Id = @Id\r\n@Id：2\r\n", select);
            Assert.Equal(2, Directory.GetFiles(logs).Length);
            Assert.Contains("update Person set Salary = @Salary where Id = @Id\r\n@Salary：7\r\n@Id：3\r\n", Texts(logs));
        }

        [Fact]
        public void DalErrorlogPathTurnsFailuresIntoFiles()
        {
            string errors = Folder("errors");
            using (new AppSettings("dalErrorlogPath", errors))
            {
                DbHelper db = Db.Helper();
                // With an error path set, a failing query returns null instead of throwing as it
                // does in DbHelperTests.
                Assert.Null(db.QueryDataTable("select * from NoSuchTable where Id = @Id", Db.Param("@Id", 5)));
                // A failing QueryNon returns 0 rows instead of throwing.
                Assert.Equal(0, db.QueryNon("delete from NoSuchTable"));
                // An unknown provider name does not make the constructor throw; the name goes to
                // its own .log file, apart from the .sql files.
                new DbHelper("bad", Db.Settings.ConnectionString, "No.Such.Provider");
            }

            string[] failed = Texts(errors, "*.sql");
            // Two failing statements give two .sql files.
            Assert.Equal(2, failed.Length);
            Assert.Contains(failed, t => t.StartsWith("select * from NoSuchTable where Id = @Id\r\n@Id：5\r\n"));
            Assert.Contains(failed, t => t.StartsWith("delete from NoSuchTable\r\n"));
            Assert.StartsWith("No.Such.Provider\r\n", Assert.Single(Texts(errors, "DbProviderFactories_error*.log")));
        }

        [Fact]
        public void LogSqlPathCudTakesChangesAsFilesAndSelectsIntoTheLogTable()
        {
            string logs = Folder("sql"), cud = Folder("cud"), errors = Folder("errors");
            using (new AppSettings("logSqlPath", logs, "logSqlPathCUD", cud, "dalErrorlogPath", errors))
            {
                DbHelper db = Db.Helper();
                // Changes still run and return their row counts while being logged.
                Assert.Equal(1, db.QueryNon("insert into Person(Id, Name) values(@Id, @Name)", Db.Param("@Id", 6), Db.Param("@Name", "Fay")));
                Assert.Equal(1, db.QueryNon("update Person set Name = @Name where Id = @Id", Db.Param("@Name", "Fay B"), Db.Param("@Id", 6)));
                Assert.Equal(1, db.QueryNon("delete from Person where Id = @Id", Db.Param("@Id", 6)));
                Assert.Equal("Bob", db.QueryOneValue("select Name from Person where Id = @Id", Db.Param("@Id", 2)));
            }

            string[] cudTexts = Texts(cud);
            Assert.Contains(cudTexts, t => t.Contains("insert into Person(Id, Name) values(@Id, @Name)\r\n@Id：6\r\n@Name：Fay"));
            Assert.Contains(cudTexts, t => t.Contains("update Person set Name = @Name where Id = @Id\r\n@Name：Fay B\r\n@Id：6"));
            Assert.Contains(cudTexts, t => t.Contains("delete from Person where Id = @Id\r\n@Id：6"));
            // With logSqlPathCUD set, nothing reaches the plain logSqlPath folder: changes go to
            // the cud folder and the select goes to the log table.
            Assert.Empty(Directory.GetFiles(logs));

            // MariaDB reserves the word Sql and refuses the insert, so it shows, with its values, in the error log.
            string select = Assert.Single(Texts(errors), t => t.Contains("@Sql：select Name from Person"));
            Assert.StartsWith("insert into LHB_System_SqlLog(Guid,L_Date,Sql,TabName)values(@Guid,@Date,@Sql,@TabName)\r\n", select);
            // The Guid is written as 32 hex digits without hyphens.
            Assert.Matches("@Guid：[0-9a-f]{32}\r\n", select);
            // L_Date holds the day in yyyyMMdd form.
            Assert.Contains("@Date：" + DateTime.Today.ToString("yyyyMMdd") + "\r\n", select);
            Assert.Contains("@Sql：select Name from Person where Id = @Id\r\n@Id：2\r\n", select);
            Assert.Contains("@TabName：Person\r\n", select);
        }
    }
}
