/*
 * Lists vendor receivings to post to QuickBooks. An abstract base holds a column descriptor for
 * viewQuickBooksReceiving.Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    public abstract class viewQuickBooksReceivingDataRow : Entity
    {
        /// <summary>
        /// Created once per process; it names the key column for queries by receiving id.
        /// </summary>
        public static readonly EntityColumn IdEntityColumn =
            new EntityColumn(typeof(viewQuickBooksReceiving), "Id");
    }

    // A receiving of goods from a vendor, to post to QuickBooks as a bill or vendor credit.
    public class viewQuickBooksReceiving : viewQuickBooksReceivingDataRow
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        public string StoreName { get; set; }
        public string Vendor { get; set; }
        /// <summary>
        /// ReceivingNum is the RT receiving number, and InvoiceNum is the vendor's invoice number.
        /// </summary>
        public string ReceivingNum { get; set; }
        public string InvoiceNum { get; set; }
        /// <summary>
        /// When InvoiceNum was last changed; null if it never was.
        /// </summary>
        public DateTime? InvoiceNumModifyDate { get; set; }
        public DateTime? ReceiveDateTime { get; set; }
        /// <summary>
        /// TotalCost and TotalFreight may be null.
        /// </summary>
        public decimal? TotalCost { get; set; }
        public decimal? TotalFreight { get; set; }
        /// <summary>
        /// TotalDiscountAmount is never null and reads 0 when there is no discount.
        /// </summary>
        public decimal TotalDiscountAmount { get; set; }
        public decimal? ReceivedQty { get; set; }
    }
}
