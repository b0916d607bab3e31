using System.Linq;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Service;
using Xunit;

namespace MiveNex.Tests
{
    public class MenuServiceTests
    {
        internal static void AddMenu(int menuId, int pmenuId, int sort, bool isDel = false)
        {
            Db.Execute("INSERT INTO S_MENU(MENU_ID,PMENU_ID,MENU_NAME,OPEN_MODE,SORT,IS_DEL) VALUES(@menuId,@pmenuId,@name,@openMode,@sort,@isDel)",
                new { menuId, pmenuId, name = "菜单" + menuId, openMode = 0, sort, isDel });
        }

        [Fact]
        public void FindParentsGivesTopMenusInSortOrder()
        {
            Db.Execute("DELETE FROM S_MENU");
            AddMenu(1, 0, 3);
            AddMenu(2, 0, 1);
            AddMenu(3, 1, 2);
            AddMenu(4, 0, 2, isDel: true);
            var service = new MenuService(new MenuProvider());

            Assert.Equal(new[] { 2, 1 }, service.FindParents().Select(m => m.MENU_ID));
            var menu = service.FindEntity(3);
            Assert.Equal("菜单3", menu.MENU_NAME);
            Assert.Equal(1, menu.PMENU_ID);
        }
    }
}
