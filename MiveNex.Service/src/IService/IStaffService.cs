using MiveNex.Entity;

namespace MiveNex.IService
{
    /// <summary>
    /// 员工服务
    /// </summary>
    public interface IStaffService
    {
        /// <summary>
        /// 登录验证
        /// </summary>
        StaffEntity CheckLogin(string staffNo, string password);

        /// <summary>
        /// 取机构权限中的公司ID（负数项）
        /// </summary>
        string FilterCompanyIds(string organPrivs);

        /// <summary>
        /// 取机构权限中的部门ID（正数项）
        /// </summary>
        string FilterOrganIds(string organPrivs);
    }
}
