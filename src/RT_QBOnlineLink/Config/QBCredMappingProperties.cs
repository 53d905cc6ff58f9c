/*
 * Builds an editable view of one QuickBooks credential's sync mappings, intended for a property
 * grid. The constructor copies the credential's item, tax and account IDs into observable
 * properties. Item and tax IDs are resolved against lists fetched from the mapping services into
 * Id/Name pairs, so they display as names. Account IDs are kept as raw strings. The two
 * tender-mode flags are not stored on the credential. They are inferred from which tender accounts
 * are filled in, so they must be computed after those accounts are copied.
 */
using System.ComponentModel;
using System.Linq;
using RT_QBOnlineLink.Config.Forms;
using EntityServices.Models;
using QBCls;
using RT2_5.Models;

namespace RT_QBOnlineLink.Config
{
    /// <summary>
    /// Every setter stores the value and then calls the base class's NotifyPropertyChanged with the
    /// property's own name. The attributes drive how each property is labelled, grouped, described
    /// and converted in a property grid. None of the setters check values, and none check the
    /// credit/debit pairings the descriptions ask for.
    /// </summary>
    public class QBCredMappingProperties : BaseFilterProperties
    {
        /// <summary>
        /// qbCredential must not be null, because the account copies below dereference it. The
        /// constructor reads from the credential but never writes back to it; any saving has to
        /// happen elsewhere.
        /// </summary>
        public QBCredMappingProperties(QBCredential qbCredential)
        {
            // Both lists are fetched once, here, and reused for every lookup below. This avoids a
            // service call per property.
            var itemCatList = MapItemService.GetTypeList();
            var taxCatList = MapTaxCodeService.GetTypeList();
            
            // Id is compared with string ==, which is an exact, case-sensitive match. For example,
            // a credential ItemId of "012" will not match a list entry "12". If nothing matches,
            // or the credential ID is null, FirstOrDefault leaves the property null. If two
            // entries share an Id, the first one in list order wins.
            QbSalesItemId = itemCatList.FirstOrDefault(f => f.Id == qbCredential.ItemId);
            QbReceiveItemId = itemCatList.FirstOrDefault(f => f.Id == qbCredential.ReceivingItemId);
            QbDiscountItemId = itemCatList.FirstOrDefault(f => f.Id == qbCredential.DiscountId);
            // The tax ID is looked up in the tax-code list, not the item list. This matches the
            // MapTaxCodeConverter on QbTaxId, whereas the item-backed properties use
            // MapItemConverter.
            QbTaxId = taxCatList.FirstOrDefault(f => f.Id == qbCredential.TaxId);

            // Account IDs are copied as plain strings with no lookup, so an ID that no longer
            // exists in QuickBooks is still kept as-is.
            ArDepositAccount = qbCredential.DepositId;
            ArAccount = qbCredential.ARAccountId;
            CostOfGoodsAccount = qbCredential.CogsAccountId;
            InventoryAssetAccount = qbCredential.InventoryAssetAccountId;
            SubTotalAccount = qbCredential.SubTotalAccountId;
            TaxCollectedAccount = qbCredential.TaxCollectedAccountId;
            TotalSalesDebit = qbCredential.MerchandiseSalesAccountId;
            TendersAccount = qbCredential.TendersAccountId;
            TendersDebitAccount = qbCredential.TenderCounterAccountId;
            // This must stay after the assignments of TendersAccount and TendersDebitAccount.
            // isTenderLumpSum reads those two properties, so moving it earlier would read nulls
            // and always yield false.
            TendersSendLumpSum = isTenderLumpSum;
            CashCreditAccount = qbCredential.CashCreditAccountId;
            CashDebitAccount = qbCredential.CashDebitAccountId;
            EpsCreditAccount = qbCredential.EpsCreditAccountId;
            EpsDebitAccount = qbCredential.EpsDebitAccountId;
            CheckCreditAccount = qbCredential.CheckCreditAccountId;
            CheckDebitAccount = qbCredential.CheckDebitAccountId;
            StoreCreditCreditAccount = qbCredential.StoreCreditCreditAccountId;
            StoreCreditDebitAccount = qbCredential.StoreCreditDebitAccountId;
            GiftCardCreditAccount = qbCredential.GiftCardCreditAccountId;
            GiftCardDebitAccount = qbCredential.GiftCardDebitAccountId;
            ArChargeCreditAccount = qbCredential.ArChargeCreditAccountId;
            ArChargeDebitAccount = qbCredential.ArChargeDebitAccountId;
            CustomTenderCreditAccount = qbCredential.CustomTenderCreditAccountId;
            CustomTenderDebitAccount = qbCredential.CustomTenderDebitAccountId;
            // This must stay last, after every breakdown account has been assigned, because
            // isTenderSendBreakdown reads all fourteen of them. Nothing here clears one flag when
            // the other is set. A credential with both lump-sum and breakdown accounts starts with
            // both flags true.
            TendersSendBreakdown = isTenderSendBreakdown;
        }

