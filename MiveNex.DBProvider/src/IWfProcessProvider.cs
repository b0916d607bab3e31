using MiveNex.Entity;

namespace MiveNex.DBProvider
{
	/// <summary>
	/// 工作流程
	/// </summary>
    public interface IWfProcessProvider : IDBProvider<WfProcessEntity>
    {
    }
}
