using System.Configuration;
using System.Data.SqlClient;
using Dapper;
using MiveNex.Util;

// The tests share one database (the SQL Server stand-in) and one process-wide cache.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MiveNex.Tests
{
    /// <summary>
    /// Writes test data into the database of the DBConnection setting, with parameterised SQL.
    /// </summary>
    public static class Db
    {
        public static void Execute(string sql, object param = null)
        {
            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["DBConnection"].ConnectionString))
            {
                conn.Execute(sql, param);
            }
        }

        public static void AddStaff(int staffId, string staffNo, string password, string organPrivs, int roleId = 0, int status = 0, string mobile = null)
        {
            Execute("DELETE FROM S_STAFF WHERE STAFF_ID=@staffId; DELETE FROM S_STAFF_ROLES WHERE STAFF_ID=@staffId; DELETE FROM S_STAFF_PRIVS WHERE STAFF_ID=@staffId", new { staffId });
            Execute("INSERT INTO S_STAFF(STAFF_ID,STAFF_NO,STAFF_NAME,PASSWORD,ORGAN_PRIVS,IS_SUPER,MOBILE,STATUS) VALUES(@staffId,@staffNo,@staffName,@password,@organPrivs,@isSuper,@mobile,@status)",
                new { staffId, staffNo, staffName = "员工" + staffNo, password = DESEncrypt.Encrypt(password.ToLower()).ToLower(), organPrivs, isSuper = 0, mobile, status });
            Execute("INSERT INTO S_STAFF_ROLES(STAFF_ID,ROLE_ID) VALUES(@staffId,@roleId)", new { staffId, roleId });
        }
    }
}
