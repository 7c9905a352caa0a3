namespace Selravo.DbHelper
{
    /// <summary>
    /// 服务器数据库类型枚举
    /// </summary>
    public enum eDbType {
        /// <summary>
        /// SqlServer
        /// </summary>
        SqlServer,
        /// <summary>
        /// Oracle
        /// </summary>
        Oracle
    };
}
