using MiveNex.DBProvider.SQLServer;
using MiveNex.Service;
using Xunit;

namespace MiveNex.Tests
{
    public class StaffServiceTests
    {
        [Fact]
        public void FilterOrganIdsAndCompanyIds()
        {
            var service = new StaffService(new StaffProvider());
            Assert.Equal("1,3", service.FilterOrganIds("1,-2,,3,-4"));
            Assert.Equal("2,4", service.FilterCompanyIds("1,-2,,3,-4"));
        }
    }
}
