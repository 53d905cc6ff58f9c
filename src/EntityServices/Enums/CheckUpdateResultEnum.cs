/*
 * Two outcomes of an update check: Success has the value 0 and Failed has the value 1.
 */
namespace EntityServices.Enums
{
    public enum CheckUpdateResultEnum
    {
        Success,
        Failed
    }
}
