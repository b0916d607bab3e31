/*
 * Shared SQL Server plumbing that every provider class inherits. The connection string comes from
 * the DBConnection config entry or from the caller. Each helper opens a fresh connection through
 * the Connection property, runs one Dapper call and disposes the connection on return, so no
 * connection is held between calls. The paging helpers derive both a ROW_NUMBER page query and a
 * COUNT query from one plain SELECT.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Dapper;

namespace MiveNex.DBProvider.SQLServer
{
    /// <summary>
    /// SqlServer数据直接访问 
    /// </summary>
    public abstract class SQLServerProvider
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLServerProvider()
        {
            // The parameterless constructor needs a connection string named DBConnection in the
            // application config; a missing entry fails at construction, not at the first query.
            var settings = ConfigurationManager.ConnectionStrings["DBConnection"];
            if (settings == null)
            {
                throw new ArgumentNullException("DBConnection配置为空");
            }
            this.connectionString = settings.ConnectionString;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLServerProvider(string connString)
        {
            this.connectionString = connString;
        }
        /// <summary>
        /// 数据库连接字符串-SQL
        /// </summary>
        public string connectionString { get; set; }

        /// <summary>
        /// SqlConnection-SQL
        /// </summary>
        public IDbConnection Connection
        {
            get
            {
                // Each read of this property returns a new, already opened connection that the
                // caller owns and must dispose; the helpers below do so with using blocks.
                IDbConnection conn = new SqlConnection(this.connectionString);
                conn.Open();
                return conn;
            }
        }

        #region private
        protected virtual void ExecuteBySql(string strSql, object param)
        {
            using (IDbConnection conn = this.Connection)
            {
                conn.Execute(strSql, param);
            }

        }
        protected virtual void ExecuteByProc(string procName, object param)
        {
            using (IDbConnection conn = this.Connection)
            {
                conn.Execute(procName, param, null, null, CommandType.StoredProcedure);
            }
        }
        protected virtual IEnumerable<T> FindList<T>(string strSql, object param) where T : class, new()
        {
            using (IDbConnection conn = this.Connection)
            {
                // buffered is true, so Dapper reads every row into memory before the using block
                // closes the connection and the caller enumerates the result.
                return conn.Query<T>(strSql, param, null, true);
            }
        }

        /// <summary>
        /// 通用分页过程
        /// </summary>
        protected string BuildPageSQL(string sql, string sort, int index = 1, int size = 10)
        {
            var str = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY {1}) ROW_INDEX,{0}) AS  T0 WHERE ROW_INDEX BETWEEN {2} AND {3}";

            // A leading SELECT is cut off so the column list can follow ROW_INDEX inside the
            // template; e.g. "SELECT A,B FROM T" becomes " A,B FROM T".
            if (sql.StartsWith("SELECT", StringComparison.CurrentCultureIgnoreCase))
            {
                sql = sql.Substring("SELECT".Length);
            }
            if (index < 1)
            {
                index = 1;
            }
            // Rows are numbered from 1: index 3 with size 10 gives iStart 21 and iEnd 30, and an
            // index of 0 or below is treated as page 1.
            var iStart = (index - 1) * size + 1;
            var iEnd = index * size;

            return string.Format(str, sql, sort, iStart, iEnd);
        }
        protected string BuildTotalSQL(string sql)
        {
            var sb = new StringBuilder("SELECT COUNT(1) ");
            // Everything before the first FROM, matched case-insensitively, is replaced by SELECT
            // COUNT(1); e.g. "SELECT A FROM T WHERE X=1" becomes "SELECT COUNT(1) FROM T WHERE
            // X=1". sql must contain FROM, since IndexOf would return -1 and Remove would throw.
            return sb.Append(sql.Remove(0, sql.IndexOf("FROM", StringComparison.CurrentCultureIgnoreCase))).ToString();
        }
        protected IEnumerable<T> GetPagedList<T>(out int count, int index, int size, string sql, string sort, object param) where T : class, new()
        {
            using (IDbConnection conn = this.Connection)
            {
                var totalSql = this.BuildTotalSQL(sql);
                var mainSql = this.BuildPageSQL(sql, sort, index, size);
                count = conn.Query<int>(totalSql, param).FirstOrDefault();
                return conn.Query<T>(mainSql, param);
            }
        }
        protected IEnumerable<T> GetPagedList<T>(out int total, int index, int size, string mainsql, string sql, string sort, object param) where T : class, new()
        {
            using (IDbConnection conn = this.Connection)
            {
                var totalSql = this.BuildTotalSQL(sql);
                var mainSql = this.BuildPageSQL(sql, sort, index, size);
                // mainsql is prepended unchanged to both the count and the page statement, while
                // only sql is used to derive them.
                total = conn.Query<int>(mainsql + totalSql, param).FirstOrDefault();
                return conn.Query<T>(mainsql + mainSql, param);
            }
        }
        #endregion

        #region protected
        /// <summary>
        /// SqlConnection-公用方法(增、删、改、查)
        /// </summary> 
        public T Q<T>(Func<IDbConnection, T> func) where T : class, new()
        {
            // Derived providers capture their row in a local variable inside func and read it
            // after Q returns; the connection closes once func returns.
            using (IDbConnection conn = this.Connection)
            {
                return func(conn);
            }
        }

        /// <summary>
        /// SqlConnection-公用方法(增、删、改)
        /// </summary> 
        protected virtual void E(Action<IDbConnection> act)
        {
            using (IDbConnection conn = this.Connection)
            {
                act(conn);
            }
        }
        #endregion


    }
}
