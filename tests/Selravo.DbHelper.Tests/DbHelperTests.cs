/*
 * Exercises DbHelper directly on the reset Person table. It covers parameterised SQL text, stored
 * procedures run through the flag and delegate overloads, a batch guarded by a row limit, and
 * errors raised with the failing statement. The procedure tests create PersonByDept themselves and
 * build a fresh parameter array for every call, so each output value read belongs to that call
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Xunit;

namespace Selravo.DbHelper.Tests
{
    public class DbHelperTests
    {
        private readonly DbHelper db;

        public DbHelperTests()
        {
            // The reset comes first so every test sees the same five rows.
            Db.ResetPeople();
            db = Db.Helper();
        }

        [Fact]
        public void SqlTextWithParametersStoresAndReadsBack()
        {
            Assert.Equal(1, db.QueryNon("insert into Person(Id, Name, Salary) values(@Id, @Name, @Salary)", Db.Param("@Id", 6), Db.Param("@Name", "Fay"), Db.Param("@Salary", 600m)));
            // The two Dev rows each gain 1, which is why the reads below expect 201 and three
            // names above 250.
            Assert.Equal(2, db.QueryNon("update Person set Salary = Salary + 1 where Dept = @Dept", Db.Param("@Dept", "Dev")));

            DataTable table = db.QueryDataTable("select Name from Person where Salary > @Min order by Id", Db.Param("@Min", 250m));
            Assert.Equal(new[] { "Cid", "Eve", "Fay" }, new[] { table.Rows[0]["Name"], table.Rows[1]["Name"], table.Rows[2]["Name"] });
            Assert.Equal("Fay", db.QueryOneRow("select * from Person where Id = @Id", Db.Param("@Id", 6))["Name"]);
            // QueryOneRow gives null, not an empty row, when nothing matches.
            Assert.Null(db.QueryOneRow("select * from Person where Id = @Id", Db.Param("@Id", 99)));
            Assert.Equal(201m, db.QueryOneValue("select Salary from Person where Name = @Name", Db.Param("@Name", "Bob")));

            using (DbDataReader reader = db.QueryDataReader("select Name from Person where Id = @Id", Db.Param("@Id", 3)))
            {
                Assert.True(reader.Read());
                Assert.Equal("Cid", reader.GetString(0));
            }
        }

        private static DbParameter[] ProcParams(string dept)
        {
            // Its value is null, so the type and direction are set explicitly rather than left to
            // the provider.
            DbParameter total = Db.Param("@pTotal", null);
            total.DbType = DbType.Int32;
            total.Direction = ParameterDirection.Output;
            return new[] { Db.Param("@pDept", dept), total };
        }

        private void CreateProc()
        {
            db.QueryNon("drop procedure if exists PersonByDept");
            db.QueryNon("create procedure PersonByDept(in pDept varchar(20), out pTotal int) begin "
                + "select Name from Person where Dept = pDept order by Id; "
                + "select count(*) into pTotal from Person where Dept = pDept; end");
        }

        [Fact]
        public void BoolOverloadsRunTheNameAsAProcedure()
        {
            CreateProc();
            // Either value of the flag runs the name as a procedure; the table takes the first
            // result set, the two Dev names.
            Assert.Equal(2, db.QueryDataTable("PersonByDept", false, ProcParams("Dev")).Rows.Count);
            Assert.Equal("Ann", db.QueryOneRow("PersonByDept", true, ProcParams("Sales"))["Name"]);
            Assert.Equal("Dee", db.QueryOneValue("PersonByDept", true, ProcParams("Ops")));
            DbParameter[] paras = ProcParams("Ops");
            db.QueryNon("PersonByDept", true, paras);
            // The output value is written back into the caller's parameter object once QueryNon
            // returns.
            Assert.Equal(1, Convert.ToInt32(paras[1].Value));
        }

        [Fact]
        public void DelegateOverloadsHandTheCommandOnAfterTheCall()
        {
            CreateProc();
            var totals = new List<int>();
            // The delegate receives the command after it has run, so output parameters can be read
            // from cmd.Parameters; each overload's call appends one total.
            OutPutParamsDelegate read = (cmd, paras) => totals.Add(Convert.ToInt32(cmd.Parameters["@pTotal"].Value));

            Assert.Equal(2, db.QueryDataTable("PersonByDept", read, ProcParams("Dev")).Rows.Count);
            Assert.Equal("Ann", db.QueryOneRow("PersonByDept", read, ProcParams("Sales"))["Name"]);
            Assert.Equal("Dee", db.QueryOneValue("PersonByDept", read, ProcParams("Ops")));
            db.QueryNon("PersonByDept", read, ProcParams("Nobody"));

            // Dev 2, Sales 2, Ops 1 and a department with no rows 0, in call order.
            Assert.Equal(new[] { 2, 2, 1, 0 }, totals);
        }

        [Fact]
        public void BatchRunsInOneTransactionAndRollsBackPastTheLimit()
        {
            var sql = new List<string> { "update Person set Salary = 1 where Dept = @Dept", "delete from Person where Id = @Id" };

            var tooMany = new List<DbParameter[]> { new[] { Db.Param("@Dept", "Sales") }, new[] { Db.Param("@Id", 3) } };
            // The limit caps the total rows touched. 2 updated plus 1 deleted is 3, which is over
            // 2, so the whole batch rolls back and -99 comes back.
            Assert.Equal(-99, db.QueryNon(sql, tooMany, 2));
            // All five rows still have a null salary or one above 1, so the update was undone
            // along with the delete.
            Assert.Equal(5L, db.QueryOneValue("select count(*) from Person where Salary is null or Salary > 1"));

            var withinLimit = new List<DbParameter[]> { new[] { Db.Param("@Dept", "Sales") }, new[] { Db.Param("@Id", 3) } };
            // At a limit of 3 the same batch commits and returns the total rows touched.
            Assert.Equal(3, db.QueryNon(sql, withinLimit, 3));
            Assert.Equal(2L, db.QueryOneValue("select count(*) from Person where Salary = 1"));
            Assert.Null(db.QueryOneRow("select * from Person where Id = 3"));

            // The helper's command timeout holds in a batch too: one second stops a four-second update.
            var oneSecond = new DbHelper(Db.Settings, 1);
            // The batch overload accepts null for its parameters; the timeout surfaces as a plain
            // Exception.
            Assert.Throws<Exception>(() => oneSecond.QueryNon(new List<string> { "update Person set Salary = 2 where sleep(1) = 0" }, null));
        }

        [Fact]
        public void FailingStatementThrowsWithItsSqlAndParameters()
        {
            Exception ex = Assert.Throws<Exception>(() => db.QueryDataTable("select * from NoSuchTable where Id = @Id", Db.Param("@Id", 42)));
            Assert.Contains("select * from NoSuchTable where Id = @Id", ex.Message);
            // The message lists each parameter as name, separator and value, in the same form as
            // the log files.
            Assert.Contains("@Id：42", ex.Message);
        }
    }
}
