/*
 * Wraps one stored QuickBooks credential entity. Each id property passes the stored value through,
 * and each account-name property turns the matching id into a name through AccountName. Names are
 * not cached, so each read of a Name property runs a new lookup through the entity's persistence
 * manager. An entity without a manager gives empty names but still gives its ids.
 */
using System.Linq;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    // The QuickBooks connection as QBCls and the sync jobs read it. Every member reads the
    // credential entity at call time, so a refreshed access token is used at once.
    public class QBCredentialViewModel
    {
        /// <summary>
        /// The entity is held, not copied; a null entity makes every member throw on first use.
        /// </summary>
        private readonly QBCredential _entity;

        public QBCredentialViewModel(QBCredential entity)
        {
            _entity = entity;
        }

        public long CompanyCode => _entity.CompanyCode;
        public string RealmId => _entity.RealmId;
        public string AccessToken => _entity.AccessToken;
        public string ARAccountId => _entity.ARAccountId;
        public string DepositId => _entity.DepositId;
        public string ItemId => _entity.ItemId;
        public string ReceivingItemId => _entity.ReceivingItemId;
        public string TaxId => _entity.TaxId;
        public string DiscountId => _entity.DiscountId;
        public bool BillSyncInvoiceNumAsRefNum => _entity.BillSyncInvoiceNumAsRefNum;

        public string CashCreditAccountId => _entity.CashCreditAccountId;
        /// <summary>
        /// Each Name property pairs with the Id property above it; for example,
        /// CashCreditAccountName is the name of the account whose QuickBookId equals
        /// CashCreditAccountId.
        /// </summary>
        public string CashCreditAccountName => AccountName(CashCreditAccountId);
        public string CashDebitAccountId => _entity.CashDebitAccountId;
        public string CashDebitAccountName => AccountName(CashDebitAccountId);
        public string EpsCreditAccountId => _entity.EpsCreditAccountId;
        public string EpsCreditAccountName => AccountName(EpsCreditAccountId);
        public string EpsDebitAccountId => _entity.EpsDebitAccountId;
        public string EpsDebitAccountName => AccountName(EpsDebitAccountId);
        public string CheckCreditAccountId => _entity.CheckCreditAccountId;
        public string CheckCreditAccountName => AccountName(CheckCreditAccountId);
        public string CheckDebitAccountId => _entity.CheckDebitAccountId;
        public string CheckDebitAccountName => AccountName(CheckDebitAccountId);
        public string StoreCreditCreditAccountId => _entity.StoreCreditCreditAccountId;
        public string StoreCreditCreditAccountName => AccountName(StoreCreditCreditAccountId);
        public string StoreCreditDebitAccountId => _entity.StoreCreditDebitAccountId;
        public string StoreCreditDebitAccountName => AccountName(StoreCreditDebitAccountId);
        public string GiftCardCreditAccountId => _entity.GiftCardCreditAccountId;
        public string GiftCardCreditAccountName => AccountName(GiftCardCreditAccountId);
        public string GiftCardDebitAccountId => _entity.GiftCardDebitAccountId;
        public string GiftCardDebitAccountName => AccountName(GiftCardDebitAccountId);
        public string ArChargeCreditAccountId => _entity.ArChargeCreditAccountId;
        public string ArChargeCreditAccountName => AccountName(ArChargeCreditAccountId);
        public string ArChargeDebitAccountId => _entity.ArChargeDebitAccountId;
        public string ArChargeDebitAccountName => AccountName(ArChargeDebitAccountId);
        public string CustomTenderCreditAccountId => _entity.CustomTenderCreditAccountId;
        public string CustomTenderCreditAccountName => AccountName(CustomTenderCreditAccountId);
        public string CustomTenderDebitAccountId => _entity.CustomTenderDebitAccountId;
        public string CustomTenderDebitAccountName => AccountName(CustomTenderDebitAccountId);

        // The name of the QuickBooks account with this id, as last read into QB_AccountMaster ("" when none).
        private string AccountName(string accountId)
        {
            // With no persistence manager, or with an id that is not an integer (an empty or null
            // one included), no query runs and the name is empty.
            var pm = _entity.PersistenceManager;
            if (pm == null || !int.TryParse(accountId, out var quickBookId))
            {
                return string.Empty;
            }

            // Account rows hold QuickBook ids as integers, so the string id is matched after
            // parsing; for example, "42" matches QuickBookId 42.
            var query = new RdbQuery(typeof(QB_AccountMaster));
            query.AddClause(new EntityColumn(typeof(QB_AccountMaster), nameof(QB_AccountMaster.QuickBookId)),
                EntityQueryOp.EQ, quickBookId);
            // A company code of zero drops the company filter, so a row with that id from any
            // company can match.
            if (_entity.CompanyCode != 0)
            {
                query.AddClause(new EntityColumn(typeof(QB_AccountMaster), nameof(QB_AccountMaster.CompanyCode)),
                    EntityQueryOp.EQ, _entity.CompanyCode);
            }

            // When several rows match, the first one returned wins; no row, or a row with a null
            // name, gives an empty string.
            return pm.GetEntities<QB_AccountMaster>(query, QueryStrategy.Normal).FirstOrDefault()?.Name ??
                   string.Empty;
        }
    }
}
