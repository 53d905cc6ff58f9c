/*
 * Lists browser options; None is zero, so it is the enum's default value.
 */
namespace RT_QBOnlineLink.Enums
{
    public enum AuthBrowserEnum
    {
        None = 0,
        Chrome = 1,
        Mozilla = 2,
        Edge = 3,
    }
}
