/*
 * Holds a check's outcome, starting as no match with empty, non-null log and error text.
 */
namespace RT_QBOnlineLink
{
    public class QbCheckResult
    {
        public bool IsMatch { get; set; } = false;
        public string LogString { get; set; }= string.Empty;
        public string ErrorMsg { get; set; }= string.Empty;
    }
}
