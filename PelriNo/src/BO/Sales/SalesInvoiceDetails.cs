/*
 * Holds one line of a sales invoice and keeps its linked values in step as the user edits it.
 * OnChanged is the hub for this: Qty or UOM edits recompute the progress rate from the transfer
 * source's balance, a progress-rate edit recomputes Qty, a Stock edit picks the posting account
 * and the batch-number requirement, and a posting-account edit picks the ATC code. OnSaving fills
 * a missing posting account before the row is written. Many read-only properties feed validation
 * rules, loyalty points or serial and batch tracking, and several read the parent invoice, so they
 * need SalesInvoice to be set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Xpo;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

using PelriNo.BO.AR;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using PelriNo.BO.WTax;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Attributes;
using PelriNo.Calculators;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.ValidationRules;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.Common;
using PelriNo.BO.GST;
using SYSAVEL.ERP.Sys.Plugin.Base;
using BS.BO.BatchNumber;

namespace PelriNo.BO.Sales
{
  /// <summary>
  /// Saving is blocked when the line has a stock and a non-zero net amount but no posting account;
  /// lines with no stock or a zero amount pass. The appearance rules below lock fields on
  /// transferred lines and on lines whose invoice forbids item changes after knock-off. They also
  /// lock fields already fixed by the invoice header, and tax codes on non-tax invoices.
  /// </summary>
  [RuleCriteria(DefaultContexts.Save, "IsNull(Stock) Or NetAmount = 0 Or Not IsNull(GLAccount)", CustomMessageTemplate = "Posting Account is required")]
  [ProcessCurrentObject(true)]
  [SalesPermissions]
  [ManagerPermissions("Navigate;Read")]
  [Appearance("Disable_Stock_Transferred", TargetItems = "Stock, DebtorItem, TransferLink", Criteria = "Not IsNull(TransferLink)", Enabled = false, FontColor = "Gray")]
  [Appearance("Disable_Stock_KnockOff", TargetItems = "Stock, DebtorItem", Criteria = "SalesInvoice.AllowChangeDetailItemAfterKnockoff = False", Enabled = false, FontColor = "Gray")]
  [Appearance("UseMasterProject", TargetItems = "Project", Criteria = "Not IsNull(MasterProject)", Enabled = false, FontColor = "Gray")]
  [Appearance("UseMasterLocation", TargetItems = "StockLocation", Criteria = "Not IsNull(MasterLocation)", Enabled = false, FontColor = "Gray")]
  [Appearance("UseMasterCostCentre", TargetItems = "CostCentre", Criteria = "Not IsNull(MasterCostCentre)", Enabled = false, FontColor = "Gray")]
  [Appearance("IsNonTaxInvoice_DisableTax", TargetItems = "TaxCode;WTaxCode;", Criteria = "SalesInvoice.IsNonTaxInvoice = True", Enabled = false, FontColor = "Gray")]
  [RuleTransferBalance]
  [RuleCompulsoryTransferItem("Delivery Order")]
  [RuleGLAccountRequired]
  [RuleStockHsnRequired(StockHsnTargetModule.SalesModule)]
  public class SalesInvoiceDetails : AccountSalesDetailBaseObject, IMarginScheme, ITaxableAccountDetailItem, IAccountDetailItem, IInventoryTransferTo, IStockTransactionItem, IStockSalesItem, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockOut, INumbering, ISupportZoomIn, IDetailLocation, IBatchNoOut, IBatchNo, INegativeBatchNoItem, IStockSalesMinPriceControlItem, ISupportScaleBarcode, ISupportGroupFooter, IWVat, IVatATCAccountDetailItem
  {
    private SalesTransferLink _transferLink;
    private string _RefTransferFrom;
    private SalesInvoices fSalesInvoice;
    private decimal _ProgressInvoicingRate;
    private decimal _MSUnitCost;
    private Guid _MSReferenceID;
    private StockBatchNumbers fStockBatchNumber;
    private bool _IsBatchNoRequired;
    private WTaxCodes _WTaxCode;
    private decimal _WVatRate;
    private decimal _WVatAmount;
    private decimal _WVatAmountLocal;
    private ATCCodes _ATCCode;
    private Stocks _OldStock;
    private string _OldDescription;
    private TaxCodes _OldTaxCode;
    // Starts as StockOut because an invoice line always takes stock out, in line with PostingType.
    private StockInOutSerialNoType _StockType = StockInOutSerialNoType.StockOut;

    public SalesInvoiceDetails(Session session)
      : base(session)
    {
    }

    // Each branch handles one property and may set other properties, which re-enters this method;
    // base.OnChanged runs last for every property.
    protected override void OnChanged(string propertyName, object oldValue, object newValue)
    {
      if (propertyName == "UOM" || propertyName == "Qty")
      {
        // Keeps the link's transferred amount in base units. For example, UOM rate 12 and Qty 5
        // give 60.
        if (TransferLink != null) TransferLink.TransferredBaseUnit = UOM == null ? 0 : UOM.Rate * Qty;

        // First edit after a transfer, when no rate is set yet. The rate becomes the share of the
        // source's balance that this line takes, using the first source with a positive balance in
        // the order quotation, sales order, delivery order. With no usable source it becomes 1.
        if (!IsLoading && !IsSaving && TransferLink != null && Qty != 0 && ProgressInvoicingRate == 0 && UOM != null)
        {
          // Worked example: TransferredBaseUnit 60, UOM rate 12 and sales order BalanceQty 10 give
          // 60 / (12 * 10) = 0.5. The UOM rate cancels out, so the rate is Qty / BalanceQty.
          if (TransferLink.QuotationDetail != null && TransferLink.QuotationDetail.BalanceQty > 0 && UOM.Rate > 0)
            ProgressInvoicingRate = TransferLink.TransferredBaseUnit / (UOM.Rate * TransferLink.QuotationDetail.BalanceQty);
          else if (TransferLink.SalesOrderDetail != null && TransferLink.SalesOrderDetail.BalanceQty > 0 && UOM.Rate > 0)
            ProgressInvoicingRate = TransferLink.TransferredBaseUnit / (UOM.Rate * TransferLink.SalesOrderDetail.BalanceQty);
          else if (TransferLink.DeliveryOrderDetail != null && TransferLink.DeliveryOrderDetail.BalanceQty > 0 && UOM.Rate > 0)
            ProgressInvoicingRate = TransferLink.TransferredBaseUnit / (UOM.Rate * TransferLink.DeliveryOrderDetail.BalanceQty);
          else
            ProgressInvoicingRate = 1;
        }
        else if (!IsLoading && !IsSaving && TransferLink != null && Qty != 0 && ProgressInvoicingRate > 0 && UOM != null)
        {
          // Same calculation as above, but for a line that already has a rate. The result is held
          // in a local variable first so it can be compared with the current rate.
          decimal progressInvoicingRate = 0;
          if (TransferLink.QuotationDetail != null && TransferLink.QuotationDetail.BalanceQty > 0 && UOM.Rate > 0)
            progressInvoicingRate = TransferLink.TransferredBaseUnit / (UOM.Rate * TransferLink.QuotationDetail.BalanceQty);
          else if (TransferLink.SalesOrderDetail != null && TransferLink.SalesOrderDetail.BalanceQty > 0 && UOM.Rate > 0)
            progressInvoicingRate = TransferLink.TransferredBaseUnit / (UOM.Rate * TransferLink.SalesOrderDetail.BalanceQty);
          else if (TransferLink.DeliveryOrderDetail != null && TransferLink.DeliveryOrderDetail.BalanceQty > 0 && UOM.Rate > 0)
            progressInvoicingRate = TransferLink.TransferredBaseUnit / (UOM.Rate * TransferLink.DeliveryOrderDetail.BalanceQty);
          else
            progressInvoicingRate = 1;

          // The rate is only assigned when it differs. Assigning it re-enters OnChanged and sets
          // Qty, which re-enters here, so this check is what stops the Qty and rate updates from
          // calling each other forever.
          if (progressInvoicingRate != ProgressInvoicingRate)
            ProgressInvoicingRate = progressInvoicingRate;
        }
      }
      else if(propertyName == "Stock")
      {
        // Account priority: the debtor's posting-group sales account, but only when the stock has
        // an account preset; otherwise the preset's own sales account; otherwise the account is
        // cleared. Setting GLAccount re-enters OnChanged and refreshes ATCCode.
        if (SalesInvoice?.Debtor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
          GLAccount = SalesInvoice.Debtor.PostingAccountGroup.SalesAccount;
        else if (Stock?.StockAccountPreset != null)
          GLAccount = Stock.StockAccountPreset.SalesAccount;
        else
          GLAccount = null;

        // Tells views to re-read the batch field, because its lookup criteria depend on Stock.
        RaisePropertyChangedEvent(nameof(StockBatchNumber));

        // The batch-required flag is set whenever a stock is chosen, by hand or by
        // TransferHelper. Clearing Stock leaves the flag at its current value.
        if(Stock != null)
        {
          if (Stock.UseBatchNo)
          {
            // The requirement holds only when the batch-number module is licensed and the
            // BatchNumberSetting row with Id 1 exists and asks for it. A missing setting row means
            // not required.
            bool mLicensed = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BatchNumber, ModuleType.Full);
            var numberingSetting = Session.FindObject<BatchNumberSetting>(new BinaryOperator(nameof(BatchNumberSetting.Id), 1));
            IsBatchNoRequired = mLicensed ? (numberingSetting != null ? numberingSetting.IsBatchNoRequired : false) : false;
          }
          else
            IsBatchNoRequired = false;
        }
      }
      else if (propertyName == nameof(ProgressInvoicingRate))
      {
        // Turns a rate back into a quantity. Qty = BalanceQty * rate, rounded up to the
        // SalesQtyPrecision setting (default 0 decimals). For example, BalanceQty 10 and rate 0.35
        // give 3.5, which becomes 4 with precision 0. The same source order is used as in the Qty
        // branch.
        if (TransferLink != null && ProgressInvoicingRate >= 0 && !IsLoading && !IsSaving)
        {
          // The division uses 1 when the UOM rate is zero, so a zero-rate UOM does not throw.
          // Without a UOM, Qty is set to 0.
          int roundUp = SystemData.GetSystemData<int>(Session, "SalesQtyPrecision", 0);
          if (TransferLink.QuotationDetail != null && TransferLink.QuotationDetail.BalanceQty > 0)
            Qty = UOM == null ? 0 : AdjustmentHelper.RoundUp(UOM.Rate * TransferLink.QuotationDetail.BalanceQty * ProgressInvoicingRate / (UOM.Rate == 0 ? 1 : UOM.Rate), roundUp);
          else if (TransferLink.SalesOrderDetail != null && TransferLink.SalesOrderDetail.BalanceQty > 0)
            Qty = UOM == null ? 0 : AdjustmentHelper.RoundUp(UOM.Rate * TransferLink.SalesOrderDetail.BalanceQty * ProgressInvoicingRate / (UOM.Rate == 0 ? 1 : UOM.Rate), roundUp);
          else if (TransferLink.DeliveryOrderDetail != null && TransferLink.DeliveryOrderDetail.BalanceQty > 0)
            Qty = UOM == null ? 0 : AdjustmentHelper.RoundUp(UOM.Rate * TransferLink.DeliveryOrderDetail.BalanceQty * ProgressInvoicingRate / (UOM.Rate == 0 ? 1 : UOM.Rate), roundUp);
        }

      }
      else if (propertyName == "GLAccount")
      {
        
          // The ATC code always follows the posting account. A value the user picked by hand is
          // replaced whenever GLAccount changes.
          if (GLAccount != null)
            ATCCode = GLAccount.ATCCode;
          else
            ATCCode = null;
        
      }
      else if (propertyName == "RefTransferFrom" || propertyName == nameof(TransferLink))
      {
        // Whether RefTransferFrom or TransferLink changes, the text is always reset to the link's
        // source document code. This keeps the stored reference tied to the link. The nested
        // assignment does not loop, because setting the same value again raises no further change.
        if (_transferLink != null)
          RefTransferFrom = _transferLink.FromDocCode;
        else
          RefTransferFrom = null;
      }

      base.OnChanged(propertyName, oldValue, newValue);
    }
    // The posting account is filled in before base saving runs, so the class-level account rule
    // and the persisted row see it.
    protected override void OnSaving()
    {
      EnsurePostingAcount();

      base.OnSaving();
    }
    // Uses the same account priority as the Stock branch of OnChanged, but acts only when
    // GLAccount is null and never clears an account. It is internal, so other code in the assembly
    // can fill the account before it needs it.
    internal void EnsurePostingAcount()
    {
      if (GLAccount == null)
      {
        if (SalesInvoice?.Debtor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
          GLAccount = SalesInvoice.Debtor.PostingAccountGroup.SalesAccount;
        else if (Stock?.StockAccountPreset != null)
          GLAccount = Stock.StockAccountPreset.SalesAccount;
      }
    }

    [NonPersistent]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    public bool AllowTransferGreaterOutstandingQty
    {
      // Read from system data on every access; it is false when the setting is absent.
      get { return SystemData.GetSystemData<bool>(Session, "AllowTransferSalesInvoiceGreaterThanOutstandingQty", false); }
    }
    [NonPersistent]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    public bool CompulsoryTransferItem
    {
      // Read from system data on every access; it is false when the setting is absent. The
      // class-level compulsory-transfer rule names delivery orders as the required source.
      get { return SystemData.GetSystemData<bool>(Session, "SalesInvoiceMustTransferFromDeliveryOrder", false); }
    }
    [NonPersistent]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    public bool IsTransferItem
    {
      // A link counts as a transfer only when it also carries a SourceKey.
      get { return TransferLink == null || TransferLink.SourceKey == null ? false : true; }
    }

    // Aggregated, so the link belongs to this line. NonCloneable, so a copied line does not point
    // at the same source.
    [Aggregated]
    [NonCloneable]
    [ExpandObjectMembers(ExpandObjectMembers.Never)]
    [VisibleInListView(false)]
    [DisplayName("Transfer From")]
    public SalesTransferLink TransferLink
    {
      get { return _transferLink; }
      set
      {
        SetPropertyValue(nameof(TransferLink), ref _transferLink, value);
      }
    }
    // Stored copy of the source document code, limited to 30 characters. It is set only through
    // the TransferLink handling in OnChanged.
    [Persistent("RefTransferFrom")]
    [Size(30)]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    [NonCloneable]
    [ModelDefault("AllowEdit", "false")]
    public string RefTransferFrom
    {
      get { return _RefTransferFrom; }
      set
      {
        SetPropertyValue(nameof(RefTransferFrom), ref _RefTransferFrom, value);
      }
    }

    [Association("SalesInvoiceDetailsReferencesSalesInvoices")]
    [Persistent("SalesInvoiceId")]
    public SalesInvoices SalesInvoice
    {
      get { return fSalesInvoice; }
      set
      {
        SetPropertyValue(nameof(SalesInvoice), ref fSalesInvoice, value);
      }
    }

    [NonPersistent]
    [VisibleInListView(false)]
    public decimal LUnitPrice
    {
      // Unit price in local currency. For example, currency rate 4.2 and unit price 10 give 42. It
      // needs SalesInvoice to be set.
      get { return SalesInvoice.CurrencyRate * UnitPrice; }
    }

    protected override bool IsDeferredVATTransaction()
    {
      return SalesInvoice.IsDeferredVAT;
    }

    // Fraction from 0 to 1 shown as a percentage. The field is read-only when there is no stock or
    // no transfer link, or when the invoice sets a global progress rate.
    [XafDisplayName("Progress %")]
    [ModelDefault("DisplayFormat", "p0")]
    [ModelDefault("EditMask", "p0")]
    [ValueRange(0, 1)]
    [ExcelTemplateMember(NumberFormat = "0%")]
    [SysaVelModule2Member(ModuleValue2.ProgressInvoicing)]
    [ImmediatePostData]
    [NonCloneable]
    [Appearance("ProgressInvoicingRate", Criteria = "(IsNull(Stock) OR IsNull(TransferLink) OR SalesInvoice.GlobalProgressInvoicingRate > 0)", Enabled = false)]
    public decimal ProgressInvoicingRate
    {
      get { return _ProgressInvoicingRate; }
      set
      {
        SetPropertyValue(nameof(ProgressInvoicingRate), ref _ProgressInvoicingRate, value);
      }

    }


    // The explicit interface members below expose this line's own fields, or those of its parent
    // invoice, under the names shared interfaces expect.
    IDocBase IAccountDetailItem.Doc { get { return SalesInvoice; } }
    IInventoryTransferLink IInventoryTransferTo.TransferLink
    {
      get { return TransferLink; }
      // Any link that is not a SalesTransferLink becomes null through the cast.
      set { TransferLink = value as SalesTransferLink; }
    }
    protected override IMasterObject MasterObject
    {
      get { return SalesInvoice; }
      set { SalesInvoice = value as SalesInvoices; }
    }

    [NonPersistent]
    [Browsable(false)]
    [RuleFromBoolProperty(TargetCriteria = "Not IsNull(Stock) And NetAmount != 0 And IsNull(GLAccount)", CustomMessageTemplate = "Stock preset account is not defined.")]
    public bool IsSalesAccountValid
    {
      get
      {
        // Subtotal items need no account and are always valid. Any other stock needs a preset with
        // a sales account.
        if (Stock != null && Stock is SubtotalItems)
          return true;
        else if (Stock != null && Stock.StockAccountPreset != null && Stock.StockAccountPreset.SalesAccount != null)
          return true;
        else
          return false;
      }
    }

    [RuleFromBoolProperty(TargetCriteria = "Not IsNull(TransferLink) And Not IsNull(TransferLink.DeliveryOrderDetail) And Not IsNull(SalesInvoice)", InvertResult = true, ResultType = ValidationResultType.Error, CustomMessageTemplate = "Delivery order must be transferred to within 21 days.")]
    [NonPersistent]
    [Browsable(false)]
    public bool IsDOExceed21DaysAsError
    {
      get
      {
        // Checked only when a GST module is licensed and the country code is MY; everywhere else
        // it returns false. The rule's result is inverted, so true here means the check fails.
        if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GST, ModuleType.Full) || SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.GST, ModuleType.Full)) && GlobalData.CountryCode == "MY")
        {
          if (SalesInvoice == null || TransferLink == null || TransferLink.DeliveryOrderDetail == null)
            return true;

          // Delivery orders already declared for tax are exempt.
          if (TransferLink.DeliveryOrderDetail.DeliveryOrder.IsTaxDeclared)
            return false;

          var gstSetting = GSTSetting.GetInstance(Session);
          // Applies only to invoices dated on or after a set GST effective date. Only the
          // PromptAsError control makes this an error.
          if (gstSetting != null && gstSetting.EffectiveDate > DateTime.MinValue && SalesInvoice.SalesInvoiceDate >= gstSetting.EffectiveDate)
          {
            if (gstSetting.DO21DaysRuleControl == DO21DaysRule.PromptAsError)
            {
              // Counts whole days between the delivery order date and the invoice date. For
              // example, a delivery on day 1 and an invoice on day 23 give 22 days, which exceeds
              // 21.
              var day = (SalesInvoice.SalesInvoiceDate - TransferLink.DeliveryOrderDetail.DeliveryOrder.DeliveryOrderDate).Days;
              return day > 21;
            }
            else
              return false;
          }
        }
        return false;
      }
    }

    [RuleFromBoolProperty(TargetCriteria = "Not IsNull(TransferLink) And Not IsNull(TransferLink.DeliveryOrderDetail) And Not IsNull(SalesInvoice)", InvertResult = true, ResultType = ValidationResultType.Warning, CustomMessageTemplate = "Delivery order must be transferred to within 21 days.")]
    [NonPersistent]
    [Browsable(false)]
    public bool IsDOExceed21DaysAsWarning
    {
      get
      {
        // Mirrors IsDOExceed21DaysAsError but reacts only to the PromptAsWarning control. The two
        // rules compare against different values of one setting, so at most one of them can fire
        // for a line.
        if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GST, ModuleType.Full) || SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.GST, ModuleType.Full)) && GlobalData.CountryCode == "MY")
        {
          if (SalesInvoice == null || TransferLink == null || TransferLink.DeliveryOrderDetail == null)
            return true;

          if (TransferLink.DeliveryOrderDetail.DeliveryOrder.IsTaxDeclared)
            return false;

          var gstSetting = GSTSetting.GetInstance(Session);
          if (gstSetting != null && gstSetting.EffectiveDate > DateTime.MinValue && SalesInvoice.SalesInvoiceDate >= gstSetting.EffectiveDate)
          {
            if (gstSetting.DO21DaysRuleControl == DO21DaysRule.PromptAsWarning)
            {
              var day = (SalesInvoice.SalesInvoiceDate - TransferLink.DeliveryOrderDetail.DeliveryOrder.DeliveryOrderDate).Days;
              return day > 21;
            }
            else
              return false;
          }
        }
        return false;
      }
    }


    [RuleFromBoolProperty(TargetContextIDs = "Save", ResultType = ValidationResultType.Error, CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.")]
    [NonPersistent]
    [Browsable(false)]
    public bool DisallowSaveCancelledTransferredFrom
    {
      get
      {
        // Checked only for lines not yet saved. Sources are checked in the order delivery order,
        // sales order, quotation, each with its own database query, and checking stops at the
        // first cancelled one.
        var found = true; //Initialized with true, so the save operation is allowed by default

        if (Session.IsNewObject(this))
        {

          if (TransferLink?.DeliveryOrderDetail?.DeliveryOrder != null)
          {
            // If the query finds no row, FirstOrDefault returns false, so a missing source is
            // treated as not cancelled and the save is allowed.
            found = !Session.Query<DeliveryOrders>().Where(o => o.Id == TransferLink.DeliveryOrderDetail.DeliveryOrder.Id).Select(o => o.IsCancelled).FirstOrDefault();
          }
          if (found && TransferLink?.SalesOrderDetail?.SalesOrder != null)
          {
            found = !Session.Query<SalesOrders>().Where(o => o.Id == TransferLink.SalesOrderDetail.SalesOrder.Id).Select(o => o.IsCancelled).FirstOrDefault();
          }
          if (found && TransferLink?.QuotationDetail?.Quotation != null)
          {
            found = !Session.Query<Quotations>().Where(o => o.Id == TransferLink.QuotationDetail.Quotation.Id).Select(o => o.IsCancelled).FirstOrDefault();
          }
        }

        return found;
      }
    }
    protected override StockPostingType PostingType
    {
      // Tells the shared stock posting that this line reduces stock.
      get { return StockPostingType.StockOut; }
    }

    Stocks IStockSalesItem.Stock { get { return this.Stock; } }
    UOMs IStockSalesItem.UOM { get { return UOM; } set { UOM = value; } }
    decimal IStockSalesItem.Price { get { return UnitPrice; } set { UnitPrice = value; } }
    Debtors IStockSalesItem.Debtor { get { return SalesInvoice == null ? null : SalesInvoice.Debtor; } }
    IDocBase IStockSalesItem.Doc { get { return SalesInvoice; } }
    // Dereferences SalesInvoice directly, so it needs a parent invoice. IsCancelled below has the
    // same precondition.
    decimal IStockSalesItem.CurrencyRate { get { return SalesInvoice.CurrencyRate; } }

    StockSalesPriceType IStockSalesItem.PriceType
    {
      // Marks this line as an invoice for price lookups.
      get { return StockSalesPriceType.INV; }
    }
    DebtorItems IStockSalesItem.DebtorItem { get { return DebtorItem; } set { DebtorItem = value; } }
    bool IStockSalesItem.IsCancelled { get { return SalesInvoice.IsCancelled; } }

    [NonPersistent]
    [Browsable(false)]
    public Project MasterProject { get { return SalesInvoice == null ? null : SalesInvoice.Project; } }
    Project IDetailProject.Project { get { return Project; } set { Project = value; } }
    IMasterProject IDetailProject.MasterObject { get { return SalesInvoice; } }
    [NonPersistent]
    [Browsable(false)]
    public CostCentre MasterCostCentre { get { return SalesInvoice == null ? null : SalesInvoice.CostCentre; } }
    CostCentre IDetailCostCentre.CostCentre { get { return CostCentre; } set { CostCentre = value; } }
    IMasterCostCentre IDetailCostCentre.MasterObject { get { return SalesInvoice; } }

    [NonPersistent]
    [Browsable(false)]
    public StockLocations MasterLocation { get { return SalesInvoice == null ? null : SalesInvoice.StockLocation; } }
    StockLocations IDetailLocation.Location { get { return StockLocation; } set { StockLocation = value; } }
    IMasterLocation IDetailLocation.MasterObject { get { return SalesInvoice; } }
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    IDocBase ISerialNumber.Doc { get { return SalesInvoice; } }

    [Appearance("StockType", Enabled = false)]
    [ExcelTemplateMember]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    public StockInOutSerialNoType StockType
    {
      get { return _StockType; }
      set { SetPropertyValue(nameof(StockType), ref _StockType, value); }
    }

    [Appearance("SerialNumber", Enabled = false)]
    [ExcelTemplateMember]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    [Size(SizeAttribute.Unlimited)]
    [SysaVelModule1Member(ModuleValue.GLBatchAndSerialNo)]
    [DelayedAttribute(true)]
    public string SerialNumber
    {
      // Delayed loading: the serial number text is fetched from the database only when first read.
      get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
      set { SetDelayedPropertyValue(nameof(SerialNumber), value); }
    }

    [Size(SizeAttribute.Unlimited)]
    [Appearance("SerialNumberRef1", Enabled = false)]
    [SysaVelModule1Member(ModuleValue.GLBatchAndSerialNo)]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    public string SerialNumberRef1
    {
      get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
      set { SetDelayedPropertyValue(nameof(SerialNumberRef1), value); }
    }

    [Size(SizeAttribute.Unlimited)]
    [Appearance("SerialNumberRef2", Enabled = false)]
    [SysaVelModule1Member(ModuleValue.GLBatchAndSerialNo)]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    public string SerialNumberRef2
    {
      get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
      set { SetDelayedPropertyValue(nameof(SerialNumberRef2), value); }
    }

    [NonPersistent]
    [SysaVelModule1Member(ModuleValue.GLBatchAndSerialNo)]
    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    public string SerialNumberRange
    {
      get
      {
        if (!string.IsNullOrEmpty(SerialNumber))
        {
          // Expands the stored serial-number text into individual numbers, then joins them with
          // commas. A line with no serial numbers gives an empty string.
          var list = new List<string>(SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber));
          return string.Join(",", list);
        }

        return "";
      }
    }

    [ImmediatePostData]
    [SysaVelModule1Member(ModuleValue.GLBatchAndSerialNo)]
    [NonPersistent]
    [DisplayName("Serial No")]
    [EditorAlias("SysaVelSerialNumberEditor")]
    public string SerialNoCol
    {
      get
      {
        // Grid display value: "Yes" when serial numbers exist, else empty. The custom editor opens
        // the actual serial numbers.
        if (!string.IsNullOrEmpty(SerialNumber))
          return "Yes";
        return "";
      }
      set
      {
        SetPropertyValue(nameof(SerialNoCol), value);
      }
    }

    [DisplayName("Unit Cost(GST-MS)")]
    [EditorAlias("SysaVelMarginSchemeEditorEditor")]
    [Appearance("IsMarginScheme", Enabled = false, Criteria = "TaxCode Is Null Or TaxCode.TaxClass != 'MarginScheme'")]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    public decimal MSUnitCost
    {
      get { return _MSUnitCost; }
      set { SetPropertyValue(nameof(MSUnitCost), ref _MSUnitCost, value); }
    }

    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    [Browsable(false)]
    public Guid MSReferenceID
    {
      get { return _MSReferenceID; }
      set { SetPropertyValue(nameof(MSReferenceID), ref _MSReferenceID, value); }
    }

    // Required on save only while IsBatchNoRequired is true. The field is locked when there is no
    // stock or the stock does not use batch numbers.
    [Persistent("StockBatchNumberId")]
    [ExcelTemplateMember]
    [Appearance(nameof(StockBatchNumber), Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
    [ImmediatePostData]
    [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
    [NonCloneable]
    [DisplayName("Batch No")]
    [SysaVelModule2Member(ModuleValue2.BatchNumber)]
    [RuleRequiredField("SalesInvoiceDetails_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = nameof(IsBatchNoRequired))]
    [EditorAlias("StockBatchNumberPropertyEditor")]
    public StockBatchNumbers StockBatchNumber
    {
      get { return fStockBatchNumber; }
      set { SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
    }
    [Browsable(false)]
    public CriteriaOperator StockBatchNumberCriteria
    {
      get
      {
        // The batch lookup list depends on the current Stock, which is why a Stock change raises a
        // change for StockBatchNumber.
        return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
      }
    }
    [Browsable(false)]
    [NonPersistent]
    [ImmediatePostData]
    public bool IsBatchNoRequired
    {
      // Not persisted and backed by a plain field. A line loaded from the database starts with
      // false until its Stock is assigned again.
      get { return _IsBatchNoRequired; }
      set { _IsBatchNoRequired = value; }
    }

    [VisibleInDetailView(false)]
    [VisibleInListView(false)]
    IDocBase IBatchNo.Doc { get { return SalesInvoice; } }

    // Zooming into the line opens the parent invoice, identified by its Id; it needs SalesInvoice
    // to be set.
    string ISupportZoomIn.ZoomInObjectKey { get { return SalesInvoice.Id.ToString(); } }

    [SysaVelModule2Member(ModuleValue2.IVAT)]
    [DataSourceCriteria("IsActive = True And IsWVat = True And Not IsNull(CreditableAccount)")]
    [ExcelTemplateMember(Index = 80)]
    [Country("PH")]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    public WTaxCodes WVatCode
    {
      get { return _WTaxCode; }
      set
      {
        SetPropertyValue(nameof(WVatCode), ref _WTaxCode, value);
      }
    }

    [ModelDefault("DisplayFormat", "P")]
    [ModelDefault("EditMask", "p")]
    [SysaVelModule2Member(ModuleValue2.IVAT)]
    [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WVatCode), 0m, WVatCode.Rate)")]
    [Country("PH")]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    [ExcelTemplateMember(Index = 81)]
    public decimal WVatRate
    {
      get { return _WVatRate; }
      set
      {
        SetPropertyValue(nameof(WVatRate), ref _WVatRate, value);
      }
    }
    // Recalculated by InventoryWVatAmountCalculator when SubAmount, WVatRate or TaxRate changes.
    [CalculatedValue(typeof(InventoryWVatAmountCalculator), Dependencies = "SubAmount;WVatRate;TaxRate")]
    [SysaVelModule2Member(ModuleValue2.IVAT)]
    [Country("PH")]
    [XafDisplayName("WVat")]
    [ToolTip("WVat Amount")]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    public decimal WVatAmount
    {
      get { return _WVatAmount; }
      set { SetPropertyValue(nameof(WVatAmount), ref _WVatAmount, value); }
    }

    // Local-currency version of WVatAmount, recalculated when WVatAmount changes.
    [CalculatedValue(typeof(WVatAmountLocalCalculator), Dependencies = "WVatAmount")]
    [SysaVelModule2Member(ModuleValue2.IVAT)]
    [Country("PH")]
    [XafDisplayName("WVat.L")]
    [ToolTip("WVat Amount Local")]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    public decimal WVatAmountLocal
    {
      get { return _WVatAmountLocal; }
      set { SetPropertyValue(nameof(WVatAmountLocal), ref _WVatAmountLocal, value); }
    }
    // Normally filled from GLAccount by OnChanged, but it remains a stored field that can still be
    // edited.
    [Persistent("ATCCodeId")]
    [XafDisplayName("VAT ATC")]
    [LookupEditorMode(LookupEditorMode.AllItems)]
    [Country("PH")]
    [ModelDefault("LookupProperty", "ATCCode")]
    [VisibleInListView(false)]
    [ImmediatePostData]
    public ATCCodes ATCCode
    {
      get { return _ATCCode; }
      set
      {
        SetPropertyValue(nameof(ATCCode), ref _ATCCode, value);
      }
    }

    // The Old* properties are not persisted and are set only by ReadOriginalValues.
    [Browsable(false)]
    [NonPersistent]
    public Stocks OldStock
    {
      get { return _OldStock; }
      set { _OldStock = value; }
    }
    [Browsable(false)]
    [NonPersistent]
    public string OldDescription
    {
      get { return _OldDescription; }
      set { _OldDescription = value; }
    }
    [Browsable(false)]
    [NonPersistent]
    public TaxCodes OldTaxCode
    {
      get { return _OldTaxCode; }
      set { _OldTaxCode = value; }
    }
    // Takes a snapshot of Stock, Description and TaxCode into the Old* properties, so later values
    // can be compared with the snapshot.
    public void ReadOriginalValues()
    {
      _OldStock = Stock;
      _OldDescription = Description;
      _OldTaxCode = TaxCode;
    }

    [NonPersistent]
    [SysaVelModule1Member(ModuleValue.LoyaltyPoints)]
    [ModelDefault("AllowEdit", "false")]
    public decimal Point
    {
      get
      {
        // Points per qualifying block, scaled by the debtor's category ratio. They are earned only
        // when the invoice computes points, the debtor's points are ACTIVE and the debtor has a
        // category. Reading this with a stock set needs SalesInvoice to be set.
        decimal pointsPerQtyPurchase = 0;
        var _stock = Stock;
        if (_stock != null && SalesInvoice.ComputePoints)
        {
          var _debtor = SalesInvoice.Debtor;
          if (_debtor != null && _debtor.PointStatus == PointMngtStatus.ACTIVE && _debtor.PointCategory != null)
          {
            // Example: PointMgtQty 5, PointsPerQty 2, ratio 1.5 and Qty 12 give Floor(12/5) = 2,
            // which is greater than 0, so 2 * 1.5 = 3. With Qty 4 the floor is 0 and the result is
            // 0.
            if (_stock.PointMgtQty > 0 && Math.Floor(Qty / _stock.PointMgtQty) > 0)
              pointsPerQtyPurchase = _stock.PointMgtPointsPerQty;
            pointsPerQtyPurchase *= _debtor.PointCategory.Ratio;
          }
        }

        return pointsPerQtyPurchase;
      }
    }

    [NonPersistent]
    [SysaVelModule1Member(ModuleValue.LoyaltyPoints)]
    [ModelDefault("AllowEdit", "false")]
    public decimal TotalPoint
    {
      get
      {
        // Multiplies Point by the number of whole blocks in Qty. In the same example, 3 * 2 = 6.
        // The result is 0 when there is no stock or PointMgtQty is not positive.
        if (Stock != null && Stock.PointMgtQty > 0)
          return Point * Math.Floor(Qty / Stock.PointMgtQty);
        else
          return 0;
      }
    }
  }
}
