using System.Collections.Generic;
using MiveNex.Entity;

namespace MiveNex.DBProvider
{
	/// <summary>
    ///员工管理
	/// </summary>
    public interface IStaffProvider : IDBProvider<StaffEntity>
    {
        /// <summary>
        /// 根据用户名查找一条记录
        /// </summary>
        /// <param name="keyValue">用户名</param>
        StaffEntity FindByStaffNoEntity(string keyValue);

        /// <summary>
        /// 获取指定角色，指定部门的用户列表
        /// </summary>
        IEnumerable<StaffEntity> FindList(int roleId, int organId);
    }
}
