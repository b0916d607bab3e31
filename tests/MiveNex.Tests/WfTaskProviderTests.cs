using MiveNex.DBProvider.SQLServer;
using Xunit;

namespace MiveNex.Tests
{
    public class WfTaskProviderTests
    {
        [Fact]
        public void GetNewTaskNoCountsUp()
        {
            Db.Execute("DELETE FROM S_CODE WHERE CODE_ID=@codeId; INSERT INTO S_CODE(CODE_ID,ORGAN_ID,CODE_PREFIX,CODE_SEQ) VALUES(@codeId,1,'QJ',0)", new { codeId = 901 });
            var provider = new WfTaskProvider();

            Assert.Equal("QJ0001", provider.GetNewTaskNo(901, 1));
            Assert.Equal("QJ0002", provider.GetNewTaskNo(901, 1));
        }
    }
}
