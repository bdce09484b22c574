using DevExpress.ExpressApp.DC;
using System.ComponentModel;

namespace PelriNo.Common
{
    /// <summary>
    /// Values of this enum are stored as integers, so existing numbers must keep their meaning. Add
    /// a member only with an explicit, unused value.
    /// </summary>
    public enum DIAType
    {
        /// <summary>
        /// NONE is 0 and marks a value that has not been set.
        /// </summary>
        NONE,
        BankAccount,
        BankCharges,
        DebtorControlAccount,
        CreditorControlAccount,
        CashFromCashSales,
        /// <summary>
        /// Members from here on carry explicit values, so the numbers between 5 and 7 and between 7
        /// and 28 are unused. A new member placed without a value takes the next number after the
        /// one before it and can collide with a stored value.
        /// </summary>
        CreditSalesReturns = 7,
        UnrealisedForexGain = 28,
        UnrealisedForexLoss = 29,
        DebtorControlForeignExchangeAccount = 30,
        CreditorControlForeignExchangeAccount = 31,
        RoundingAdjustment = 32,
        CashFromCashPurchase = 33,
        DeferredInputVAT = 34,
        DeferredOutputVAT = 35,
        AccruedAccountsPayable = 36,
        DebtorDepositAccount = 37,
        CreditorDepositAccount = 38,
        FinanceChargeAccount = 39,
        UnrealisedForexGainGL = 40,
        UnrealisedForexLossGL = 41,
    }
    /// <summary>
    /// DR: Debit
    /// CR: Credit
    /// </summary>
    public enum DRCR
    {
        [XafDisplayName("Debit")]
        DR,
        [XafDisplayName("Credit")]
        CR,
    }
    public enum DiscountMethod
    {
        [XafDisplayName("%")]
        ByPercentage,
        [XafDisplayName("Value & %")]
        ByValueAndPercentage,
    }
    public enum ForexPostingStrategy
    {
        [XafDisplayName("Detailed Posting")]
        Detailed,
        [XafDisplayName("Group Posting")]
        Group
    }
    public enum GLAccountType
    {
        Leaf,
        Parent,
        Both
    }
    public enum Gender
    {
        [XafDisplayName("Male")]
        M,
        [XafDisplayName("Female")]
        F,
        [XafDisplayName("Undefined")]
        N
    }
    /// <summary>
    /// NonApplicable is 0 in every tax-class enum, so a default-initialised field reads as "N/A".
    /// </summary>
    public enum IMSTaxClass
    {
        [XafDisplayName("N/A")]
        NonApplicable = 0,
        [XafDisplayName("Payment of Imported Services")]
        ImportedServices = 6
    }
    public enum IMTaxClass
    {
        [XafDisplayName("N/A")]
        NonApplicable = 0,
        [XafDisplayName("Imported Goods Removed")]
        ImportedGoods = 8
    }
    /// <summary>
    /// ATSSchemePurchase is 5 and ATMSSchemePurchase is 4 here, the reverse of TaxClass. A plain
    /// integer cast between the two enums swaps them.
    /// </summary>
    public enum ISTaxClass
    {
        [XafDisplayName("N/A")]
        NonApplicable = 0,
        [XafDisplayName("Approved Toll Manufacturer Scheme(ATMS)")]
        ATMSSchemePurchase = 4,
        [XafDisplayName("Approved Trader Scheme(ATS)")]
        ATSSchemePurchase = 5,
    }
    public enum JournalType
    {
        NONE,
        APCN,
        APDN,
        BILL,
        CBOR,
        CBPV,
        ARCN,
        ARDN,
        INV,
        JV,
        OB,
        OR,
        PV,
        CS,
        CP,
        [XafDisplayName("Advance Currency Revaluation")]
        ACR,
    }
    public enum MarkAsReceivedStrategy
    {
        [XafDisplayName("Follow Last Saving")]
        LastSaving,
        [XafDisplayName("Mark As Received")]
        MarkAsReceived,
        [XafDisplayName("Do Not Mark As Received")]
        DoNotMarkAsReceived
    }
    public enum MonthDayViewType
    {
        [XafDisplayName("Month")]
        Month,
        Day
    }
    /// <summary>
    /// JAN - Jan
    /// FEB - Feb
    /// MAR - Mar
    /// APR - Apr
    /// MAY - May
    /// JUN - Jun
    /// JUL - Jul
    /// AUG - Aug
    /// SEP - Sep
    /// OCT - Oct
    /// NOV - Nov
    /// DEC - Dec
    /// </summary>
    public enum Months
    {
        /// <summary>
        /// Starts at 1 so that (int)month lines up with DateTime.Month. The default value 0 is not
        /// a valid month.
        /// </summary>
        JAN = 1,
        FEB = 2,
        MAR = 3,
        APR = 4,
        MAY = 5,
        JUN = 6,
        JUL = 7,
        AUG = 8,
        SEP = 9,
        OCT = 10,
        NOV = 11,
        DEC = 12,
    }
    public enum NegativeStockControl
    {
        Allow,
        Block,
        Warning,
        NeedPassword,
    }
    public enum NegativeStockControlQuantity
    {
        [XafDisplayName("On Hand")]
        OnHand,
        Available
    }
    public enum NegativeStockControlStrategy
    {
        [XafDisplayName("By Stock Location")]
        ByLocation,
        [XafDisplayName("By Stock")]
        ByStock
    }

