using System.Collections.Generic;
using MiveNex.Entity;

namespace MiveNex.DBProvider
{
	/// <summary>
    /// 工作流程活动
	/// </summary>
    public interface IWfActivityProvider : IDBProvider<WfActivityEntity>
    {
        /// <summary>
        /// 查询所有节点
        /// </summary>
        IEnumerable<WfActivityEntity> FindList(int parentId);
    }
}
