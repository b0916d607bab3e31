/*
 * Loads a single workflow process definition from WF_PROCESS by its numeric id through the base
 * class query helper.
 */
using System;
using System.Linq;
using MiveNex.DBProvider;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Entity;
using MiveNex.Util;
using Dapper;


namespace MiveNex.DBProvider.SQLServer
{
	/// <summary>
	/// 工作流程节点
	/// </summary>
    public class WfProcessProvider : SQLServerProvider, IWfProcessProvider
    {
		#region IDBProvider<WfProcessEntity> 成员

		public void Insert(WfProcessEntity entity)
		{
			throw new NotImplementedException();
		}

		public void Update(WfProcessEntity entity)
		{
			throw new NotImplementedException();
		}

		public void Delete(object keyValue)
		{
			throw new NotImplementedException();
		}

        public WfProcessEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT PROC_ID,PROC_TYPE,PROC_CODE,PROC_NAME,CODE_ID
                 FROM WF_PROCESS
                 WHERE IS_DEL=0
                 AND PROC_ID=@PROC_ID";
            WfProcessEntity result = null;

            this.Q(conn =>
            {
                // Because of IS_DEL=0 in the query, a deleted process looks the same as a missing
                // one: both give null. The key is converted with ToInt before binding.
                result = conn.Query<WfProcessEntity>(strSql, new { PROC_ID = keyValue.ToInt() }).FirstOrDefault();
                return result;
            });

            return result;
        }
		#endregion
    }
}
