/*
 * Holds a shared string constant naming one operation.
 */
#region Using Directives


#endregion

namespace RT_QBOnlineLink.Constants
{
    public static class QboOperationConstants
    {
        public const string StoreSummary = "StoreSummary";

    }
}
