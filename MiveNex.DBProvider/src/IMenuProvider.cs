using System.Collections.Generic;
using MiveNex.Entity;

namespace MiveNex.DBProvider
{
	/// <summary>
	///菜单
	/// </summary>
    public interface IMenuProvider : IDBProvider<MenuEntity>
    {
		/// <summary>
		/// 查询所有顶级菜单
		/// </summary>
		IEnumerable<MenuEntity> FindParents();
    }
}
