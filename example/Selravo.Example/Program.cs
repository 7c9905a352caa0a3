/*
 * Runs one pass over a Book table through BookDal. It rebuilds the table and its paging procedure
 * and inserts three rows. It then reads them by a date range, by a count, by a row-numbered page
 * and by the procedure's page, and ends with an update and a delete. BookDal supplies only the key
 * column and procedure name; the SQL comes from the inherited Sql* builders, which are passed as
 * delegates to the Execute* methods. Order matters: the table must exist before any insert, and
 * MPaging holds the procedure's counts only after ExecuteQueryMoreProc has run.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using MySqlConnector;
using Selravo.DbHelper;
using Selravo.Model;

namespace Selravo.Example
{
    /// <summary>
    /// The table Book: the class name is the table, the public properties its columns.
    /// </summary>
    public class Book
    {
        public int? Id { get; set; }
        public string Title { get; set; }
        public decimal? Price { get; set; }
        /// <summary>
        /// A list lets a filter hold two dates. One date is written as the column value, two become
        /// a range (see the since1900 filter), and an empty list leaves the column null.
        /// </summary>
        public List<DateTime> Published { get; set; } = new List<DateTime>();

        public override string ToString()
        {
            return Id + " " + Title + " " + Price + " " + string.Join(",", Published.Select(d => d.ToString("yyyy-MM-dd")));
        }
    }

    public class BookDal : ACallProcDAL<Book>
    {
        public BookDal(ConnectionStringSettings settings) : base(settings) { }

        protected override string[] PrimaryKeys() { return new[] { "Id" }; }

        /// <summary>
        /// ExecuteQueryMoreProc calls the procedure by this name, so it must match the one created
        /// in CreateTableAndProcedure.
        /// </summary>
        protected override string ProcName() { return "BookPage"; }

        /// <summary>
        /// Dropping first lets a rerun start from an empty table, so the fixed Ids 1 to 3 inserted
        /// by Main do not clash with the primary key. The procedure's parameters carry
        /// PagingModel's names. With CurrentPage 2 and PageSize 2 it skips (2-1)*2 = 2 rows. With
        /// three rows, CountPage is ceiling(3/2) = 2, because integer division in MariaDB yields a
        /// decimal.
        /// </summary>
        public void CreateTableAndProcedure()
        {
            DbHelper.QueryNon("drop table if exists Book");
            DbHelper.QueryNon("create table Book(Id int primary key, Title varchar(100), Price decimal(10,2), Published datetime)");
            DbHelper.QueryNon("drop procedure if exists BookPage");
            DbHelper.QueryNon("create procedure BookPage(out CountRecord int, out CountPage int, in CurrentPage int, in PageSize int, in OrderByFieldName varchar(50)) begin "
                + "declare skipped int default (CurrentPage - 1) * PageSize; "
                + "select count(*) into CountRecord from Book; "
                + "set CountPage = ceiling(CountRecord / PageSize); "
                + "select * from Book order by case OrderByFieldName when 'Title' then Title end, case OrderByFieldName when 'Price' then Price end, Id limit skipped, PageSize; end");
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // MariaDB stands in for SQL Server here; against a real SQL Server this registers
            // System.Data.SqlClient.SqlClientFactory.Instance instead.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", MySqlConnectorFactory.Instance);
            var dal = new BookDal(ConfigurationManager.ConnectionStrings["selravo"]);
            dal.CreateTableAndProcedure();

            Console.WriteLine("inserted: " + dal.ExecuteInsertInto(new Book { Id = 1, Title = "Dune", Price = 9.5m, Published = { new DateTime(1965, 8, 1) } }, dal.SqlInsertInto));
            Console.WriteLine("inserted: " + dal.ExecuteInsertInto(new Book { Id = 2, Title = "Emma", Price = 4m, Published = { new DateTime(1815, 12, 23) } }, dal.SqlInsertInto));
            Console.WriteLine("inserted: " + dal.ExecuteInsertInto(new Book { Id = 3, Title = "Ubik", Price = 7.25m }, dal.SqlInsertInto));

            // Two dates make a between range, earliest first whatever the list order. Of the three
            // rows only 1965 falls inside: 1815 is too early, and the row with no date has a null
            // column.
            var since1900 = new Book { Published = { new DateTime(1900, 1, 1), DateTime.Today } };
            foreach (Book book in dal.ExecuteQueryMore(since1900, dal.SqlAutoCreateQuery))
                Console.WriteLine("published since 1900: " + book);
            Console.WriteLine("count: " + dal.ExecuteQuerySingleValue(new Book(), dal.SqlGetCount));

            // StartRowNumber and EndRowNumber count from 1 and include both ends, so this returns
            // the two dearest rows: Id 1 at 9.5, then Id 3 at 7.25.
            var paging = new PagingModel { OrderByFieldName = "Price desc", StartRowNumber = 1, EndRowNumber = 2 };
            foreach (Book book in dal.ExecuteQueryMore(new Book(), paging))
                Console.WriteLine("page by price: " + book);

            var procPaging = new PagingModel { CurrentPage = 2, PageSize = 2, OrderByFieldName = "Title" };
            // By Title the rows run Dune, Emma, Ubik; skipping 2 leaves only Ubik on page 2.
            foreach (Book book in dal.ExecuteQueryMoreProc(new Book(), procPaging))
                Console.WriteLine("procedure page 2 by title: " + book);
            Console.WriteLine("procedure counts: " + dal.MPaging.CountRecord + " rows, " + dal.MPaging.CountPage + " pages");

            // SqlUpdate writes every column, so the empty Published list sets that column to null,
            // as it already was.
            Console.WriteLine("updated: " + dal.ExecuteUpdate(new Book { Id = 3, Title = "Ubik", Price = 8m }, dal.SqlUpdate));
            Console.WriteLine("deleted: " + dal.ExecuteDelete(new Book { Id = 2 }, dal.SqlDelete));
            foreach (Book book in dal.ExecuteQueryMore(new Book(), dal.SqlAutoCreateQuery))
                Console.WriteLine("left: " + book);
        }
    }
}
