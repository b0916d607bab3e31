/*
 * Carries the inputs for one workflow execution request as plain settable properties. There is no
 * validation, and unset values keep the language defaults.
 */
using System;

namespace MiveNex.Util.WorkFlow
{
    public class WfExecuteModel
    {

        public int ProcId { get; set; }

        public Guid ActId { get; set; }

        public Guid TaskId { get; set; }

        public Guid PTaskId { get; set; }

        public string BackActIds { get; set; }

        public Guid StepId { get; set; }

        public int SenderId { get; set; }

        public string SenderName { get; set; }

        public int DiamondIndex { get; set; }

        /// <summary>
        /// Selects the approval action, such as submit, back or redirect; when unset it is Submit,
        /// the zero value.
        /// </summary>
        public WfExecuteType Type { get; set; }

        public bool IsUpdate { get; set; }

        public string TaskNo { get; set; }

        public string Title { get; set; }

        public int OrganId { get; set; }

        public int Level { get; set; }

        public string Note { get; set; }

    }
}
