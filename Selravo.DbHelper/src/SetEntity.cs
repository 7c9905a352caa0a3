/*
 * Turns query results into lists of entities, creating one new T per row and filling it through
 * the given CreateSql instance's DataRow2Entity.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Selravo.DbHelper
{
    #region * 将数据实体赋给查询实体
    /// <summary>
    /// 将数据实体赋给查询实体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SetEntity<T> where T : class,new()

    {
        #region * 将数据实体赋给查询实体
        /// <summary>
        ///  将数据实体赋给查询实体
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public IEnumerable<T> DataSetEntity(T mEntity, DataTable dataTable, CreateSql refModel)
        {
            // 查询结果
            List<T> entityList = new List<T>();
            // The mEntity argument is never read; each row gets a freshly constructed T, which the
            // new() constraint allows. An empty table gives an empty list.
            T entity = null;
            for (int nT = 0; nT < dataTable.Rows.Count; nT++)
            {
                entity = new T();
                refModel.DataRow2Entity(dataTable.Rows[nT], entity);
                entityList.Add(entity);
            }
            return entityList;
        }
        /// <summary>
        ///  将数据实体赋给查询实体
        /// </summary>
        /// <param name="mEntity"></param>
        /// <param name="dataRow"></param>
        /// <returns></returns>
        public IEnumerable<T> DataSetEntity(T mEntity, DataRow dataRow, CreateSql refModel)
        {
            // 查询结果
            List<T> entityList = new List<T>();
            T entity = null;
            // A null row, which QueryOneRow returns for no rows or a logged failure, gives an
            // empty list rather than null.
            if (dataRow != null)
            {
                entity = new T();
                refModel.DataRow2Entity(dataRow, entity);
                entityList.Add(entity);
            }
            return entityList;
        }
        #endregion
    }
    #endregion
}
