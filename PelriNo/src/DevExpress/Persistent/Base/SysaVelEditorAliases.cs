/*
 * Central list of string constants that name custom property-editor aliases. They sit in the
 * DevExpress.Persistent.Base namespace, so code that already imports it sees them without another
 * using. Because they are const, each value is copied into every referencing assembly at compile
 * time, and changing a string means rebuilding those assemblies. The string value, not the
 * constant's name, is what has to match the alias an editor is known by.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base.General;

namespace DevExpress.Persistent.Base
{
    public static class SysaVelEditorAliases
    {
        /// <summary>
        /// The value carries a SysaVel prefix that the constant's name lacks. Code must use the
        /// constant rather than retype its name.
        /// </summary>
        public const string LabelPropertyEditor = "SysaVelLabelPropertyEditor";
        public const string FriendlyKeyEditWithSearch = "FriendlyKeyEditWithSearch";
        public const string SysaVelPredefinedValuesPropertyEditor = "SysaVelPredefinedValuesPropertyEditor";
        public const string SysaVelPayAllEditor = "SysaVelPayAllEditor";
        public const string SysaVelGetLatestExchangeRateEditor = "SysaVelGetLatestExchangeRateEditor";
        
        /// <summary>
        /// Account, lookup, date, matrix and auto-code aliases. Each value equals its constant's
        /// name, so renaming the constant alone does not change the alias.
        /// </summary>
        public const string GLAccountCodePropertyEditor = "GLAccountCodePropertyEditor";
        public const string SysaVelAccountCodePropertyEditor = "SysaVelAccountCodePropertyEditor";
        public const string SysaVelLookUpPropertyEditor = "SysaVelLookUpPropertyEditor";
        public const string SysaVelDatePropertyEditor = "SysaVelDatePropertyEditor";
        public const string CreditLimitMatrixPropertyEditor = "CreditLimitMatrixPropertyEditor";
        public const string LandingCostMatrixPropertyEditor = "LandingCostMatrixPropertyEditor";
        public const string BillingControlMatrixPropertyEditor = "BillingControlMatrixPropertyEditor";
        public const string SysaVelAutoCodeEditor = "SysaVelAutoCodeEditor";

        public const string RichTextPopupPropertyEditor = "RichTextPopopPropertyEditor";
        /// <summary>
        /// Two rich-text aliases for HTML and content display. Each is a distinct string, so each
        /// refers to a different editor.
        /// </summary>
        public const string RichTextHtmlPropertyEditor = "RichTextHtmlPropertyEditor";
        public const string RichTextContentPropertyEditor = "RichTextContentPropertyEditor";

        public const string SysaVelMarginSchemeEditorEditor = "SysaVelMarginSchemeEditorEditor";

        public const string QnEPRApproverRejectReasonEditor = "QnEPRApproverRejectReasonEditor";

        /// <summary>
        /// Aliases for memo, percentage and hyperlink fields. The three HyperLink variants are
        /// three distinct strings.
        /// </summary>
        public const string MemoPropertyEditor = "MemoPropertyEditor";
        public const string PercentagePropertyEditor = "PercentagePropertyEditor";
        public const string HyperLinkPropertyEditor = "HyperLinkPropertyEditor";
        public const string HyperLinkUrlPropertyEditor = "HyperLinkUrlPropertyEditor";
        public const string HyperLinkStringPropertyEditor = "HyperLinkStringPropertyEditor";

        /// <summary>
        /// Radio-style choosers: a yes/no editor and a radio group for enum values.
        /// </summary>
        public const string SysaVelRadioButtonYesNoPropertyEditor = "SysaVelRadioButtonYesNoPropertyEditor";
        public const string EnumRadioGroupPropertyEditor = "EnumRadioGroupPropertyEditor";

        /// <summary>
        /// Browser, quantity, transfer-info and price aliases. Values are used exactly as written,
        /// including the upper-case SYSAVEL prefix on the two browser aliases.
        /// </summary>
        public const string SYSAVELFolderBrowserPropertyEditor = "SYSAVELFolderBrowserPropertyEditor";
        public const string SYSAVELFileBrowserPropertyEditor = "SYSAVELFileBrowserPropertyEditor";
        public const string QtyPropertyEditor = "QtyPropertyEditor";
        public const string TransferFromInfoPropertyEditor = "TransferFromInfoPropertyEditor";
        public const string TransferToInfoPropertyEditor = "TransferToInfoPropertyEditor";
        public const string PricePropertyEditor = "PricePropertyEditor";

        public const string TaxReturnLinkPropertyEditor = "TaxReturnLinkPropertyEditor";

        /// <summary>
        /// Two serial-number aliases that differ in prefix casing and the DetailView part, making
        /// them separate strings.
        /// </summary>
        public const string SysaVelSerialNumberEditor = "SysaVelSerialNumberEditor";
        public const string SYSAVELDetailViewSerialNumberEditor = "SYSAVELDetailViewSerialNumberEditor";

        /// <summary>
        /// Aliases for bank charges, payment and receipt info, and document dates.
        /// </summary>
        public const string BankChargesPropertyEditor = "BankChargesPropertyEditor";
        public const string PaymentReceiptInfoPropertyEditor = "PaymentReceiptInfoPropertyEditor";
        public const string DocDatePropertyEditor = "DocDatePropertyEditor";

        /// <summary>
        /// Multi-value selectors: a filter-info collection, a checked list box, and two enum
        /// editors, one a checked combo and one a lookup.
        /// </summary>
        public const string FieldFilterInfoCollectionPropertyEditor = "FieldFilterInfoCollectionPropertyEditor";
        public const string CheckedListBoxPropertyEditor = "CheckedListBoxPropertyEditor";
        public const string EnumCheckedComboBoxPropertyEditor = "EnumCheckedComboBoxPropertyEditor";
        public const string EnumLookupEditPropertyEditor = "EnumLookupEditPropertyEditor";

        public const string GSTRegNoLookupPropertyEditor = "GSTRegNoLookupPropertyEditor";
        public const string SysaVelRichTextPropertyEditor = "SysaVelRichTextPropertyEditor";

        /// <summary>
        /// Four PayFor aliases, one each for account, project, WTax and WVat.
        /// </summary>
        public const string PayForAccountPropertyEditor = "PayForAccountPropertyEditor";
        public const string PayForProjectPropertyEditor = "PayForProjectPropertyEditor";
        public const string PayForWTaxPropertyEditor = "PayForWTaxPropertyEditor";
        public const string PayForWVatPropertyEditor = "PayForWVatPropertyEditor";

        /// <summary>
        /// License, reference-number and journal currency-rate aliases. Like most here, each value
        /// repeats its constant's name.
        /// </summary>
        public const string LicenseInfoPropertyEditor = "LicenseInfoPropertyEditor";
        public const string SalesCNReferenceNoPropertyEditor = "SalesCNReferenceNoPropertyEditor";
        public const string StockTakeAdjustmentReferenceNoPropertyEditor = "StockTakeAdjustmentReferenceNoPropertyEditor";
        public const string JournalCurrencyRateOptionRadioGroupPropertyEditor = "JournalCurrencyRateOptionRadioGroupPropertyEditor";
        
        public const string EmailSettingPropertyEditor = "EmailSettingPropertyEditor";
        public const string StockBatchNumberPropertyEditor = "StockBatchNumberPropertyEditor";

        /// <summary>
        /// Dashboard and monthly stock-value aliases.
        /// </summary>
        public const string DashboardShowAllPropertyEditor = "DashboardShowAllPropertyEditor";
        public const string MonthlyStockValuePropertyEditor = "MonthlyStockValuePropertyEditor";

        /// <summary>
        /// Packing aliases come in pairs for sales, purchase and stock, one for packing and one for
        /// packing quantity, six in all.
        /// </summary>
        public const string PackingSalesPropertyEditor = "PackingSalesPropertyEditor";
        public const string PackingQtySalesPropertyEditor = "PackingQtySalesPropertyEditor";

        public const string PackingPurchasePropertyEditor = "PackingPurchasePropertyEditor";
        public const string PackingQtyPurchasePropertyEditor = "PackingQtyPurchasePropertyEditor";
        public const string PackingStockPropertyEditor = "PackingStockPropertyEditor";
        public const string PackingQtyStockPropertyEditor = "PackingQtyStockPropertyEditor";
        /// <summary>
        /// Weight and volume aliases, with each constant's name spelled the same as its value.
        /// </summary>
        public const string WeightPropertyEditor = "WeightPropertyEditor";
        public const string VolumnPropertyEditor = "VolumnPropertyEditor";

        public const string BankAccountInfoPropertyEditor = "BankAccountInfoPropertyEditor";

        /// <summary>
        /// Supplier-option and agent-commission-rate aliases.
        /// </summary>
        public const string SupplierOptionPropertyEditor = "SupplierOptionPropertyEditor";
        public const string AgentCommissionRatePropertyEditor = "AgentCommissionRatePropertyEditor";
    }
}
