/*
 * Builds the fixed parameter list for a paging stored procedure from a PagingModel, using the
 * DbHelper's provider factory and parameter prefix. Once the list has been passed to a
 * stored-procedure call, the two output parameters hold whatever values the procedure wrote back.
 */
using System.Data;
using System.Data.Common;
using Selravo.Model;

namespace Selravo.DbHelper
{
    /// <summary>
    /// 分页存储过程参数查询构建类.
    /// </summary>
    public class PagingDbParameter
    {
        /// <summary>
        /// 该类查询参数列表
        /// </summary>
        public System.Collections.Generic.List<DbParameter> ListParams
        {
            // Order is fixed: CountRecord, CountPage, CurrentPage, PageSize, OrderByFieldName.
            get { return listParams; }
        }

        /// <summary>
        /// 分页存储过程输入输出参数
        /// </summary>
        private System.Collections.Generic.List<DbParameter> listParams = new System.Collections.Generic.List<DbParameter>();

        /// <summary>
        /// 初始化分页实体查询构造体.
        /// </summary>
        /// <param name="mEntity">Pagingbase类的子类</param>
        /// <param name="dbHelper">数据库操作实例</param>
        public PagingDbParameter(PagingModel mEntity, DbHelper dbHelper)
        {
            // Needs dbHelper.DbProvider to be non-null, which holds only when SetParams found the
            // factory. With the SQL Server prefix this parameter is named "@CountRecord".
            DbParameter outCountRecord = dbHelper.DbProvider.CreateParameter();
            outCountRecord.ParameterName = dbHelper.ParamPrefix + "CountRecord";
            outCountRecord.DbType = DbType.Int32;
            // Output parameters carry no input value, so their Int32 type is set explicitly rather
            // than inferred.
            outCountRecord.Direction = ParameterDirection.Output;
            this.listParams.Add(outCountRecord);

            DbParameter outCountPage = dbHelper.DbProvider.CreateParameter();
            outCountPage.ParameterName = dbHelper.ParamPrefix + "CountPage";
            outCountPage.DbType = DbType.Int32;
            outCountPage.Direction = ParameterDirection.Output;
            this.listParams.Add(outCountPage);

            DbParameter inCurrentPage = dbHelper.DbProvider.CreateParameter();
            inCurrentPage.ParameterName = dbHelper.ParamPrefix + "CurrentPage";
            // Input parameters take their database types from the assigned values.
            inCurrentPage.Value = mEntity.CurrentPage;
            this.listParams.Add(inCurrentPage);

            DbParameter inPageSize = dbHelper.DbProvider.CreateParameter();
            inPageSize.ParameterName = dbHelper.ParamPrefix + "PageSize";
            inPageSize.Value = mEntity.PageSize;
            this.listParams.Add(inPageSize);

            DbParameter inOrderByFieldName = dbHelper.DbProvider.CreateParameter();
            inOrderByFieldName.ParameterName = dbHelper.ParamPrefix + "OrderByFieldName";
            inOrderByFieldName.Value = mEntity.OrderByFieldName;
            this.listParams.Add(inOrderByFieldName);
        }
    }
}
