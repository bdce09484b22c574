/*
 * Declares the enumerations that the program's data and UI share. They cover default account
 * roles, journal and table kinds, tax classes, document statuses, and options for posting,
 * discounts, stock control and statements. Each member's number is what gets stored. Most members
 * also carry an XafDisplayName or Description caption shown in place of the member name. A member
 * without an explicit value is one more than the member before it, so inserting or reordering such
 * members changes the meaning of numbers already saved.
 */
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
        /// <summary>
        /// BankAccount is implicitly 1, and the implicit run ends with CashFromCashSales at 5.
        /// Moving any of these five members changes what saved values 1 to 5 mean.
        /// </summary>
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
        /// <summary>
        /// These are separate values from UnrealisedForexGainGL and UnrealisedForexLossGL at 40 and
        /// 41, so the two pairs must not be treated as one.
        /// </summary>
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
        SalesAccount = 42,
        SalesDiscountAccount = 43,
        PurchaseTaxCode = 44,
        SalesTaxCode = 45,
        CashSalesPayment = 46,
        CashPurchasePayment = 47,
        SalesTaxAccount = 48,
        SalesRounding = 49,
        SalesRoundingCurrencyAdjustment = 50,
        PurchaseRounding = 51,
        PurchaseRoundingCurrencyAdjustment = 52,
        PaymentAdjustmentByDescription = 53,
        ReceiptAdjustmentByDescription = 54,
        /// <summary>
        /// At 55 this is the highest value in the enum, so the next member should be given 56 or
        /// higher explicitly.
        /// </summary>
        UseDefaultSalesAgent = 55,
    }
    /// <summary>
    /// DR: Debit
    /// CR: Credit
    /// </summary>
    public enum DRCR
    {
        /// <summary>
        /// DR is 0 and CR is 1, so a DRCR field that is never set reads as Debit.
        /// </summary>
        [XafDisplayName("Debit")]
        DR,
        [XafDisplayName("Credit")]
        CR,
    }
    /// <summary>
    /// ByPercentage is 0 and ByValueAndPercentage is 1. The explicit 2 and 3 continue that count,
    /// so no two members share a number. Subtractive and Value carry no display attribute.
    /// </summary>
    public enum DiscountMethod
    {
        [XafDisplayName("%")]
        ByPercentage,
        [XafDisplayName("Value & %")]
        ByValueAndPercentage,
        Subtractive = 2,
        Value = 3,
    }
    /// <summary>
    /// Detailed is 0, so an unset field means detailed posting. The explicit 2 and 3 follow
    /// straight on from Group at 1.
    /// </summary>
    public enum ForexPostingStrategy
    {
        [XafDisplayName("Detailed Posting")]
        Detailed,
        [XafDisplayName("Group Posting")]
        Group,
        AlwaysExchangeRateVariance = 2,
        WriteOffForex = 3,
    }
    /// <summary>
    /// None is 3, not 0, so a default GLAccountType field holds Leaf rather than None.
    /// </summary>
    public enum GLAccountType
    {
        Leaf,
        Parent,
        Both,
        None = 3,
        Asset = 4,
    }
    /// <summary>
    /// M is 0, so an unset Gender reads as Male, and the Undefined caption belongs to N at 2.
    /// </summary>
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
        /// <summary>
        /// Kept at 6 to equal TaxClass.ImportedServices, the only non-zero member here.
        /// </summary>
        [XafDisplayName("Payment of Imported Services")]
        ImportedServices = 6
    }
    /// <summary>
    /// Only 0 and 8 are named here. Casting any other TaxClass value into this enum gives a number
    /// with no named member, for which Enum.IsDefined returns false.
    /// </summary>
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
    /// <summary>
    /// Every member is implicit, so declaration order is the stored number: NONE is 0, INV is 8 and
    /// ACR is 15. New members belong after ACR. Only ACR has a caption attribute.
    /// </summary>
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
    /// <summary>
    /// LastSaving is 0 and is what an unset field holds. No at 3 continues directly after
    /// DoNotMarkAsReceived at 2.
    /// </summary>
    public enum MarkAsReceivedStrategy
    {
        [XafDisplayName("Follow Last Saving")]
        LastSaving,
        [XafDisplayName("Mark As Received")]
        MarkAsReceived,
        [XafDisplayName("Do Not Mark As Received")]
        DoNotMarkAsReceived,
        No = 3,
    }
    /// <summary>
    /// Month is 0 and is the default. Day has no caption attribute.
    /// </summary>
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
        /// <summary>
        /// DEC at 12 ends the range. Casting 0 or 13 to Months gives a value with no name, so month
        /// numbers from outside should be checked before casting.
        /// </summary>
        DEC = 12,
    }
    /// <summary>
    /// Allow is 0, so a field that is never set permits negative stock. Hide at 4 follows
    /// NeedPassword at 3.
    /// </summary>
    public enum NegativeStockControl
    {
        Allow,
        Block,
        Warning,
        NeedPassword,
        Hide = 4,
    }
    /// <summary>
    /// OnHand is 0 and Available is 1. EnteredQuantity at 2 follows them with no gap.
    /// </summary>
    public enum NegativeStockControlQuantity
    {
        [XafDisplayName("On Hand")]
        OnHand,
        Available,
        EnteredQuantity = 2,
    }
    /// <summary>
    /// ByLocation is 0 and is the default. Terminate at 2 follows ByStock at 1.
    /// </summary>
    public enum NegativeStockControlStrategy
    {
        [XafDisplayName("By Stock Location")]
        ByLocation,
        [XafDisplayName("By Stock")]
        ByStock,
        Terminate = 2,
    }

    /// <summary>
    /// Closed is 0, so an unset status reads as Closed. BadDebtWriteOff ends the implicit run at
    /// 13.
    /// </summary>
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
        /// <summary>
        /// ImportedGoods is 11 and ImportedServices is 12 here, not the 8 and 6 they hold in
        /// TaxClass, so these numbers cannot be cast across to a tax class.
        /// </summary>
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
        /// <summary>
        /// IsPast at 27 is a different value from PastEntry at 5, even though their captions are
        /// nearly the same.
        /// </summary>
        [XafDisplayName("Past Entries")]
        IsPast = 27,
    }
    /// <summary>
    /// PDChequeDate is 0, so ordering by date is the default.
    /// </summary>
    public enum PDChequesOrderBy
    {
        [XafDisplayName("PD Cheque Date")]
        PDChequeDate,
        [XafDisplayName("PD Cheque Amount")]
        PDChequeAmount
    }
    /// <summary>
    /// HeaderOnly at 3 continues after PVHeaderDesc at 2 and has no caption attribute.
    /// </summary>
    public enum PVDetailDescription
    {
        [XafDisplayName("Payment by, Header Description")]
        PaymentByAndHeaderDesc,
        [XafDisplayName("Pay To")]
        PayTo,
        [XafDisplayName("Header Description")]
        PVHeaderDesc,
        HeaderOnly = 3,
    }
    /// <summary>
    /// PeriodType.Months is a member of this enum and has no link to the Months enum.
    /// </summary>
    public enum PeriodType
    {
        Days,
        Months
    }
    /// <summary>
    /// Same layout as MarkAsReceivedStrategy: LastSaving is 0 and the explicit 3 comes straight
    /// after.
    /// </summary>
    public enum PostDescToGLStrategy
    {
        [XafDisplayName("Follow Last Saving")]
        LastSaving,
        [XafDisplayName("Post Description to GL")]
        PostToGL,
        [XafDisplayName("Do Not Post Description to GL")]
        NoPostToGL,
        OverwriteAll = 3,
    }
    /// <summary>
    /// Same layout as PVDetailDescription, with Header at 3 and no caption attribute.
    /// </summary>
    public enum RVDetailDescription
    {
        [XafDisplayName("Deposit To, Header Description")]
        DepositToAndHeaderDesc,
        [XafDisplayName("Receive From")]
        ReceiveFrom,
        [XafDisplayName("Header Description")]
        RVHeaderDesc,
        Header = 3,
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
        /// <summary>
        /// None is 2 here but 3 in ReportingStandardsMY. Casting ReportingStandards.None to
        /// ReportingStandardsMY therefore gives UseMFRS, not None.
        /// </summary>
        None = 2,
    }
    public enum ReportingStandardsMY
    {
        [XafDisplayName("Use Standards")]
        UseStd,
        [XafDisplayName("Use Malaysian Private Entities Reporting Standards (MPERS)")]
        UseMPERS,
        [XafDisplayName("Use Malaysia Financial Reporting Standards (MFRS)")]
        UseMFRS,
        /// <summary>
        /// UseStd 0 and UseMPERS 1 line up with ReportingStandards, but UseMFRS takes the 2 that
        /// means None there.
        /// </summary>
        None = 3,
    }
    /// <summary>
    /// NONE is 0 and DP ends the implicit run at 16.
    /// </summary>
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
        /// <summary>
        /// APL is an alias with the same value as APLAC (2), so it adds no stored value. For 2,
        /// ToString is not guaranteed to return APLAC.
        /// </summary>
        APL = APLAC,
        /// <summary>
        /// 17 is skipped after DP at 16, so no member maps to a stored 17.
        /// </summary>
        ARAdvance = 18,
        ARAllowance = 19,
        Bank = 20,
        /// <summary>
        /// BankAccount at 21 is a separate value from BAC at 3, although both captions concern bank
        /// accounts.
        /// </summary>
        BankAccount = 21,
        CC_PF = 22,
        CL = 23,
        CNA = 24,
        Cheque = 25,
        CurrentYearEarning = 26,
        Expenditure = 27,
        Income = 28,
        NCL = 29,
        PROJECT = 30,
        Payment = 31,
        Profit = 32,
        RealisedGL = 33,
        Receipt = 34,
        RetainedEarning = 35,
        Stock = 36,
        TradeCreditor = 37,
        TradeDebtor = 38,
        TransactableParentAccount = 39,
    }
    public enum SRTaxClass
    {
        [XafDisplayName("N/A")]
        NonApplicable = 0,
        /// <summary>
        /// Kept at 7 to equal TaxClass.MarginScheme, the only non-zero member here.
        /// </summary>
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
        /// <summary>
        /// Monthly through Yearly count on from NA at 1, so 0 is the only unnamed value below 5.
        /// </summary>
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
        /// <summary>
        /// BalanceForward at 3 is the highest value, and OpenItem at 2 sits between it and Default.
        /// </summary>
        BalanceForward = 3,
    }
    /// <summary>
    /// StockIn is 0 and is the default.
    /// </summary>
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
        /// <summary>
        /// Stock is 0, so an unset line type reads as a stock item. D is 1 and T is 2.
        /// </summary>
        [Description("Stock Item")]
        Stock,
        [Description("Discount")]
        D,
        [Description("Subtotal")]
        T,
    }
    /// <summary>
    /// None is 0, so a line is not posted in or out until set.
    /// </summary>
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
        /// <summary>
        /// Kept at 1 to equal TaxClass.CapitalGoodsPurchase.
        /// </summary>
        [XafDisplayName("Capital Goods Acquired")]
        CapitalGoodsPurchase = 1,
    }

    /// <summary>
    /// None is 0 and counting is implicit from here. Each member takes its position in the list
    /// until the first explicit value.
    /// </summary>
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
        /// <summary>
        /// StockAccountLinks is implicitly 60, so Quotations at 61 leaves no free number ahead of
        /// it.
        /// </summary>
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
        /// <summary>
        /// StockTransferDetails ends this run at 101, which leaves 102 to 105 unused before Stocks.
        /// </summary>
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
        /// <summary>
        /// FinishedGoodsProduceDetails is implicitly 142, which leaves 143 to 146 unused before
        /// Maybank2eDataExport.
        /// </summary>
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
        /// <summary>
        /// From here every member has an explicit value, carrying on from StatementOfAccount at
        /// 150. These members can be reordered without changing their numbers.
        /// </summary>
        AccountTypeParent = 151,
        Assembly1 = 152,
        AutoRecurringJournal = 153,
        /// <summary>
        /// Bank and BankAccount at 154 and 155 are different values from BankReconciliation at 9
        /// and BankAccountSettings at 26.
        /// </summary>
        Bank = 154,
        BankAccount = 155,
        BankAccountSetting = 156,
        BankPaymentCM = 157,
        BankReceiptCM = 158,
        CashPaymentCM = 159,
        CashPurchaseCM = 160,
        CashPurchaseRefundCM = 161,
        CashReceiptCM = 162,
        CashSalesCM = 163,
        CashSalesRefundCM = 164,
        CreditCardPaymentCM = 165,
        CreditCardPaymentCM1 = 166,
        CreditorCreditNoteCM = 167,
        CreditorCreditNoteCM1 = 168,
        CreditorDebitNoteCM = 169,
        CreditorDebitNoteCM1 = 170,
        Currency = 171,
        CustomerCreditNote = 172,
        CustomerInvoice = 173,
        CustomerRefund = 174,
        DebtorCreditNoteCM = 175,
        DebtorCreditNoteCM1 = 176,
        DebtorDebitNoteCM = 177,
        DebtorDebitNoteCM1 = 178,
        DeliveryOrder = 179,
        Dismantle = 180,
        EquityProject = 181,
        ExpenseClaimSubLedger = 182,
        GLAccount = 183,
        GLBankAccount = 184,
        GLCurrency = 185,
        GeneralJournalCM = 186,
        InterTransfer = 187,
        Journal = 188,
        MemberType = 189,
        MeterBilling = 190,
        MeterReading = 191,
        MiscellaneousCM = 192,
        PaymentSubLedger = 193,
        PostDatedChequeJournal = 194,
        Production = 195,
        PurchaseDebitNoteCM = 196,
        PurchaseInvoiceCM = 197,
        PurchaseOrder = 198,
        PurchaseReceival = 199,
        PurchaseRequest = 200,
        PurchaseReturn = 201,
        ReceiptSubLedger = 202,
        Refund = 203,
        SalesCreditNoteCM = 204,
        SalesInvoiceCM = 205,
        SalesOrder = 206,
        SalesQuotation = 207,
        StockAdjustment = 208,
        StockIssue = 209,
        StockReceive = 210,
        StockTransferIn = 211,
        StockTransferOut = 212,
        SupplierDebitNote = 213,
        SupplierInvoice = 214,
        SupplierRefund = 215,
        TaxCode = 216,
        /// <summary>
        /// currency at 217 and Currency at 171 differ only in letter case and are separate values,
        /// so a case-insensitive name lookup cannot tell them apart.
        /// </summary>
        currency = 217,
        glspact = 218,
        tblGLAccountMaster = 219,
    }
    /// <summary>
    /// Each sub-enum (TXTaxClass, ISTaxClass, IMSTaxClass, SRTaxClass, IMTaxClass) uses the same
    /// numbers as the matching member here. Keep them equal so a value can be cast between them.
    /// ATS and ATMS use 4 and 5 here, but 5 and 4 in ISTaxClass.
    /// </summary>
    public enum TaxClass
    {
        /// <summary>
        /// Captions here use Description, as in StockItemType, not XafDisplayName. LocalSupply at 2
        /// and ExportSupply at 3 have no matching member in any sub-enum.
        /// </summary>
        [Description("N/A")]
        NonApplicable = 0,
        [Description("Capital Goods Acquired")]
        CapitalGoodsPurchase = 1,
        [Description("Local Supply")]
        LocalSupply = 2,
        [Description("Export Supply")]
        ExportSupply = 3,
        /// <summary>
        /// ATSSchemePurchase is 4 and ATMSSchemePurchase is 5. Casting 4 into ISTaxClass gives
        /// ATMSSchemePurchase.
        /// </summary>
        [Description("Approved Trader Scheme(ATS)")]
        ATSSchemePurchase = 4,
        [Description("Approved Toll Manufacturer Scheme(ATMS)")]
        ATMSSchemePurchase = 5,
        [Description("Payment of Imported Services")]
        ImportedServices = 6,
        [Description("Margin Scheme")]
        MarginScheme = 7,
        /// <summary>
        /// ImportedGoods at 8 is the highest tax class and matches IMTaxClass.ImportedGoods.
        /// </summary>
        [Description("Imported Goods Removed")]
        ImportedGoods = 8,
    }

}
