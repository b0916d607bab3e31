namespace MiveNex.Util.WorkFlow
{
    /// <summary>
    /// 流程中对某一任务的审批方法
    /// </summary>
    public enum WfExecuteType
    {
        /// <summary>
        /// 正常提交
        /// </summary>
        Submit =0,
        /// <summary>
        /// 正常启动
        /// </summary>
        Create =1,
        /// <summary>
        /// 正常保存
        /// </summary>
        Save =2,
        /// <summary>
        /// 回退
        /// </summary>
        Back =3,
        /// <summary>
        /// 取回
        /// </summary>
        Take=4,
        /// <summary>
        /// 办结
        /// </summary>
        Completed=5,
        /// <summary>
        /// 重定向
        /// </summary>
        Redirect=6,
    }
}
