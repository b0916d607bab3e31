/*
 * Empty model class with only a parameterless constructor and no members.
 */
namespace MiveNex.Util.WorkFlow
{
    public class WfActivityModel
    {
        public WfActivityModel()
        {
        }
    }
}
