using MiveNex.Util.WorkFlow;

namespace MiveNex.IService
{
    /// <summary>
    /// 工作流服务
    /// </summary>
    public interface IWorkFlowService
    {
        /// <summary>
        /// 执行流程操作
        /// </summary>
        WfResultModel Execute(WfExecuteModel executeModel);
    }
}
