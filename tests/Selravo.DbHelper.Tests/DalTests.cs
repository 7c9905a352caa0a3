/*
 * Runs PersonDal against a live Person table that is reset before each test, and checks the
 * entities and counts the inherited builders return. The Oracle test is the one exception: it only
 * inspects the generated text. Filters are plain Person objects, two dates in a list become a
 * between range, and PagingModel adds ordering and row windows. Counts come back as long, and
 * inserts, updates and deletes as the number of rows touched. The stored-procedure test creates
 * its own procedure, whose parameter names must match PagingModel's and the filter's properties.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using Selravo.Model;
using Xunit;

namespace Selravo.DbHelper.Tests
{
    /// <summary>
    /// The table's entity, as a caller writes it: the class name is the table, the properties its columns.
    /// </summary>
    public class Person
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public decimal? Salary { get; set; }
        public List<string> Dept { get; set; } = new List<string>();
        public List<DateTime> Born { get; set; } = new List<DateTime>();
        // A nested model, as its type's namespace Selravo.Model says: no column of the table.
        public PagingModel Paging { get; set; } = new PagingModel();
    }

    public class PersonDal : ACallProcDAL<Person>
    {
        public PersonDal(ConnectionStringSettings settings) : base(settings) { }
        protected override string[] PrimaryKeys() { return new[] { "Id" }; }
        protected override string ProcName() { return "PersonPage"; }
    }

    public class DalTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own PersonDal and the
        /// constructor's reset runs before each one.
        /// </summary>
        private readonly PersonDal dal = new PersonDal(Db.Settings);

        public DalTests()
        {
            // Every test starts from the same seeded rows, so tests may change rows freely; the
            // Ids, names and salaries asserted below depend on that seed.
            Db.ResetPeople();
        }

        private static int?[] Ids(IEnumerable<Person> people)
        {
            return people.Select(p => p.Id).ToArray();
        }

        [Fact]
        public void ListByFilterFillsEntities()
        {
            // Rows must pass both the Dept condition and a Born range from 1985-05-05 to
            // 1996-01-01, the dates taken in ascending order whatever the list order. Rows with a
            // null Born never fall in the range.
            var filter = new Person { Dept = { "Dev", "Sales" }, Born = { new DateTime(1996, 1, 1), new DateTime(1985, 5, 5) } };
            // The query itself states no order, so the test sorts by Id before indexing.
            List<Person> found = dal.ExecuteQueryMore(filter, dal.SqlAutoCreateQuery).OrderBy(p => p.Id).ToList();
            Assert.Equal(new int?[] { 1, 2, 5 }, Ids(found));
            Person bob = found[1];
            Assert.Equal("Bob", bob.Name);
            Assert.Equal(200m, bob.Salary);
            // A single column value comes back as a one-element list in the list properties.
            Assert.Equal(new[] { "Dev" }, bob.Dept);
            Assert.Equal(new[] { new DateTime(1985, 5, 5) }, bob.Born);

            Person dee = Assert.Single(dal.ExecuteQueryMore(new Person { Name = "Dee" }, dal.SqlAutoCreateQuery));
            Assert.Equal(4, dee.Id);
            Assert.Null(dee.Salary);
            // A null column leaves the list property empty rather than holding a default date.
            Assert.Empty(dee.Born);
        }

        [Fact]
        public void CountsByFilterAndByPagingSql()
        {
            // count(*) comes back from MySqlConnector as a long, hence 2L.
            Assert.Equal(2L, dal.ExecuteQuerySingleValue(new Person { Dept = { "Dev" } }, dal.SqlGetCount));

            var paging = new PagingModel { OrderByFieldName = "Person.Name desc" };
            // The order field may carry the table prefix and a direction; the count is the same 2
            // Sales rows whatever the order.
            Assert.Equal(2L, dal.ExecuteQuerySingleValue(new Person { Dept = { "Sales" } }, paging, dal.SqlAutoCreateQueryCountRecord));

            paging.OrderByFieldName = "Age";
            // An order field that is not a Person column makes the call throw a plain Exception,
            // and Assert.Throws checks that exact type.
            Assert.Throws<Exception>(() => dal.ExecuteQuerySingleValue(new Person(), paging, dal.SqlAutoCreateQueryCountRecord));
        }

        [Fact]
        public void PagesComeBackInOrderOneAfterAnother()
        {
            var everyone = new Person();
            var paging = new PagingModel { OrderByFieldName = "Salary desc", StartRowNumber = 1, EndRowNumber = 2 };
            // Under paging the count is all five rows, not the two in the window.
            Assert.Equal(5L, dal.ExecuteQuerySingleValue(everyone, paging, dal.SqlAutoCreateQueryCountRecord));
            // Rows 1 to 2 by salary descending; the window counts from 1 and includes both ends.
            Assert.Equal(new int?[] { 5, 3 }, Ids(dal.ExecuteQueryMore(everyone, paging)));

            paging = new PagingModel { OrderByFieldName = "Salary desc", StartRowNumber = 3, EndRowNumber = 5 };
            // Rows 3 to 5 take the rest. Id 4 comes last because its salary is null, and MariaDB
            // sorts nulls last in descending order.
            Assert.Equal(new int?[] { 2, 1, 4 }, Ids(dal.ExecuteQueryMore(everyone, paging)));

            paging = new PagingModel { OrderByFieldName = "Name", StartRowNumber = 2, EndRowNumber = 3 };
            // Sales has only two rows, so the window 2 to 3 yields just one.
            Assert.Equal(new int?[] { 5 }, Ids(dal.ExecuteQueryMore(new Person { Dept = { "Sales" } }, paging)));

            // A count's SQL serves no page of another entity.
            Assert.Equal(2L, dal.ExecuteQuerySingleValue(new Person { Dept = { "Sales" } }, paging, dal.SqlAutoCreateQueryCountRecord));
            // The same window against Dev returns only the second Dev row by name.
            Assert.Equal(new int?[] { 3 }, Ids(dal.ExecuteQueryMore(new Person { Dept = { "Dev" } }, paging)));
        }

        [Fact]
        public void SingleRowOrEmpty()
        {
            // ExecuteQuerySingleRow returns a collection: one entity for a key that exists, none
            // for one that does not.
            Assert.Equal("Cid", Assert.Single(dal.ExecuteQuerySingleRow(new Person { Id = 3 }, dal.SqlAutoCreateQuery)).Name);
            Assert.Empty(dal.ExecuteQuerySingleRow(new Person { Id = 99 }, dal.SqlAutoCreateQuery));
        }

        [Fact]
        public void InsertUpdateAndDeleteChangeTheTable()
        {
            // A null Salary and an empty Born list are both stored as null. The call returns the
            // one row inserted.
            Assert.Equal(1, dal.ExecuteInsertInto(new Person { Id = 6, Name = "Fay", Salary = null, Dept = { "Ops" } }, dal.SqlInsertInto));
            Person fay = Assert.Single(dal.ExecuteQuerySingleRow(new Person { Id = 6 }, dal.SqlAutoCreateQuery));
            Assert.Equal("Ops", Assert.Single(fay.Dept));
            Assert.Null(fay.Salary);
            Assert.Empty(fay.Born);

            Person bob = Assert.Single(dal.ExecuteQuerySingleRow(new Person { Id = 2 }, dal.SqlAutoCreateQuery));
            bob.Name = "Bob B";
            // Clearing the list makes SqlUpdate null the column, since it writes every property.
            bob.Born.Clear();
            Assert.Equal(1, dal.ExecuteUpdate(bob, dal.SqlUpdate));
            bob = Assert.Single(dal.ExecuteQuerySingleRow(new Person { Id = 2 }, dal.SqlAutoCreateQuery));
            Assert.Equal(("Bob B", 200m, "Dev"), (bob.Name, bob.Salary, bob.Dept[0]));
            Assert.Empty(bob.Born);

            // SqlUpdateNonNull writes only properties that hold a value. Null values and empty
            // lists are skipped, so Name and Dept keep their stored values and only Salary
            // changes.
            Assert.Equal(1, dal.ExecuteUpdate(new Person { Id = 1, Salary = 150m }, dal.SqlUpdateNonNull));
            Person ann = Assert.Single(dal.ExecuteQuerySingleRow(new Person { Id = 1 }, dal.SqlAutoCreateQuery));
            Assert.Equal(("Ann", 150m, "Sales"), (ann.Name, ann.Salary, ann.Dept[0]));

            // Deletes by filter rather than by key: both Dev rows go, leaving the 6 rows minus 2 =
            // 4.
            Assert.Equal(2, dal.ExecuteDelete(new Person { Dept = { "Dev" } }, dal.SqlDelete));
            Assert.Equal(4L, dal.ExecuteQuerySingleValue(new Person(), dal.SqlGetCount));
        }

        [Fact]
        public void PagesThroughStoredProcedure()
        {
            // The procedure is created here because the Dept filter adds an in parameter, which
            // the procedure must declare under the property's name.
            DbHelper db = Db.Helper();
            db.QueryNon("drop procedure if exists PersonPage");
            db.QueryNon("create procedure PersonPage(out CountRecord int, out CountPage int, in CurrentPage int, in PageSize int, in OrderByFieldName varchar(50), in Dept varchar(20)) begin "
                + "declare skipped int default (CurrentPage - 1) * PageSize; "
                + "select count(*) into CountRecord from Person where Person.Dept = Dept; "
                + "set CountPage = ceiling(CountRecord / PageSize); "
                + "select * from Person where Person.Dept = Dept order by case when OrderByFieldName = 'Name' then Name end, Id limit skipped, PageSize; end");

            // Page 2 of size 1 skips (2-1)*1 = 1 row, so the second Sales person by name comes
            // back, and CountPage is ceiling(2/1) = 2.
            var paging = new PagingModel { CurrentPage = 2, PageSize = 1, OrderByFieldName = "Name" };
            Person second = Assert.Single(dal.ExecuteQueryMoreProc(new Person { Dept = { "Sales" } }, paging));
            Assert.Equal("Eve", second.Name);
            // MPaging holds the procedure's out values only after ExecuteQueryMoreProc has run.
            Assert.Equal(2, dal.MPaging.CountRecord);
            Assert.Equal(2, dal.MPaging.CountPage);
        }

        [Fact]
        public void OracleSqlTakesColonPrefixAndToDateRange()
        {
            // Registering the Oracle factory lets the DAL build Oracle parameters and SQL; only
            // the generated text is checked, so no query is run.
            DbProviderFactories.RegisterFactory("Oracle.ManagedDataAccess.Client", OracleClientFactory.Instance);
            var oracle = new PersonDal(new ConnectionStringSettings("ora", "Data Source=nowhere", "Oracle.ManagedDataAccess.Client"));
            var filter = new Person { Name = "Bob", Born = { new DateTime(1990, 1, 1), new DateTime(1980, 2, 3, 4, 5, 6) } };

            StringBuilder sql = oracle.SqlAutoCreateQuery(filter, out List<DbParameter> paras);
            // The provider decides the prefix and date form: Oracle gets :Name, and to_date over
            // string values.
            Assert.Equal("select Person.* from Person where 1=1 and Person.Name = :Name and Person.Born between to_date(:sBorn,'yyyy-mm-dd hh24:mi:ss') and to_date(:eBorn,'yyyy-mm-dd hh24:mi:ss')", sql.ToString());
            Assert.All(paras, p => Assert.IsType<OracleParameter>(p));
            // Parameters follow the SQL order. The dates are sorted so the earlier one is sBorn,
            // and both are written with seconds, even at midnight.
            Assert.Equal(new object[] { "Bob", "1980-02-03 04:05:06", "1990-01-01 00:00:00" }, paras.Select(p => p.Value));
        }
    }
}
