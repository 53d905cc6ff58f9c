/*
 * Persists one company's QuickBooks Online link as an IdeaBlade entity. Create stamps the company
 * code and the local creation time, then adds the row to the PersistenceManager so that the next
 * save inserts it. Every string field starts as string.Empty and every time field as null, so a
 * new row has no ids, tokens or sync marks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdeaBlade.Persistence;
using RT2_5.Models.Interfaces;

namespace RT2_5.Models
{
    // A company's QuickBooks Online connection: OAuth keys and tokens, sync switches and times,
    // and the QuickBooks ids its records are posted to.
    public class QBCredential : Entity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long CompanyCode { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// The realm, client and token strings default to string.Empty rather than null, so readers
        /// of a row that was never filled still get a non-null string.
        /// </summary>
        public string RealmId { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string ClientSecretKey { get; set; } = string.Empty;
        public string AccessToken { get; set; } = string.Empty;
        public string RefreshToken { get; set; } = string.Empty;
        /// <summary>
        /// When each token was last replaced; null until first set.
        /// </summary>
        public DateTime? RefreshTokenLastChange { get; set; }
        public DateTime? AccesTokenLastChange { get; set; }
        /// <summary>
        /// One time mark per kind of sync (AR, bills, invoices, payments, bill payments, unpaid
        /// invoices); each stays null until a sync of that kind sets it.
        /// </summary>
        public DateTime? LastSyncArTime { get; set; }
        public DateTime? LastSyncBillTime { get; set; }
        public DateTime? LastSyncInvoiceTime { get; set; }
        public DateTime? LastPaymentTime { get; set; }
        public DateTime? LastBillPaymentTime { get; set; }
        public DateTime? LastUnpaidInvoiceTime { get; set; }
        /// <summary>
        /// Like every bool switch here, these two are false on a new row, because Create does not
        /// set them.
        /// </summary>
        public bool SyncPayments { get; set; }
        public bool SyncFinanceCharges { get; set; }
        public bool BillSyncInvoiceNumAsRefNum { get; set; }
        /// <summary>
        /// Each SyncFromApp switch covers one kind of sync: AR pull, AR push, daily summary,
        /// receiving and unpaid invoices.
        /// </summary>
        public bool SyncFromAppArPull { get; set; }
        public bool SyncFromAppArPush { get; set; }
        public bool SyncFromAppDailySum { get; set; }
        public bool SyncFromAppReceive { get; set; }
        public bool SyncFromAppUnpaidInvoice { get; set; }
        /// <summary>
        /// QuickBooks ids of the item, receiving item, discount, tax and deposit records; each is
        /// string.Empty until chosen.
        /// </summary>
        public string ItemId { get; set; } = string.Empty;
        public string ReceivingItemId { get; set; } = string.Empty;
        public string DiscountId { get; set; } = string.Empty;
        public string TaxId { get; set; } = string.Empty;
        public string DepositId { get; set; } = string.Empty;
        /// <summary>
        /// QuickBooks account ids for AR, cost of goods, inventory asset, subtotal, tax collected
        /// and merchandise sales.
        /// </summary>
        public string ARAccountId { get; set; } = string.Empty;
        public string CogsAccountId { get; set; } = string.Empty;
        public string InventoryAssetAccountId { get; set; } = string.Empty;
        public string SubTotalAccountId { get; set; } = string.Empty;
        public string TaxCollectedAccountId { get; set; } = string.Empty;
        public string MerchandiseSalesAccountId { get; set; } = string.Empty;
        public string TendersAccountId { get; set; } = string.Empty;
        public string TenderCounterAccountId { get; set; } = string.Empty;
        /// <summary>
        /// From here the account ids come in credit/debit pairs, one pair per tender kind: cash,
        /// EPS, check, store credit, gift card, AR charge and custom tender.
        /// </summary>
        public string CashCreditAccountId { get; set; } = string.Empty;
        public string CashDebitAccountId { get; set; } = string.Empty;
        public string EpsCreditAccountId { get; set; } = string.Empty;
        public string EpsDebitAccountId { get; set; } = string.Empty;
        public string CheckCreditAccountId { get; set; } = string.Empty;
        public string CheckDebitAccountId { get; set; } = string.Empty;
        public string StoreCreditCreditAccountId { get; set; } = string.Empty;
        public string StoreCreditDebitAccountId { get; set; } = string.Empty;
        public string GiftCardCreditAccountId { get; set; } = string.Empty;
        public string GiftCardDebitAccountId { get; set; } = string.Empty;
        public string ArChargeCreditAccountId { get; set; } = string.Empty;
        public string ArChargeDebitAccountId { get; set; } = string.Empty;
        public string CustomTenderCreditAccountId { get; set; } = string.Empty;
        public string CustomTenderDebitAccountId { get; set; } = string.Empty;

        /// <summary>
        /// CreateDate takes DateTime.Now, which is local time, not UTC.
        /// </summary>
        public static QBCredential Create(PersistenceManager pm, long companyCode,
            ILoggingService logger, string loggingLevel)
        {
            var entity = new QBCredential
            {
                CompanyCode = companyCode,
                CreateDate = DateTime.Now
            };
            pm.AddEntity(entity);
            return entity;
        }
    }
}
