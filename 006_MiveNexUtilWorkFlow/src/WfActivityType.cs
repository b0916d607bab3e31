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
        START = 0,
        /// <summary>
        /// 流程节点
        /// </summary>
        FLOW = 1,
        /// <summary>
        /// 菱形节点
        /// </summary>
        DIAMOND = 2,
        /// <summary>
        /// 自动任务节点
        /// </summary>
        AUTOTASK = 3,
        /// <summary>
        /// 结束节点
        /// </summary>
        END
    }
}
