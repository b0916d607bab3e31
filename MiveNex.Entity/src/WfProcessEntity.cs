/*
 * Plain data holder whose integer PROC_ID matches the key type that activity and task entities
 * use.
 */
namespace MiveNex.Entity
{
    public class WfProcessEntity : BaseEntity
    {
        public int PROC_ID { get; set; }
        public string PROC_TYPE { get; set; }
        public string PROC_CODE { get; set; }
        public string PROC_NAME { get; set; }
        public int CODE_ID { get; set; } 
    }


}
