/*
 * Reads staff rows from S_STAFF. FindByStaffNoEntity resolves a login name or mobile number to one
 * staff member with STATUS=0, then loads that member's permission ids from V_STAFF_PRIVS on a
 * second connection. FindList returns STATUS=0 staff holding a given role whose organization list
 * contains a given organization, and FindEntity loads one row by numeric id.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Dapper;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Entity;
using MiveNex.Util;

namespace MiveNex.DBProvider.SQLServer
{
	/// <summary>
    ///员工管理
	/// </summary>
    public class StaffProvider : SQLServerProvider, IStaffProvider
    {
		#region IDBProvider<StaffEntity> 成员

		public void Insert(StaffEntity value)
		{
			throw new NotImplementedException();
		}

		public void Delete(object keyValue)
		{
			throw new NotImplementedException();
		}

		public void Update(StaffEntity value)
		{
			throw new NotImplementedException();
		}

		public StaffEntity FindEntity(object keyValue)
		{

			var strSql = new StringBuilder();
			strSql.Append("SELECT [STAFF_ID],[STAFF_NO],[STAFF_NAME],[PASSWORD],[ORGAN_PRIVS],[LINK_ID],[IS_SUPER]");
            strSql.Append(" FROM S_STAFF");
			strSql.Append(" WHERE STAFF_ID = @STAFF_ID");  
            StaffEntity result = null;

            this.Q(conn =>
            {
                // The key is converted with ToInt before binding; a missing row returns null.
                result = conn.Query<StaffEntity>(strSql.ToString(), new { STAFF_ID = keyValue.ToInt() }).FirstOrDefault();
                return result;
            });

            return result;
		}
		#endregion

		#region IStaffProvider 成员

        public StaffEntity FindByStaffNoEntity(string keyValue)
        {
            var strSql1 = new StringBuilder();
            strSql1.Append("SELECT [STAFF_ID],[STAFF_NO],[STAFF_NAME],[PASSWORD],[ORGAN_PRIVS],[LINK_ID],[IS_SUPER]");
            strSql1.Append(" FROM S_STAFF");
            // The one value is matched against both STAFF_NO and MOBILE, and STATUS=0 narrows the
            // match; if several rows match, FirstOrDefault takes the first.
            strSql1.Append(" WHERE (STAFF_NO=@STAFF_NO OR MOBILE=@STAFF_NO)");
            strSql1.Append(" AND STATUS=0 ");

            StaffEntity result = null;

            this.Q(conn =>
            {
                result = conn.Query<StaffEntity>(strSql1.ToString(), new { STAFF_NO = keyValue }).FirstOrDefault();
                return result;
            });

            // Permissions are loaded only for a found staff member: PRIV_IDS stays an empty list
            // when the view has no rows for that STAFF_ID, and null is returned when no staff
            // matched.
            if (result != null)
            {
                result.PRIV_IDS = new List<string>();
                var strSql2 = new StringBuilder();
                strSql2.Append("SELECT STAFF_ID, PRIV_ID");
                strSql2.Append(" FROM V_STAFF_PRIVS");
                strSql2.Append(" WHERE STAFF_ID = @STAFF_ID ");
                var list = this.FindList<StaffPrivsEntity>(strSql2.ToString(), new { result.STAFF_ID });
                foreach (var entity in list)
                {
                    result.PRIV_IDS.Add(entity.PRIV_ID);
                }
            }
            return result;
        }
		#endregion

		#region IStaffProvider 成员


        public IEnumerable<StaffEntity> FindList(int roleId, int organId)
        {
            var strSql = new StringBuilder();
            strSql.Append("SELECT a.STAFF_ID,a.STAFF_NO,a.STAFF_NAME,a.PASSWORD,a.ORGAN_PRIVS,a.LINK_ID,a.IS_SUPER");
            strSql.Append(" FROM S_STAFF a,S_STAFF_ROLES b");
            strSql.Append(" WHERE a.STAFF_ID=b.STAFF_ID");
            strSql.Append(" AND b.ROLE_ID=@ROLE_ID");
            strSql.Append(" AND STATUS=0");
            // ORGAN_PRIVS holds a comma-separated id list, and wrapping both sides in commas
            // matches whole ids only; e.g. organId 12 finds ",12," in ",3,12,40,", while organId 1
            // finds no ",1," there.
            strSql.Append(" AND CHARINDEX(','+CAST(@ORGAN_ID AS VARCHAR(20))+',' , ','+a.ORGAN_PRIVS+',')>0");

            return this.FindList<StaffEntity>(strSql.ToString(),new { ROLE_ID = roleId, ORGAN_ID = organId });
        }

		#endregion
    }
}
