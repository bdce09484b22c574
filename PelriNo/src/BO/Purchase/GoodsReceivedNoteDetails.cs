/*
 * Represents one persisted line of a goods received note and links it to its parent
 * GoodsReceivedNotes through an XPO association. Many interface members forward to that parent, so
 * stock, accounting, landing-cost, serial, batch, project, cost-centre and location code can treat
 * the line generically. Saving fills in a missing GL account from the creditor's posting group or
 * the stock's account preset. Property changes keep the transfer link's base-unit total and
 * reference code in step with the line, and revert a cancelled quantity that is too large. A
 * posting-period check and a save-time validation property reject notes dated outside the allowed
 * periods and new lines copied from cancelled source documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Security;
using PelriNo.Sys;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Helpers;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.BO.AP;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using PelriNo.BO.Inventory;
using PelriNo.Security;
using PelriNo.ValidationRules;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Security;
using PelriNo.Interfaces;
using PelriNo.BO.BatchNumber;

namespace PelriNo.BO.Purchase
{
    [ProcessCurrentObject(true)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [DevExpress.ExpressApp.ConditionalAppearance.Appearance("Disable_Stock_Transferred", Enabled = false, TargetItems = "Stock, CreditorItem, TransferLink", Criteria = "Not IsNull(TransferLink) Or Transferred > 0", FontColor = "Gray")]
    [DevExpress.ExpressApp.ConditionalAppearance.Appearance("UseMasterProject", Enabled = false, TargetItems = "Project", Criteria = "Not IsNull(MasterProject)", FontColor = "Gray")]
    [DevExpress.ExpressApp.ConditionalAppearance.Appearance("UseMasterLocation", Enabled = false, TargetItems = "StockLocation", Criteria = "Not IsNull(MasterLocation)", FontColor = "Gray")]
    [DevExpress.ExpressApp.ConditionalAppearance.Appearance("UseMasterCostCentre", Enabled = false, TargetItems = "CostCentre", Criteria = "Not IsNull(MasterCostCentre)", FontColor = "Gray")]
    [DevExpress.ExpressApp.ConditionalAppearance.Appearance("GoodsReceivedNoteDetails_IsTransfered", Enabled = false, TargetItems = "Qty,UOM", Criteria = "Transferred > 0 And AllowModifyTransferQty = false", FontColor = "Gray")]
    [DevExpress.ExpressApp.ConditionalAppearance.Appearance("Disable_UnitPrice", Enabled = false, TargetItems = "UnitPrice", Criteria = "Transferred > 0 And AllowChangeUnitCost = false", FontColor = "Gray")]
    [DevExpress.ExpressApp.ConditionalAppearance.Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, TargetItems = "TaxCode;WTaxCode;", Criteria = "GoodsReceivedNote.IsNonTaxInvoice = True", FontColor = "Gray")]
    [RuleGLAccountRequired]
    [RuleTransferBalance]
    [RuleIsTransferred]
    [RuleCompulsoryTransferItem("Purchase Order")]
    [RuleStockHsnRequired(StockHsnTargetModule.PurchasesModule)]
    public class GoodsReceivedNoteDetails : NonAccountPurchaseDetailBaseObject, IStockItemBase, IStockTransactionItem, IDetailBase, IBaseObject, IMultiLocation, IInventoryTransferFrom, IInventoryTransferTo, ITaxableAccountDetailItem, IAccountDetailItem, IStockPurchaseItem, IDetailProject, IDetailCostCentre, ISerialNumber, ISerialNumberStockIn, INumbering, ISupportCancelledQty, ISupportZoomIn, IDetailLocation, ILandingCost, IBatchNoIn, IBatchNo, ISupportGroupFooter, ICancelledSerialNumber, IStockInExcelImport
    {
        #region Overrides
        // XPO needs this session constructor. The session passed here is the one later used for
        // the raw SQL, the LINQ queries and the system-setting lookups in this class.
        public GoodsReceivedNoteDetails(Session session) : base(session) { }

        // Only the base setup runs here. XPO calls this once, when a new line is created, and not
        // when a line is loaded, so any defaults for new lines would belong here.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // The account is filled in on every save, but only when it is still empty, so a later save
        // keeps an account the user has chosen.
        protected override void OnSaving()
        {
            // Runs before base.OnSaving so the defaulted account is in place before the base save
            // logic runs.
            EnsurePostingAccount();
            base.OnSaving();
        }
        #endregion

        #region Method
        // Throws when the note date falls outside the posting period that applies to the current
        // user. Does nothing when the line has no parent note.
        internal void CheckPostingPeriod()
        {
            if (GoodsReceivedNote != null)
            {

                // ExecuteScalar returns the first column of the first row, or null when no row
                // matches. Only whether the result is null is used, to tell whether an active
                // first-level period exists.
                var defaultPostingPeriod = Session.ExecuteScalar("Select * from ValidPostingPeriods where IsFirstLevel = 1 and IsActive = 1");

                // The logged-in user is reloaded into this object's session by key. When this
                // yields null, both user-specific checks below are skipped and the date passes.
                var currentUser = Session.GetObjectByKey<SecuritySystemUser>(Session.GetKeyValue(SecuritySystem.CurrentUser));

                //Check User Post
                var specialPostingPeriod = Session.ExecuteScalar("Select * from ValidPostingPeriods where UserId is not null and IsActive = 1");

                // When an active first-level default period exists, the date is checked only if
                // some user-specific period also exists. With the default period alone, this
                // branch checks nothing.
                if (defaultPostingPeriod != null)
                {
                    if (currentUser != null && specialPostingPeriod != null)
                    {
                        // Matches periods whose UserId column holds the current user's key as
                        // text. For example, a user with key 5 matches rows whose UserId is "5".
                        // The query is built lazily and runs again for Count and for the Where
                        // below.
                        var validPostingPeriods = from o in new XPQuery<ValidPostingPeriods>(Session)
                                                  where o.UserId == Session.GetKeyValue(currentUser).ToString()
                                                        && o.IsActive == true
                                                  select new { o.ValidDateFrom, o.ValidDateTo } into o
                                                  select o;

                        // When the user has at least one active period, the note date must fall
                        // inside one of them. Otherwise control drops to the default-period
                        // fallback.
                        if (validPostingPeriods.Count() != 0)
                        {
                            // A user-specific period matches when the note date falls inside it,
                            // inclusive at both ends. An unset date (DateTime.MinValue) also
                            // matches, so a note with no date yet passes this check.
                            var validDate = validPostingPeriods.Where(o => (GoodsReceivedNote.GoodsReceivedNoteDate >= o.ValidDateFrom
                                                                            && GoodsReceivedNote.GoodsReceivedNoteDate <= o.ValidDateTo)
                                                                            || GoodsReceivedNote.GoodsReceivedNoteDate == DateTime.MinValue
                                                                      ).FirstOrDefault();

                            // A plain Exception is thrown, so the calling save or post stops with
                            // this message instead of a validation result.
                            if (validDate == null)
                                throw new Exception("Good Received Note Date is not in Valid Posting Period");
                        }
                        else
                        {
                            // This branch runs only when the current user has no active period of
                            // their own, even though some user has one. It falls back to the
                            // active row named '~ DEFAULT POSTING PERIOD'. If that row is missing,
                            // ExecuteScalar returns null and the cast to DateTime throws.
                            DateTime countFrom = (DateTime)Session.ExecuteScalar("Select ValidDateFrom from ValidPostingPeriods where IsActive = 1 and UserName = '~ DEFAULT POSTING PERIOD' ");

                            // The end date comes from a second, separate query on the same default
                            // row. Both dates must be non-null for the casts to succeed.
                            DateTime countTo = (DateTime)Session.ExecuteScalar("Select ValidDateTo from ValidPostingPeriods where IsActive = 1 and UserName = '~ DEFAULT POSTING PERIOD' ");

                            // Unlike the user-specific check, an unset note date is not exempt
                            // here: DateTime.MinValue is earlier than any real start date, so the
                            // check fails.
                            if (GoodsReceivedNote.GoodsReceivedNoteDate < countFrom || GoodsReceivedNote.GoodsReceivedNoteDate > countTo)
                                throw new Exception("Good Received Note Date is not in Valid Posting Period");
                        }
                    }
                }
                else if (specialPostingPeriod != null)
                {
                    // Reached when no active first-level period exists but some user has one.
                    // Unlike the branch above, a user with no period of their own is not checked
                    // at all. For example, user A has a period and user B has none, so B's note
                    // date passes whatever it is.
                    if (currentUser != null)
                    {
                        var validPostingPeriods = from o in new XPQuery<ValidPostingPeriods>(Session)
                                                  where o.UserId == Session.GetKeyValue(currentUser).ToString()
                                                        && o.IsActive == true
                                                  select new { o.ValidDateFrom, o.ValidDateTo } into o
                                                  select o;

                        // The same date test as the first branch, including the exemption for an
                        // unset date.
                        if (validPostingPeriods.Count() != 0)
                        {
                            var validDate = validPostingPeriods.Where(o => (GoodsReceivedNote.GoodsReceivedNoteDate >= o.ValidDateFrom
                                                                            && GoodsReceivedNote.GoodsReceivedNoteDate <= o.ValidDateTo) 
                                                                            || GoodsReceivedNote.GoodsReceivedNoteDate == DateTime.MinValue
                                                                      ).FirstOrDefault();

                            // Thrown when none of the user's active periods contains the note
                            // date.
                            if (validDate == null)
                                throw new Exception("Good Received Note Date is not in Valid Posting Period");
                        }
                    }
                }
            }
        }

        // Called from OnSaving, and internal, so other code in this assembly can also default the
        // account before save. Example: creditor group purchase account X and stock preset
        // purchase account Y give X; with no creditor group, Y.
        internal void EnsurePostingAccount()
        {
            // An account that is already set is never overwritten.
            if (GLAccount == null)
            {
                // A creditor posting group takes priority, but only when the stock also has an
                // account preset. Without a preset the creditor group is ignored and GLAccount
                // stays null.
                if (GoodsReceivedNote?.Creditor?.PostingAccountGroup != null && Stock?.StockAccountPreset != null)
                    GLAccount = GoodsReceivedNote.Creditor.PostingAccountGroup.PurchaseAccount;
                else if(Stock?.StockAccountPreset != null)
                    GLAccount = Stock.StockAccountPreset.PurchaseAccount;
            }
        }
        
        // The handling below depends on the property name, and every change still reaches the base
        // handler at the end.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Both UOM and quantity changes recompute the link total, because the base-unit amount
            // is the rate times the quantity.
            if (propertyName == "UOM" || propertyName == "Qty")
            {
                if (_TransferLink != null)
                {
                    // Keeps the link's base-unit total in step with the line. Example: UOM rate 12
                    // with Qty 3 gives 36; no UOM gives 0.
                    _TransferLink.TransferredBaseUnit = UOM == null ? 0m : UOM.Rate * Qty;
                }
            }
            else if (propertyName == "CancelledQty")
            {
                // Rejects a cancelled quantity larger than the line quantity, or larger than the
                // base-unit quantity still untransferred. The old value is written straight to the
                // field to avoid firing OnChanged again. Example: Qty 10, rate 1, Transferred 8
                // means a CancelledQty above 2 reverts. Without a UOM only the line quantity is checked.
                if (CancelledQty > Qty || (UOM != null && CancelledQty * UOM.Rate > (Qty * UOM.Rate) - Transferred))
                    fCancelledQty = decimal.Parse(oldValue.ToString());

            }
            else if (propertyName == nameof(RefTransferFrom) || propertyName == nameof(TransferLink))
            {
                // RefTransferFrom is always overwritten from the link, so it cannot be set
                // independently while a link exists, and it is cleared when the link is removed.
                if (_TransferLink != null)
                    RefTransferFrom = _TransferLink.FromDocCode;
                else
                    RefTransferFrom = null;
            }
            // This runs last, for every property, after the checks and updates above.
            base.OnChanged(propertyName, oldValue, newValue);
        }
        #endregion

        #region Field
        private GoodsReceivedNotes fGoodsReceivedNote;
        private DateTime fRequireDate;
        // Holds the cancelled quantity in line units. It is written directly by OnChanged when a
        // cancelled quantity is rejected.
        private decimal fCancelledQty;
        private decimal _CostD;
        private decimal _CostC;
        private decimal _CostB;
        private decimal _CostA;
        private decimal _CostDLocal;
        private decimal _CostCLocal;
        private decimal _CostBLocal;
        private decimal _CostALocal;
        // Holds the quantity already transferred out of this line, in base units. The CancelledQty
        // check compares it with Qty times the UOM rate.
        private decimal _Transferred;
        // Holds the link to the source document line. It is backed by the aggregated TransferLink
        // property, and OnChanged reads it directly to update the base-unit total and
        // RefTransferFrom.
        private PurchaseTransferLink _TransferLink;
        private string _RefTransferFrom;
        private StockInOutSerialNoType _StockType;
        private StockBatchNumbers fStockBatchNumber;
        private bool _IsBatchNoRequired;
        #endregion

        #region Property
        // Saved in the GoodsReceivedNoteId column. A note can own many lines. The class uses this
        // property for MasterObject, the master project, location and cost centre, and every
        // IDocBase member, so most of those return null or throw while it is unset.
        [VisibleInListView(false)]
        [Persistent("GoodsReceivedNoteId")]
        [Association("GoodsReceivedNoteDetailsReferencesGoodsReceivedNotes")]
        public GoodsReceivedNotes GoodsReceivedNote
        {
            get { return fGoodsReceivedNote; }
            set { SetPropertyValue<GoodsReceivedNotes>("GoodsReceivedNote", ref fGoodsReceivedNote, value); }
        }

        // Example: currency rate 4.2 and UnitPrice 10 give 42.
        [VisibleInListView(false)]
        [NonPersistent]
        public decimal LUnitPrice
        {
            // Converts the unit price to local currency. Throws if the line has no parent note.
            get { return GoodsReceivedNote.CurrencyRate * UnitPrice; }
        }
   
        [VisibleInListView(false)]
        public DateTime RequireDate
        {
            get { return fRequireDate; }
            set { SetPropertyValue<DateTime>("RequireDate", ref fRequireDate, value); }
        }

        // Changes pass through OnChanged. A value above Qty, or above the untransferred base-unit
        // balance, is put back to the old value.
        [VisibleInListView(false)]
        public decimal CancelledQty
        {
            get { return fCancelledQty; }
            set { SetPropertyValue<decimal>("CancelledQty", ref fCancelledQty, value); }
        }

        // CostA to CostD are persisted and shown only when the purchase-costing module is enabled.
        // They are hidden from list and detail views, and this class stores them without any
        // calculation.
        [SysaVelModule2Member(ModuleValue2.PurchaseCosting)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostA
        {
            get { return _CostA; }
            set
            {
                SetPropertyValue("CostA", ref _CostA, value);
            }
        }

        [SysaVelModule2Member(ModuleValue2.PurchaseCosting)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostB
        {
            get { return _CostB; }
            set
            {
                SetPropertyValue("CostB", ref _CostB, value);
            }
        }

        [SysaVelModule2Member(ModuleValue2.PurchaseCosting)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostC
        {
            get { return _CostC; }
            set
            {
                SetPropertyValue("CostC", ref _CostC, value);

            }
        }

        [SysaVelModule2Member(ModuleValue2.PurchaseCosting)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember(Index = 40)]
        public decimal CostD
        {
            get { return _CostD; }
            set 
            {
                SetPropertyValue("CostD", ref _CostD, value);
            }
        }

        // The Local cost values are not persisted, so they start at zero after each load. Nothing
        // in this class derives them from CostA to CostD.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent]
        [Browsable(false)]
        public decimal CostALocal
        {
            get { return _CostALocal; }
            set { SetPropertyValue("CostALocal", ref _CostALocal, value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent]
        [Browsable(false)]
        public decimal CostBLocal
        {
            get { return _CostBLocal; }
            set { SetPropertyValue("CostBLocal", ref _CostBLocal, value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent]
        [Browsable(false)]
        public decimal CostCLocal
        {
            get { return _CostCLocal; }
            set { SetPropertyValue("CostCLocal", ref _CostCLocal, value); }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonPersistent]
        [Browsable(false)]
        public decimal CostDLocal
        {
            get { return _CostDLocal; }
            set { SetPropertyValue("CostDLocal", ref _CostDLocal, value); }
        }

        decimal ILandingCost.CurrencyRate
        {
            // Throws if the line has no parent note.
            get { return GoodsReceivedNote.CurrencyRate; }
        }

        IDocBase ILandingCost.Doc
        {
            get { return GoodsReceivedNote; }
        }

        // Example: Qty 10, CancelledQty 3 and UnitPrice 5 give 35. Transferred does not reduce
        // this amount.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal ExcludeTaxAmount
        {
            // Untransferred value in document currency: the quantity not cancelled times the unit
            // price, never negative.
            get { if (BalanceQty > 0) return (BalanceQty * UnitPrice); else return 0; }
        }

        //for inventory transfer
        [NonCloneable]
        [NonKIVAuditable]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [EditorAlias("QtyPropertyEditor")]
        public decimal Transferred
        {
            get { return _Transferred; }
            // Once this is above zero, the appearance rules lock Stock, CreditorItem and
            // TransferLink. Qty, UOM and UnitPrice are locked too unless the setting or permission
            // allows changes. It is marked NonCloneable, so a cloned line starts at zero.
            set { SetPropertyValue("Transferred", ref _Transferred, value); }
        }

        // Example: Qty 5 with CancelledQty 7 gives 0 instead of -2. Qty 5 with CancelledQty 2
        // gives 3.
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal BalanceQty
        {
            // Clamped at zero so that over-cancellation never yields a negative balance.
            get { if (Qty - CancelledQty < 0) return 0; else return  Qty - CancelledQty; }
        }

        [NonPersistent]
        [Browsable(false)]
        public bool AllowModifyTransferQty
        {
            // These read system settings on every access, with false as the default when no
            // setting exists.
            get { return SystemData.GetSystemData<bool>(Session, "AllowModifyGoodsReceievedNoteTransferQty", false); }
        }

        // Feeds the Disable_UnitPrice appearance rule, which locks the unit price of a transferred
        // line when this is false.
        [NonPersistent]
        [Browsable(false)]
        public bool AllowChangeUnitCost
        {
            get
            {
                // Permission is resolved through the object space that holds this object.
                IObjectSpace os = XPObjectSpace.FindObjectSpaceByObject(this);

                return UnitCostSecurityHelper.CanChangeUnitCost(os, typeof(GoodsReceivedNotes));
            }
        }

        [NonPersistent]
        [Browsable(false)]
        public bool AllowTransferGreaterOutstandingQty
        {
            // Read from system settings on each access, with false as the default when the setting
            // is missing.
            get { return SystemData.GetSystemData<bool>(Session, "AllowTransferGoodsReceievedNoteGreaterThanOutstandingQty", false); }
        }

        [NonPersistent]
        [Browsable(false)]
        public bool CompulsoryTransferItem
        {
            get { return SystemData.GetSystemData<bool>(Session, "GoodsReceivedNoteMustTransferFromPurchaseOrder", false); }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public bool IsTransferItem
        {
            // A link without a source key still locks fields through the appearance rule, because
            // that rule only checks that TransferLink is not null.
            get
            {
                // A line counts as transferred only when its link carries a source key; a link
                // without one does not count.
                if (TransferLink?.SourceKey == null)
                    return false;

                return true;
            }
        }

        // Aggregated, so the link object belongs to this line and is saved with it. Setting this
        // property triggers OnChanged, which copies the link's FromDocCode into RefTransferFrom.
        [Aggregated]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [NonCloneable]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public PurchaseTransferLink TransferLink
        {
            get { return _TransferLink; }
            set
            {
                SetPropertyValue("TransferLink", ref _TransferLink, value);
            }
        }

        // Holds at most 30 characters and is read-only in the UI. OnChanged rewrites it from
        // TransferLink, so direct writes do not last while a link exists.
        [Persistent("RefTransferFrom")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(30)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "false")]
        [ImmediatePostData]
        public string RefTransferFrom
        {
            get { return _RefTransferFrom; }
            set
            {
                SetPropertyValue("RefTransferFrom", ref _RefTransferFrom, value);
            }
        }

        IInventoryTransferLink IInventoryTransferTo.TransferLink
        {
            get { return TransferLink; }
            // Any link that is not a PurchaseTransferLink becomes null.
            set { TransferLink = value as PurchaseTransferLink; }
        }

        IDocBase IAccountDetailItem.Doc
        {
            get { return GoodsReceivedNote; }
        }

        // Only a GoodsReceivedNotes can be a master. Any other master object becomes null here.
        protected override IMasterObject MasterObject
        {
            get { return GoodsReceivedNote; }
            set { GoodsReceivedNote = value as GoodsReceivedNotes; }
        }

        Stocks IStockPurchaseItem.Stock
        {
            get { return Stock; }
        }

        UOMs IStockPurchaseItem.UOM
        {
            get { return UOM; }
            set { UOM = value; }
        }

        decimal IStockPurchaseItem.Price
        {
            get { return UnitPrice; }
            set { UnitPrice = value; }
        }

        // Unlike LUnitPrice, this returns null instead of throwing when the line has no parent
        // note.
        Creditors IStockPurchaseItem.Creditor
        {
            get { return GoodsReceivedNote == null ? null : GoodsReceivedNote.Creditor; }
        }

        IDocBase IStockPurchaseItem.Doc
        {
            get { return GoodsReceivedNote; }
        }

        StockPurchasePriceType IStockPurchaseItem.PriceType
        {
            // Purchase price lookups always treat this line as a goods-received price, whatever
            // the note's source.
            get { return StockPurchasePriceType.GRN; }
        }

        CreditorItems IStockPurchaseItem.CreditorItem
        {
            get { return CreditorItem; }
            set { CreditorItem = value; }
        }

        // When this is non-null, the UseMasterProject rule locks the line's own Project.
        [NonPersistent]
        [Browsable(false)]
        public Project MasterProject
        {
            get { return GoodsReceivedNote == null ? null : GoodsReceivedNote.Project; }
        }

        Project IDetailProject.Project
        {
            get { return this.Project; }
            set { this.Project = value; }
        }

        IMasterProject IDetailProject.MasterObject
        {
            get { return GoodsReceivedNote; }
        }
        
        // When this is non-null, the UseMasterCostCentre rule locks the line's own CostCentre.
        [NonPersistent]
        [Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return GoodsReceivedNote == null ? null : GoodsReceivedNote.CostCentre; }
        }

        CostCentre IDetailCostCentre.CostCentre
        {
            get { return this.CostCentre; }
            set { this.CostCentre = value; }
        }

        IMasterCostCentre IDetailCostCentre.MasterObject
        {
            get { return GoodsReceivedNote; }
        }

        #region IMultiLocation
        // When this is non-null, the UseMasterLocation rule locks the line's own StockLocation.
        [NonPersistent]
        [Browsable(false)]
        public StockLocations MasterLocation
        {
            get { return GoodsReceivedNote == null ? null : GoodsReceivedNote.StockLocation; }
        }

        StockLocations IDetailLocation.Location
        {
            get { return this.StockLocation; }
            set { this.StockLocation = value; }
        }

        IMasterLocation IDetailLocation.MasterObject
        {
            get { return GoodsReceivedNote; }
        }
        #endregion

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase ISerialNumber.Doc
        {
            get
            {
                return GoodsReceivedNote;
            }
        }

        #region ISerialNumberStockIn
        // The appearance rule has no criteria, so this field is always read-only in the UI. It can
        // still be set in code or by Excel import.
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("StockType", Enabled = false)]
        [ExcelTemplateMember]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue(nameof(StockType), ref _StockType, value); }
        }

        // Delayed, so the unlimited-size text is loaded from the database only when first read.
        // This keeps list loading light for lines with long serial lists.
        [Delayed(true)]
        [Size(SizeAttribute.Unlimited)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("SerialNumber", Enabled  = false)]
        [ExcelTemplateMember]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>("SerialNumber"); }
            set { SetDelayedPropertyValue<string>("SerialNumber", value); }
        }

        [Size(SizeAttribute.Unlimited)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef1"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef1", value); }
        }

        [Size(SizeAttribute.Unlimited)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>("SerialNumberRef2"); }
            set { SetDelayedPropertyValue<string>("SerialNumberRef2", value); }
        }

        // Expands the stored serial text again on every read, so it always reflects the current
        // SerialNumber. It is never stored.
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string SerialNumberRange
        {
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    // Expands the stored serial text into individual numbers joined by commas.
                    List<string> list = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
                    return string.Join(",", list);
                }

                return "";
            }
        }

        // The grid column shows "Yes" when serial numbers exist and nothing otherwise. The custom
        // serial-number editor is attached here, and ImmediatePostData sends edits to the server
        // straight away.
        [NonPersistent]
        [DevExpress.Xpo.DisplayName("Serial No")]
        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        public string SerialNoCol
        {
            // Shows "Yes" as a marker only; the serial numbers themselves live in SerialNumber.
            get
            {
                if (!string.IsNullOrEmpty(SerialNumber))
                    return "Yes";

                return "";
            }
            set { SetPropertyValue(nameof(SerialNoCol), value); }
        }
        #endregion

        // Read-only in the UI. It is stored through delayed accessors like SerialNumber, so its
        // text is read from the database only when needed.
        [Size(SizeAttribute.Unlimited)]
        [SysaVelModule1Member(ModuleValue.SerialNo)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [ImmediatePostData]
        public string CancelledSerialNumber
        {
            get { return GetDelayedPropertyValue<string>("CancelledSerialNumber"); }
            set { SetDelayedPropertyValue<string>("CancelledSerialNumber", value); }
        }

        // The lookup is filtered by StockBatchNumberCriteria. The field is disabled when there is
        // no stock or the stock does not use batch numbers. It is required on save only while
        // IsBatchNoRequired is true.
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
        [ExcelTemplateMember]
        [Persistent("StockBatchNumberId")]
        [ImmediatePostData]
        [NonCloneable]
        [DevExpress.Xpo.DisplayName("Batch No")]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [SysaVelModule2Member(ModuleValue2.BatchNo)]
        [RuleRequiredField(nameof(GoodsReceivedNoteDetails) + "_" + nameof(StockBatchNumber) + "_" + "Required", DefaultContexts.Save, TargetCriteria = nameof(IsBatchNoRequired))]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set { SetPropertyValue<StockBatchNumbers>(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        }

        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria
        {
            // Recomputed on each access from the current Stock, so the batch number lookup follows
            // changes to Stock.
            get { return StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock); }
        }

        [NonPersistent]
        [Browsable(false)]
        [ImmediatePostData]
        public bool IsBatchNoRequired
        {
            // Not persisted and never set in this class, so it resets to false after reload unless
            // something outside sets it. It controls whether the batch number is required on save.
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        IDocBase IBatchNo.Doc
        {
            get { return GoodsReceivedNote; }
        }

        // Marks every line of this type as a stock-in posting for the base class's stock logic.
        protected override StockPostingType PostingType
        {
            get { return StockPostingType.StockIn; }
        }
        string ISupportZoomIn.ZoomInObjectKey
        {
            // Throws if the line has no parent note.
            get { return GoodsReceivedNote.Id.ToString(); }
        }

        // The validation rule fails the save with the shown message when this returns false.
        [Browsable(false)]
        [NonPersistent]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This item is transferred from other documents. The source document has been cancelled.", ResultType = ValidationResultType.Error)]
        public bool DisallowSaveCancelledTransferredFrom
        {
            get
            {
                bool allowSave = true;
                // Only new lines are checked, so existing lines stay saveable after their source
                // is later cancelled. Each source's cancellation flag is read from the database by
                // Id, so the current stored state decides. The requisition is checked only if the
                // order check passed.
                if (Session.IsNewObject(this))
                {
                    // Example: a new line linked to an order whose stored IsCancelled is true
                    // gives false, and the requisition query is skipped. A line with no link, or a
                    // link with neither source, stays saveable.
                    if (TransferLink?.PurchaseOrderDetail?.PurchaseOrder != null)
                    {
                        // FirstOrDefault yields false when the row is not found, which allows the
                        // save.
                        allowSave = !(from o in new XPQuery<PurchaseOrders>(Session)
                                      where o.Id == TransferLink.PurchaseOrderDetail.PurchaseOrder.Id
                                      select o.IsCancelled).FirstOrDefault();
                    }

                    if (allowSave && TransferLink?.PurchaseRequisitionDetail?.PurchaseRequisition != null)
                    {
                        allowSave = !(from o in new XPQuery<PurchaseRequisitions>(Session)
                                      where o.Id == TransferLink.PurchaseRequisitionDetail.PurchaseRequisition.Id
                                      select o.IsCancelled).FirstOrDefault();
                    }
                }

                // Existing lines reach here with true, because the cancellation checks above run
                // only for new objects.
                return allowSave;
            }
        }
        #endregion
    }
}
