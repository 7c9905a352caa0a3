/*
 * Runs a paged query through a stored procedure named by the subclass and maps the returned table
 * to entities. ExecuteQueryMoreProc stores the paging model, builds the paging and entity
 * parameters, and hands ProcOutPutParams to QueryDataTable as a callback. That callback copies the
 * procedure's total-record and total-page outputs into MPaging.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Selravo.DbHelper
{
    /// <summary>
    /// 新增对存储过程的操作 主要实现分页
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ACallProcDAL<T> : ARootDAL<T> where T : class, new()
    {
        #region 分页
        /// <summary>
        /// 存储过程名字
        /// </summary>
        /// <returns></returns>
        protected abstract string ProcName();
        public ACallProcDAL(ConnectionStringSettings settings) : base(settings) { }
        /// <summary>
        /// 采用存储过程分页
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<T> ExecuteQueryMoreProc(T mEntity, Selravo.Model.PagingModel paging)
        {
            // This must be set before the query, because ProcOutPutParams writes the totals into
            // MPaging.
            this.MPaging = paging;
            List<DbParameter> listPara = new PagingDbParameter(paging, this.DbHelper).ListParams;
            listPara.AddRange(RefModel.CreateDbParameter(mEntity, true));
            // An empty parameter list is passed as null.
            DataTable dataTable = DbHelper.QueryDataTable(ProcName(), new OutPutParamsDelegate(ProcOutPutParams), listPara != null && listPara.Count > 0 ? listPara.ToArray() : null);
            return refSetEntity.DataSetEntity(mEntity, dataTable, RefModel);
        }
        /// <summary>
        /// 给分页存储过程添加总记录数和总页数
        /// </summary>
        protected virtual void ProcOutPutParams(System.Data.Common.DbCommand cmd, params DbParameter[] paras)
        {
            string prefix = this.DbHelper.ParamPrefix;
            foreach (DbParameter item in paras)
            {
                // The value is read from the command's parameter collection, which carries the
                // output value set by the procedure.
                if (item.ParameterName == prefix + "CountRecord")
                    this.MPaging.CountRecord = Convert.ToInt32(cmd.Parameters[prefix + "CountRecord"].Value);
                if (item.ParameterName == prefix + "CountPage")
                    this.MPaging.CountPage = Convert.ToInt32(cmd.Parameters[prefix + "CountPage"].Value);
            }
        }
        #endregion
    }
}
