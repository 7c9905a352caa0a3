/*
 * Gives SQL Server and Oracle access through one class, with the provider picked by name when the
 * object is built. Each query method except QueryDataReader follows the same path. It logs the
 * statement, opens its own connection, builds a command with the timeout and parameters, and runs
 * it. For stored procedures it then hands the command to an output delegate, clears the parameters
 * and disposes everything. The public overloads pass into private four-argument versions:
 * string-only overloads run text, while the bool and delegate overloads run stored procedures.
 * Failures throw with the SQL and parameters when no error log path is configured; otherwise they
 * go to a file and null or 0 is returned.
 */
using Selravo.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Configuration;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;

namespace Selravo.DbHelper
{
    /// <summary>
    /// 运行在服务器端的数据库基类类
    /// </summary>
    public class DbHelper
    {
        /// <summary>
        /// 获取当前公司点的数据库提供者
        /// </summary>
        private DbProviderFactory dbProvider;
        /// <summary>
        /// 定义数据库连接类型
        /// </summary>
        private eDbType dataBaseType;

        /// <summary>
        /// 获取当前公司点的数据库提供者
        /// </summary>
        public DbProviderFactory DbProvider
        {
            // Assigned once in SetParams and left null when the factory lookup fails there. The
            // query methods fetch their own factory by providerName instead of reading this field,
            // but PagingDbParameter depends on it.
            get { return dbProvider; }
        }

        /// <summary>
        /// 获取当前数据库连接的参数符合
        /// </summary>
        public string ParamPrefix
        {
            // Empty unless the provider name matched SQL Server ("@") or Oracle (":"). WriteLogSql
            // and PagingDbParameter prepend it to parameter names, so "Guid" becomes "@Guid" on
            // SQL Server.
            get { return paramPrefix; }
        }
        /// <summary>
        /// 数据库类型
        /// </summary>
        public eDbType DataBaseType
        {
            // An unrecognised provider name keeps the enum default, SqlServer, because SetParams
            // assigns this only in its two matched branches.
            get { return dataBaseType; }
        }

        private string connStr = string.Empty;
        private string providerName = string.Empty;
        /// <summary>
        /// These three paths come from field initializers, so each instance reads appSettings once
        /// at construction, and a path is null when its key is absent. A blank logSqlPath turns off
        /// statement logging.
        /// </summary>
        private string logSqlPath = ConfigurationManager.AppSettings["logSqlPath"];
        /// <summary>
        /// When set, single-statement QueryNon copies it into logSqlPath, and WriteLogSql treats it
        /// as the switch for writing statements into a database table instead of files.
        /// </summary>
        private string logSqlPathCUD = ConfigurationManager.AppSettings["logSqlPathCUD"];
        /// <summary>
        /// A blank value makes every failure throw an exception; a non-blank value makes failures
        /// go to files while the methods return null or 0.
        /// </summary>
        private string dalErrorlogPath = ConfigurationManager.AppSettings["dalErrorlogPath"];
        /// <summary>
        /// Seconds applied to every command; the constructors that take a timeout overwrite it
        /// after SetParams has run.
        /// </summary>
        private int commandTimeout = 30;
        /// <summary>
        /// 数据库连接参数
        /// </summary>
        private string paramPrefix = string.Empty;

        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="settings">数据库连接配置</param>
        public DbHelper(ConnectionStringSettings settings)
        {
            SetParams(settings);
        }
        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="settings">数据库连接配置</param>
        /// <param name="commandTimeout">命令超时时间</param>
        public DbHelper(ConnectionStringSettings settings, int commandTimeout)
        {
            // SetParams runs first; it does not touch commandTimeout, so the order of these two
            // lines does not change the result.
            SetParams(settings);
            this.commandTimeout = commandTimeout;
        }