        #region Properties

        /// <summary>
        /// This field holds the resolved Id/Name pair rather than a bare ID string. Callers wanting
        /// the ID read QbSalesItemId.Id and must allow for null when the lookup found no match.
        /// </summary>
        private QbFilterType _qbSalesItemId;
        [DisplayName("QB Sales Item ID")]
        [Category("AR Sync Mappings")]
        [Description("This is used for syncing AR to QuickBooks. Assign this to a non-inventory item from QuickBooks. It is recommended you create an item for this purpose.")]
        [TypeConverter(typeof(MapItemConverter))]
        public QbFilterType QbSalesItemId
        {
            get => _qbSalesItemId;
            set
            {
                _qbSalesItemId = value;
                // The property name is passed as a string literal, so renaming the property
                // requires updating this string as well.
                NotifyPropertyChanged("QbSalesItemId");
            }
        }

        private string _arDepositAccount;
        /// <summary>
        /// Browsable(false) hides this property from the grid. The constructor still fills it from
        /// DepositId, so it keeps the credential's value even though users cannot edit it.
        /// </summary>
        [Browsable(false)]
        [DisplayName("QB AR Deposit Account")]
        [Category("AR Sync Mappings")]
        [Description("This is the account that AR Payments will be assigned to.")]
        public string ArDepositAccount
        {
            get => _arDepositAccount;
            set
            {
                _arDepositAccount = value;
                NotifyPropertyChanged("ArDepositAccount");
            }
        }

        private string _arAccount;
        [DisplayName("QB AR Account")]
        [Category("AR Sync Mappings")]
        [Description("This is the account that AR Charges will be assigned to. This MUST be of type Accounts Receivable to sync properly.")]
        public string ArAccount
        {
            get => _arAccount;
            set
            {
                _arAccount = value;
                NotifyPropertyChanged("ArAccount");
            }
        }

        private QbFilterType _qbReceiveItemId;
        [DisplayName("QB Receiving Item ID")]
        [Category("Receiving/Bill Mappings")]
        [Description("This is used for syncing Reciving/Bills to QuickBooks. Assign this to a non-inventory item from QuickBooks. It is recommended you create an item for this purpose.")]
        [TypeConverter(typeof(MapItemConverter))]
        public QbFilterType QbReceiveItemId
        {
            get => _qbReceiveItemId;
            set
            {
                _qbReceiveItemId = value;
                NotifyPropertyChanged("QbReceiveItemId");
            }
        }

        private QbFilterType _qbDiscountItemId;
        /// <summary>
        /// Hidden from the grid like ArDepositAccount. It is still resolved from the credential's
        /// DiscountId using the item list.
        /// </summary>
        [Browsable(false)]
        [DisplayName("QB Discount Item ID")]
        [Category("Account Mappings")]
        [Description("This is used for syncing Discounts to QuickBooks. Assign this to a non-inventory item from QuickBooks. It is recommended you create an item for this purpose.")]
        [TypeConverter(typeof(MapItemConverter))]
        public QbFilterType QbDiscountItemId
        {
            get => _qbDiscountItemId;
            set
            {
                _qbDiscountItemId = value;
                NotifyPropertyChanged("QbDiscountItemId");
            }
        }

