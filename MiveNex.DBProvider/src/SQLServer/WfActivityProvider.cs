/*
 * Reads workflow activity definitions from WF_ACTIVITY. FindList returns the non-deleted
 * activities of one process in SORT order, on a connection opened and closed by the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiveNex.DBProvider;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Entity;
using MiveNex.Util;
using Dapper;

namespace MiveNex.DBProvider.SQLServer
{
	/// <summary>
    /// 工作流程活动
	/// </summary>
    public class WfActivityProvider : SQLServerProvider, IWfActivityProvider
    {
		#region IWfActivityProvider 成员

		public IEnumerable<WfActivityEntity> FindList(int parentId)
		{
		    
			StringBuilder strSql=new StringBuilder();
			strSql.Append("SELECT ACT_ID,PROC_ID,ACT_NAME,ACT_TYPE,ACT_FROM,ACT_TO,EXEC_URL,ACT_PRE_RULE,RECEIVE_TYPE,RECEIVE_ID,ACT_DESC,IS_SEND_MSG,IS_SEND_MAIL,IS_SEND_WECHAT,SORT");
			strSql.Append(" FROM WF_ACTIVITY");
			strSql.Append(" WHERE IS_DEL=0");
			strSql.Append(" AND PROC_ID=@PROC_ID");
            strSql.Append(" ORDER BY SORT");

		    // parentId is bound to PROC_ID as a string, so the result is the activity list of that
		    // process; an id with no rows yields an empty sequence.
		    return this.FindList<WfActivityEntity>(strSql.ToString(), new { PROC_ID = parentId.ToString() });
		}

		#endregion
        
		#region IDBProvider<WfActivityEntity> 成员

        public void Insert(WfActivityEntity value)
        {
            throw new NotImplementedException();
        }

        public void Delete(object keyValue)
        {
            throw new NotImplementedException();
        }

        public void Update(WfActivityEntity value)
        {
            throw new NotImplementedException();
        }

        public WfActivityEntity FindEntity(object keyValue)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
