/*
 * Tests the in-process and Redis caches through the CacheType and RedisConnection settings, which
 * each test rewrites in the test host's config file and restores in finally. The menu test reads
 * through MenuService to show a cached read keeping stale data while an uncached read sees the
 * change.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using MiveNex.Cache;
using MiveNex.Cache.Factory;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Service;
using MiveNex.Util;
using Xunit;

namespace MiveNex.Tests
{
    public class CacheTests
    {
        /// <summary>
        /// Sets (or, for null, removes) an appSettings value in the running config file; gives the old one.
        /// </summary>
        private static string SetAppSetting(string key, string value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Read from the cached section before Remove, so null means the key was absent, and
            // restoring null removes it again.
            var old = ConfigurationManager.AppSettings[key];
            config.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            config.Save();
            // Without RefreshSection the next AppSettings read would still give the cached old
            // value.
            ConfigurationManager.RefreshSection("appSettings");
            return old;
        }

        [Theory]
        [InlineData("WebCache", typeof(MiveNex.Cache.Cache))]
        [InlineData("Redis", typeof(Redis))]
        public void FindParentsFromCacheKeepsTheMenusItFirstRead(string cacheType, Type cacheClass)
        {
            var old = SetAppSetting("CacheType", cacheType);
            try
            {
                // Confirms the factory picked the expected class for the new setting before
                // anything else runs.
                Assert.IsType(cacheClass, CacheFactory.Cache());
                string cacheKey = Keys.CacheKeys.MODULE.ToString();
                // Both stores are cleared since either may still hold menus under this key from an
                // earlier test or run.
                MemoryCache.Default.Remove(cacheKey);
                new Redis().RemoveCache(cacheKey);
                Db.Execute("DELETE FROM S_MENU");
                MenuServiceTests.AddMenu(1, 0, 1);
                var service = new MenuService(new MenuProvider());

                Assert.Equal(new[] { 1 }, service.FindParents(true).Select(m => m.MENU_ID));
                MenuServiceTests.AddMenu(2, 0, 2);
                // The first cached read stored [1]; after the second AddMenu the cached read still
                // gives [1], while the uncached one gives [1, 2].
                Assert.Equal(new[] { 1 }, service.FindParents(true).Select(m => m.MENU_ID));
                Assert.Equal(new[] { 1, 2 }, service.FindParents(false).Select(m => m.MENU_ID));
            }
            finally
            {
                SetAppSetting("CacheType", old);
            }
        }

        [Fact]
        public void RedisExpiresRemovesAndMisses()
        {
            var redis = new Redis();
            redis.WriteCache(new List<string> { "a" }, "CacheTests.Expiring", DateTime.Now.AddSeconds(2));
            Assert.Equal(new[] { "a" }, redis.GetCache<List<string>>("CacheTests.Expiring"));
            // Waits half a second past the two-second expiry before expecting a miss.
            Thread.Sleep(2500);
            Assert.Null(redis.GetCache<List<string>>("CacheTests.Expiring"));

            redis.WriteCache(new List<string> { "b" }, "CacheTests.Removed");
            redis.RemoveCache("CacheTests.Removed");
            Assert.Null(redis.GetCache<List<string>>("CacheTests.Removed"));
        }

        [Fact]
        public void RedisWithoutConnectionSettingThrows()
        {
            var old = SetAppSetting("RedisConnection", null);
            try
            {
                Assert.Throws<ApplicationException>(() => new Redis());
            }
            finally
            {
                SetAppSetting("RedisConnection", old);
            }
        }
    }
}
