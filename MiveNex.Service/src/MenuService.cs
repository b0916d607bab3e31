/*
 * Returns top-level menu entries from the menu provider, optionally through the shared cache under
 * the module cache key. When fromCache is set, a cached list is returned if present; otherwise the
 * provider is queried and its result is written to the cache before being returned. Without
 * fromCache, and for single-entity lookups, the provider is always called directly.
 */
using System.Collections.Generic;
using MiveNex.IService;
using MiveNex.DBProvider;
using MiveNex.Entity;
using MiveNex.Cache.Factory;
using MiveNex.Util;

namespace MiveNex.Service
{
    /// <summary>
    /// 模块菜单服务
    /// </summary>
    public class MenuService : IMenuService
    {
        /// <summary>
        /// 菜单数据提供者
        /// </summary>
        private IMenuProvider provider;

        /// <summary>
        /// 缓存键名
        /// </summary>
        private string cacheKey = Keys.CacheKeys.MODULE.ToString();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="menuProvider"></param>
        public MenuService(IMenuProvider menuProvider)
        {
            this.provider = menuProvider;
        }

        public IEnumerable<MenuEntity> FindParents(bool fromCache = false)
        {
            if (fromCache)
            {
                IEnumerable<MenuEntity> modules = CacheFactory.Cache().GetCache<IEnumerable<MenuEntity>>(cacheKey);
                // Only a null read counts as a cache miss. An empty list that was cached earlier
                // is returned as it is, with no provider call.
                if (modules == null)
                {
                    IEnumerable<MenuEntity> list = this.provider.FindParents();
                    CacheFactory.Cache().WriteCache(list, cacheKey);
                    return list;
                }
                else
                {
                    return modules;
                }
            }
            else
            {
                return this.provider.FindParents();
            }
        }

        public MiveNex.Entity.MenuEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }
    }
}
