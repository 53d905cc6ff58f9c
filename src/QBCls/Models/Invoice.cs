/*
 * Invoice fields kept as text, amounts and dates included, so TotalAmt, Balance, TxnDate and
 * DueDate must be parsed before any arithmetic or comparison.
 */
namespace QBCls.Models
{
    public class Invoice
    {
        public string Id { get; set; }
        public string SyncToken { get; set; }
        public string DocNumber { get; set; }
        public string TxnDate { get; set; }
        public string DueDate { get; set; }
        public string TotalAmt { get; set; }
        public string Balance { get; set; }
        public string CustomerRef { get; set; }
        public string CustomerID { get; set; }
        public string Memo { get; set; }
        public ModificationMetaData MetaData { get; set; }
    }
}
