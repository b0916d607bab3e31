/*
 * Two login modes; Enforce is zero, so it is the default value.
 */
namespace MiveNex.Util
{
    public enum LoginMode
    {
        Enforce = 0,
        Ignore = 1
    }
}
