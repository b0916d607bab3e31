using System;
using MiveNex.Entity;

namespace MiveNex.DBProvider
{
	/// <summary>
	/// 工作流程任务
	/// </summary>
    public interface IWfTaskProvider : IDBProvider<WfTaskEntity>
    {
        /// <summary>
        /// 更新任务状态
        /// </summary>
        void UpdateStatus(Guid taskId, int taskStatus);

        /// <summary>
        /// 获取新单号
        /// </summary>
        string GetNewTaskNo(int codeId, int organId);
    }
}
