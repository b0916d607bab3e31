using System.Collections.Generic;
using MiveNex.Cache.Factory;
using Xunit;

namespace MiveNex.Tests
{
    public class CacheTests
    {
        [Fact]
        public void WebCacheIsSharedBetweenInstances()
        {
            var first = CacheFactory.Cache();
            Assert.IsType<MiveNex.Cache.Cache>(first);
            first.WriteCache(new List<string> { "a" }, "CacheTests.Shared");
            Assert.Equal(new[] { "a" }, CacheFactory.Cache().GetCache<List<string>>("CacheTests.Shared"));
        }
    }
}
