/*
 * Carries a task's fields as settable properties, linked to a process by integer PROC_ID and to
 * another task by Guid PTASK_ID.
 */
using System;

namespace MiveNex.Entity
{
  public  class WfTaskEntity:BaseEntity
    {
        public Guid TASK_ID { get; set; }
        /// <summary>
        /// Not nullable, so a task without a set parent holds Guid.Empty.
        /// </summary>
        public Guid PTASK_ID { get; set; }
        public int PROC_ID { get; set; } 
        public int ORGAN_ID { get; set; }
        public string TASK_NO { get; set; }
        public string TASK_TITLE { get; set; }
        public string TASK_DESC { get; set; }
        public int TASK_STATUS { get; set; }
        public int TASK_LEVEL { get; set; } 
        public string ACT_IDS { get; set; }
        public string ACT_NAMES { get; set; }

        public DateTime CREATE_TIME { get; set; }
        public DateTime MODIFY_TIME { get; set; }




    }
}
