/*
 * Defines a persisted XAF/XPO record that sets how document codes are numbered for one kind of
 * transaction table. It holds a format string with date and running-number placeholders, a fill
 * character, a start number, a reset frequency and optional printed remarks. When CodeType changes
 * on a live object, OnChanged swaps in that type's default format and, for newly created records,
 * default remarks. It then rebuilds the non-persisted Sample by expanding the format through
 * TransactionCodeHelper with a random number and the current working date. Callers set
 * TransactionDate, and ProjectCode if needed, before IsMatch or GetExpression turn the format into
 * a regular expression. Deleting a record first deletes its TransactionCodeDetails rows.
 */
namespace PelriNo.BO.Maint
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using DevExpress.ExpressApp.DC;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using PelriNo.Common;
    using PelriNo.Helpers;
    using PelriNo.Sys;
    using PelriNo.Sys.Attributes;
    using PelriNo.Sys.Common;
    using PelriNo.Sys.Interfaces;
    using PelriNo.Sys.Security;
    using SYSAVEL.ERP.Sys.Plugin.Base;
    using Xpand.Persistent.Base.General;
    #endregion Using

    /// <summary>
    /// The appearance rule locks CodeType in views when its criterion "!IsNew" holds; that
    /// criterion names the private IsNew field, which only AfterConstruction assigns.
    /// </summary>
    [NavigationItem("Maintenance")]
    [DefaultPermissions("Read")]
    [XafDisplayName("Running Number")]
    [ImageName("RunningNumber")]
    [Appearance("TransactionCode_DisableCodeTypeField", Enabled = false, TargetItems = "CodeType", Criteria = "!IsNew")]
    public class TransactionCodes : XPBaseObject, INotifyMessage
    {
        #region Fields

        /// <summary>
        /// Stays false for records loaded from the database, because XPO calls AfterConstruction
        /// only for objects created in code. So the remark defaults applied in OnChanged reach only
        /// records created by this instance.
        /// </summary>
        private bool IsNew = false;
        /// <summary>
        /// Not persisted; IsMatch and GetExpression read it, so it must be set before they are
        /// called or they build the pattern from DateTime.MinValue.
        /// </summary>
        private DateTime _transactionDate;
        private string projectCode;
        private string locationCode;
        private string counterCode;
        private int fId;
        /// <summary>
        /// Journals as the initial type goes with the initial fFormat below, which is exactly what
        /// GetDefaultFormat returns for Journals.
        /// </summary>
        private TableType fCodeType = TableType.Journals;
        private string _ModuleType;
        private bool _UseProjectCode = false;
        private bool _UseCounterCode = false;
        private string fName;
        /// <summary>
        /// Placeholders follow the Notes help text: {yy} and {mm} are the two-digit year and month,
        /// {n3} a three-digit running number.
        /// </summary>
        private string fFormat = "JV{yy}{mm}/{n3}";
        /// <summary>
        /// Pads the running number up to the width given in {nX}; for example 7 under {n3} with "0"
        /// becomes 007.
        /// </summary>
        private string fSuffixFillChar = "0";
        private int fNextNumber = 0;
        private bool fIsDefault;
        private DateType fDateType;
        private ResetRunningNumber fResetMonthly;
        private string fSample;
        private string _SeriesFrom;
        private string _SeriesTo;
        private bool _DisplayRemarks1;
        private string _Remarks1;
        private bool _DisplayRemarks2;
        private string _Remarks2;
        #endregion Fields

        #region Constructors
        public TransactionCodes(Session session)
            : base(session)
        { }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs once for a newly created object, so defaults set here never overwrite values loaded
        /// from storage.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Goes through the property setter, so OnChanged sees this assignment like any user
            // edit.
            ResetMonthly = ResetRunningNumber.AlwaysNonResetable;
            // Must be computed before the remark defaults below and before any later CodeType
            // change, since both check IsNew.
            IsNew = Session.IsNewObject(this);
            if (IsNew)
            {
                // CodeType is still Journals here, so both remarks start as the generic "DOCUMENT"
                // texts; writing the fields directly raises no change notification.
                _Remarks1 = GetDefaultRemarks(CodeType, 1);
                _Remarks2 = GetDefaultRemarks(CodeType, 2);
            }
        }

        protected override void OnDeleting()
        {
            // Loads every detail row whose TransactionCode reference is this record; the empty
            // sort array means no ordering is applied.
            XPCollection<TransactionCodeDetails> transDetailsColection = new XPCollection<TransactionCodeDetails>(Session, new BinaryOperator("TransactionCode", this), new SortProperty[] { });
            // Child rows are deleted before base.OnDeleting so they go away in the same session as
            // their parent.
            Session.Delete(transDetailsColection);
            base.OnDeleting();
        }

        protected override void OnLoaded()
        {
            // Sample is not persisted, so it has to be rebuilt each time a record is loaded; a bad
            // stored Format throws "Invalid Format" here.
            GetSample();
            base.OnLoaded();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Skipping changes made during load or save keeps stored Format and Remarks from being
            // replaced by type defaults while XPO fills the fields.
            if (!IsLoading && !IsSaving)
            {
                if (propertyName == nameof(CodeType))
                {
                    // Writes the field directly, so no Format change event fires and any custom
                    // format is replaced each time CodeType changes. The Sample refresh below then
                    // uses the new format.
                    this.fFormat = GetDefaultFormat(CodeType);
                    if (IsNew)
                    {
                        _Remarks1 = GetDefaultRemarks(CodeType, 1);
                        _Remarks2 = GetDefaultRemarks(CodeType, 2);
                    }
                }

                // Changes to these five properties cannot alter the expanded sample, so Sample is
                // rebuilt only for the rest. Examples are Format, SuffixFillChar and CodeType.
                if (propertyName != nameof(DateType) &&
                propertyName != nameof(IsDefault) &&
                propertyName != nameof(Name) &&
                propertyName != nameof(NextNumber) &&
                propertyName != nameof(UseProjectCode))
                {
                    // Sample has a plain setter with no notification, so the event has to be
                    // raised by hand for the view to refresh.
                    GetSample();
                    RaisePropertyChangedEvent(nameof(Sample));
                }

                // Keeps the two flags as opposites. Turning UseProjectCode on sets UseCounterCode
                // false; that nested change sets UseProjectCode to !false = true, which is already
                // its value, so SetPropertyValue raises nothing more and the recursion ends.
                // Turning either flag off turns the other on.
                if ((propertyName == nameof(UseProjectCode) || propertyName == nameof(UseCounterCode)) && !oldValue.Equals(newValue))
                {
                    if (propertyName == nameof(UseProjectCode))
                        UseCounterCode = !UseProjectCode;
                    else
                        UseProjectCode = !UseCounterCode;
                }
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        #endregion Methods

        #region Properties
        [NonPersistent]
        [Browsable(false)]
        public DateTime TransactionDate
        {
            get { return _transactionDate; }
            set { _transactionDate = value; }
        }
        [NonPersistent()]
        [Browsable(false)]
        public string ProjectCode
        {
            get { return projectCode; }
            set
            {
                // Non-empty codes are stored upper-cased, so "kl01" becomes "KL01"; null and empty
                // are kept as given.
                if (!string.IsNullOrEmpty(value))
                    projectCode = value.ToUpper();
                else
                    projectCode = value;
            }
        }
        [NonPersistent()]
        [Browsable(false)]
        public string LocationCode
        {
            get { return locationCode; }
            set {
                // Same rule as ProjectCode: non-empty values are upper-cased, null and empty kept
                // as given.
                if (!string.IsNullOrEmpty(value))
                    locationCode = value.ToUpper();
                else
                    locationCode = value;
            }
        }
        [NonPersistent()]
        [Browsable(false)]
        public string CounterCode
        {
            get { return counterCode; }
            set
            {
                // Same rule as ProjectCode: non-empty values are upper-cased, null and empty kept
                // as given.
                if (!string.IsNullOrEmpty(value))
                    counterCode = value.ToUpper();
                else
                    counterCode = value;
            }
        }
        [NonPersistent]
        [Browsable(false)]
        public string DocumentCode { get; set; }
        [NonPersistent]
        [Browsable(false)]
        public string NextPossibleCode { get; set; }

        /// <summary>
        /// Checks a code against the format using the date held in TransactionDate.
        /// </summary>
        public bool IsMatch(string code)
        {
            return IsMatchDate(code, TransactionDate);
        }

        /// <summary>
        /// Returns true only if the code, after removing any project prefix, matches the pattern
        /// built from Format and dt, and the matched text is found at the start of the code.
        /// </summary>
        public bool IsMatchDate(string code, DateTime dt)
        {
            bool isMatch = false;
            bool isFirst = false;

            string processedCode = code;

            // Removes every "ProjectCode-" occurrence, ignoring case, so "KL-JV2401/005" with
            // ProjectCode "KL" is tested as "JV2401/005". ProjectCode is used as a regex pattern
            // as it stands.
            if (!string.IsNullOrEmpty(ProjectCode))
                processedCode = System.Text.RegularExpressions.Regex.Replace(processedCode, ProjectCode + "-", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // TransactionCodeHelper turns the placeholder format into a regular expression for
            // this date, so the date parts must line up with dt.
            string exp = TransactionCodeHelper.GetRegExpression(Format, dt);
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(processedCode, exp);
            isMatch = m.Success;
            if (m.Success)
            {
                // Uses ordinal comparison to test whether the first occurrence of the matched text
                // sits at position 0, which requires the code to begin with the format.
                isFirst = processedCode.IndexOf(m.Value, StringComparison.Ordinal) == 0;
            }
            return isMatch && isFirst;
        }

        /// <summary>
        /// Gives the same pattern IsMatchDate uses, built from TransactionDate, for callers that
        /// run their own matching.
        /// </summary>
        public string GetExpression()
        {
            string exp = TransactionCodeHelper.GetRegExpression(Format, TransactionDate);
            return exp;
        }

        /// <summary>
        /// Non-persisted text shown through a label editor in red bold; it is hidden from both list
        /// and detail layouts by default.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor= "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        /// <summary>
        /// Key(true) makes XPO generate the integer key, so callers do not assign Id themselves.
        /// </summary>
        [Browsable(false)]
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        /// <summary>
        /// Stored in column TableId. ImmediatePostData sends each change straight away, so
        /// OnChanged can swap the default format and refresh Sample while the user edits.
        /// </summary>
        [ImmediatePostData]
        [Persistent("TableId"), XafDisplayName("Table")]
        [VisibleInListView(false)]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        [DataSourceProperty("CodeTypeLookupSource")]
        public TableType CodeType
        {
            get { return fCodeType; }
            set { SetPropertyValue(nameof(CodeType), ref fCodeType, value); }
        }

        /// <summary>
        /// Builds the lookup of table types offered for CodeType from the enabled modules, in a
        /// fixed branch order. StockAssemblyOrder is always included, so the list is never empty.
        /// </summary>
        [Browsable(false)]
        public IList<TableType> CodeTypeLookupSource
        {
            get
            {
                // A new list is built on each read, so module settings are checked again every
                // time the lookup is shown.
                IList<TableType> iCollection = new List<TableType>();

                bool IsGeneralLedgerEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GeneralLedger);
                if (IsGeneralLedgerEnabled)
                {
                    var tableTypes = new[] { TableType.Journals, TableType.Payments, TableType.Receipts, TableType.TransactionCodesCheque };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                }

                // IsInvoicingEnable reads SalesInvoicing and isInvoicingEnable reads Invoicing;
                // the two names differ only by case and guard different branches below.
                bool isConsignmentStockEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.ConsignmentStock);
                bool isConsignmentSalesEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.ConsignmentSales);
                bool IsInvoicingEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.SalesInvoicing);
                bool isStockEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Stock);
                bool isPOSTableSetup = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.POSTableSetup);
                bool isInvoicingEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Invoicing);
                bool isPurchaseInvoicingEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.PurchaseInvoicing);
                bool isPropertyBillingEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.PropertyManagementBilling);
                bool isDepositEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Deposit);
                bool isPointEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue.PointManagement);
                bool isMaybank2eEnable = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Maybank2e);

                // With consignment stock on, the full sales and POS set is offered; PackingLists
                // also needs POSTableSetup, and property billing needs its own module.
                if (isConsignmentStockEnable)
                {
                    var tableTypes = new[] { TableType.Invoices, TableType.ARCN, TableType.ARDN, TableType.Quotations, TableType.SalesOrders, TableType.DeliveryOrders, TableType.CashSales, TableType.POSFullTaxInvoice, TableType.POS };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                    if(isPOSTableSetup)
                    {
                        iCollection.Add(TableType.PackingLists);
                    }
                    if (isPropertyBillingEnable)
                        iCollection.Add(TableType.PropertyManagementBilling);
                }

                // Without consignment stock, invoices and notes depend on SalesInvoicing and the
                // cash sale and POS types on ConsignmentSales. This branch and the one above
                // exclude each other, so no type is added twice.
                if (!isConsignmentStockEnable)
                {
                    var invoiceType = new[] { TableType.Invoices, TableType.ARCN, TableType.ARDN };
                    var cashSaleType = new[] { TableType.CashSales, TableType.POSFullTaxInvoice,TableType.POS };
                    if (IsInvoicingEnable)
                    {
                        foreach (var type in invoiceType)
                        {
                            iCollection.Add(type);
                        }
                        if(isPropertyBillingEnable)
                            iCollection.Add(TableType.PropertyManagementBilling);
                    }

                    if (isConsignmentSalesEnable)
                    {
                        foreach (var type in cashSaleType)
                        {
                            iCollection.Add(type);
                        }
                    }
                }

                // The purchase side offers the full purchase set; when only Invoicing is on, just
                // bills and the two note types are added, again without overlap.
                if (isPurchaseInvoicingEnable)
                {
                    var tableTypes = new[] { TableType.Bills, TableType.APCN, TableType.APDN, TableType.PurchaseRequisitions, TableType.PurchaseOrders, TableType.GoodsReceivedNotes, TableType.CashPurchases };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                }

                if (!isPurchaseInvoicingEnable && isInvoicingEnable)
                {
                    var tableTypes = new[] { TableType.Bills, TableType.APCN, TableType.APDN };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                }

                if (isStockEnable)
                {
                    var tableTypes = new[] { TableType.StockAdjustments, TableType.StockIns, TableType.StockOuts, TableType.StockOB, TableType.StockTransfers, TableType.StockAssembly, TableType.StockDisassembly, TableType.FinishedGoodsProduces, TableType.StockTake, TableType.StockTakeAdjustment };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                }

                if (isDepositEnable)
                {
                    var tableTypes = new[] { TableType.DebtorDeposits };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                }

                // Added with no module check.
                iCollection.Add(TableType.StockAssemblyOrder);

                if (isPointEnable)
                {
                    var tableTypes = new[] { TableType.PointAdjustment, TableType.PointRedemption };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                }

                if (isMaybank2eEnable)
                {
                    var tableTypes = new[] { TableType.Maybank2eDataExport };
                    foreach (var type in tableTypes)
                    {
                        iCollection.Add(type);
                    }
                }
                return iCollection;
            }
        }

        /// <summary>
        /// The getter always derives the group text from CodeType, so the value stored through the
        /// setter is not what reads return.
        /// </summary>
        [XafDisplayName("Type")]
        public string ModuleType
        {
            get
            {
                return GetModuleType(CodeType);
            }
            set
            {
                SetPropertyValue(nameof(ModuleType), ref _ModuleType, value);
            }
        }

        /// <summary>
        /// Groups table types under a module caption; any type not listed, for example
        /// DebtorDeposits, yields an empty string.
        /// </summary>
        private string GetModuleType(TableType codeType)
        {
            switch (codeType)
            {
                case TableType.Journals:
                case TableType.Payments:
                case TableType.Receipts:
                    return "General Ledger";
                case TableType.Invoices:
                case TableType.ARCN:
                case TableType.ARDN:
                case TableType.CashSales:
                case TableType.Quotations:
                case TableType.SalesOrders:
                case TableType.DeliveryOrders:
                case TableType.POSFullTaxInvoice:
                case TableType.POS:
                case TableType.PackingLists:
                case TableType.PropertyManagementBilling:
                    return "Sales";
                case TableType.APCN:
                case TableType.APDN:
                case TableType.Bills:
                case TableType.GoodsReceivedNotes:
                case TableType.PurchaseRequisitions:
                case TableType.PurchaseOrders:
                case TableType.CashPurchases:
                    return "Purchases";
                case TableType.StockAdjustments:
                case TableType.StockIns:
                case TableType.StockOuts:
                case TableType.StockOB:
                case TableType.StockTransfers:
                case TableType.StockAssembly:
                case TableType.StockDisassembly:
                case TableType.StockTake:
                case TableType.StockTakeAdjustment:
                case TableType.StockAssemblyOrder:
                case TableType.FinishedGoodsProduces:
                    return "Stocks";
                case TableType.TransactionCodesCheque:
                    return "Bank Account Setting";
                case TableType.PointAdjustment:
                case TableType.PointRedemption:
                    return "Point Management";
                case TableType.Maybank2eDataExport:
                case TableType.JomPayDataExport:
                    return "Maybank2e";
                case TableType.FinanceCharge:
                    return "Finance Charge";
            }
            return string.Empty;
        }

        /// <summary>
        /// POS and POSFullTaxInvoice codes live in the cash sales table, so both report CashSales;
        /// every other type reports its own enum name.
        /// </summary>
        public string GetTableName()
        {
            if (CodeType == TableType.POSFullTaxInvoice || CodeType == TableType.POS)
                return TableType.CashSales.ToString();
            else
                return CodeType.ToString();
        }

        /// <summary>
        /// The code column name for CodeType comes from AutoCodeGenerator.
        /// </summary>
        public string GetUniqueFieldName()
        {
            return AutoCodeGenerator.GetTableCodeField(CodeType);
        }

        /// <summary>
        /// ImmediatePostData lets OnChanged clear UseCounterCode as soon as this is ticked.
        /// </summary>
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [XafDisplayName("Different Project Different Running No.")]
        public bool UseProjectCode
        {
            get { return _UseProjectCode; }
            set { SetPropertyValue(nameof(UseProjectCode), ref _UseProjectCode, value); }
        }

        /// <summary>
        /// The Show rule applies when CodeType is not POS.
        /// </summary>
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [XafDisplayName("Different Counter Different Running No.")]
        [Appearance("ShowUseCounter", Visibility = ViewItemVisibility.Show, Criteria = "CodeType <> 'POS'")]
        public bool UseCounterCode
        {
            get { return _UseCounterCode; }
            set { SetPropertyValue(nameof(UseCounterCode), ref _UseCounterCode, value); }
        }

        /// <summary>
        /// Required, and a unique index means no two records can share a name.
        /// </summary>
        [RuleRequiredField()]
        [Size(50)]
        [Indexed(Unique = true, Name = "UQ__Transact__737584F6194BA7E5")]
        public string Name
        {
            get { return fName; }
            set { SetPropertyValue(nameof(Name), ref fName, value); }
        }

        /// <summary>
        /// Required and unique, so two records cannot use the same format text. ImmediatePostData
        /// makes each edit refresh Sample through OnChanged.
        /// </summary>
        [ImmediatePostData]
        [RuleRequiredField()]
        [Size(50)]
        [Indexed(Unique = true, Name = "UQ__Transact__FB054B2E22AA2996")]
        public string Format
        {
            get { return fFormat; }
            set { SetPropertyValue(nameof(Format), ref fFormat, value); }
        }

        /// <summary>
        /// Gives the format used when CodeType changes; a type not listed here returns an empty
        /// string, and GetSample then leaves Sample as it was.
        /// </summary>
        private string GetDefaultFormat(TableType codeType)
        {
            switch (codeType)
            {
                // Journals and foreign account adjustments share the journal prefix.
                case TableType.Journals:
                case TableType.ForeignAccAdjustment:
                    return "JV{yy}{mm}/{n3}";
                case TableType.Payments:
                    return "PV{yy}{mm}/{n3}";
                case TableType.Receipts:
                    return "OR{yy}{mm}/{n3}";
                case TableType.Invoices:
                    return "INV{yy}{mm}/{n3}";
                case TableType.ARCN:
                    return "CN{yy}{mm}/{n3}";
                case TableType.ARDN:
                    return "DN{yy}{mm}/{n3}";
                case TableType.PropertyManagementBilling:
                    return "PMS{yy}{mm}/{n3}";
                case TableType.Quotations:
                    return "QT{yy}{mm}/{n3}";
                case TableType.SalesOrders:
                    return "SO{yy}{mm}/{n3}";
                case TableType.DeliveryOrders:
                    return "DO{yy}{mm}/{n3}";
                case TableType.PackingLists:
                    return "PKL{yy}{mm}/{n3}";
                case TableType.CashSales:
                    return "CS{yy}{mm}/{n3}";
                case TableType.POSFullTaxInvoice:
                    return "CS{yy}{mm}/{n3}";
                case TableType.POS:
                    // POS codes carry the day as well ({dd}), unlike the month-based formats of
                    // the other types.
                    return "{yy}{mm}{dd}/{n3}";
                case TableType.Bills:
                    return "BIL{yy}{mm}/{n3}";
                case TableType.APCN:
                    return "CCN{yy}{mm}/{n3}";
                case TableType.APDN:
                    return "CDN{yy}{mm}/{n3}";
                case TableType.PurchaseRequisitions:
                    return "PR{yy}{mm}/{n3}";
                case TableType.PurchaseOrders:
                    return "PO{yy}{mm}/{n3}";
                case TableType.GoodsReceivedNotes:
                    return "GRN{yy}{mm}/{n3}";
                case TableType.CashPurchases:
                    return "CP{yy}{mm}/{n3}";
                case TableType.StockAdjustments:
                    return "SA{yy}{mm}/{n3}";
                case TableType.StockIns:
                    return "SIN{yy}{mm}/{n3}";
                case TableType.StockOuts:
                    return "SOUT{yy}{mm}/{n3}";
                case TableType.StockOB:
                    return "OR{yy}{mm}/{n3}";
                case TableType.StockTransfers:
                    return "STT{yy}{mm}/{n3}";
                case TableType.StockAssemblyOrder:
                    return "SAO{yy}{mm}/{n3}";
                case TableType.StockAssembly:
                    return "SAM{yy}{mm}/{n3}";
                case TableType.StockDisassembly:
                    return "DSAM{yy}{mm}/{n3}";
                case TableType.TransactionCodesCheque:
                    return "{yy}{mm}/{n3}";
                case TableType.StockTake:
                    return "ST{yy}{mm}/{n3}";
                case TableType.StockTakeAdjustment:
                    return "STA{yy}{mm}/{n3}";
                case TableType.DebtorDeposits:
                    return "DP{yy}{mm}/{n3}";
                case TableType.CreditorDeposits:
                    return "CDP{yy}{mm}/{n3}";
                case TableType.PointAdjustment:
                    return "PMA{yy}{mm}/{n3}";
                case TableType.PointRedemption:
                    return "PMR{yy}{mm}/{n3}";
                case TableType.FinishedGoodsProduces:
                    return "FGP{yy}{mm}/{n3}";
                case TableType.Maybank2eDataExport:
                    return "MBCB{yy}{mm}/{n3}";
                case TableType.JomPayDataExport:
                    return "JP{yy}{mm}/{n3}";
                case TableType.FinanceCharge:
                    // The only default with no date placeholder: "FC " followed by a four-digit
                    // running number, such as "FC 0042" for 42.
                    return "FC {n4}";
                case TableType.StatementOfAccount:
                    return "SOA{yy}{mm}/{n3}";
            }
            return string.Empty;
        }

        /// <summary>
        /// Size(1) limits the fill character to a single character.
        /// </summary>
        [Size(1)]
        [ImmediatePostData()]
        [XafDisplayName("Space Holder")]
        [VisibleInListView(false)]
        [ToolTip("Space Holder :- The character that will be used as a place holder.\n\nFor example:\nThe Next Running Number is 123, and the running number part is {n5}, which should hold at least 4 digits.\nIf you set 'Space Holder' to '0', the running number part will become 00123.")]
        public string SuffixFillChar
        {
            get { return fSuffixFillChar; }
            set { SetPropertyValue(nameof(SuffixFillChar), ref fSuffixFillChar, value); }
        }

        /// <summary>
        /// Kept between 0 and 999999999 by ValueRange; per its tooltip, 0 means numbering may skip
        /// gaps in the sequence.
        /// </summary>
        [ValueRange(0, 999999999)]
        [XafDisplayName("Start Sequence")]
        [ModelDefault("DisplayFormat", "F0")]
        [VisibleInListView(false)]
        [ToolTip("Generate a sequence number starting from the specified value. If this number is used, \nthe nearest available number will be taken.\nTo skip the sequence in between(sequence gap), set this value to 0.")]
        public int NextNumber
        {
            get { return fNextNumber; }
            set { SetPropertyValue(nameof(NextNumber), ref fNextNumber, value); }
        }

        /// <summary>
        /// The Show rule applies when CodeType is POS.
        /// </summary>
        [XafDisplayName("Default")]
        [ImmediatePostData()]
        [Appearance("HideIsDefault", Visibility = ViewItemVisibility.Show, Criteria = "CodeType = 'POS'")]
        public bool IsDefault
        {
            get { return fIsDefault; }
            set { SetPropertyValue(nameof(IsDefault), ref fIsDefault, value); }
        }

        /// <summary>
        /// Chooses which date feeds the code's date placeholders, as the tooltip explains; shown as
        /// radio buttons.
        /// </summary>
        [VisibleInListView(false)]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        [ToolTip("This option determines which date is going to be taken as part of the document code. \n1. Transaction Date - The document posting date.\n2. Current Working Date - Your current working date.\n3. System Date - Your operating system's date.")]
        public DateType DateType
        {
            get { return fDateType; }
            set { SetPropertyValue(nameof(DateType), ref fDateType, value); }
        }

        /// <summary>
        /// AfterConstruction sets new records to AlwaysNonResetable.
        /// </summary>
        [XafDisplayName("Frequency :")]
        [VisibleInListView(false)]
        public ResetRunningNumber ResetMonthly
        {
            get { return fResetMonthly; }
            set { SetPropertyValue(nameof(ResetMonthly), ref fResetMonthly, value); }
        }

        /// <summary>
        /// Computed by GetSample and never saved; read-only in the UI through ModelDefault.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        public string Sample
        {
            get { return fSample; }
            set { fSample = value; }
        }

        /// <summary>
        /// Fixed help text, built on each read, that documents the placeholder syntax, fill
        /// character and date type.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        public string Notes
        {
            get
            {
                string strGuides = "Format :- '{}' is a Char to use as start and end Replaceable Variable. Which means it should start with '{' and end with '}'." + "\r\n\r\n"
                                         + "Variable (Date)" + "\r\n"
                                         + "------------------" + "\r\n"
                                         + "{d} = Day (1, 2, 3, ... 31)" + "\r\n"
                                         + "{dd} = Day (01, 02, 03, ... 31)" + "\r\n"
                                         + "{m} = Month (1, 2, 3... 12)" + "\r\n"
                                         + "{mm} = Month (01, 02, 03, ... 12)" + "\r\n"
                                         + "{yy} = Year (99, 00, 01, ... 98)" + "\r\n"
                                         + "{yyyy} = Year (1999, 2000, 2001, ... 2098)" + "\r\n"
                                         + "\r\n"
                                         + "Variable (Running Number)" + "\r\n"
                                         + "--------------------------------" + "\r\n"
                                         + "{nb} = Next Number" + "\r\n"
                                         + "'b' is a number that fixed the length of the running number, this variable must begin with 'n'." + "\r\n"
                                         + "\r\n"
                                         + "eg:" + "\r\n"
                                         + "{n3} = 001, 002 ... 999" + "\r\n"
                                         + "{n4} = 0001, 0002 ... 9999" + "\r\n"
                                         + "{n5} = 00001, 00002 ... 99999" + "\r\n"
                                         + "\r\n"
                                         + "Space Holder :- The character that will be used as a place holder.\r\n\r\n" + "For example:" + "\r\n"
                                         + "The Next Running Number is 123, and the running number part is {n5}, which should hold at least 4 digits." + "\r\n"
                                         + "If you set 'Space Holder' to '0', the running number part will become 00123.\r\n\r\n"
                                         + "Date Type :- This option determines which date is going to be taken as part of the document code." + "\r\n\r\n"
                                         + "1. Transaction Date - The document posting date." + "\r\n"
                                         + "2. Current Working Date - Your current working date." + "\r\n"
                                         + "3. System Date - Your operating system's date." + "\r\n\r\n\r\n";
                return strGuides;
            }
        }

        /// <summary>
        /// Expands the current Format into an example code and stores it in Sample. Any exception
        /// inside, including a null Format, is turned into a UserFriendlyException.
        /// </summary>
        private void GetSample()
        {
            try
            {
                string strFormat = Format.Trim();
                // A blank or whitespace-only format leaves Sample unchanged instead of producing
                // an empty example.
                if (string.IsNullOrEmpty(strFormat))
                    return;
                // Without an account date no sample is produced, because the working date comes
                // from it.
                if (GlobalData.AccountDate != null)
                {
                    DateTime dtToday = GlobalData.AccountDate.CurrentWorkingDate;
                    // Random.Next excludes its upper bound, so the sample number is 1 to 98. With
                    // "INV{yy}{mm}/{n3}" and 7 it reads INV, the year and month, a slash and 007.
                    int iTest = new Random().Next(1, 99);
                    // Empty project and counter codes are passed, so the sample never shows those
                    // prefixes.
                    Sample = TransactionCodeHelper.GetTransactionCode(strFormat, iTest, SuffixFillChar, dtToday, "", "");
                }
            }
            catch
            {
                // The original exception is dropped; the user sees only "Invalid Format".
                throw new UserFriendlyException("Invalid Format");
            }
        }

        /// <summary>
        /// Gives default printed remarks. Remark 1 names receipts or invoices when CodeType is one
        /// of those and "document" otherwise; remark 2 is the same for all types; any other number
        /// returns an empty string.
        /// </summary>
        private string GetDefaultRemarks(TableType codeType, int remarksNo)
        {
            if (remarksNo == 1)
            {
                if(codeType == TableType.Receipts)
                    return "THIS RECEIPT SHALL BE VALID FOR FIVE (5) YEARS FROM THE DATE OF ACKNOWLEDGEMENT RECEIPT.";
                else if (codeType == TableType.Invoices)
                    return "THIS INVOICE SHALL BE VALID FOR FIVE (5) YEARS FROM THE DATE OF ACKNOWLEDGEMENT RECEIPT.";
                else
                    return "THIS DOCUMENT SHALL BE VALID FOR FIVE (5) YEARS FROM THE DATE OF ACKNOWLEDGEMENT RECEIPT.";
            }
            else if (remarksNo == 2) {
                return "THIS DOCUMENT IS NOT VALID FOR CLAIM OF INPUT TAX.";
            }
            else
                return string.Empty;
        }

        //from here Philippine legal format code requirements.
        [VisibleInListView(false)]
        [Country("PH")]
        [Size(20)]
        [XafDisplayName("From")]
        public string SeriesFrom
        {
            // SeriesFrom and SeriesTo are free text of up to 20 characters, tagged Country("PH")
            // like the remark fields below.
            get { return _SeriesFrom; }
            set { SetPropertyValue(nameof(SeriesFrom), ref _SeriesFrom, value); }
        }

        [VisibleInListView(false)]
        [Country("PH")]
        [Size(20)]
        [XafDisplayName("To")]
        public string SeriesTo
        {
            get { return _SeriesTo; }
            set { SetPropertyValue(nameof(SeriesTo), ref _SeriesTo, value); }
        }

        /// <summary>
        /// Each display flag disables the other's checkbox when it is ticked, so the UI lets only
        /// one remark be turned on at a time.
        /// </summary>
        [VisibleInListView(false)]
        [XafDisplayName("Display Remarks 1")]
        [Country("PH")]
        [Appearance("EnableRemark1Button", Enabled = false, Criteria = "DisplayRemarks2 = true")]
        [ImmediatePostData]
        public bool DisplayRemarks1
        {
            get { return _DisplayRemarks1; }
            set { SetPropertyValue(nameof(DisplayRemarks1), ref _DisplayRemarks1, value); }
        }

        /// <summary>
        /// Editable only while DisplayRemarks1 is ticked; it starts from GetDefaultRemarks for new
        /// records.
        /// </summary>
        [VisibleInListView(false)]
        [Country("PH")]
        [Appearance("EnableRemark1", Enabled = false, Criteria = "DisplayRemarks1 = false")]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        [ImmediatePostData]
        public string Remarks1
        {
            get { return _Remarks1; }
            set { SetPropertyValue(nameof(Remarks1), ref _Remarks1, value); }
        }

        /// <summary>
        /// Disabled while DisplayRemarks1 is ticked, mirroring the rule on DisplayRemarks1.
        /// </summary>
        [VisibleInListView(false)]
        [XafDisplayName("Display Remarks 2")]
        [Country("PH")]
        [Appearance("EnableRemark2Button", Enabled = false, Criteria = "DisplayRemarks1 = true")]
        [ImmediatePostData]
        public bool DisplayRemarks2
        {
            get { return _DisplayRemarks2; }
            set { SetPropertyValue(nameof(DisplayRemarks2), ref _DisplayRemarks2, value); }
        }
        /// <summary>
        /// Editable only while DisplayRemarks2 is ticked; new records start with the fixed second
        /// default remark.
        /// </summary>
        [VisibleInListView(false)]
        [Country("PH")]
        [Appearance("EnableRemark2", Enabled = false, Criteria = "DisplayRemarks2 = false")]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        [ImmediatePostData]
        public string Remarks2
        {
            get { return _Remarks2; }
            set { SetPropertyValue(nameof(Remarks2), ref _Remarks2, value); }
        }
        #endregion Properties
    }
}
