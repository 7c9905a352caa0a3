using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Selravo.DbHelper
{
    /// <summary>
    /// 所有DALBid的根，主要用于任何与数据库交互的业务实现
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ARootDAL<T> where T : class, new()
    {
        protected ConnectionStringSettings Settings;
        string providerName;
        private Selravo.Model.PagingModel mPaging;
        private DbHelper dbHelper;
        protected DbHelper DbHelper
        {
            get { return dbHelper; }
            set { dbHelper = value; }
        }
        private CreateSql refModel;
        protected CreateSql RefModel
        {
            get { return refModel; }
            set { refModel = value; }
        }
        public Selravo.Model.PagingModel MPaging
        {
            get { return mPaging; }
            set { mPaging = value; }
        }
        StringBuilder sbSqlQuery = null;
        List<DbParameter> outParameter = null;
        T countEntity = null;
        protected SetEntity<T> refSetEntity;
        /// <summary>
        /// All helpers share the one DbHelper built from these settings, so they all use the same
        /// connection settings and parameter prefix.
        /// </summary>
        public ARootDAL(ConnectionStringSettings settings)
        {
            this.Settings = settings;
            this.DbHelper = new DbHelper(settings);
            providerName = settings.ProviderName;
            this.RefModel = new CreateSql(dbHelper);
            refSetEntity = new SetEntity<T>();
            mPaging = new Selravo.Model.PagingModel();
        }
        #region 生成SQL语句公共部分
        /// <summary>
        /// 主键将会更新
        /// </summary>
        /// <returns></returns>
        protected abstract string[] PrimaryKeys();
        /// <summary>
        /// 查询所有记录的SQL语言
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="joinSql"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        protected virtual StringBuilder SelectSql(T mEntity, JoinSqlDelegate<T> joinSql, out List<DbParameter> returnListPara)
        {
            // The delegate is called with the entity, and the builder fills returnListPara with
            // the parameters its SQL uses.
            return joinSql(mEntity, out returnListPara);
        }
        /// <summary>
        /// 生成统计记录数SQL语句
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlGetCount(T mEntity, out List<DbParameter> returnListPara)
        {
            // The count query is the plain select with TabName + ".*" swapped for count(*); if the
            // generated select does not contain that exact text, no swap happens and rows are
            // returned instead of a count.
            return RefModel.CreateSqlQuery(mEntity, out returnListPara).Replace(RefModel.TabName + ".*", "count(*)");
        }
        /// <summary>
        /// 生成查询语句SQL语言
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlAutoCreateQuery(T mEntity, out List<DbParameter> returnListPara)
        {
            return RefModel.CreateSqlQuery(mEntity, out returnListPara);
        }
        /// <summary>
        /// 生成查询分页语句SQL语言
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlAutoCreateQueryPaging(T mEntity, out List<DbParameter> returnListPara)
        {
            StringBuilder sbSqlQueryFDAL = new StringBuilder();
            // The count-record SQL left by SqlAutoCreateQueryCountRecord is reused, with its
            // parameter list, by the one page call that follows it for the same entity; otherwise
            // it is built for this entity.
            if (sbSqlQuery == null || sbSqlQuery.Length == 0 || !ReferenceEquals(countEntity, mEntity))
            {
                sbSqlQuery = SqlAutoCreateQueryCountRecord(mEntity, out returnListPara);
            }
            else
            {
                returnListPara = outParameter;
            }
            // The count SQL becomes the row query here and is used up, so the next page call
            // builds its own SQL and parameters.
            sbSqlQueryFDAL.Append(sbSqlQuery.Replace("select count(*) from", "select * from"));
            sbSqlQuery = null;
            // The range is inclusive at both ends: StartRowNumber 11 and EndRowNumber 20 return
            // ten rows.
            sbSqlQueryFDAL.Append(" where RowNumber between ").Append(dbHelper.ParamPrefix).Append("sRowNumber and ").Append(dbHelper.ParamPrefix).Append("eRowNumber");
            DbParameter sPara = dbHelper.DbProvider.CreateParameter();
            sPara.ParameterName = dbHelper.ParamPrefix + "sRowNumber";
            sPara.Value = mPaging.StartRowNumber;
            returnListPara.Add(sPara);
            DbParameter ePara = dbHelper.DbProvider.CreateParameter();
            ePara.ParameterName = dbHelper.ParamPrefix + "eRowNumber";
            ePara.Value = mPaging.EndRowNumber;
            returnListPara.Add(ePara);
            return sbSqlQueryFDAL;
        }
        /// <summary>
        /// 生成查询SQL语句，并返回总记录数
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlAutoCreateQueryCountRecord(T mEntity, out List<DbParameter> returnListPara)
        {
            // This stores both the SQL and its parameter list in fields, so
            // SqlAutoCreateQueryPaging can pick them up on a later call.
            sbSqlQuery = RefModel.CreateSqlQueryCountRecord(mEntity, mPaging, out outParameter);
            countEntity = mEntity;
            returnListPara = outParameter;
            return sbSqlQuery;
        }
        /// <summary>
        /// 生成插入语句SQL语言
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlInsertInto(T mEntity, out List<DbParameter> returnListPara)
        {
            return RefModel.CreateSqlInsertInto(mEntity, out returnListPara);
        }
        /// <summary>
        /// 生成删除语句SQL语言
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlDelete(T mEntity, out List<DbParameter> returnListPara)
        {
            return RefModel.CreateSqlDelete(mEntity, out returnListPara);
        }
        /// <summary>
        /// 生成更新语句SQL
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlUpdate(T mEntity, out List<DbParameter> returnListPara)
        {
            // PrimaryKeys supplies the key columns passed to the update builder.
            return refModel.CreateSqlUpdate(mEntity, out returnListPara, PrimaryKeys());
        }
        /// <summary>
        /// 生成非空更新语句SQL
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="returnListPara"></param>
        /// <returns></returns>
        public virtual StringBuilder SqlUpdateNonNull(T mEntity, out List<DbParameter> returnListPara)
        {
            // Same as SqlUpdate with the extra flag set to true.
            return refModel.CreateSqlUpdate(mEntity, out returnListPara, PrimaryKeys(), true);
        }
        #endregion

        #region 操作数据
        /// <summary>
        /// 根据指定条件，查询多行
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="paging"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public IEnumerable<T> ExecuteQueryMore(T mEntity, Selravo.Model.PagingModel paging, JoinSqlDelegate<T> joinSqlDelegate)
        {
            // Replaces the paging model held by this instance, so a paging query builder reads
            // this page's row range and the caller's object gets the result.
            this.mPaging = paging;
            List<DbParameter> returnListPara;
            StringBuilder sbSqlQueryFDAL = this.SelectSql(mEntity, joinSqlDelegate, out returnListPara);
            // An empty parameter list is passed as null, so a statement without parameters gets no
            // parameter array.
            DataTable dataTable = DbHelper.QueryDataTable(sbSqlQueryFDAL.ToString(), (returnListPara != null && returnListPara.Count > 0) ? returnListPara.ToArray() : null);
            return refSetEntity.DataSetEntity(mEntity, dataTable, refModel);
        }
        /// <summary>
        /// 根据指定条件，查询多行
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="paging"></param>
        /// <returns></returns>
        public IEnumerable<T> ExecuteQueryMore(T mEntity, Selravo.Model.PagingModel paging)
        {
            // Without a custom builder, queries go through the row-number paging SQL and use the
            // row range from the paging argument.
            JoinSqlDelegate<T> joinSqlDelegate = new JoinSqlDelegate<T>(this.SqlAutoCreateQueryPaging);
            return ExecuteQueryMore(mEntity, paging, joinSqlDelegate);
        }
        /// <summary>
        /// 根据指定条件，查询多行
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public IEnumerable<T> ExecuteQueryMore(T mEntity, JoinSqlDelegate<T> joinSqlDelegate)
        {
            // A fresh paging model replaces any earlier one, so a builder that reads paging values
            // sees the defaults of a new model.
            return ExecuteQueryMore(mEntity, new Selravo.Model.PagingModel(), joinSqlDelegate);
        }
        /// <summary>
        /// 根据指定条件和值返回单行
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public IEnumerable<T> ExecuteQuerySingleRow(T mEntity, JoinSqlDelegate<T> joinSqlDelegate)
        {
            List<DbParameter> returnListPara;
            StringBuilder sbSqlQueryFDAL = this.SelectSql(mEntity, joinSqlDelegate, out returnListPara);
            DataRow dataRow = DbHelper.QueryOneRow(sbSqlQueryFDAL.ToString(), returnListPara != null && returnListPara.Count > 0 ? returnListPara.ToArray() : null);

            return refSetEntity.DataSetEntity(mEntity, dataRow, refModel);
        }
        /// <summary>
        /// 根据指定条件和值返回单个值 如统计
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public object ExecuteQuerySingleValue(T mEntity, JoinSqlDelegate<T> joinSqlDelegate)
        {
            List<DbParameter> returnListPara;
            StringBuilder sbSqlQueryFDAL = this.SelectSql(mEntity, joinSqlDelegate, out returnListPara);
            object objValue = DbHelper.QueryOneValue(sbSqlQueryFDAL.ToString(), returnListPara != null && returnListPara.Count > 0 ? returnListPara.ToArray() : null);
            // A database NULL comes back as null, so callers test only for null and not for
            // DBNull.
            if (objValue != DBNull.Value)
                return objValue;
            else
                return null;
        }
        /// <summary>
        /// 根据指定条件和值返回单个值 如统计
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="paging"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public object ExecuteQuerySingleValue(T mEntity, Selravo.Model.PagingModel paging, JoinSqlDelegate<T> joinSqlDelegate)
        {
            // Sets the paging model before building the SQL, so a builder that reads mPaging uses
            // this caller's values.
            this.mPaging = paging;
            return ExecuteQuerySingleValue(mEntity, joinSqlDelegate);
        }
        /// <summary>
        /// 根据指定条件和值插入
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public virtual int ExecuteInsertInto(T mEntity, JoinSqlDelegate<T> joinSqlDelegate)
        {
            List<DbParameter> returnListPara;
            StringBuilder sbSql = SelectSql(mEntity, joinSqlDelegate, out returnListPara);
            return ExecuteNonQuery(sbSql, returnListPara);
        }
        /// <summary>
        /// 根据删除语句
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public virtual int ExecuteDelete(T mEntity, JoinSqlDelegate<T> joinSqlDelegate)
        {
            List<DbParameter> returnListPara;
            StringBuilder sbSql = SelectSql(mEntity, joinSqlDelegate, out returnListPara);
            return ExecuteNonQuery(sbSql, returnListPara);
        }
        /// <summary>
        /// 根据修改语句
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="joinSqlDelegate"></param>
        /// <returns></returns>
        public int ExecuteUpdate(T mEntity, JoinSqlDelegate<T> joinSqlDelegate)
        {
            List<DbParameter> returnListPara;
            StringBuilder sbSql = SelectSql(mEntity, joinSqlDelegate, out returnListPara);
            return ExecuteNonQuery(sbSql, returnListPara);
        }
        /// <summary>
        /// 不返回记录 如插入等
        /// </summary>
        /// <param name="sbSql"></param>
        /// <param name="listPara"></param>
        /// <returns></returns>
        private int ExecuteNonQuery(StringBuilder sbSql, List<DbParameter> listPara)
        {
            return DbHelper.QueryNon(sbSql.ToString(), listPara != null && listPara.Count > 0 ? listPara.ToArray() : null);
        }
        #endregion

    }
}
