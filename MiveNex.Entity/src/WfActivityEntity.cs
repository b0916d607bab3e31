/*
 * Carries an activity's settings as plain settable properties, tied to a process by the integer
 * PROC_ID that WfProcessEntity also exposes.
 */
using System;

namespace MiveNex.Entity
{
    public class WfActivityEntity : BaseEntity
    {
        /// <summary>
        /// Starts as Guid.Empty until assigned; the System import is needed for this Guid type.
        /// </summary>
        public Guid ACT_ID { get; set; }
        public int PROC_ID { get; set; }
        public string ACT_NAME { get; set; }
        public string ACT_TYPE { get; set; }

        public string ACT_FROM { get; set; }
        public string ACT_TO { get; set; }
        public string EXEC_URL { get; set; }

        public string ACT_PRE_RULE { get; set; }
        public string RECEIVE_TYPE { get; set; }
        public int RECEIVE_ID { get; set; } 

        public string ACT_DESC { get; set; } 
        public bool IS_SEND_MSG { get; set; }
        public bool IS_SEND_MAIL { get; set; }
        public bool IS_SEND_WECHAT { get; set; }
        public int SORT { get; set; }
      

    }

}