        public DbHelper(string name, string connectionString, string providerName, int commandTimeout)
        {
            ConnectionStringSettings settings = new ConnectionStringSettings();
            settings.ProviderName = providerName;
            // A blank name becomes a 32-hex-digit Guid. SetParams never reads the name, so it only
            // fills the settings object.
            settings.Name = string.IsNullOrWhiteSpace(name) ? Guid.NewGuid().ToString("N") : name;
            settings.ConnectionString = connectionString;
            SetParams(settings);
            this.commandTimeout = commandTimeout;
        }
        public DbHelper(string name, string connectionString, string providerName)
        {
            ConnectionStringSettings settings = new ConnectionStringSettings();
            settings.ProviderName = providerName;
            settings.Name = string.IsNullOrWhiteSpace(name) ? Guid.NewGuid().ToString("N") : name;
            settings.ConnectionString = connectionString;
            SetParams(settings);
        }
        /// <summary>
        /// 初始化数据库链接和操作工厂。
        /// </summary>
        /// <param name="settings"></param>
        private void SetParams(ConnectionStringSettings settings)
        {
            connStr = settings.ConnectionString;
            providerName = settings.ProviderName;
            try
            {
                // A lookup failure is written to a log file and swallowed, leaving dbProvider
                // null, and the provider-name checks below still run.
                dbProvider = DbProviderFactories.GetFactory(providerName);
            }
            catch (Exception ex)
            {
                File.AppendAllText(this.dalErrorlogPath + "DbProviderFactories_error" + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".log", providerName + "\r\n" + ex.Message);
            }
            //根据数据库提供者名称来初始化数据链接参数符号

            if ("SYSTEM.DATA.SQLCLIENT" == providerName.ToUpper())
            {
                // Reached for System.Data.SqlClient in any letter case, because the name is
                // compared after ToUpper. A name matching neither branch leaves paramPrefix empty.
                paramPrefix = "@";
                dataBaseType = eDbType.SqlServer;
            }
            else if ("ORACLE.MANAGEDDATAACCESS.CLIENT" == providerName.ToUpper())
            {
                // The query methods test for this ":" prefix to decide whether to cast their
                // commands to OracleCommand.
                paramPrefix = ":";
                dataBaseType = eDbType.Oracle;
            }
        }