        private string _costOfGoodsAccount;
        /// <summary>
        /// The description says this account and Inventory Asset must be set together. That rule is
        /// only stated to the user here; the setter accepts either one alone.
        /// </summary>
        [DisplayName("Cost Of Goods Sold Account")]
        [Category("Daily Cost Mappings")]
        [Description("This is the account representing the Cost Of Goods leaving your store. Assign to a Debit account.\r\n\r\nIf this account is assigned then Inventory Asset MUST be assigned as well.")]
        public string CostOfGoodsAccount
        {
            get => _costOfGoodsAccount;
            set
            {
                _costOfGoodsAccount = value;
                NotifyPropertyChanged("CostOfGoodsAccount");
            }
        }

        private string _inventoryAssetAccount;
        [DisplayName("Inventory Asset Account")]
        [Category("Daily Cost Mappings")]
        [Description("This is the account balances out the Cost Of Goods Sold. Assign to a Credit account.\r\n\r\nIf this account is assigned then Cost Of Goods Sold MUST be assigned as well.")]
        public string InventoryAssetAccount
        {
            get => _inventoryAssetAccount;
            set
            {
                _inventoryAssetAccount = value;
                NotifyPropertyChanged("InventoryAssetAccount");
            }
        }

        /// <summary>
        /// The grid offers choices for this property through MapTaxCodeConverter. The constructor
        /// resolves its starting value from MapTaxCodeService's list.
        /// </summary>
        private QbFilterType _qbTaxId;
        [DisplayName("QB Tax ID")]
        [Category("Daily Sales Mappings")]
        [Description("This is used for syncing taxes in the daily summary.")]
        [TypeConverter(typeof(MapTaxCodeConverter))]
        public QbFilterType QbTaxId
        {
            get => _qbTaxId;
            set
            {
                _qbTaxId = value;
                NotifyPropertyChanged("QbTaxId");
            }
        }

        private QbFilterType _qbTaxVendor;
        /// <summary>
        /// Hidden from the grid. It uses the same tax-code converter as QbTaxId, though it appears
        /// under its own display name.
        /// </summary>
        [Browsable(false)]
        [DisplayName("QB Tax Vendor")]
        [Category("Daily Sales Mappings")]
        [Description("This is used for syncing taxes in the daily summary.")]
        [TypeConverter(typeof(MapTaxCodeConverter))]
        public QbFilterType QbTaxVendor
        {
            get => _qbTaxVendor;
            set
            {
                _qbTaxVendor = value;
                NotifyPropertyChanged("QbTaxVendor");
            }
        }

        private string _subTotalAccount;
        /// <summary>
        /// SubTotal, Tax Collected and Total Sales Debit form a three-way set, per the
        /// descriptions. Nothing in this class checks that all three are present.
        /// </summary>
        [DisplayName("SubTotal Account")]
        [Category("Daily Sales Mappings")]
        [Description("This is the account representing pre-tax sales coming into your store. Assign to a Credit account.\r\n\r\nIf this account is assigned then Taxes Collected and Total Sales Debit MUST be assigned as well. ")]
        public string SubTotalAccount
        {
            get => _subTotalAccount;
            set
            {
                _subTotalAccount = value;
                NotifyPropertyChanged("SubTotalAccount");
            }
        }

        private string _taxCollectedAccount;
        [DisplayName("Tax Collected Account")]
        [Category("Daily Sales Mappings")]
        [Description("This is the account representing taxes coming into your store. Assign to a Credit account.\r\n\r\nIf this account is assigned then SubTotal and Total Sales Debit MUST be assigned as well. ")]
        public string TaxCollectedAccount
        {
            get => _taxCollectedAccount;
            set
            {
                _taxCollectedAccount = value;
                NotifyPropertyChanged("TaxCollectedAccount");
            }
        }

