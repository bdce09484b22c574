/*
 * Defines a stored business object that gathers six general-ledger account references for stock
 * sales, sales returns, cash sales, purchases, purchase returns and accrued purchases, identified
 * by a unique preset code. Each account can only be picked from accounts matching the same
 * data-source criteria, and each has a read-only companion string that shows the account's
 * description. The accrued purchase account has no required-field rule of its own. The computed
 * AccruedPurchaseAccountRequired property makes it mandatory only while the accrual module check
 * reports enabled. The IsDefault flag is read back by GetDefault, which returns one match, and by
 * GetCurrentDefaultObjects, which returns all matches.
 */
using System;
using System.Collections;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.Collections.Generic;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;   
using DevExpress.ExpressApp.Editors;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.BO.GL;
using PelriNo.ValidationRules;
using PelriNo.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Common;
using PelriNo.Helper;
using DevExpress.ExpressApp.Notifications;
using PelriNo.Sys.Attributes;
using Xpand.Utils.Attributes;
using DevExpress.ExpressApp.ConditionalAppearance;

namespace PelriNo.BO.Stock
{
    
    /// <summary>
    /// The Appearance rule colours the six read-only name properties blue so the account
    /// descriptions stand apart from the editable account lookups.
    /// </summary>
    [SysaVelStarterPackModule("")]
    [SysaVelModule( ModuleValue.StockReorder, ModuleValue.StockMultiUOMs, ModuleValue.StockSalesAccPreset)]
    [NavigationItem("Stocks"), VisibleInReports, System.ComponentModel.DisplayName("Stock Account Preset"),
        ImageName("StockPostingAccounts"), DefaultProperty("PresetCode"), FriendlyKeyProperty("PresetCode"), 
        RuleObjectNotInUse, SalesPermissions("Navigate;Read"), PurchasePermissions("Navigate;Read"), ManagerPermissions("Navigate;Read"),
        Appearance("HighLightAccountName", FontColor = "Blue", TargetItems = "SalesAccountName,SalesReturnAccountName,CashSalesAccountName,PurchaseAccountName,PurchaseReturnAccountName,AccruedPurchaseAccountName"),OnlineVideo(typeof(StockAccountPresets))]
    public class StockAccountPresets : XPBaseObject, ISupportDefault, INotifyMessage
    {
        /// <summary>
        /// XPO needs this session-taking constructor to create and load instances, so it must stay.
        /// </summary>
        public StockAccountPresets(Session session)
            : base(session)
        {
        }
        /// <summary>
        /// Only calls the base implementation; nothing is initialised here, so IsDefault starts
        /// false and all accounts start null on new objects.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        /// <summary>
        /// Backing field of the key; Key(true) makes XPO generate the Guid when the object is
        /// saved.
        /// </summary>
        private Guid fId;
        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue("Id", ref fId, value);
            }
        }
        /// <summary>
        /// Validation blocks saving unless the code is present and unique among presets, and it is
        /// limited to 20 characters in storage.
        /// </summary>
        private string fPresetCode;
        [Size(20), RuleRequiredField, RuleUniqueValue, ExcelTemplateMember]
        public string PresetCode
        {
            get
            {
                return fPresetCode;
            }
            set
            {
                SetPropertyValue("PresetCode", ref fPresetCode, value);
            }
        }
        private string fDescription;
        [RuleRequiredField,ExcelTemplateMember]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue("Description", ref fDescription, value);
            }
        }
        /// <summary>
        /// The lookup criteria only offer accounts that are active and are not sub-accounts, and
        /// that either have no SpecialAccount or whose SpecialAccount Id is in the listed set. The
        /// other five account properties repeat the same criteria.
        /// </summary>
        private GLAccount fSalesAccount;
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false), Persistent("SalesAccountId"), RuleRequiredField,ExcelTemplateMember]
        public GLAccount SalesAccount
        {
            get
            {
                return fSalesAccount;
            }
            set
            {
                SetPropertyValue("SalesAccount", ref fSalesAccount, value);
            }
        }
        /// <summary>
        /// Read from the backing field on every access and never stored. It returns an empty string
        /// rather than null when no account is set, so views and reports need no null check.
        /// </summary>
        [NonPersistent, VisibleInListView(false)]
        public string SalesAccountName
        {
            get { return this.fSalesAccount != null ? this.fSalesAccount.Description : ""; }
        }
        private GLAccount fSalesReturnAccount;
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false), Persistent("SalesReturnAccountId"), RuleRequiredField,ExcelTemplateMember]
        public GLAccount SalesReturnAccount
        {
            get
            {
                return fSalesReturnAccount;
            }
            set
            {
                SetPropertyValue("SalesReturnAccount", ref fSalesReturnAccount, value);
            }
        }
        [NonPersistent, VisibleInListView(false)]
        public string SalesReturnAccountName
        {
            get { return this.fSalesReturnAccount != null ? this.fSalesReturnAccount.Description : ""; }
        }
        /// <summary>
        /// Required and filtered like SalesAccount; only its display label differs.
        /// </summary>
        private GLAccount fCashSalesAccount;
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false), Persistent("CashSalesAccountId"), DevExpress.Xpo.DisplayName("Cash Sales Acc"), RuleRequiredField, ExcelTemplateMember]
        public GLAccount CashSalesAccount
        {
            get
            {
                return fCashSalesAccount;
            }
            set
            {
                SetPropertyValue("CashSalesAccount", ref fCashSalesAccount, value);
            }
        }
        [NonPersistent, VisibleInListView(false)]
        public string CashSalesAccountName
        {
            get { return this.fCashSalesAccount != null ? this.fCashSalesAccount.Description : ""; }
        }
        private GLAccount fPurchaseAccount;
       
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false), Persistent("PurchaseAccountId"), RuleRequiredField, ExcelTemplateMember]
        public GLAccount PurchaseAccount
        {
            get
            {
                return fPurchaseAccount;
            }
            set
            {
                SetPropertyValue("PurchaseAccount", ref fPurchaseAccount, value);
            }
        }
        [NonPersistent, VisibleInListView(false)]
        public string PurchaseAccountName
        {
            get { return this.fPurchaseAccount != null ? this.fPurchaseAccount.Description : ""; }
        }
        private GLAccount fPurchaseReturnAccount;
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false), Persistent("PurchaseReturnAccountId"), RuleRequiredField, ExcelTemplateMember]
        public GLAccount PurchaseReturnAccount
        {
            get
            {
                return fPurchaseReturnAccount;
            }
            set
            {
                SetPropertyValue("PurchaseReturnAccount", ref fPurchaseReturnAccount, value);
            }
        }
        [NonPersistent, VisibleInListView(false)]
        public string PurchaseReturnAccountName
        {
            get { return this.fPurchaseReturnAccount != null ? this.fPurchaseReturnAccount.Description : ""; }
        }
        //Accrual Enhancement
        private GLAccount fAccruedPurchaseAccount;
        /// <summary>
        /// Unlike the five accounts above it has no RuleRequiredField, so saving with it empty is
        /// allowed unless AccruedPurchaseAccountRequired fails.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [VisibleInListView(false), Persistent("AccruedPurchaseAccountId"), ExcelTemplateMember,SysaVelModule2Member(ModuleValue2.AccrualEnhancement), Appearance("AccruedPurchaseAccount", Visibility = ViewItemVisibility.Show, Criteria = "IsPostAsAcruedModEnabled = False")]
        public GLAccount AccruedPurchaseAccount
        {
            get
            {
                return fAccruedPurchaseAccount;
            }
            set
            {
                SetPropertyValue("AccruedPurchaseAccount", ref fAccruedPurchaseAccount, value);
            }
        }
        //For validation when no accounts are mapped for Accrual
        [NonPersistent,Browsable(false), RuleFromBoolProperty(CustomMessageTemplate = "\"Accrued Purchase Account\" must not be empty.", ResultType = ValidationResultType.Error)]
        public bool AccruedPurchaseAccountRequired
        {
            // Validation raises the custom error when this returns false. With the module enabled
            // and no account set it returns false; with the module disabled it returns true
            // whatever the account holds.
            get
            {
                return (IsPostAsAcruedModEnabled) ? AccruedPurchaseAccount != null : true;

            }
        }
        
        /// <summary>
        /// Same empty-string fallback as the other name properties, tied to the accrual module
        /// member attribute.
        /// </summary>
        [NonPersistent, VisibleInListView(false),SysaVelModule2Member(ModuleValue2.AccrualEnhancement)]
        public string AccruedPurchaseAccountName
        {
            get { return this.fAccruedPurchaseAccount != null ? this.fAccruedPurchaseAccount.Description : ""; }
        }

        /// <summary>
        /// Not stored; the module state is queried again on every read, so validation and the
        /// appearance criteria follow the current module setting.
        /// </summary>
        [NonPersistent,VisibleInListView(false),VisibleInDetailView(false)]
        public bool IsPostAsAcruedModEnabled
        {
            get
            {
                return SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.AccrualEnhancement, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.Stock);
            }
        }
        /// <summary>
        /// Nothing in this class clears the flag on other presets when one is set. More than one
        /// preset can be marked default, and the two lookup methods below handle that case
        /// differently.
        /// </summary>
        private bool fIsDefault;
        [DevExpress.Xpo.DisplayName("Default")]
        public bool IsDefault
        {
            get
            {
                return fIsDefault;
            }
            set
            {
                SetPropertyValue("IsDefault", ref fIsDefault, value);
            }
        }
        /// <summary>
        /// One-to-many side of the association; XPO loads the linked Stocks on first access and
        /// keeps the collection in step with each stock's back reference.
        /// </summary>
        [SerializationStrategy(SerializeStrategy.Full), Association("StockAccountPreset-Stocks")]
        public XPCollection<Stocks> Stocks
        {
            get
            {
                return GetCollection<Stocks>("Stocks");
            }
        }
        /// <summary>
        /// Returns one preset whose IsDefault is true, or null when none is flagged. If several are
        /// flagged, which one comes back is not fixed by this criteria.
        /// </summary>
        public static StockAccountPresets GetDefault(Session session)
        {
            return session.FindObject<StockAccountPresets>(CriteriaOperator.And(new BinaryOperator("IsDefault", true)));
        }
        /// <summary>
        /// Returns every preset flagged as default as an array, which is empty when none is
        /// flagged. Callers can use the result to find and clear an existing default before a new
        /// one is set.
        /// </summary>
        public IList<ISupportDefault> GetCurrentDefaultObjects()
        {
            return new XPQuery<StockAccountPresets>(this.Session).Where(o => o.IsDefault).ToArray();
        }

        /// <summary>
        /// Not stored, so any text placed here exists only for the life of this instance. It is
        /// hidden from both views and styled bold red when shown through its label editor.
        /// </summary>
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false), Appearance("WebNotifyMsg", FontStyle = System.Drawing.FontStyle.Bold, FontColor = "Red")]
        public string Message { get; set; }
    }
}
