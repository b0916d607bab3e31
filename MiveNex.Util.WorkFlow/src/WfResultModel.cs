/*
 * Result returned by the runtime: error code, message and untyped data.
 */
namespace MiveNex.Util.WorkFlow
{
    public class WfResultModel
    {
        public int  errcode { get; set; }
        public string message { get; set; }
        public object data { get; set; }
    }
}