        private string _totalSalesDebit;
        [DisplayName("Total Sales Debit Account")]
        [Category("Daily Sales Mappings")]
        [Description("This is the account representing total sales liability and balances out SubTotal and Taxes Collected. Assign to a Debit account.\r\n\r\nIf this account is assigned then SubTotal and Taxes Collected MUST be assigned as well. ")]
        public string TotalSalesDebit
        {
            get => _totalSalesDebit;
            set
            {
                _totalSalesDebit = value;
                NotifyPropertyChanged("TotalSalesDebit");
            }
        }

        /// <summary>
        /// This is true when either lump-sum account has non-whitespace text. For example,
        /// TendersAccount "45" with TendersDebitAccount null gives true, while "  " with null gives
        /// false. It is computed on every read but is only read by the constructor.
        /// </summary>
        private bool isTenderLumpSum => !string.IsNullOrWhiteSpace(TendersAccount) || !string.IsNullOrWhiteSpace(TendersDebitAccount);
        /// <summary>
        /// This is a stored flag, separate from isTenderLumpSum. After construction, clearing both
        /// lump-sum accounts does not switch it off, and ticking it does not require those accounts
        /// to be set.
        /// </summary>
        private bool _tendersSendLumpSum;
        [DisplayName("Send As Lump Sum")]
        [Category("Tenders - Lump Sum")]
        [Description("Checking this will send a sum total of ALL tenders for the day to QuickBooks. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public bool TendersSendLumpSum
        {
            get => _tendersSendLumpSum;
            set
            {
                _tendersSendLumpSum = value;
                NotifyPropertyChanged("TendersSendLumpSum");
            }
        }

        private string _tendersAccount;
        /// <summary>
        /// The credit side of the lump-sum pair. Either this or TendersDebitAccount being non-blank
        /// is enough to turn on the initial lump-sum flag.
        /// </summary>
        [DisplayName("Tenders Credit Account")]
        [Category("Tenders - Lump Sum")]
        [Description("This is the acccount representing tenders coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string TendersAccount
        {
            get => _tendersAccount;
            set
            {
                _tendersAccount = value;
                NotifyPropertyChanged("TendersAccount");
            }
        }

        private string _tendersDebitAccount;
        /// <summary>
        /// The debit side of the lump-sum pair, read by isTenderLumpSum together with
        /// TendersAccount.
        /// </summary>
        [DisplayName("Tenders Debit Account")]
        [Category("Tenders - Lump Sum")]
        [Description("This is the acccount representing tender liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string TendersDebitAccount
        {
            get => _tendersDebitAccount;
            set
            {
                _tendersDebitAccount = value;
                NotifyPropertyChanged("TendersDebitAccount");
            }
        }

        /// <summary>
        /// The first thirteen blank checks are negated as a group, and CustomTenderDebitAccount is
        /// ORed outside the parentheses. By De Morgan's law, this still means "any of the fourteen
        /// breakdown accounts is non-blank." For example, only CashCreditAccount "30" gives true
        /// through the negated group. Only CustomTenderDebitAccount "31" gives true through the
        /// outer OR. All fourteen null or whitespace gives false.
        /// </summary>
        private bool isTenderSendBreakdown => !(string.IsNullOrWhiteSpace(CashCreditAccount)
                                                       && string.IsNullOrWhiteSpace(CashDebitAccount)
                                                       && string.IsNullOrWhiteSpace(EpsCreditAccount)
                                                       && string.IsNullOrWhiteSpace(EpsDebitAccount)
                                                       && string.IsNullOrWhiteSpace(CheckCreditAccount)
                                                       && string.IsNullOrWhiteSpace(CheckDebitAccount)
                                                       && string.IsNullOrWhiteSpace(StoreCreditCreditAccount)
                                                       && string.IsNullOrWhiteSpace(StoreCreditDebitAccount)
                                                       && string.IsNullOrWhiteSpace(GiftCardCreditAccount)
                                                       && string.IsNullOrWhiteSpace(GiftCardDebitAccount)
                                                       && string.IsNullOrWhiteSpace(ArChargeCreditAccount)
                                                       && string.IsNullOrWhiteSpace(ArChargeDebitAccount)
                                                       && string.IsNullOrWhiteSpace(CustomTenderCreditAccount))
                                                       || !string.IsNullOrWhiteSpace(CustomTenderDebitAccount);
        /// <summary>
        /// Stored independently of isTenderSendBreakdown, so later account edits do not change it.
        /// Only the constructor derives it.
        /// </summary>
        private bool _tendersSendBreakdown;
        /// <summary>
        /// The display label for the breakdown mode. The description promises a per-tender-type
        /// total, one for each credit/debit pair below.
        /// </summary>
        [DisplayName("Send As Tender Breakdown")]
        [Category("Tenders - Breakdown")]
        [Description("Checking this will send sum totals of different tender types for the day to QuickBooks. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public bool TendersSendBreakdown
        {
            get => _tendersSendBreakdown;
            set
            {
                _tendersSendBreakdown = value;
                NotifyPropertyChanged("TendersSendBreakdown");
            }
        }

        /// <summary>
        /// Cash is the first of seven credit/debit pairs: Cash, EPS, Check, StoreCredit, GiftCard,
        /// ArCharge and CustomTender. Each pair is copied straight from the credential's matching
        /// *CreditAccountId and *DebitAccountId fields. Setting one side of a pair does not touch
        /// the other.
        /// </summary>
        private string _cashCreditAccount;
        [DisplayName("Cash Credit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing Cash coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string CashCreditAccount
        {
            get => _cashCreditAccount;
            set
            {
                _cashCreditAccount = value;
                NotifyPropertyChanged("CashCreditAccount");
            }
        }

        private string _cashDebitAccount;
        [DisplayName("Cash Debit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing Cash liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string CashDebitAccount
        {
            get => _cashDebitAccount;
            set
            {
                _cashDebitAccount = value;
                NotifyPropertyChanged("CashDebitAccount");
            }
        }

        private string _epsCreditAccount;
        /// <summary>
        /// Same pattern as the Cash pair. Its credential source is EpsCreditAccountId, and it
        /// counts toward the initial breakdown flag when non-blank.
        /// </summary>
        [DisplayName("EPS Credit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing EPS (Credit Cards) coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string EpsCreditAccount
        {
            get => _epsCreditAccount;
            set
            {
                _epsCreditAccount = value;
                NotifyPropertyChanged("EpsCreditAccount");
            }
        }

        private string _epsDebitAccount;
        [DisplayName("EPS Debit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing EPS (Credit Cards) liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string EpsDebitAccount
        {
            get => _epsDebitAccount;
            set
            {
                _epsDebitAccount = value;
                NotifyPropertyChanged("EpsDebitAccount");
            }
        }

        private string _checkCreditAccount;
        /// <summary>
        /// Same pattern as the Cash pair, filled from CheckCreditAccountId.
        /// </summary>
        [DisplayName("Check Credit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing Check coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string CheckCreditAccount
        {
            get => _checkCreditAccount;
            set
            {
                _checkCreditAccount = value;
                NotifyPropertyChanged("CheckCreditAccount");
            }
        }

        private string _checkDebitAccount;
        [DisplayName("Check Debit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing Check liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string CheckDebitAccount
        {
            get => _checkDebitAccount;
            set
            {
                _checkDebitAccount = value;
                NotifyPropertyChanged("CheckDebitAccount");
            }
        }

        private string _storeCreditCreditAccount;
        /// <summary>
        /// The doubled "Credit" in the name comes from the StoreCredit tender name plus the credit
        /// side of its pair. It is filled from StoreCreditCreditAccountId.
        /// </summary>
        [DisplayName("StoreCredit Credit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing StoreCredit coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string StoreCreditCreditAccount
        {
            get => _storeCreditCreditAccount;
            set
            {
                _storeCreditCreditAccount = value;
                NotifyPropertyChanged("StoreCreditCreditAccount");
            }
        }

        private string _storeCreditDebitAccount;
        [DisplayName("StoreCredit Debit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing StoreCredit liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string StoreCreditDebitAccount
        {
            get => _storeCreditDebitAccount;
            set
            {
                _storeCreditDebitAccount = value;
                NotifyPropertyChanged("StoreCreditDebitAccount");
            }
        }

        private string _giftCardCreditAccount;
        /// <summary>
        /// Same pattern as the Cash pair, filled from GiftCardCreditAccountId.
        /// </summary>
        [DisplayName("GiftCard Credit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing GiftCard coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string GiftCardCreditAccount
        {
            get => _giftCardCreditAccount;
            set
            {
                _giftCardCreditAccount = value;
                NotifyPropertyChanged("GiftCardCreditAccount");
            }
        }

        private string _giftCardDebitAccount;
        [DisplayName("GiftCard Debit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing GiftCard liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string GiftCardDebitAccount
        {
            get => _giftCardDebitAccount;
            set
            {
                _giftCardDebitAccount = value;
                NotifyPropertyChanged("GiftCardDebitAccount");
            }
        }

        private string _arChargeCreditAccount;
        /// <summary>
        /// Same pattern as the Cash pair, filled from ArChargeCreditAccountId. It is separate from
        /// ArAccount, which sits under the AR Sync Mappings category.
        /// </summary>
        [DisplayName("ArCharge Credit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing ArCharge coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string ArChargeCreditAccount
        {
            get => _arChargeCreditAccount;
            set
            {
                _arChargeCreditAccount = value;
                NotifyPropertyChanged("ArChargeCreditAccount");
            }
        }

        private string _arChargeDebitAccount;
        [DisplayName("ArCharge Debit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing ArCharge liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string ArChargeDebitAccount
        {
            get => _arChargeDebitAccount;
            set
            {
                _arChargeDebitAccount = value;
                NotifyPropertyChanged("ArChargeDebitAccount");
            }
        }

        private string _customTenderCreditAccount;
        /// <summary>
        /// The last of the thirteen accounts inside the negated group of isTenderSendBreakdown.
        /// </summary>
        [DisplayName("CustomTender Credit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing CustomTender coming into your store as income. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string CustomTenderCreditAccount
        {
            get => _customTenderCreditAccount;
            set
            {
                _customTenderCreditAccount = value;
                NotifyPropertyChanged("CustomTenderCreditAccount");
            }
        }

        private string _customTenderDebitAccount;
        /// <summary>
        /// The only breakdown account checked outside the parentheses in isTenderSendBreakdown.
        /// Because of De Morgan's law, it still affects the initial flag exactly as the other
        /// thirteen do.
        /// </summary>
        [DisplayName("CustomTender Debit Account")]
        [Category("Tenders - Breakdown")]
        [Description("This is the acccount representing CustomTender liability to balance out the credit account. \r\n\r\nNOTE: Every Credit and Debit pair MUST be set to properly sync to QuickBooks.")]
        public string CustomTenderDebitAccount
        {
            get => _customTenderDebitAccount;
            set
            {
                _customTenderDebitAccount = value;
                NotifyPropertyChanged("CustomTenderDebitAccount");
            }
        }

        #endregion
    }

    /// <summary>
    /// This is the Id/Name pair that the item and tax lookups return and that the grid shows. Id is
    /// what matches a credential's stored value; Name is what the user sees.
    /// </summary>
    public class QbFilterType
    {
        public QbFilterType() { }

        public string Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Returning Name makes list boxes and the grid show the readable name rather than the type
        /// name. If Name is null, this returns null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
