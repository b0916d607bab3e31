using System;
using MiveNex.Entity;

namespace MiveNex.DBProvider
{
	/// <summary>
	/// 工作流程步骤
	/// </summary>
    public interface IWfTaskStepProvider : IDBProvider<WfTaskStepEntity>
    {
        /// <summary>
        /// 查询任务最新任务步骤实体
        /// </summary>
        WfTaskStepEntity FindEntity(Guid taskId, Guid actId);

        /// <summary>
        /// 查询任务最新的未处理的任务步骤实体
        /// </summary>
        WfTaskStepEntity FindUnDealEntity(Guid taskId, Guid actId);

        /// <summary>
        /// 更新已办
        /// </summary>
        void UpdateComlate(Guid stepId, string stepNote);

        /// <summary>
        /// 更新收回
        /// </summary>
        void UpdateTake(Guid stepId);

        /// <summary>
        /// 更新回退撤单
        /// </summary>
        void UpdateBack(Guid stepId, string stepNote);

        /// <summary>
        /// 更新待办
        /// </summary>
        void UpdateUnDeal(Guid stepId);
    }
}
