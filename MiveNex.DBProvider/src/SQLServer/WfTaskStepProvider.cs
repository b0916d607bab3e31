/*
 * Stores workflow task steps in WF_TASK_STEP and moves them between states through ACT_STATUS.
 * UpdateComlate sets 1 and UpdateBack sets 2, each with a completion time and note. UpdateTake
 * sets 3 alone, and UpdateUnDeal sets 0 with the completion time cleared. FindUnDealEntity looks
 * only for status 0, so UpdateUnDeal makes a step findable again, while the other three updates
 * take it out of that search. Steps are removed with a real DELETE.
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
	/// 工作流程步骤
	/// </summary>
    public class WfTaskStepProvider : SQLServerProvider, IWfTaskStepProvider
    {
		#region IDBProvider<WfTaskStepEntity> 成员

		public void Insert(WfTaskStepEntity entity)
		{
            // Every listed time, including SENDER_TIME, comes from the entity rather than from
            // GetDate().
            var strSql = @"INSERT INTO WF_TASK_STEP(STEP_ID,TASK_ID,PRE_ACT_ID,ACT_ID,SENDER_ID,SENDER_NAME,SENDER_TIME,RECEIVE_ID,RECEIVE_NAME,RECEIVE_TIME,COMPLETE_TIME,IS_SIGN,ACT_STATUS,STEP_NOTE,STEP_DESC)
                 VALUES(@STEP_ID,@TASK_ID,@PRE_ACT_ID,@ACT_ID,@SENDER_ID,@SENDER_NAME,@SENDER_TIME,@RECEIVE_ID,@RECEIVE_NAME,@RECEIVE_TIME,@COMPLETE_TIME,@IS_SIGN,@ACT_STATUS,@STEP_NOTE,@STEP_DESC)";
            this.ExecuteBySql(strSql, entity);
		}

		public void Update(WfTaskStepEntity entity)
		{
            // TASK_ID is not in the SET list, so Update cannot move a step to another task.
            var strSql = @"UPDATE WF_TASK_STEP SET PRE_ACT_ID=@PRE_ACT_ID,ACT_ID=@ACT_ID,SENDER_ID=@SENDER_ID,SENDER_NAME=@SENDER_NAME,SENDER_TIME=@SENDER_TIME,RECEIVE_ID=@RECEIVE_ID,RECEIVE_NAME=@RECEIVE_NAME,RECEIVE_TIME=@RECEIVE_TIME,COMPLETE_TIME=@COMPLETE_TIME,IS_SIGN=@IS_SIGN,ACT_STATUS=@ACT_STATUS,STEP_NOTE=@STEP_NOTE,STEP_DESC=@STEP_DESC
                 WHERE STEP_ID=@STEP_ID";
            this.ExecuteBySql(strSql, entity);
		}
        
        public void UpdateComlate(Guid stepId, string stepNote)
        {
            var strSql = @"UPDATE WF_TASK_STEP SET COMPLETE_TIME=GetDate(),ACT_STATUS=1,STEP_NOTE=@STEP_NOTE
                 WHERE STEP_ID=@STEP_ID";
            this.ExecuteBySql(strSql, new { STEP_ID = stepId, STEP_NOTE = stepNote });
        }
        public void UpdateTake(Guid stepId)
        {
            // Only the status changes; COMPLETE_TIME and STEP_NOTE keep their earlier values.
            var strSql = @"UPDATE WF_TASK_STEP SET ACT_STATUS=3
                 WHERE STEP_ID=@STEP_ID";
            this.ExecuteBySql(strSql, new { STEP_ID = stepId});
        }
        public void UpdateBack(Guid stepId, string stepNote)
        {
            var strSql = @"UPDATE WF_TASK_STEP SET COMPLETE_TIME=GetDate(),ACT_STATUS=2,STEP_NOTE=@STEP_NOTE
                 WHERE STEP_ID=@STEP_ID";
            this.ExecuteBySql(strSql, new { STEP_ID = stepId, STEP_NOTE = stepNote });
        }
        public void UpdateUnDeal(Guid stepId)
        {
            // COMPLETE_TIME goes back to NULL along with status 0, so the step reads as not yet
            // completed.
            var strSql = @"UPDATE WF_TASK_STEP SET COMPLETE_TIME=NULL,ACT_STATUS=0
                 WHERE STEP_ID=@STEP_ID";
            this.ExecuteBySql(strSql, new { STEP_ID = stepId});
        }

		public void Delete(object keyValue)
		{
            var strSql = @"DELETE FROM WF_TASK_STEP
                 WHERE STEP_ID=@STEP_ID";
            // keyValue is bound as given, without the Guid conversion that FindEntity applies, so
            // callers must pass a value the STEP_ID column accepts.
            this.ExecuteBySql(strSql, new { STEP_ID = keyValue });
		}

		public WfTaskStepEntity FindEntity(object keyValue)
		{
            var strSql = @"SELECT STEP_ID,TASK_ID,PRE_ACT_ID,ACT_ID,SENDER_ID,SENDER_NAME,SENDER_TIME,RECEIVE_ID,RECEIVE_NAME,RECEIVE_TIME,COMPLETE_TIME,IS_SIGN,ACT_STATUS,STEP_NOTE,STEP_DESC
                 FROM WF_TASK_STEP
                 WHERE STEP_ID=@STEP_ID";
            WfTaskStepEntity result = null;

            this.Q(conn =>
            {
                // The string form of the key is converted with ToGuid before binding; no match
                // returns null.
                result = conn.Query<WfTaskStepEntity>(strSql, new { STEP_ID = keyValue.ToString().ToGuid() }).FirstOrDefault();
                return result;
            });

            return result;
		}

		#endregion

		#region IWfTaskStepProvider 成员

        public WfTaskStepEntity FindEntity(Guid taskId, Guid actId)
        {
            // TOP 1 with SENDER_TIME DESC picks the most recently sent step for this task and
            // activity, whatever its status.
            var strSql = @"SELECT TOP 1 STEP_ID,TASK_ID,PRE_ACT_ID,ACT_ID,SENDER_ID,SENDER_NAME,SENDER_TIME,RECEIVE_ID,RECEIVE_NAME,RECEIVE_TIME,COMPLETE_TIME,IS_SIGN,ACT_STATUS,STEP_NOTE,STEP_DESC
                 FROM WF_TASK_STEP
                 WHERE TASK_ID=@TASK_ID
                 AND ACT_ID=@ACT_ID
                 ORDER BY SENDER_TIME DESC";
            WfTaskStepEntity result = null;

            this.Q(conn =>
            {
                result = conn.Query<WfTaskStepEntity>(strSql, new { TASK_ID = taskId, ACT_ID = actId }).FirstOrDefault();
                return result;
            });

            return result;
        }
        public WfTaskStepEntity FindUnDealEntity(Guid taskId, Guid actId)
        {
            // There is no ORDER BY, so when several status-0 steps exist for the pair, the one
            // FirstOrDefault returns depends on the server's row order.
            var strSql = @"SELECT STEP_ID,TASK_ID,PRE_ACT_ID,ACT_ID,SENDER_ID,SENDER_NAME,SENDER_TIME,RECEIVE_ID,RECEIVE_NAME,RECEIVE_TIME,COMPLETE_TIME,IS_SIGN,ACT_STATUS,STEP_NOTE,STEP_DESC
                 FROM WF_TASK_STEP
                 WHERE ACT_STATUS=0
                 AND TASK_ID=@TASK_ID
                 AND ACT_ID=@ACT_ID";
            WfTaskStepEntity result = null;

            this.Q(conn =>
            {
                result = conn.Query<WfTaskStepEntity>(strSql, new { TASK_ID = taskId, ACT_ID = actId }).FirstOrDefault();
                return result;
            });

            return result;
        }
		#endregion
    }
}
