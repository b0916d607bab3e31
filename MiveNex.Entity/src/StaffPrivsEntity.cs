/**********************************************
* 类名：StaffPrivsEntity
* 描述：S_Staff_PRIVS实体类
 **********************************************/
namespace MiveNex.Entity
{
    /// <summary>
    /// Each instance pairs one STAFF_ID with one PRIV_ID; nothing here checks either value.
    /// </summary>
    public class StaffPrivsEntity : BaseEntity
    {
        public int STAFF_ID { set; get; }
        public string PRIV_ID { set; get; }
    }
}
