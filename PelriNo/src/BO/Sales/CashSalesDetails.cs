/*
 * Represents one persisted line of a cash sale. It supplies the line's GL account, batch-number
 * requirement, link to an earlier sales document, serial numbers, withholding VAT values and
 * loyalty points. OnChanged reacts to edits of UOM, Qty, Stock, GLAccount and the transfer link to
 * keep dependent values in step, and OnSaving fills a missing GL account before the base save
 * runs. Many members are explicit interface implementations that forward to the line's own fields
 * or to the parent CashSales. Shared pricing, stock, project, cost-centre, location and batch code
 * can therefore work on this line without knowing its type. Non-persistent boolean properties feed
 * validation rules that block or warn on save.
 */
using System;
using System.Linq;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using SYSAVEL.ERP.Sys.Plugin.Base;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.Common;
using BS.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.ValidationRules;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.AR;
using PelriNo.BO.Others;
using PelriNo.BO.WTax;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Helpers;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Calculators;
using PelriNo.Attributes;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Sales
{
    /// <summary>
    /// Several appearance rules gray out and lock line fields: Stock and DebtorItem once the line
    /// has a transfer link, Project, StockLocation or CostCentre when the parent supplies one, and
    /// tax codes when the parent is a non-tax invoice. The move up/down actions are hidden unless
    /// the parent allows POS editing.
    /// </summary>
    [ProcessCurrentObject(true)]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("Disable_Stock_Transferred", Enabled = false, FontColor = "Gray", TargetItems = "Stock, DebtorItem", Criteria = "Not IsNull(TransferLink)")]
    [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)", TargetItems = "Project")]
    [Appearance("UseMasterLocation", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterLocation)", TargetItems = "StockLocation")]
    [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)", TargetItems = "CostCentre")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "CashSales.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [RuleStockHsnRequired(StockHsnTargetModule.SalesModule)]
    [Appearance("CashSalesDetails.NotAllowMovePosition", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, TargetItems = "Position_MoveUp;Position_MoveDown", Criteria = "CashSales.POSAllowEditInCashSales <> True", Context = "Any")]
    public class CashSalesDetails : AccountSalesDetailBaseObject, ITaxableAccountDetailItem, IVatATCAccountDetailItem, PelriNo.Interfaces.IInventoryTransferTo, PelriNo.Sys.Interfaces.IPosition, IAccountDetailItem, IStockSalesItem, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockOut, INumbering, ISupportZoomIn, IDetailLocation, IBatchNoOut, IBatchNo, INegativeBatchNoItem, IStockSalesMinPriceControlItem, ICashSalesGLPostingDetailDescription, IGLPostingDetailDescription, ISupportScaleBarcode, ISupportGroupFooter, IWVat
    {
        public CashSalesDetails(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // Only one branch runs for each changed property, and base.OnChanged is called last.
        // Assignments made inside a branch (GLAccount, ATCCode, RefTransferFrom) re-enter this
        // method under their own property name, so one Stock edit can cascade into GLAccount and
        // then ATCCode.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(UOM) || propertyName == nameof(Qty))
            {
                if (_TransferLink != null)
                {
                    // Keeps the link's base-unit quantity equal to Qty converted by the UOM rate.
                    // For example, Qty 3 in a UOM with Rate 12 gives 36; a missing UOM gives 0.
                    _TransferLink.TransferredBaseUnit = UOM == null ? 0 : UOM.Rate * Qty;
                }
            }
            else if (propertyName == nameof(Stock))
            {
                // The debtor's posting-group account wins, but only when the stock also has an
                // account preset. Otherwise the preset's own cash sales account is used, or the
                // account is cleared. Setting GLAccount here triggers the GLAccount branch below,
                // which copies its ATC code.
                if (this.CashSales?.Debtor?.PostingAccountGroup != null && this.Stock?.StockAccountPreset != null)
                    this.GLAccount = this.CashSales.Debtor.PostingAccountGroup.CashSalesAccount;
                else if (this.Stock?.StockAccountPreset != null)
                    this.GLAccount = this.Stock.StockAccountPreset.CashSalesAccount;
                else
                    this.GLAccount = null;

                #region Batch No
                // Batch-required is worked out whenever a stock is chosen, whether the line is
                // entered by hand or by the transfer helper. When Stock is cleared,
                // IsBatchNoRequired keeps its previous value.
                if (this.Stock != null)
                {
                    // Stocks without batch numbers never need one, whatever the setting says.
                    if (this.Stock.UseBatchNo)
                    {
                        // Both the batch-number module and the setting record with Id 1 must allow
                        // it; a missing setting record counts as not required.
                        var isBatchNoModuleOk = SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue2.BatchNo, ModuleType.Version1);
                        var setting = this.Session.FindObject<BatchNumberSetting>(new BinaryOperator("Id", 1));

                        if (isBatchNoModuleOk)
                            IsBatchNoRequired = setting?.IsBatchNoRequired ?? false;
                        else
                            IsBatchNoRequired = false;
                    }
                    else
                        IsBatchNoRequired = false;
                }
                #endregion
            }
            else if (propertyName == nameof(this.GLAccount))
            {
                // Clearing the GL account also clears ATCCode, and choosing a new account replaces
                // any hand-picked ATC code.
                this.ATCCode = this.GLAccount?.ATCCode;
            }
            else if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink))
            {
                // RefTransferFrom is always recomputed from the link, so a value written directly
                // to it is replaced by the link's FromDocCode, or by null without a link. The
                // nested assignment re-enters OnChanged but yields the same value.
                if (_TransferLink != null)
                    RefTransferFrom = _TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Runs before the base save, so a line that still has no GL account picks one up by the
        // same debtor/preset rules used in OnChanged.
        protected override void OnSaving()
        {
            EnsurePostingAccount();
            base.OnSaving();
        }

        // Unlike the Stock branch of OnChanged, this only fills an empty account; it never clears
        // or overwrites one, so a hand-picked account survives saving. Being internal, it can also
        // be called from elsewhere in the assembly.
        internal void EnsurePostingAccount()
        {
            if (this.GLAccount == null)
            {
                if (this.CashSales?.Debtor?.PostingAccountGroup != null && this.Stock?.StockAccountPreset != null)
                    this.GLAccount = this.CashSales.Debtor.PostingAccountGroup.CashSalesAccount;
                else if (this.Stock?.StockAccountPreset != null)
                    this.GLAccount = this.Stock.StockAccountPreset.CashSalesAccount;
            }
        }

        #region FormItemProperties
        CashSales fCashSales;
        // This is the many side of the association with CashSales, stored in column CashSalesId.
        // It is required, and many members below dereference it without a null check.
        [Association("CashSalesDetailsReferencesCashSales"), Persistent("CashSalesId")]
        [RuleRequiredField]
        public CashSales CashSales
        {
            get { return fCashSales; }
            set
            {
                SetPropertyValue(nameof(CashSales), ref fCashSales, value);
            }
        }

        [VisibleInListView(false)]
        [NonPersistent]
        public decimal LUnitPrice
        {
            get
            {
                // Converts the unit price into local currency. For example, UnitPrice 10 at
                // CurrencyRate 4.2 gives 42. Reading this without a parent throws.
                return CashSales.CurrencyRate * UnitPrice;
            }
        }

        protected override bool IsDeferredVATTransaction()
        {
            // Deferred VAT is decided by the parent document, not by each line.
            return CashSales.IsDeferredVAT;
        }

        IDocBase IAccountDetailItem.Doc
        {
            get { return CashSales; }
        }

        // Aggregated means the link object belongs to this line and is deleted with it.
        // NonCloneable leaves it out when the line is copied, so a copy does not carry the
        // transfer.
        [Aggregated, VisibleInListView(false), NonCloneable, ExpandObjectMembers(ExpandObjectMembers.Never)]
        public SalesTransferLink TransferLink
        {
            get { return _TransferLink; }
            set
            {
                SetPropertyValue(nameof(TransferLink), ref _TransferLink, value);
            }
        }

        SalesTransferLink _TransferLink;

		// This is a hidden, read-only copy of the link's FromDocCode, maintained by OnChanged. It
		// is persisted (up to 30 characters) so the source code is kept on the row itself.
		[VisibleInListView(false), VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), Size(30), NonCloneable]
		[Persistent("RefTransferFrom")]
		public string RefTransferFrom
		{
			get { return _RefTransferFrom; }
			set { SetPropertyValue(nameof(RefTransferFrom), ref _RefTransferFrom, value); }
		}
		string _RefTransferFrom;

        PelriNo.Interfaces.IInventoryTransferLink PelriNo.Interfaces.IInventoryTransferTo.TransferLink
        {
            get { return TransferLink; }
            // A link of any type other than SalesTransferLink becomes null and so removes the
            // transfer.
            set { TransferLink = value as SalesTransferLink; }
        }

        // Lets base-class logic reach the parent; the setter turns anything that is not a
        // CashSales into null.
        protected override IMasterObject MasterObject
        {
            get { return CashSales; }
            set { CashSales = value as CashSales; }
        }

        protected override StockPostingType PostingType
        {
            // Cash sales lines always post as stock out.
            get { return StockPostingType.StockOut; }
        }

        // The rule applies only to a stock line with a non-zero net amount and no GL account. The
        // getter passes for subtotal items or when the stock's preset has a cash sales account. A
        // line whose account would come from the debtor's posting group still needs the preset,
        // because that branch requires it too.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetCriteria = "Not IsNull(Stock) And NetAmount != 0 And IsNull(GLAccount)", CustomMessageTemplate = "Stock preset account is not defined.")]
        public bool IsCashSalesAccountValid
        {
            get
            {
                if (this.Stock is SubtotalItems)
                    return true;

                if ((this.Stock?.StockAccountPreset?.CashSalesAccount) != null)
                    return true;
                return false;
            }
        }

        // With InvertResult, the rule fails when the getter returns true. The check applies only
        // to Malaysian GST setups, from the GST effective date on, and only when the setting is
        // PromptAsError. A delivery order that is already tax declared always passes.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetCriteria = "Not IsNull(TransferLink) And Not IsNull(TransferLink.DeliveryOrderDetail) And Not IsNull(CashSales)",
                                                InvertResult = true,
                                                CustomMessageTemplate = "Delivery order must be transferred to within 21 days.",
                                                ResultType = ValidationResultType.Error)]
        public bool IsDOExceed21DaysAsError
        {
            get
            {
                // Either GST module flag enables the check, but only when the country code is MY;
                // elsewhere the getter returns false and the rule passes.
                if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.MalaysiaGST, ModuleType.Version1) || SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.MalaysiaGST, ModuleType.Version1)) && GlobalData.CountryCode == "MY")
                {
                    // True here would fail the inverted rule, but the rule's TargetCriteria
                    // already requires these objects, so the rule is not evaluated in this case.
                    if (this.CashSales == null || TransferLink == null || TransferLink.DeliveryOrderDetail == null)
                        return true;

                    if (TransferLink.DeliveryOrderDetail.DeliveryOrder.IsTaxDeclared)
                        return false;

                    var gstSetting = GSTSetting.GetInstance(Session);
                    if (gstSetting != null && gstSetting.EffectiveDate > DateTime.MinValue && this.CashSales.CashSalesDate >= gstSetting.EffectiveDate)
                    {
                        if (gstSetting.DO21DaysRuleControl == DO21DaysRule.PromptAsError)
                        {
                            // Uses whole days of the date difference. A delivery on the 1st with a
                            // cash sale on the 23rd gives 22 days and fails; a sale on the 22nd
                            // gives 21 days and passes.
                            var days = (this.CashSales.CashSalesDate - TransferLink.DeliveryOrderDetail.DeliveryOrder.DeliveryOrderDate).Days;
                            return days > 21;
                        }
                        else
                            return false;
                    }
                }
                return false;
            }
        }

        // This is the same check reported as a warning, active only when the setting is
        // PromptAsWarning. Since DO21DaysRuleControl holds one value, at most one of the two rules
        // can report for a line.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetCriteria = "Not IsNull(TransferLink) And Not IsNull(TransferLink.DeliveryOrderDetail) And Not IsNull(CashSales)",
                                                InvertResult = true,
                                                CustomMessageTemplate = "Delivery order must be transferred to within 21 days.",
                                                ResultType = ValidationResultType.Warning)]
        public bool IsDOExceed21DaysAsWarning
        {
            get
            {
                if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.MalaysiaGST, ModuleType.Version1) || SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.MalaysiaGST, ModuleType.Version1)) && GlobalData.CountryCode == "MY")
                {
                    if (this.CashSales == null || TransferLink == null || TransferLink.DeliveryOrderDetail == null)
                        return true;

                    if (TransferLink.DeliveryOrderDetail.DeliveryOrder.IsTaxDeclared)
                        return false;

                    var gstSetting = GSTSetting.GetInstance(Session);
                    if (gstSetting != null && gstSetting.EffectiveDate > DateTime.MinValue && this.CashSales.CashSalesDate >= gstSetting.EffectiveDate)
                    {
                        if (gstSetting.DO21DaysRuleControl == DO21DaysRule.PromptAsWarning)
                        {
                            var days = (this.CashSales.CashSalesDate - TransferLink.DeliveryOrderDetail.DeliveryOrder.DeliveryOrderDate).Days;
                            return days > 21;
                        }
                        else
                            return false;
                    }
                }
                return false;
            }
        }

        #region DisallowSaveCancelledTransferredFrom
        // This rule is checked in the Save context only. Only new lines are examined, so an
        // already saved line can be saved again after its source is cancelled. Sources are checked
        // in order (delivery order, sales order, quotation), and the first cancelled one stops the
        // rest.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.", ResultType = ValidationResultType.Error)]
        public bool DisallowSaveCancelledTransferredFrom
        {
            get
            {
                var isOk = true;

                if (this.Session.IsNewObject(this))
                {
                    if (TransferLink?.DeliveryOrderDetail?.DeliveryOrder != null)
                    {
                        // Reads IsCancelled through a query by Id. If no row matches,
                        // FirstOrDefault yields false and that source counts as not cancelled.
                        isOk = !(from o in new XPQuery<DeliveryOrders>(Session) where o.Id == TransferLink.DeliveryOrderDetail.DeliveryOrder.Id select o.IsCancelled).FirstOrDefault();
                    }

                    if (isOk && TransferLink?.SalesOrderDetail?.SalesOrder != null)
                    {
                        isOk = !(from o in new XPQuery<SalesOrders>(Session) where o.Id == TransferLink.SalesOrderDetail.SalesOrder.Id select o.IsCancelled).FirstOrDefault();
                    }

                    if (isOk && TransferLink?.QuotationDetail?.Quotation != null)
                    {
                        isOk = !(from o in new XPQuery<Quotations>(Session) where o.Id == TransferLink.QuotationDetail.Quotation.Id select o.IsCancelled).FirstOrDefault();
                    }
                }

                return isOk;
            }
        }
        #endregion DisallowSaveCancelledTransferredFrom

        #endregion FormItemProperties

        #region IStockSalesItem
        Stocks IStockSalesItem.Stock
        {
            get { return Stock; }
        }

        UOMs IStockSalesItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }

        decimal IStockSalesItem.Price
        {
            get { return UnitPrice; }
            set { UnitPrice = value; }
        }

        Debtors IStockSalesItem.Debtor
        {
            // Debtor is null-safe and gives null when the line has no parent.
            get { return this.CashSales == null ? null : this.CashSales.Debtor; }
        }

        IDocBase IStockSalesItem.Doc
        {
            get { return CashSales; }
        }

        // Unlike Debtor, CurrencyRate and IsCancelled forward without a null check and throw if
        // CashSales is not set.
        decimal IStockSalesItem.CurrencyRate
        {
            get { return CashSales.CurrencyRate; }
        }

        // Tells shared pricing code to use cash sales prices for this line.
        StockSalesPriceType IStockSalesItem.PriceType
        {
            get { return StockSalesPriceType.CS; }
        }



        DebtorItems IStockSalesItem.DebtorItem
        {
            get { return DebtorItem; }
            set { DebtorItem = value; }
        }

        bool IStockSalesItem.IsCancelled
        {
            get { return CashSales.IsCancelled; }
        }

		// MasterProject, MasterCostCentre and MasterLocation expose the parent's values. When one
		// is non-null, the matching appearance rule locks the line's own field.
		[NonPersistent, Browsable(false)]
        public Project MasterProject
        {
            get { return this.CashSales == null ? null : this.CashSales.Project; }
        }

        // The interface members for project, cost centre and location read and write the line's
        // own value and report the parent as the master object.
        Project IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }

        Interfaces.IMasterProject IDetailProject.MasterObject
        {
            get { return this.CashSales; }
        }

        [NonPersistent, Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return this.CashSales == null ? null : this.CashSales.CostCentre; }
        }

        CostCentre IDetailCostCentre.CostCentre
        {
            get { return this.CostCentre; }
            set { this.CostCentre = value; }
        }

        Interfaces.IMasterCostCentre IDetailCostCentre.MasterObject
        {
            get { return this.CashSales; }
        }

        [NonPersistent, Browsable(false)]
        public StockLocations MasterLocation
        {
            get { return this.CashSales == null ? null : this.CashSales.StockLocation; }
        }

        StockLocations IDetailLocation.Location
        {
            get { return StockLocation; }
            set { StockLocation = value; }
        }

        PelriNo.Interfaces.IMasterLocation PelriNo.Interfaces.IDetailLocation.MasterObject
        {
            get { return this.CashSales; }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase ISerialNumber.Doc
        {
            get { return this.CashSales; }
        }

        // Hidden and disabled in the UI, so the value is set only from code or an Excel template.
        [VisibleInListView(false), VisibleInDetailView(false), Appearance("StockType", Enabled = false), ExcelTemplateMember]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue(nameof(StockType), ref _StockType, value); }
        }
        StockInOutSerialNoType _StockType;

        // Delayed means the text is loaded from the database only when first read. The column is
        // unlimited in size and disabled in the UI.
        [VisibleInListView(false), VisibleInDetailView(false), SysaVelModule1Member(ModuleValue.JapaneseAccount), Delayed(true)
            , Appearance("SerialNumber", Enabled = false), Size(SizeAttribute.Unlimited), ExcelTemplateMember]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>("SerialNumber"); }
            set { SetDelayedPropertyValue("SerialNumber", value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false), SysaVelModule1Member(ModuleValue.JapaneseAccount)
            , Appearance("SerialNumberRef1", Enabled = false), Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef1"); }
            set { SetDelayedPropertyValue("SerialNumberRef1", value); }
        }

        [VisibleInListView(false), VisibleInDetailView(false), SysaVelModule1Member(ModuleValue.JapaneseAccount)
            , Appearance("SerialNumberRef2", Enabled = false), Size(SizeAttribute.Unlimited)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef2"); }
            set { SetDelayedPropertyValue("SerialNumberRef2", value); }
        }

        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false), SysaVelModule1Member(ModuleValue.JapaneseAccount)]
        public string SerialNumberRange
        {
            get
            {
                // Expands the stored serial-number text through the helper and joins the results
                // with commas; a null or empty value gives an empty string.
                if (!string.IsNullOrEmpty(this.SerialNumber))
                {
                    var lstRange = PelriNo.Helpers.SerialNumberStringHelper.GetSerialNumbersRange(this.SerialNumber);
                    return string.Join(",", lstRange);
                }
                else
                    return "";
            }
        }

        // This grid column shows "Yes" when serial numbers exist and is blank otherwise. The
        // getter never reads what the setter stores, so assigning it only raises a change
        // notification for the custom editor.
        [NonPersistent]
        [ImmediatePostData, SysaVelModule1Member(ModuleValue.JapaneseAccount), EditorAlias("SysaVelSerialNumberEditor"),DisplayName("Serial No")]
        public string SerialNoCol
        {
            get
            {
                if (!string.IsNullOrEmpty(this.SerialNumber))
                    return "Yes";
                else
                    return "";
            }
            set
            {
                SetPropertyValue(nameof(SerialNoCol), value);
            }
        }

        // Enabled only when the line's tax code has the MarginScheme class.
        [DisplayName("Unit Cost(GST-MS)")]
        [EditorAlias("SysaVelMarginSchemeEditorEditor")]
        [Appearance("IsMarginScheme", Enabled = false, Criteria = "TaxCode Is Null Or TaxCode.TaxClass != 'MarginScheme'")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MSUnitCost
        {
            get { return _MSUnitCost; }
            set { SetPropertyValue("MSUnitCost", ref _MSUnitCost, value); }
        }
        decimal _MSUnitCost;

        [VisibleInListView(false), VisibleInDetailView(false), Browsable(false)]
        public Guid MSReferenceID
        {
            get { return _MSReferenceID; }
            set { SetPropertyValue("MSReferenceID", ref _MSReferenceID, value); }
        }
        Guid _MSReferenceID;

        // The picker is filtered by StockBatchNumberCriteria for the current stock and disabled
        // for stocks without batch numbers. The field is required on Save only when
        // IsBatchNoRequired is true.
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty("StockBatchNumberCriteria")]
        [SysaVelModule2Member(ModuleValue2.BatchNo)]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [DisplayName("Batch No")]
        [ImmediatePostData, NonCloneable]
        [RuleRequiredField("CashSalesDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
        [ExcelTemplateMember]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set { SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        }
        StockBatchNumbers fStockBatchNumber;

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            // The criteria are rebuilt from the current Stock on every read, so changing the stock
            // changes the choices offered.
            get { return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, this.Stock); }
        }

        // Not persisted. Only the Stock branch of OnChanged sets it; otherwise it keeps its
        // default of false, and then the batch number is not required.
        [NonPersistent, ImmediatePostData, Browsable(false)]
        public bool IsBatchNoRequired
        {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }
        bool _IsBatchNoRequired;

        [VisibleInListView(false), VisibleInDetailView(false)]
        IDocBase IBatchNo.Doc
        {
            get { return CashSales; }
        }
        #endregion IStockSalesItem

        #region IZoomIn
        string ISupportZoomIn.ZoomInObjectKey
        {
            // The key is the parent's Id, not the line's; reading it without a parent throws.
            get { return this.CashSales.Id.ToString(); }
        }
        #endregion

        #region ICashSalesGLPostingDetailDescription
        string IGLPostingDetailDescription.DetailDescription
        {
            // GL posting takes the line's Description as the detail description.
            get => this.Description;
        }
        #endregion


        // The picker offers only active withholding VAT codes that have a creditable account. The
        // field is marked for country PH and gated by a module flag.
        [DataSourceCriteria("IsActive = True And IsWVat = True And Not IsNull(CreditableAccount)")]
        [SysaVelModule2Member(ModuleValue2.QuickBooksMapping)]
        [Country("PH")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ExcelTemplateMember(Index = 80)]
        public WTaxCodes WVatCode
        {
            get => GetPropertyValue<WTaxCodes>(nameof(WVatCode));
            set => SetPropertyValue<WTaxCodes>(nameof(WVatCode), value);
        }

        [ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p")]
        [SysaVelModule2Member(ModuleValue2.QuickBooksMapping)]
        [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WVatCode), 0m, WVatCode.Rate)")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Country("PH")]
        [ExcelTemplateMember(Index = 81)]
        public decimal WVatRate
        {
            get => GetPropertyValue<decimal>(nameof(WVatRate));
            set => SetPropertyValue<decimal>(nameof(WVatRate), value);
        }

        // Recalculated by its calculator when SubAmount, WVatRate or TaxRate change.
        // WVatAmountLocal depends on this value, so a rate change flows through both amounts.
        [CalculatedValue(typeof(InventoryWVatAmountCalculator), Dependencies = "SubAmount;WVatRate;TaxRate")]
        [SysaVelModule2Member(ModuleValue2.QuickBooksMapping)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Country("PH")]
        [XafDisplayName("WVat")]
        [ToolTip("WVat Amount")]
        public decimal WVatAmount
        {
            get => GetPropertyValue<decimal>(nameof(WVatAmount));
            set => SetPropertyValue<decimal>(nameof(WVatAmount), value);
        }

        [CalculatedValue(typeof(WVatAmountLocalCalculator), Dependencies = "WVatAmount")]
        [SysaVelModule2Member(ModuleValue2.QuickBooksMapping)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Country("PH")]
        [XafDisplayName("WVat.L")]
        [ToolTip("WVat Amount Local")]
        public decimal WVatAmountLocal
        {
            get => GetPropertyValue<decimal>(nameof(WVatAmountLocal));
            set => SetPropertyValue<decimal>(nameof(WVatAmountLocal), value);
        }

        // Persisted as ATCCodeId. OnChanged overwrites it from the GL account whenever GLAccount
        // changes, so a hand-picked code lasts only until the account changes.
        [Country("PH")]
        [VisibleInListView(false)]
        [XafDisplayName("VAT ATC")]
        [ImmediatePostData, LookupEditorMode(LookupEditorMode.AllItems), ModelDefault("LookupProperty", nameof(ATCCode)), Persistent("ATCCodeId")]
        public ATCCodes ATCCode
        {
            get => GetPropertyValue<ATCCodes>(nameof(ATCCode));
            set => SetPropertyValue(nameof(ATCCode), value);
        }

        // These snapshot fields are filled only by ReadOriginalValues or their setters. They are
        // not persisted and do not follow later edits, so comparing against them shows what
        // changed since the snapshot.
        PelriNo.BO.Stock.Stocks _OldStock;
        [NonPersistent, Browsable(false)]
        public PelriNo.BO.Stock.Stocks OldStock
        {
            get { return _OldStock; }
            set { _OldStock = value; }
        }

        string _OldDescription;
        [NonPersistent, Browsable(false)]
        public string OldDescription
        {
            get { return _OldDescription; }
            set { _OldDescription = value; }
        }

        PelriNo.BO.GST.TaxCodes _OldTaxCode;
        [NonPersistent, Browsable(false)]
        public PelriNo.BO.GST.TaxCodes OldTaxCode
        {
            get { return _OldTaxCode; }
            set { _OldTaxCode = value; }
        }

        // Copies references and the description at the moment of the call. Later edits to the line
        // are not reflected until this is called again.
        public void ReadOriginalValues()
        {
            _OldStock = this.Stock;
            _OldDescription = this.Description;
            _OldTaxCode = this.TaxCode;
        }

        #region Points
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.PointSystem), ModelDefault("AllowEdit", "false")]
        public decimal Point
        {
            get

            {
                // Points are the stock's PointMgtPointsPerQty once Qty reaches at least one full
                // PointMgtQty, scaled by the debtor's category ratio. They are given only for
                // active debtors with a category, and only when the parent computes points.
                // Example: PointMgtQty 5, 2 points, ratio 1.5, Qty 12; floor(12/5) = 2 > 0, so the
                // result is 2 × 1.5 = 3.
                Decimal _Points = default(Decimal);
                // A line with a stock but no parent throws here, because ComputePoints is read
                // without a null check.
                if (this.Stock != null && this.CashSales.ComputePoints)
                {
                    var debtorD = this.CashSales.Debtor;
                    if (debtorD != null && debtorD.PointStatus == PointMngtStatus.ACTIVE && debtorD.PointCategory != null)
                    {
                        if (this.Stock.PointMgtQty > 0 && Math.Floor(this.Qty / this.Stock.PointMgtQty) > 0)
                            _Points = this.Stock.PointMgtPointsPerQty;
                        // The ratio is applied even when the quantity threshold is not met, but
                        // then it multiplies zero.
                        _Points *= debtorD.PointCategory.Ratio;
                    }
                }
                return _Points;
            }
        }

        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.PointSystem), ModelDefault("AllowEdit", "false")]
        public decimal TotalPoint
        {
            get
            {
                // Multiplies Point by the number of full PointMgtQty blocks. Continuing the
                // example, 3 × floor(12/5) = 6. The result is zero when the stock has no positive
                // PointMgtQty.
                if (this.Stock != null && this.Stock.PointMgtQty > 0)
                    return this.Point * Math.Floor(this.Qty / this.Stock.PointMgtQty);
                else
                    return 0;
            }
        }
        #endregion
    }
}
