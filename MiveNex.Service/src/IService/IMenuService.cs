using System.Collections.Generic;
using MiveNex.Entity;

namespace MiveNex.IService
{
    /// <summary>
    /// 模块菜单服务
    /// </summary>
    public interface IMenuService
    {
        /// <summary>
        /// 查询所有顶级菜单，fromCache为true时先读缓存
        /// </summary>
        IEnumerable<MenuEntity> FindParents(bool fromCache = false);

        /// <summary>
        /// 按主键查找菜单
        /// </summary>
        MenuEntity FindEntity(object keyValue);
    }
}