        /// <summary>
        /// 执行SQL语句，返回SqlDataReader结果集
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        public DbDataReader QueryDataReader(string sql, CommandType sqlCmd, params DbParameter[] paras)
        {
            // The caller owns the returned reader; the connection stays open until the reader is
            // closed, because of CommandBehavior.CloseConnection below. Unlike the other query
            // methods, this one writes no statement log.
            DbConnection sqlConn = null;
            try
            {
                //创建连接对象
                sqlConn = DbProviderFactories.GetFactory(providerName).CreateConnection();
            }
            catch (Exception ex)
            {
                // With no error log path, the failure becomes an exception carrying the SQL, the
                // formatted parameters and the original message. Otherwise it is appended to a
                // new, uniquely named file and null is returned.
                if (string.IsNullOrWhiteSpace(this.dalErrorlogPath))
                {
                    throw new Exception(sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                }
                File.AppendAllText(this.dalErrorlogPath + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".sql", sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                return null;
            }
            sqlConn.ConnectionString = connStr;
            // Open sits outside any try block, so connection failures reach the caller unchanged
            // instead of being logged.
            sqlConn.Open();
            //创建SqlCommand命令
            DbCommand sqlComm = sqlConn.CreateCommand();
            sqlComm.CommandText = sql;
            sqlComm.CommandType = sqlCmd;
            // Oracle commands bind parameters by position unless BindByName is set. Without this,
            // named parameters would be matched in array order rather than by name.
            if (paramPrefix == ":")
            {
                ((OracleCommand)sqlComm).BindByName = true;
            }
            sqlComm.CommandTimeout = commandTimeout;
            // A null or empty array adds nothing, and the statement runs without parameters.
            if (paras != null && paras.Length > 0)
            {
                sqlComm.Parameters.AddRange(paras);
            }
            DbDataReader sqlDataReader;
            try
            {
                //创建SqlDataReader对象
                sqlDataReader = sqlComm.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                // On an execution error no reader exists to close the connection, so the command
                // and the open connection are released here.
                sqlComm.Dispose();
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open)
                    {
                        sqlConn.Close();
                    }
                }
                if (string.IsNullOrWhiteSpace(this.dalErrorlogPath))
                {
                    throw new Exception(sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                }
                File.AppendAllText(this.dalErrorlogPath + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".sql", sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                // A logged failure reaches the caller as a null reader.
                sqlDataReader = null;
            }
            return sqlDataReader;
        }
        /// <summary>
        /// 执行SQL语句，返回SqlDataReader结果集
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        public DbDataReader QueryDataReader(string sql, params DbParameter[] paras)
        {
            // Runs the text as plain SQL; stored procedures need the overload taking a
            // CommandType.
            return QueryDataReader(sql, CommandType.Text, paras);
        }
        /// <summary>
        /// 运用Adapter和DataTable对象封装数据集操作
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        public DataTable QueryDataTable(string sql, params DbParameter[] paras)
        {
            // Passes the no-op OutPutParams, which is never invoked here, because outputs are read
            // only for stored procedures.
            return QueryDataTable(sql, CommandType.Text, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 运用Adapter和DataTable对象封装数据集操作
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="bPro"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        public DataTable QueryDataTable(string proName, bool bPro, params DbParameter[] paras)
        {
            // The bPro value is never read; choosing this overload is what runs proName as a
            // stored procedure. The same holds for the matching QueryOneRow, QueryOneValue and
            // QueryNon overloads.
            return QueryDataTable(proName, CommandType.StoredProcedure, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 运用Adapter和DataTable对象封装数据集操作
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        public DataTable QueryDataTable(string proName, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            // The delegate runs after the procedure finishes, while the parameters are still
            // attached to the command, so it can read output and return values.
            return QueryDataTable(proName, CommandType.StoredProcedure, outputParams, paras);
        }
        /// <summary>
        /// 运用Adapter和DataTable对象封装数据集操作
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sqlCmd"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns>返回数据表</returns>
        private DataTable QueryDataTable(string sql, CommandType sqlCmd, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            // Logging happens before the try block, so an error while logging, including a failed
            // insert into the log table, propagates to the caller instead of being handled below.
            WriteLogSql(sql, paras);
            try
            {
                // A factory is fetched on every call and each call opens and disposes its own
                // connection, so calls share no connection or command state.
                DbProviderFactory dbProvider = DbProviderFactories.GetFactory(providerName);
                //创建连接对象
                using (DbConnection sqlConn = dbProvider.CreateConnection())
                {
                    sqlConn.ConnectionString = connStr;
                    //打开连接
                    sqlConn.Open();
                    //创建DbCommand对象
                    using (DbCommand sqlCmmd = sqlConn.CreateCommand())
                    {
                        sqlCmmd.CommandTimeout = commandTimeout;
                        //执行命令
                        sqlCmmd.CommandText = sql;
                        sqlCmmd.CommandType = sqlCmd;
                        if (paramPrefix == ":")
                        {
                            ((OracleCommand)sqlCmmd).BindByName = true;
                        }
                        if (paras != null && paras.Length > 0)
                        {
                            sqlCmmd.Parameters.AddRange(paras);
                        }
                        DataTable dt = new DataTable();
                        //创建DbDataAdapter对象
                        using (DbDataAdapter da = dbProvider.CreateDataAdapter())
                        {
                            // Fill uses the connection that is already open and leaves it open;
                            // the enclosing using blocks close it after the table is filled.
                            da.SelectCommand = sqlCmmd;
                            //执行查询操作
                            da.Fill(dt);
                        }
                        // Tests the command's own type, so text commands never call outputParams.
                        if (sqlCmmd.CommandType == CommandType.StoredProcedure)
                        {
                            outputParams(sqlCmmd, paras);
                        }
                        // Clearing detaches the caller's parameter objects from this command so
                        // they can be added to another command later. Values written back into
                        // output parameters stay on those objects.
                        sqlCmmd.Parameters.Clear();
                        //返回查询结果数据集
                        return dt;
                    }
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(this.dalErrorlogPath))
                {
                    throw new Exception(sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                }
                File.AppendAllText(this.dalErrorlogPath + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".sql", sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                // A logged failure returns null rather than an empty table, so callers must handle
                // null.
                return null;
            }
        }
        /// <summary>
        /// 执行SQL语句,返回数据表的一行
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paras"></param>
        /// <returns>DataRow</returns>
        public DataRow QueryOneRow(string sql, params DbParameter[] paras)
        {
            // Text SQL; at most one row is handed back even when the query matches many.
            return QueryOneRow(sql, CommandType.Text, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 执行SQL语句,返回数据表的一行
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="bPro"></param>
        /// <param name="paras"></param>
        /// <returns>DataRow</returns>
        public DataRow QueryOneRow(string proName, bool bPro, params DbParameter[] paras)
        {
            return QueryOneRow(proName, CommandType.StoredProcedure, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 执行SQL语句,返回数据表的一行
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns>DataRow</returns>
        public DataRow QueryOneRow(string proName, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            return QueryOneRow(proName, CommandType.StoredProcedure, outputParams, paras);
        }
        /// <summary>
        /// 执行SQL语句,返回数据表的一行
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sqlCmd"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns>返回查询结果数据集的一行数据</returns>
        private DataRow QueryOneRow(string sql, CommandType sqlCmd, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            // Logged before the try block, the same as QueryDataTable, so logging errors are not
            // caught here.
            WriteLogSql(sql, paras);
            try
            {
                DbProviderFactory dbProvider = DbProviderFactories.GetFactory(providerName);
                //创建连接对象
                using (DbConnection sqlConn = dbProvider.CreateConnection())
                {
                    sqlConn.ConnectionString = connStr;
                    //打开连接
                    sqlConn.Open();
                    //创建DbCommand对象
                    using (DbCommand sqlCmmd = sqlConn.CreateCommand())
                    {
                        sqlCmmd.CommandText = sql;
                        sqlCmmd.CommandType = sqlCmd;
                        if (paramPrefix == ":")
                        {
                            ((OracleCommand)sqlCmmd).BindByName = true;
                        }
                        sqlCmmd.CommandTimeout = commandTimeout;
                        if (paras != null && paras.Length > 0)
                        {
                            sqlCmmd.Parameters.AddRange(paras);
                        }
                        DataTable dt = new DataTable();
                        //创建DbDataAdapter对象
                        using (DbDataAdapter da = dbProvider.CreateDataAdapter())
                        {
                            da.SelectCommand = sqlCmmd;
                            //执行查询操作
                            da.Fill(dt);
                        }
                        if (sqlCmmd.CommandType == CommandType.StoredProcedure)
                        {
                            outputParams(sqlCmmd, paras);
                        }
                        sqlCmmd.Parameters.Clear();
                        // All rows are fetched but only the first is returned. A query with no
                        // rows returns null, the same value a logged failure returns below.
                        if (dt.Rows.Count > 0)
                        {
                            // The row stays attached to dt, so its Table and column definitions
                            // remain reachable after return.
                            return dt.Rows[0];
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(this.dalErrorlogPath))
                {
                    throw new Exception(sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                }
                File.AppendAllText(this.dalErrorlogPath + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".sql", sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                return null;
            }

        }
        /// <summary>
        /// 执行SQL语句，返回第一行第一列值
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paras"></param>
        /// <returns>返回第一行第一列值</returns>
        public object QueryOneValue(string sql, params DbParameter[] paras)
        {
            // Text SQL through the no-op output handler.
            return QueryOneValue(sql, CommandType.Text, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 执行SQL语句，返回第一行第一列值
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="bPro"></param>
        /// <param name="paras"></param>
        /// <returns>返回第一行第一列值</returns>
        public object QueryOneValue(string proName, bool bPro, params DbParameter[] paras)
        {
            return QueryOneValue(proName, CommandType.StoredProcedure, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 执行SQL语句，返回第一行第一列值
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns>返回第一行第一列值</returns>
        public object QueryOneValue(string proName, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            return QueryOneValue(proName, CommandType.StoredProcedure, outputParams, paras);
        }
        /// <summary>
        /// 执行SQL语句，返回第一行第一列值
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sqlCmd"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns>返回第一行第一列值</returns>
        private object QueryOneValue(string sql, CommandType sqlCmd, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            WriteLogSql(sql, paras);
            try
            {
                DbProviderFactory dbProvider = DbProviderFactories.GetFactory(providerName);
                //创建连接对象
                using (DbConnection sqlConn = dbProvider.CreateConnection())
                {
                    sqlConn.ConnectionString = connStr;
                    //打开连接
                    sqlConn.Open();
                    //创建DbCommand对象
                    using (DbCommand sqlCmmd = sqlConn.CreateCommand())
                    {
                        sqlCmmd.CommandText = sql;
                        sqlCmmd.CommandType = sqlCmd;
                        if (paramPrefix == ":")
                        {
                            ((OracleCommand)sqlCmmd).BindByName = true;
                        }
                        sqlCmmd.CommandTimeout = commandTimeout;
                        if (paras != null && paras.Length > 0)
                        {
                            sqlCmmd.Parameters.AddRange(paras);
                        }
                        // ExecuteScalar yields the first column of the first row: null when there
                        // is no row, and DBNull.Value when that cell is NULL.
                        object oObject = sqlCmmd.ExecuteScalar();
                        if (sqlCmmd.CommandType == CommandType.StoredProcedure)
                        {
                            // Output parameters are read only after ExecuteScalar has completed,
                            // once the procedure has finished.
                            outputParams(sqlCmmd, paras);
                        }
                        sqlCmmd.Parameters.Clear();
                        //返回命令执行的结果
                        return oObject;
                    }
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(this.dalErrorlogPath))
                {
                    throw new Exception(sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                }
                File.AppendAllText(this.dalErrorlogPath + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".sql", sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                // Null here means a logged failure, which callers cannot tell apart from a query
                // that returned no row.
                return null;
            }
        }
        /// <summary>
        /// 执行非(查询)SQL语句，返回受影响的行数。
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paras"></param>
        /// <returns>返回受影响的行数</returns>
        public int QueryNon(string sql, params DbParameter[] paras)
        {
            // Runs one text statement and returns its affected-row count.
            return QueryNon(sql, CommandType.Text, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 执行非(查询)SQL语句，返回受影响的行数。
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="bPro"></param>
        /// <param name="paras"></param>
        /// <returns>返回受影响的行数</returns>
        public int QueryNon(string proName, bool bPro, params DbParameter[] paras)
        {
            return QueryNon(proName, CommandType.StoredProcedure, new OutPutParamsDelegate(OutPutParams), paras);
        }
        /// <summary>
        /// 执行非(查询)SQL语句，返回受影响的行数。
        /// </summary>
        /// <param name="proName"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns>返回受影响的行数</returns>
        public int QueryNon(string proName, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            return QueryNon(proName, CommandType.StoredProcedure, outputParams, paras);
        }
        /// <summary>
        /// 执行非(查询)SQL语句，返回受影响的行数。
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sqlCmd"></param>
        /// <param name="outputParams"></param>
        /// <param name="paras"></param>
        /// <returns>返回受影响的行数</returns>
        private int QueryNon(string sql, CommandType sqlCmd, OutPutParamsDelegate outputParams, params DbParameter[] paras)
        {
            // This assignment persists on the instance. After any single-statement QueryNon, later
            // calls of every query method also log under logSqlPathCUD.
            if (!string.IsNullOrWhiteSpace(logSqlPathCUD))
            {
                logSqlPath = logSqlPathCUD;
            }
            WriteLogSql(sql,paras);
            try
            {
                DbProviderFactory dbProvider = DbProviderFactories.GetFactory(providerName);
                //创建连接对象
                using (DbConnection sqlConn = dbProvider.CreateConnection())
                {
                    sqlConn.ConnectionString = connStr;
                    //打开连接
                    sqlConn.Open();
                    //创建DbCommand对象
                    using (DbCommand sqlCmmd = sqlConn.CreateCommand())
                    {
                        sqlCmmd.CommandText = sql;
                        sqlCmmd.CommandType = sqlCmd;
                        if (paramPrefix == ":")
                        {
                            ((OracleCommand)sqlCmmd).BindByName = true;
                        }
                        sqlCmmd.CommandTimeout = commandTimeout;
                        if (paras != null && paras.Length > 0)
                        {
                            sqlCmmd.Parameters.AddRange(paras);
                        }
                        // Reports affected rows for INSERT, UPDATE and DELETE; SqlClient returns
                        // -1 for other statement kinds.
                        int nRowCount = sqlCmmd.ExecuteNonQuery();
                        if (sqlCmmd.CommandType == CommandType.StoredProcedure)
                        {
                            outputParams(sqlCmmd, paras);
                        }
                        sqlCmmd.Parameters.Clear();
                        return nRowCount;
                    }
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(this.dalErrorlogPath))
                {
                    throw new Exception(sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                }
                File.AppendAllText(this.dalErrorlogPath + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".sql", sql + "\r\n" + GetParas(paras) + "\r\n" + ex.Message);
                // 0 is returned both for a logged failure and for a statement that touched no
                // rows.
                return 0;
            }
        }

        /// <summary>
        /// 运用Transaction事物进行批量增、删、改操作
        /// </summary>
        /// <param name="listSql"></param>
        /// <param name="listParas"></param>
        /// <returns>返回增、删、改后受影响的行数</returns>
        public int QueryNon(List<string> listSql, List<DbParameter[]> listParas)
        {
            // A rollback value of 0 commits the batch whatever the row total.
            return QueryNon(listSql, listParas, 0);
        }
        /// <summary>
        /// 运用Transaction事物进行批量增、删、改操作
        /// </summary>
        /// <param name="listSql"></param>
        /// <param name="listParas"></param>
        /// <param name="rollback">回滚值，默认为0表示不回滚,不为0且结果大于回滚值时回滚并返回-99</param>
        /// <returns>返回增、删、改后受影响的行数</returns>
        public int QueryNon(List<string> listSql, List<DbParameter[]> listParas, int rollback)
        {
            // All statements share one connection, one command and one transaction; listParas[j]
            // belongs to listSql[j] by index.
            DbTransaction tran = null;
            //存在参数
            bool bHave = !(listParas == null || listParas.Count == 0);
            try
            {
                DbProviderFactory dbProvider = DbProviderFactories.GetFactory(providerName);
                //创建连接对象
                using (DbConnection sqlConn = dbProvider.CreateConnection())
                {
                    sqlConn.ConnectionString = connStr;
                    //打开连接
                    sqlConn.Open();
                    //创建DbCommand对象
                    using (DbCommand sqlCmmd = sqlConn.CreateCommand())
                    {
                        sqlCmmd.CommandTimeout = commandTimeout;
                        if (paramPrefix == ":")
                        {
                            ((OracleCommand)sqlCmmd).BindByName = true;
                        }
                        //创建事务对象
                        using (tran = sqlConn.BeginTransaction())
                        {
                            // The command must be enlisted before the first ExecuteNonQuery;
                            // SqlClient, for one, rejects a command without a transaction while
                            // the connection has one open.
                            sqlCmmd.Transaction = tran;
                            int nRowCount = 0;
                            // Logging runs inside the transaction. If it writes to the log table,
                            // that insert goes through single-statement QueryNon on its own
                            // connection and is not rolled back with this batch.
                            WriteLogSql(listSql,listParas);
                            for (int j = 0; j < listSql.Count; j++)
                            {
                                //执行批量命令 
                                sqlCmmd.CommandText = listSql[j];
                                // A missing, null or empty entry leaves the previous statement's
                                // parameters on the command, because Clear runs only when a new
                                // set is added. For example, with parameters given only for
                                // statement 0, statement 1 runs with statement 0's parameters
                                // still attached.
                                if (bHave && listParas.Count > j)
                                {
                                    if (listParas[j] != null && listParas[j].Length > 0)
                                    {
                                        sqlCmmd.Parameters.Clear();
                                        sqlCmmd.Parameters.AddRange(listParas[j]);
                                    }
                                }
                                // Row counts are summed across statements, so a -1 from a
                                // statement without a row count lowers the total.
                                nRowCount += sqlCmmd.ExecuteNonQuery();
                            }
                            // Detaches the last set so the caller's parameter objects are free for
                            // reuse.
                            sqlCmmd.Parameters.Clear();
                            //自定义回滚语句
                            if (rollback != 0)
                            {
                                // Worked example: with rollback = 5, three updates touching 2 rows
                                // each total 6, which is greater than 5, so the transaction is
                                // rolled back and -99 returned. A total of exactly 5 is committed.
                                if (nRowCount > rollback)
                                {
                                    tran.Rollback();
                                    //回滚被执行
                                    nRowCount = -99;
                                }
                                else
                                {
                                    try
                                    {
                                        //运行成功，进行提交
                                        tran.Commit();
                                    }
                                    catch (Exception ex1)
                                    {
                                        // A failed commit is logged and returns 0, as any other
                                        // failure of the batch does.
                                        tran.Rollback();
                                        TransactionErrorLog(listSql, listParas, ex1);
                                        nRowCount = 0;
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    //运行成功，进行提交
                                    tran.Commit();
                                }
                                catch (Exception ex2)
                                {
                                    // TransactionErrorLog throws when no error log path is set.
                                    // The outer catch then calls it again, and that second
                                    // exception reaches the caller.
                                    tran.Rollback();
                                    TransactionErrorLog(listSql, listParas, ex2);
                                    nRowCount = 0;
                                }
                            }
                            //返回命令执行的结果
                            return nRowCount;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure before commit lands here. Leaving the using block disposed the
                // uncommitted transaction, which rolls it back, and 0 is returned.
                TransactionErrorLog(listSql, listParas, ex);
                return 0;
            }
        }

        /// <summary>
        /// 记录事务Sql错误日志
        /// </summary>
        /// <param name="listSql"></param>
        /// <param name="listParas"></param>
        /// <param name="ex"></param>
        private void TransactionErrorLog(List<string> listSql, List<DbParameter[]> listParas, Exception ex)
        {
            // Every statement is joined one per line, followed by every parameter set, so the log
            // shows the whole batch rather than only the failing statement.
            string ls_sql = string.Empty;
            foreach (string s in listSql)
            {
                ls_sql += s + "\r\n";
            }
            string ls_para = string.Empty;
            if (listParas != null)
            {
                foreach (DbParameter[] ls in listParas)
                {
                    ls_para += GetParas(ls);
                }
            }
            // Without an error log path this throws, even when called from inside a catch block.
            if (string.IsNullOrWhiteSpace(this.dalErrorlogPath))
            {
                throw new Exception(ls_sql + "\r\n" + ls_para + "\r\n" + ex.Message);
            }
            File.AppendAllText(this.dalErrorlogPath + DateTime.Today.ToString("yyyyMMdd") + Guid.NewGuid().ToString("N") + ".sql", ls_sql + "\r\n" + ls_para + "\r\n" + ex.Message);
        }
        /// <summary>
        /// 获取参数字符串
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        private string GetParas(params DbParameter[] paras)
        {
            // Null yields an empty string. A parameter whose Value is null adds only its name and
            // the separator.
            if (paras == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (DbParameter dp in paras)
            {
                // Each parameter becomes one line made of its name, a full-width colon and its
                // value, for example "@Id：42".
                sb.Append(dp.ParameterName).Append("：").Append(dp.Value).Append("\r\n");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 记录所有执行的SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paras"></param>
        private void WriteLogSql(string sql, params DbParameter[] paras)
        {
            // A blank logSqlPath turns off all statement logging, including the database table
            // branch below.
            if (string.IsNullOrWhiteSpace(logSqlPath))
            {
                return;
            }
            // File names below are built by plain concatenation, so files land inside this
            // directory only when logSqlPath ends with a path separator.
            Directory.CreateDirectory(logSqlPath);
            string ls_tabName = string.Empty;

            // Captures the word after a lowercase "from" and one whitespace character, when more
            // whitespace follows. "select * from Users where Id=1" yields "Users", while "FROM
            // Users", or text ending right after the table name, yields nothing.
            Regex regex = new Regex(@"(?<=from\s)\w+(?=\s)");
            Match match = regex.Match(sql);
            if (match.Success)
            {
                ls_tabName = match.Value;
            }

            string logInfo = string.Format("{0}\r\n{1}", sql, GetParas(paras));
            // The table branch needs both a non-blank CUD path and a matched table name; every
            // other case is written to a file.
            if (!string.IsNullOrWhiteSpace(logSqlPathCUD) && !string.IsNullOrWhiteSpace(ls_tabName))
            {
                DbProviderFactory dbProvider = DbProviderFactories.GetFactory(providerName);
                DbParameter dParameterGuid = dbProvider.CreateParameter();
                dParameterGuid.Value = Guid.NewGuid().ToString("N");
                dParameterGuid.ParameterName = ParamPrefix + "Guid";

                DbParameter dParameterDate = dbProvider.CreateParameter();
                dParameterDate.Value = DateTime.Today.ToString("yyyyMMdd");
                dParameterDate.ParameterName = ParamPrefix + "Date";

                DbParameter dParameterSql = dbProvider.CreateParameter();
                dParameterSql.Value = logInfo;
                dParameterSql.ParameterName = ParamPrefix + "Sql";

                DbParameter dParameterTabName = dbProvider.CreateParameter();
                dParameterTabName.Value = ls_tabName;
                dParameterTabName.ParameterName = ParamPrefix + "TabName";

                // The insert contains no "from". When QueryNon logs it, the nested WriteLogSql
                // finds no table name and writes a file instead of entering this branch again.
                string ls_sqlins_lhb = string.Format("insert into LHB_System_SqlLog(Guid,L_Date,Sql,TabName)values({0}Guid,{0}Date,{0}Sql,{0}TabName)", ParamPrefix);
                DbParameter[] dbParameterins_SqlLog_lhb = new DbParameter[] { dParameterGuid, dParameterDate, dParameterSql, dParameterTabName };
                this.QueryNon(ls_sqlins_lhb, dbParameterins_SqlLog_lhb);
                return;
            }
            else
            {
                // Each call creates its own file, named from the path, the table name (possibly
                // empty), the hour as yyyyMMddHH and a new Guid.
                File.AppendAllText(logSqlPath + ls_tabName + DateTime.Now.ToString("yyyyMMddHH") + Guid.NewGuid().ToString("N") + ".sql", logInfo);
            }
        }
        /// <summary>
        /// 记录所有执行的SQL语句
        /// </summary>
        /// <param name="listSql"></param>
        /// <param name="listParas"></param>
        private void WriteLogSql(List<string> listSql,List<DbParameter[]> listParas)
        {
            if (string.IsNullOrWhiteSpace(logSqlPath))
            {
                return;
            }
            // The batch becomes one text block with all statements first and all parameter sets
            // after, with no marker linking a statement to its parameters.
            StringBuilder ls_log = new StringBuilder();
            foreach (string s in listSql)
            {
                ls_log.Append(s).Append("\r\n");
            }
            if (listParas != null)
            {
                foreach (DbParameter[] ls in listParas)
                {
                    ls_log.Append(GetParas(ls));
                }
            }
            // Passed as text with no parameters, so the table name comes from the first lowercase
            // "from" anywhere in the batch.
            WriteLogSql(ls_log.ToString());
        }

        /// <summary> 
        /// 输出参数的默认处理，不做任何操作
        /// </summary> 
        /// <param name="cmd"></param> 
        /// <param name="paras"></param> 
        private void OutPutParams(DbCommand cmd, params DbParameter[] paras)
        {
        }
    }
}
