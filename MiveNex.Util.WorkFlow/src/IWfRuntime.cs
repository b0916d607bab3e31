/*
 * Declares the single workflow operation: it takes an execute model and returns a result model.
 */
namespace MiveNex.Util.WorkFlow
{
  public  interface IWfRuntime
    {
        WfResultModel Test(WfExecuteModel executeModel);
    }
}
