/*
 * Implements the runtime interface; Test throws NotImplementedException on every call.
 */
using System;
using System.Data;

namespace MiveNex.Util.WorkFlow
{
    /// <summary>
    /// Delegate type returning a DataTable from no arguments.
    /// </summary>
    public delegate DataTable GetDataTable();

    public class WfRuntime : IWfRuntime
    {

        private DataTable dtActivity = null;

        public WfResultModel Test(WfExecuteModel executeModel)
        {
            throw new NotImplementedException();
        }
    }
}