    public enum ObjectStatus
    {
        [XafDisplayName("Closed")]
        Closed,
        [XafDisplayName("Cancelled")]
        Cancelled,
        [XafDisplayName("Bounced / Revert Cheque")]
        BouncedCheque,
        [XafDisplayName("Received")]
        Received,
        [XafDisplayName("P.D. Cheque")]
        PDCheque,
        [XafDisplayName("Past Entry")]
        PastEntry,
        [XafDisplayName("Transferred")]
        Transferred,
        [XafDisplayName("Bad Debt Relief - AR")]
        BadDebtRelief,
        [XafDisplayName("Bad Debt Recovered - AR")]
        BadDebtRecovered,
        [XafDisplayName("Unpaid Purchase - AP")]
        UnpaidPurchase,
        [XafDisplayName("Payment of Unpaid Purchase - AP")]
        UnpaidPurchasePayment,
        [XafDisplayName("Imported Goods")]
        ImportedGoods,
        [XafDisplayName("Imported Services")]
        ImportedServices,
        [XafDisplayName("Bad Debt Written Off")]
        BadDebtWriteOff,
        /// <summary>
        /// The explicit 14 matches the number BadDebtWriteOff already takes implicitly, as the
        /// thirteen members before it count up from zero. The rest follow in order up to 27, and
        /// each stored number maps to exactly one status.
        /// </summary>
        [XafDisplayName("Posted From Sales")]
        PostedFromSales = 14,
        [XafDisplayName("Posted From Purchase")]
        PostedFromPurchase = 15,
        [XafDisplayName("Posted From Deposit")]
        PostedFromDeposit = 16,
        [XafDisplayName("Tax Declared")]
        IsTaxDeclared = 17,
        [XafDisplayName("Void")]
        Void = 18,
        [XafDisplayName("Posted To Customer")]
        PostedToAR = 19,
        [XafDisplayName("Posted To Supplier")]
        PostedToAP = 20,
        [XafDisplayName("Serial No In Used")]
        SerialNoUsed = 21,
        [XafDisplayName("Exceed 21 Days")]
        IsExceed21Days = 22,
        [XafDisplayName("Batch No In Used")]
        BatchNoUsed = 23,
        [XafDisplayName("SST Bad Debt")]
        SSTBadDebt = 24,
        [XafDisplayName("Foreign Account Adjustment")]
        ForeignAccountAdjustment = 25,
        [XafDisplayName("Finance Charge")]
        FinanceCharge = 26,
        [XafDisplayName("Past Entries")]
        IsPast = 27,
    }
    public enum PDChequesOrderBy
    {
        [XafDisplayName("PD Cheque Date")]
        PDChequeDate,
        [XafDisplayName("PD Cheque Amount")]
        PDChequeAmount
    }
    public enum PVDetailDescription
    {
        [XafDisplayName("Payment by, Header Description")]
        PaymentByAndHeaderDesc,
        [XafDisplayName("Pay To")]
        PayTo,
        [XafDisplayName("Header Description")]
        PVHeaderDesc,
    }
    public enum PeriodType
    {
        Days,
        Months
    }
    public enum PostDescToGLStrategy
    {
        [XafDisplayName("Follow Last Saving")]
        LastSaving,
        [XafDisplayName("Post Description to GL")]
        PostToGL,
        [XafDisplayName("Do Not Post Description to GL")]
        NoPostToGL
    }
    public enum RVDetailDescription
    {
        [XafDisplayName("Deposit To, Header Description")]
        DepositToAndHeaderDesc,
        [XafDisplayName("Receive From")]
        ReceiveFrom,
        [XafDisplayName("Header Description")]
        RVHeaderDesc,
    }
    public enum ReportingStandards
    {
        [XafDisplayName("Use Standards")]
        UseStd,
        /// <summary>
        /// The member is named UseMPERS even though its display text says IFRS. It shares its name
        /// and value 1 with ReportingStandardsMY.UseMPERS.
        /// </summary>
        [XafDisplayName("Use International Financial Reporting Standards (IFRS)")]
        UseMPERS,
    }
    public enum ReportingStandardsMY
    {
        [XafDisplayName("Use Standards")]
        UseStd,
        [XafDisplayName("Use Malaysian Private Entities Reporting Standards (MPERS)")]
        UseMPERS,
        [XafDisplayName("Use Malaysia Financial Reporting Standards (MFRS)")]
        UseMFRS
    }
    public enum SAType
    {
        NONE,
        [XafDisplayName("Accumulated Depreciation Account")]
        ADA,
        [XafDisplayName("Accumulated Profit & Loss")]
        APLAC,
        [XafDisplayName("Bank Account")]
        BAC,
        [XafDisplayName("Bank Overdraft Account")]
        BOAC,
        [XafDisplayName("Cash Account")]
        CAC,
        [XafDisplayName("Creditors Control Account")]
        CCAC,
        [XafDisplayName("Closing Stock")]
        CST,
        [XafDisplayName("Debtors Control Account")]
        DAC,
        [XafDisplayName("Manufacturing Account")]
        MAC,
        [XafDisplayName("Opening Stock")]
        OST,
        [XafDisplayName("Purchases Tax")]
        PT,
        [XafDisplayName("Stock Account")]
        SAC,
        [XafDisplayName("Sales Tax")]
        ST,
        [XafDisplayName("Account Payable")]
        AP,
        [XafDisplayName("Account Receivable")]
        AR,
        [XafDisplayName("Deposit Account")]
        DP,
    }
    public enum SRTaxClass
    {
        [XafDisplayName("N/A")]
        NonApplicable = 0,
        [XafDisplayName("Margin Scheme")]
        MarginScheme = 7
    }
    /// <summary>
    /// Numbering starts at 1, so a default-initialised field holds 0, which is not a named member.
    /// </summary>
    public enum StatementCycle
    {
        /// <summary>
        /// NA shows as "Default" in the UI.
        /// </summary>
        [XafDisplayName("Default")]
        NA = 1,
        Monthly = 2,
        Weekly = 3,
        Yearly = 4,
    }

