/*
 * Reads menu rows from S_MENU through the base class helpers. FindParents returns the non-deleted
 * top-level menus in SORT order, and FindEntity loads one menu by its numeric id, each on its own
 * short-lived connection.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Dapper;
using MiveNex.DBProvider.SQLServer;
using MiveNex.Entity;
using MiveNex.Util;


namespace MiveNex.DBProvider.SQLServer
{
	/// <summary>
	///菜单
	/// </summary>
    public class MenuProvider : SQLServerProvider, IMenuProvider
    {
		#region IMenuProvider 成员

		public IEnumerable<MenuEntity> FindParents()
		{
		     
			StringBuilder strSql=new StringBuilder();
			strSql.Append("SELECT MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,OPEN_MODE,BG_COLOR,MENU_ICON,SORT,PRIV_ID,IS_DEL");
			strSql.Append(" FROM S_MENU");
			// IS_DEL=0 drops deleted menus and PMENU_ID=0 keeps only rows without a parent, so
			// child menus never appear in this list.
			strSql.Append(" WHERE IS_DEL=0");
			strSql.Append(" AND PMENU_ID=0");
            strSql.Append(" ORDER BY SORT");

		    return this.FindList<MenuEntity>(strSql.ToString(), null);
		}

		#endregion
        
		#region IDBProvider<MenuEntity> 成员

        public void Insert(MenuEntity value)
        {
            throw new NotImplementedException();
        }

        public void Delete(object keyValue)
        {
            throw new NotImplementedException();
        }

        public void Update(MenuEntity value)
        {
            throw new NotImplementedException();
        }

        public MenuEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,OPEN_MODE,MENU_ICON,BG_COLOR,SORT,PRIV_ID,IS_DEL
                 FROM S_MENU
                 WHERE MENU_ID=@MENU_ID";
            MenuEntity result = null;

            this.Q(conn =>
            {
                // The key is converted with the ToInt extension before binding; when no row
                // matches, FirstOrDefault leaves result null and the method returns null.
                result = conn.Query<MenuEntity>(strSql, new { MENU_ID = keyValue.ToInt() }).FirstOrDefault();
                return result;
            });

            return result;
        }

		#endregion
    }
}
