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
            List<T> enetityList = new List<T>();
            // mEntity is not read by either overload; each row becomes a new T filled by
            // refModel.DataRow2Entity.
            T enetity = null;
            for (int nT = 0; nT < dataTable.Rows.Count; nT++)
            {
                enetity = new T();
                refModel.DataRow2Entity(dataTable.Rows[nT], enetity);
                enetityList.Add(enetity);
            }
            return enetityList;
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
            List<T> enetityList = new List<T>();
            T enetity = null;
            // A null row, as QueryOneRow returns for no rows or an error, gives an empty list and
            // never null.
            if (dataRow != null)
            {
                enetity = new T();
                refModel.DataRow2Entity(dataRow, enetity);
                enetityList.Add(enetity);
            }
            return enetityList;
        }
        #endregion
    }
    #endregion
}
