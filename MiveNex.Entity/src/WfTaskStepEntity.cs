/*
 * Records one step of a task, keyed by Guid and linked to the task and to the current and
 * preceding activities by Guid ids.
 */
using System;

namespace MiveNex.Entity
{
    public class WfTaskStepEntity : BaseEntity
    {
        public Guid STEP_ID { get; set; }
        public Guid TASK_ID { get; set; }

        public Guid PRE_ACT_ID { get; set; }
        public Guid ACT_ID { get; set; }

        public int SENDER_ID { get; set; }
        public string SENDER_NAME { get; set; }
        public DateTime SENDER_TIME { get; set; }
        /// <summary>
        /// This and the nullable times stay null until set, whereas SENDER_ID and SENDER_TIME can
        /// never be null.
        /// </summary>
        public int? RECEIVE_ID { get; set; }
        public string RECEIVE_NAME { get; set; }
        public DateTime? RECEIVE_TIME { get; set; }
        public DateTime? COMPLETE_TIME { get; set; }
        public bool IS_SIGN { get; set; }
        public int ACT_STATUS { get; set; }
        public string STEP_NOTE { get; set; }
        public string STEP_DESC { get; set; }

    }
}
