/*
 * Stores and reads workflow task rows in WF_TASK and asks the database for new task numbers.
 * Writes go through ExecuteBySql, with the entity or an anonymous object as Dapper parameters.
 * Deletion only sets IS_DEL, which FindEntity then filters out.
 */
using System;
using System.Linq;
using MiveNex.DBProvider;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Entity;
using MiveNex.Util;
using System.Data;
using Dapper;

namespace MiveNex.DBProvider.SQLServer
{
	/// <summary>
	/// 工作流程任务
	/// </summary>
    public class WfTaskProvider : SQLServerProvider, IWfTaskProvider
    {
		#region IDBProvider<WfTaskEntity> 成员

		public void Insert(WfTaskEntity entity)
		{
            // CREATE_TIME and MODIFY_TIME are both taken from the server clock with GetDate(), not
            // from the entity.
            string strSql = @"INSERT INTO WF_TASK(TASK_ID,PTASK_ID,PROC_ID,ORGAN_ID,TASK_NO,TASK_TITLE,TASK_DESC,TASK_LEVEL,ACT_IDS,ACT_NAMES,CREATE_TIME,MODIFY_TIME)
                 VALUES(@TASK_ID,@PTASK_ID,@PROC_ID,@ORGAN_ID,@TASK_NO,@TASK_TITLE,@TASK_DESC,@TASK_LEVEL,@ACT_IDS,@ACT_NAMES,GetDate(),GetDate())";
            this.ExecuteBySql(strSql, entity);
		}

		public void Update(WfTaskEntity entity)
		{
            // CREATE_TIME is left out of the SET list so the creation time is kept, while
            // MODIFY_TIME is reset to the server time.
            var strSql = @"UPDATE WF_TASK SET PROC_ID=@PROC_ID,ORGAN_ID=@ORGAN_ID,TASK_NO=@TASK_NO,TASK_TITLE=@TASK_TITLE,TASK_DESC=@TASK_DESC,TASK_STATUS=@TASK_STATUS,TASK_LEVEL=@TASK_LEVEL,ACT_IDS=@ACT_IDS,ACT_NAMES=@ACT_NAMES,MODIFY_TIME=GetDate()
                 WHERE TASK_ID=@TASK_ID";
            this.ExecuteBySql(strSql, entity);
		}
        
        public void UpdateStatus(Guid taskId, int taskStatus)
        {
            var strSql = @"UPDATE WF_TASK SET TASK_STATUS=@TASK_STATUS,MODIFY_TIME=GetDate() WHERE TASK_ID=@TASK_ID";
            this.ExecuteBySql(strSql, new { TASK_ID = taskId, TASK_STATUS = taskStatus });
        }

        public void Delete(object keyValue)
        {
            // This is a soft delete: the row stays, and IS_DEL=1 hides it from FindEntity, which
            // then returns null for that id.
            var strSql = @"UPDATE WF_TASK SET IS_DEL=1,MODIFY_TIME=GetDate() WHERE TASK_ID=@TASK_ID";
            this.ExecuteBySql(strSql, new { TASK_ID = keyValue.ToString().ToGuid() });
        }

        public WfTaskEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT TASK_ID,PROC_ID,ORGAN_ID,TASK_NO,TASK_TITLE,TASK_DESC,TASK_STATUS,TASK_LEVEL,ACT_IDS,ACT_NAMES,CREATE_TIME,MODIFY_TIME
                 FROM WF_TASK
                 WHERE IS_DEL=0
                 AND TASK_ID=@TASK_ID";
            WfTaskEntity result = null;

            this.Q(conn =>
            {
                result = conn.Query<WfTaskEntity>(strSql, new { TASK_ID = keyValue.ToString().ToGuid() }).FirstOrDefault();
                return result;
            });

            return result;
        }
        public string GetNewTaskNo(int codeId, int organId)
        {
            // P_GetNewTaskNo fills the @NewCode output parameter, and its value is read from the
            // same DynamicParameters object only after the procedure has run.
            var param = new DynamicParameters();
            param.Add("@CodeId", codeId);
            param.Add("@OrganId", organId);
            param.Add("@NewCode", "", DbType.String, ParameterDirection.Output);
            this.ExecuteByProc("P_GetNewTaskNo", param);
            return param.Get<string>("@NewCode");
        }
		#endregion
    }
}
