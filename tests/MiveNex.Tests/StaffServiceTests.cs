using System;
using System.Linq;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Service;
using Xunit;

namespace MiveNex.Tests
{
    public class StaffServiceTests
    {
        private readonly StaffService service = new StaffService(new StaffProvider());

        [Fact]
        public void FilterOrganIdsAndCompanyIds()
        {
            Assert.Equal("1,3", service.FilterOrganIds("1,-2,,3,-4"));
            Assert.Equal("2,4", service.FilterCompanyIds("1,-2,,3,-4"));
        }

        [Fact]
        public void CheckLoginByStaffNoOrMobileWithPrivs()
        {
            Db.AddStaff(101, "S101", "Secret", "1", mobile: "13800000101");
            Db.Execute("INSERT INTO S_STAFF_PRIVS(STAFF_ID,PRIV_ID) VALUES(@id,@p1),(@id,@p2)", new { id = 101, p1 = "P1", p2 = "P2" });

            var staff = service.CheckLogin("S101", "SECRET");
            Assert.Equal(101, staff.STAFF_ID);
            Assert.Equal(new[] { "P1", "P2" }, staff.PRIV_IDS.OrderBy(p => p));
            Assert.Equal(101, service.CheckLogin("13800000101", "secret").STAFF_ID);
        }

        [Fact]
        public void CheckLoginRefusesWrongPasswordUnknownAccountAndInactiveStaff()
        {
            Db.AddStaff(102, "S102", "secret", "1");
            Db.AddStaff(103, "S103", "secret", "1", status: 1);

            Assert.Equal("密码和账户名不匹配", Assert.Throws<Exception>(() => service.CheckLogin("S102", "wrong")).Message);
            Assert.Equal("账户不存在，请重新输入", Assert.Throws<Exception>(() => service.CheckLogin("NOBODY", "secret")).Message);
            Assert.Equal("账户不存在，请重新输入", Assert.Throws<Exception>(() => service.CheckLogin("S103", "secret")).Message);
        }

        [Fact]
        public void FindListMatchesWholeOrganIds()
        {
            Db.AddStaff(104, "S104", "secret", "11,12", roleId: 77);
            Db.AddStaff(105, "S105", "secret", "11,1", roleId: 77);

            Assert.Equal(new[] { 105 }, new StaffProvider().FindList(77, 1).Select(s => s.STAFF_ID));
        }
    }
}
