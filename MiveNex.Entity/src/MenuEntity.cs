/*
 * Holds one menu item as settable properties, each tagged with a DisplayNameAttribute label that
 * reflection-based tools can read; it overrides none of the inherited hooks.
 */
using System.ComponentModel;
namespace MiveNex.Entity
{
    public class MenuEntity : BaseEntity
    {
        [DisplayName("菜单ID")]
        public int MENU_ID { set; get; }
        [DisplayName("父菜单ID")]
        public int PMENU_ID { set; get; }
        [DisplayName("菜单名称")]
        public string MENU_NAME { set; get; }
        [DisplayName("执行地址")]
        public string EXEC_URL { set; get; }
        [DisplayName("打开方式")]
        public int OPEN_MODE { set; get; }
        [DisplayName("窗口宽度")]
        public string BG_COLOR { set; get; }
        [DisplayName("窗口宽度")]
        public string MENU_ICON { set; get; }
        [DisplayName("排序")]
        public int SORT { set; get; }
        [DisplayName("权限ID")]
        public string PRIV_ID { set; get; }
        /// <summary>
        /// Starts false for a new instance, so items are unflagged unless set.
        /// </summary>
        [DisplayName("是否删除")]
        public bool IS_DEL { set; get; }
    }
}
