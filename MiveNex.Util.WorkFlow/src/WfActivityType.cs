namespace MiveNex.Util.WorkFlow
{
    /// <summary>
    /// 定义WF节点类型。
    /// </summary>
    public enum WfActivityType
    {
        /// <summary>
        /// 开始节点
        /// </summary>
        Start = 0,
        /// <summary>
        /// 流程节点
        /// </summary>
        FLOW = 1,
        /// <summary>
        /// 菱形节点
        /// </summary>
        Diamond = 2,
        /// <summary>
        /// 自动任务节点
        /// </summary>
        AUTOTASK = 3,
        /// <summary>
        /// 结束节点
        /// </summary>
        End,
        /// <summary>
        /// 完成节点
        /// </summary>
        Complate,
        /// <summary>
        /// 汇总节点
        /// </summary>
        Sum
    }
}