    /// <summary>
    /// Like StatementCycle, this starts at 1, and 0 is left unnamed.
    /// </summary>
    public enum StatementType
    {
        [XafDisplayName("Default")]
        Default = 1,
        OpenItem = 2,
        BalanceForward = 3,
    }
    public enum StockInOutSerialNoType
    {
        [XafDisplayName("Stock In")]
        StockIn,
        [XafDisplayName("Stock Out")]
        StockOut
    }
    /// <summary>
    /// Uses System.ComponentModel Description rather than XafDisplayName, so the caption comes from
    /// a different attribute than in most enums here.
    /// </summary>
    public enum StockItemType
    {
        [Description("Stock Item")]
        Stock,
        [Description("Discount")]
        D,
        [Description("Subtotal")]
        T,
    }
    public enum StockPostingType
    {
        None,
        StockIn,
        StockOut
    }
    public enum TXTaxClass
    {
        [XafDisplayName("N/A")]
        NonApplicable = 0,
        [XafDisplayName("Capital Goods Acquired")]
        CapitalGoodsPurchase = 1,
    }

    public enum TableType
    {
        None,
        Journals,
        Payments,
        Receipts,
        JournalDetails,
        PaymentDetails,
        ReceiptDetails,
        Invoices,
        InvoiceDetails,
        BankReconciliation,
        [XafDisplayName("Account Payable Credit Notes")]
        APCN,
        APCNDetails,
        [XafDisplayName("Account Payable Debit Notes")]
        APDN,
        APDNDetails,
        APPayments,
        [XafDisplayName("Account Receivable Credit Notes")]
        ARCN,
        ARCNDetails,
        [XafDisplayName("Account Receivable Debit Notes")]
        ARDN,
        ARDNDetails,
        ARReceipts,
        Bills,
        BillDetails,
        [XafDisplayName("Cash Sales")]
        CashSales,
        [XafDisplayName("Goods Received Notes")]
        GoodsReceivedNotes,
        GoodsReceivedNoteDetails,
        Accounts,
        BankAccountSettings,
        ChartOfAccount,
        OpeningBalance,
        SpecialAccounts,
        TransactionCodes,
        GLAccounts,
        GLTransaction,
        Creditors,
        CreditorCategory,
        Debtors,
        DebtorCategory,
        DefaultInterfaceAccounts,
        Currencies,
        CurrencyRateByPeriod,
        SystemUserGroups,
        Projects,
        Departments,
        Purchasers,
        Terms,
        SalesPersons,
        Areas,
        GSTTypes,
        Status,
        APKnockOff,
        ARKnockOff,
        DeliveryAddresses,
        StatementCycles,
        StatementTypes,
        BillingCycles,
        AgentBudget,
        ADAccountLinks,
        CommissionRate,
        MonthlyBudgets,
        Division,
        StockAccountLinks,
        /// <summary>
        /// Values jump here, so members added just above this one must stay below 61 or they will
        /// collide with Quotations.
        /// </summary>
        Quotations = 61,
        QuotationDetails,
        [XafDisplayName("Sales Orders")]
        SalesOrders,
        SalesOrderDetails,
        [XafDisplayName("Delivery Orders")]
        DeliveryOrders,
        DeliveryOrderDetails,
        [XafDisplayName("Sales Invoices")]
        SalesInvoices,
        SalesInvoiceDetails,
        SalesCN,
        SalesCNDetails,
        SalesDN,
        SalesDNDetails,
        [XafDisplayName("Purchase Requisitions")]
        PurchaseRequisitions,
        PurchaseRequisitionDetails,
        [XafDisplayName("Purchase Orders")]
        PurchaseOrders,
        PurchaseOrderDetails,
        [XafDisplayName("Purchase Invoices")]
        PurchaseInvoices,
        PurchaseInvoiceDetails,
        [XafDisplayName("Purchase Returns")]
        PurchaseReturns,
        PurchaseReturnDetails,
        PurchaseRequisitionApprovals,
        CostCentre,
        SystemUsers,
        CashSalesDetails,
        CashPurchases,
        CashPurchaseDetails,
        [XafDisplayName("Stock Adjustment")]
        StockAdjustments,
        StockAdjustmentDetails,
        [XafDisplayName("Stock In")]
        StockIns,
        StockInDetails,
        [XafDisplayName("Stock Out")]
        StockOuts,
        StockOutDetails,
        [XafDisplayName("Stock Opening Balance")]
        StockOB,
        StockOBDetails,
        PRApprovers,
        PRApproverDetails,
        [XafDisplayName("Cheque Numbers")]
        TransactionCodesCheque,
        TransactionCodesPV,
        TransactionCodesOR,
        [XafDisplayName("Stock Transfer")]
        StockTransfers,
        StockTransferDetails,
        /// <summary>
        /// The implicit sequence must end before 106. Members inserted above StockTransfers would
        /// shift every value from there on and could run into Stocks.
        /// </summary>
        Stocks = 106,
        StockCategories,
        StockClasses,
        StockGroups,
        StockLocations,
        StockAccountPresets,
        [XafDisplayName("Stock Assembly")]
        StockAssembly,
        StockAssemblyDetails,
        [XafDisplayName("Stock Disassembly")]
        StockDisassembly,
        StockDisassemblyDetails,
        BOMs,
        BOMDetails,
        TaxCodes,
        FinancialPeriod,
        GSTEPayment,
        PurchaseDN,
        PurchaseDNDetails,
        [XafDisplayName("POS Full Tax Invoices")]
        POSFullTaxInvoice,
        [XafDisplayName("Stock Take")]
        StockTake,
        StockTakeDetails,
        [XafDisplayName("Stock Take Adjustment")]
        StockTakeAdjustment,
        StockTakeAdjustmentDetails,
        [XafDisplayName("Point of Sales")]
        POS,
        PackingLists,
        PropertyManagementBilling,
        [XafDisplayName("Customer Deposit")]
        DebtorDeposits,
        [XafDisplayName("Supplier Deposit")]
        CreditorDeposits,
        [XafDisplayName("Stock Assembly Order")]
        StockAssemblyOrder,
        StockAssemblyOrderDetails,
        [XafDisplayName("Foreign Account Adjustment")]
        ForeignAccAdjustment,
        ForeignAccAdjustmentDetail,
        [XafDisplayName("Point Adjustment")]
        PointAdjustment,
        PointAdjustmentDetail,
        [XafDisplayName("Point Redemption")]
        PointRedemption,
        PointRedemptionDetail,
        [XafDisplayName("Finished Goods Produce")]
        FinishedGoodsProduces,
        FinishedGoodsProduceDetails,
        /// <summary>
        /// Fixed at 147 so that a member added among the stock and point documents above cannot
        /// shift the export and charge entries.
        /// </summary>
        [XafDisplayName("Maybank2e")]
        Maybank2eDataExport = 147,
        [XafDisplayName("JomPAY")]
        JomPayDataExport,
        [XafDisplayName("Finance Charge")]
        FinanceCharge,
        [XafDisplayName("Statement of Account")]
        StatementOfAccount,
    }
    /// <summary>
    /// Each sub-enum (TXTaxClass, ISTaxClass, IMSTaxClass, SRTaxClass, IMTaxClass) uses the same
    /// numbers as the matching member here. Keep them equal so a value can be cast between them.
    /// ATS and ATMS use 4 and 5 here, but 5 and 4 in ISTaxClass.
    /// </summary>
    public enum TaxClass
    {
        [Description("N/A")]
        NonApplicable = 0,
        [Description("Capital Goods Acquired")]
        CapitalGoodsPurchase = 1,
        [Description("Local Supply")]
        LocalSupply = 2,
        [Description("Export Supply")]
        ExportSupply = 3,
        [Description("Approved Trader Scheme(ATS)")]
        ATSSchemePurchase = 4,
        [Description("Approved Toll Manufacturer Scheme(ATMS)")]
        ATMSSchemePurchase = 5,
        [Description("Payment of Imported Services")]
        ImportedServices = 6,
        [Description("Margin Scheme")]
        MarginScheme = 7,
        [Description("Imported Goods Removed")]
        ImportedGoods = 8,
    }

}
