-- RT_QBOnlineLink database: one table per entity class of RT2_5.Models (columns = its mapped properties).

CREATE TABLE QBCredential (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    CreateDate timestamp NOT NULL DEFAULT now(),
    RealmId text DEFAULT '',
    ClientId text DEFAULT '',
    ClientSecretKey text DEFAULT '',
    AccessToken text DEFAULT '',
    RefreshToken text DEFAULT '',
    RefreshTokenLastChange timestamp,
    AccesTokenLastChange timestamp,
    LastSyncArTime timestamp,
    LastSyncBillTime timestamp,
    LastSyncInvoiceTime timestamp,
    LastPaymentTime timestamp,
    LastBillPaymentTime timestamp,
    LastUnpaidInvoiceTime timestamp,
    SyncPayments boolean NOT NULL DEFAULT false,
    SyncFinanceCharges boolean NOT NULL DEFAULT false,
    BillSyncInvoiceNumAsRefNum boolean NOT NULL DEFAULT false,
    SyncFromAppArPull boolean NOT NULL DEFAULT false,
    SyncFromAppArPush boolean NOT NULL DEFAULT false,
    SyncFromAppDailySum boolean NOT NULL DEFAULT false,
    SyncFromAppReceive boolean NOT NULL DEFAULT false,
    SyncFromAppUnpaidInvoice boolean NOT NULL DEFAULT false,
    ItemId text DEFAULT '',
    ReceivingItemId text DEFAULT '',
    DiscountId text DEFAULT '',
    TaxId text DEFAULT '',
    DepositId text DEFAULT '',
    ARAccountId text DEFAULT '',
    CogsAccountId text DEFAULT '',
    InventoryAssetAccountId text DEFAULT '',
    SubTotalAccountId text DEFAULT '',
    TaxCollectedAccountId text DEFAULT '',
    MerchandiseSalesAccountId text DEFAULT '',
    TendersAccountId text DEFAULT '',
    TenderCounterAccountId text DEFAULT '',
    CashCreditAccountId text DEFAULT '',
    CashDebitAccountId text DEFAULT '',
    EpsCreditAccountId text DEFAULT '',
    EpsDebitAccountId text DEFAULT '',
    CheckCreditAccountId text DEFAULT '',
    CheckDebitAccountId text DEFAULT '',
    StoreCreditCreditAccountId text DEFAULT '',
    StoreCreditDebitAccountId text DEFAULT '',
    GiftCardCreditAccountId text DEFAULT '',
    GiftCardDebitAccountId text DEFAULT '',
    ArChargeCreditAccountId text DEFAULT '',
    ArChargeDebitAccountId text DEFAULT '',
    CustomTenderCreditAccountId text DEFAULT '',
    CustomTenderDebitAccountId text DEFAULT ''
);

CREATE TABLE QB_CustomerMaster (
    CustomerId bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    CreateDate timestamp NOT NULL DEFAULT now(),
    ModifyDate timestamp NOT NULL DEFAULT now(),
    QuickBookId integer,
    Title text,
    GivenName text,
    FamilyName text,
    Suffix text,
    CompanyName text,
    DisplayName text,
    Mobile text,
    PrimaryPhone text,
    PrimaryEmailAddr text,
    Line1 text,
    Line2 text,
    City text,
    Country text,
    PostalCode text,
    Other text,
    Balance numeric,
    Active boolean,
    RtCustomerCode bigint
);

CREATE TABLE QB_VendorMaster (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    QuickBookId integer,
    Title text,
    GivenName text,
    FamilyName text,
    Suffix text,
    CompanyName text,
    DisplayName text,
    Mobile text,
    PrimaryPhone text,
    PrimaryEmailAddr text,
    Line1 text,
    Line2 text,
    City text,
    Country text,
    PostalCode text,
    Active boolean
);

CREATE TABLE QB_AccountMaster (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    QuickBookId integer,
    Name text,
    AccountType text,
    AccountSubType text,
    Active boolean
);

CREATE TABLE QB_ItemMaster (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    QuickBookId integer,
    Name text,
    ItemType text,
    Active boolean
);

CREATE TABLE QB_TaxCode (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    QuickBookId text,
    Name text,
    Active boolean
);

CREATE TABLE QB_SyncHistory (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    PkId text,
    TxnID text,
    SyncToken integer,
    Type text,
    SyncAmount numeric NOT NULL DEFAULT 0,
    StoreName text,
    CustomerName text,
    VendorName text,
    DocNumber text,
    SyncDate timestamp
);

CREATE TABLE QB_ErrorLog (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    PkId text,
    Operation text,
    Error text,
    Date timestamp,
    StoreName text,
    CustomerName text,
    VendorName text,
    DocNumber text
);

CREATE TABLE QB_UnPaidInvoice (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    QuickBookId integer,
    Balance numeric NOT NULL DEFAULT 0,
    CreateTime timestamp,
    Customer text,
    CustomerID integer NOT NULL DEFAULT 0,
    DocNumber text,
    DueDate text,
    LastUpdatedTime timestamp,
    SyncToken integer NOT NULL DEFAULT 0,
    TotalAmt numeric,
    TxnDate text,
    Memo text,
    RtProcessed boolean
);

CREATE TABLE QB_Payment (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    QuickBooksId integer NOT NULL DEFAULT 0,
    Balance numeric NOT NULL DEFAULT 0,
    CreateTime timestamp,
    Customer text,
    CustomerId integer NOT NULL DEFAULT 0,
    DocNumber text,
    DueDate text,
    LastUpdatedTime timestamp,
    SyncToken integer NOT NULL DEFAULT 0,
    TotalAmt numeric NOT NULL DEFAULT 0,
    TxnDate text,
    Memo text,
    RtProcessed boolean
);

