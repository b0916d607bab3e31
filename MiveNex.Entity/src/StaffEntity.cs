/**********************************************
* 类名：StaffEntity
* 描述：S_Staff实体类
 **********************************************/
using System.Collections.Generic;
namespace MiveNex.Entity
{
    public class StaffEntity : BaseEntity
    {
        public int STAFF_ID { set; get; }
        public string STAFF_NO { set; get; }
        public string STAFF_NAME { set; get; }
        public string PASSWORD { set; get; }
        public string ORGAN_PRIVS { set; get; }
        /// <summary>
        /// Nullable, so it stays null when unset, unlike the int fields that start at zero.
        /// </summary>
        public int? LINK_ID { set; get; }
        public bool IS_SUPER { set; get; }


        /// <summary>
        /// Not initialized here, so it is null until a caller assigns a list.
        /// </summary>
        public List<string> PRIV_IDS { get; set; }
    }
}
