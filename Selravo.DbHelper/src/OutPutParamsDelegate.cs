using System.Data.Common;
namespace Selravo.DbHelper
{
    /// <summary>
    /// 输出参数委托
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="paras"></param>
    public delegate void OutPutParamsDelegate(DbCommand cmd, params DbParameter[] paras);
}
