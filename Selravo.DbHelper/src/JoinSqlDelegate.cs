using System.Collections.Generic;
using System.Text;
using System.Data.Common;

namespace Selravo.DbHelper
{
    #region * 添加、删除、修改代理方法
    /// <summary>
    /// 添加、删除、修改代理方法
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="mEntity"></param>
    /// <param name="returnListPara"></param>
    /// <returns></returns>
    public delegate StringBuilder JoinSqlDelegate<T>(T mEntity, out List<DbParameter> returnListPara) where T : class;
    #endregion
}