CREATE TABLE ArAudit (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    CustomerCode bigint NOT NULL DEFAULT 0,
    InitialBalance numeric,
    ChargeAmount numeric NOT NULL DEFAULT 0,
    PaymentAmount numeric NOT NULL DEFAULT 0,
    ResultingBalance numeric,
    InvGroupId bigint NOT NULL DEFAULT 0,
    WorkstationId bigint NOT NULL DEFAULT 0,
    EmployeeId bigint NOT NULL DEFAULT 0,
    TransactionId bigint,
    "localtimestamp" timestamp NOT NULL DEFAULT now(), -- LocalTimeStamp: a reserved word, so quoted
    NonTransTypeId integer
);

CREATE TABLE Customer (
    CustomerCode bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    CustomerId text,
    FirstName text,
    LastName text,
    FullName text,
    CustomerCompany text,
    Phone text,
    Email text,
    ARBalance numeric
);

CREATE TABLE Employee (
    EmployeeId bigserial PRIMARY KEY,
    UserName text
);

CREATE TABLE InvGroup (
    InvGroupId bigserial PRIMARY KEY,
    DisplayName text
);

CREATE TABLE Workstation (
    WorkstationId bigserial PRIMARY KEY,
    WorkstationName text,
    InvGroupId bigint NOT NULL DEFAULT 0
);

CREATE TABLE CompanyInfo (
    CompanyCode bigserial PRIMARY KEY,
    CompanyName text,
    CostDecimalPlaces integer NOT NULL DEFAULT 0
);

CREATE TABLE CompanyLabel (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0
);

CREATE TABLE InvStoreQty (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0
);

CREATE TABLE viewQuickBooksCustomerAr (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    TransactionNumber text,
    TransactionType text,
    StoreName text,
    CustomerCode bigint NOT NULL DEFAULT 0,
    CustomerId text,
    CustomerFullName text,
    CustomerFirstName text,
    CustomerLastName text,
    CustomerCompany text,
    CustomerEmail text,
    CustomerPhone text,
    CustomerAddress1 text,
    CustomerAddress2 text,
    CustomerCity text,
    CustomerState text,
    CustomerZip text,
    EndDate timestamp,
    ArCharges numeric,
    ArPayments numeric,
    TransactionTotal numeric,
    ArInvoiceBlob text
);

CREATE TABLE viewQuickBooksCustomerArSalesOrder (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    TransactionNumber text,
    TransactionType text,
    StoreName text,
    CustomerCode bigint NOT NULL DEFAULT 0,
    CustomerId text,
    CustomerFullName text,
    CustomerFirstName text,
    CustomerLastName text,
    CustomerCompany text,
    CustomerEmail text,
    CustomerPhone text,
    CustomerAddress1 text,
    CustomerAddress2 text,
    CustomerCity text,
    CustomerState text,
    CustomerZip text,
    EndDate timestamp,
    ArCharges numeric,
    ArPayments numeric,
    TransactionTotal numeric,
    ArInvoiceBlob text
);

CREATE TABLE viewQuickBooksCustomerArVoids (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    TransactionNumber text,
    TransactionType text,
    StoreName text,
    CustomerCode bigint NOT NULL DEFAULT 0,
    CustomerId text,
    CustomerFullName text,
    CustomerFirstName text,
    CustomerLastName text,
    CustomerCompany text,
    CustomerEmail text,
    CustomerPhone text,
    CustomerAddress1 text,
    CustomerAddress2 text,
    CustomerCity text,
    CustomerState text,
    CustomerZip text,
    EndDate timestamp,
    ArCharges numeric,
    ArPayments numeric,
    TransactionTotal numeric,
    ArInvoiceBlob text
);

CREATE TABLE viewQuickBooksStoreDailySummary (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    StoreName text,
    EndDate timestamp,
    TransactionType text,
    WorkstationName text,
    Tax numeric,
    TransactionTotal numeric,
    CostOfGoodsSold numeric,
    TransactionSubTotal numeric,
    TendersCollected numeric
);

CREATE TABLE viewQuickBooksTender (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    TenderTimeStamp timestamp,
    StoreName text,
    Amount numeric,
    TenderType text,
    TransactionType text,
    WorkstationName text
);

CREATE TABLE viewQuickBooksReceiving (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    StoreName text,
    Vendor text,
    ReceivingNum text,
    InvoiceNum text,
    InvoiceNumModifyDate timestamp,
    ReceiveDateTime timestamp,
    TotalCost numeric,
    TotalFreight numeric,
    TotalDiscountAmount numeric NOT NULL DEFAULT 0,
    ReceivedQty numeric
);

CREATE TABLE viewCustomerPrimaryDetail (
    CustomerCode bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0,
    CustomerId text,
    FirstName text,
    LastName text,
    Suffix text,
    CompanyName text,
    Phone text,
    Email text,
    Zip text
);

CREATE TABLE viewCustomerLite (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0
);

CREATE TABLE viewCustomerByStore (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0
);

CREATE TABLE viewQuickBooksTransaction (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0
);

CREATE TABLE viewQuickBooksReceivingPayment (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0
);

CREATE TABLE viewQuickBooksUnpaidInvoice (
    Id bigserial PRIMARY KEY,
    CompanyCode bigint NOT NULL DEFAULT 0
);
