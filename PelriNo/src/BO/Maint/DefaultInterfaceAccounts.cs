/*
 * Maps each default interface account type, an integer-backed DIAType, to a general ledger
 * account. DefaultInterfaceAccounts is the stored row, keyed by the DIAType value itself, and
 * GetDIA reads an account from it by type. DefaultInterfaceAccountMatrix is a non-persistent
 * editor: PopulateMatrixItems builds one DefaultInterfaceAccountItem per type that the enabled
 * modules allow and copies in any stored account, and SaveChanges writes the items back to
 * DefaultInterfaceAccounts rows. Each item raises ItemChanged when its account is set, and the
 * matrix forwards that as Changed. Both row classes derive Category and the lookup filter from the
 * type with identical switch tables.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Common;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint {
    /// <summary>
    /// Stored row whose Id equals a DIAType value cast to int, so a type has at most one row and
    /// GetObjectByKey finds it by that number. The New action is hidden, so rows are created by
    /// code such as the matrix's SaveChanges rather than from the list view.
    /// </summary>
    [ImageName("BO_COA")]
    [DisplayName("Default Interface Accounts")]
    [Appearance("HiddenActions", AppearanceItemType = "Action", TargetItems = "New", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
    public class DefaultInterfaceAccounts: XPBaseObject {
        private int fId;
        private PelriNo.Common.DIACategory fCategory;
        private GLAccount fGLAccount;

        public DefaultInterfaceAccounts(Session session) : base(session) { }

        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        /// <summary>
        /// Finds the row whose Id is the type's integer value and returns its account, or null when
        /// there is no row or the row has no account. Session.Query runs against the data store, so
        /// a row created or changed in this session but not yet committed is not seen here.
        /// </summary>
        public static GLAccount GetDIA(PelriNo.Common.DIAType diaType, Session session) {
            var result = session.Query<DefaultInterfaceAccounts>().Where(o => o.Id == (int)diaType)
                    .Select(o => o.GLAccount).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Key(false) means XPO does not generate the key; callers set it to the DIAType value, as
        /// SaveChanges does.
        /// </summary>
        [Key(false)]
        [Browsable(false)]
        public int Id {
            get {
                return fId;
            }
            set {
                SetPropertyValue<int>("Id", ref fId, value);
            }
        }

        [NonPersistent]
        [ModelDefault("AllowEdit", "False")]
        public string DIA {
            // Turns the enum name for Id into words by putting a space at three kinds of boundary:
            // an uppercase letter before an uppercase-then-lowercase pair, a non-uppercase
            // character before an uppercase letter, and a letter before a non-letter. For example
            // UnrealisedForexGainGL becomes Unrealised Forex Gain GL and DeferredInputVAT becomes
            // Deferred Input VAT. IgnorePatternWhitespace makes the spaces around the alternation
            // bars layout only, not part of the match. An Id with no enum name gives null.
            get {
                string rawText = Enum.GetName(typeof(PelriNo.Common.DIAType), Id);

                if (!string.IsNullOrEmpty(rawText)) {
                    Regex r = new Regex(@"(?<=[A-Z])(?=[A-Z][a-z]) | (?<=[^A-Z])(?=[A-Z]) | (?<=[A-Za-z])(?=[^A-Za-z])",
                        RegexOptions.IgnorePatternWhitespace);

                    return string.Format("{0}", r.Replace(rawText, " "));
                } else {
                    return null;
                }
            }
        }

        [ModelDefault("AllowEdit", "False")]
        public PelriNo.Common.DIACategory Category {
            // The getter derives the category from Id alone on each read and does not read
            // fCategory. Any type not listed, NONE included, falls to LandingCost.
            get {
                switch (Id) {
                    case (int)DIAType.BankAccount:
                    case (int)DIAType.BankCharges:
                    case (int)DIAType.DebtorControlAccount:
                    case (int)DIAType.CreditorControlAccount:
                    case (int)DIAType.UnrealisedForexGain:
                    case (int)DIAType.UnrealisedForexLoss:
                    case (int)DIAType.DebtorControlForeignExchangeAccount:
                    case (int)DIAType.CreditorControlForeignExchangeAccount:
                    case (int)DIAType.RoundingAdjustment:
                    case (int)DIAType.AccruedAccountsPayable:
                    case (int)DIAType.DebtorDepositAccount:
                    case (int)DIAType.CreditorDepositAccount:
                    case (int)DIAType.FinanceChargeAccount:
                    case (int)DIAType.UnrealisedForexGainGL:
                    case (int)DIAType.UnrealisedForexLossGL:
                        return PelriNo.Common.DIACategory.General;
                    case (int)DIAType.CashFromCashSales:
                    case (int)DIAType.CreditSalesReturns:
                        return PelriNo.Common.DIACategory.Sales;
                    case (int)DIAType.CashFromCashPurchase:
                        return PelriNo.Common.DIACategory.Purchases;
                    case (int)DIAType.DeferredInputVAT:
                    case (int)DIAType.DeferredOutputVAT:
                        return PelriNo.Common.DIACategory.VAT;
                    default:
                        return PelriNo.Common.DIACategory.LandingCost;
                }
            }
            set {
                SetPropertyValue<PelriNo.Common.DIACategory>("Category", ref fCategory, value);
            }
        }
        /// <summary>
        /// DataSourceCriteriaProperty points the account lookup at LookUpCriteria, so the accounts
        /// offered depend on this row's type.
        /// </summary>
        [ImmediatePostData]
        [DataSourceCriteriaProperty("LookUpCriteria")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Account")]
        [Persistent("GLAccountId")]
        public GLAccount GLAccount {
            get {
                return fGLAccount;
            }
            set {
                SetPropertyValue<GLAccount>("GLAccount", ref fGLAccount, value);
            }
        }

        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("DIA.Description", FontColor = "Blue", FontStyle = FontStyle.Bold)]
        public string Description {
            // Empty string rather than null when no account is set; otherwise the account's own
            // description.
            get { return GLAccount == null ? "" : GLAccount.Description; }
        }

        [Browsable(false)]
        public DevExpress.Data.Filtering.CriteriaOperator LookUpCriteria {
            // Builds the filter as criteria text and parses it on each read. Debtor and creditor
            // control types admit only active accounts with no children in the chart and special
            // account 8 or 6; bank and both cash types admit active top-level accounts with
            // special account 3, 4 or 5; the deposit types require 16; every other type allows
            // active top-level accounts with no special account or one from the fixed list.
            get {
                string filterString = string.Empty;
                switch (Id) {
                    case (int)DIAType.DebtorControlAccount:
                        filterString = "IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false";
                        break;
                    case (int)DIAType.CreditorControlAccount:
                        filterString = "IsActive = True AND SpecialAccount.Id = 6 AND HasChildInCoa = false";
                        break;
                    case (int)DIAType.BankAccount:
                        filterString = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)";
                        break;
                    case (int)DIAType.CashFromCashSales:
                    case (int)DIAType.CashFromCashPurchase:
                        filterString = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)";
                        break;
                    case (int)DIAType.DebtorDepositAccount:
                    case (int)DIAType.CreditorDepositAccount:
                        filterString = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 16";
                        break;
                    default:
                        filterString = "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))";
                        break;
                }

                return DevExpress.Data.Filtering.CriteriaOperator.Parse(filterString);
            }
        }
    }

    /// <summary>
    /// Editing model for the whole set of default accounts. MatrixItems is null until
    /// PopulateMatrixItems runs, and SaveChanges writes nothing before then. Changed fires whenever
    /// any item's account is set, so a view can react to each edit.
    /// </summary>
    [DomainComponent]
    [ImageName("BO_COA")]
    [NavigationItem("Maintenance")]
    [DevExpress.ExpressApp.DC.XafDisplayName("Default Interface Accounts")]
    [Appearance("HiddenActions", AppearanceItemType = "Action", TargetItems = "New", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
    public class DefaultInterfaceAccountMatrix {
        public event EventHandler Changed;

        private BindingList<DefaultInterfaceAccountItem> _MatrixItems;

        public DefaultInterfaceAccountMatrix() {
        }

        public BindingList<DefaultInterfaceAccountItem> MatrixItems {
            get {
                return _MatrixItems;
            }
        }

        /// <summary>
        /// Starts from every DIAType value; the overload below does the filtering and builds a new
        /// list, so items from an earlier call are dropped.
        /// </summary>
        public void PopulateMatrixItems(DevExpress.ExpressApp.IObjectSpace objectSpace) {
            _MatrixItems = new BindingList<DefaultInterfaceAccountItem>();
            var diaTypes = Enum.GetValues(typeof(DIAType)).OfType<DIAType>().ToArray();
            PopulateMatrixItems(objectSpace, diaTypes);
        }

        /// <summary>
        /// Rebuilds MatrixItems from the given types in their given order, skipping NONE and any
        /// type whose feature is switched off. A type with no stored row still gets an item with a
        /// null account, so every applicable type can be set on one screen.
        /// </summary>
        public void PopulateMatrixItems(DevExpress.ExpressApp.IObjectSpace objectSpace, DIAType[] diaTypes) {
            _MatrixItems = new BindingList<DefaultInterfaceAccountItem>();
            foreach (DIAType diaType in diaTypes)
            {
                if(diaType == DIAType.NONE) continue;
                // The deferred VAT types appear only when the country code is exactly PH and the
                // invoice tax type module is enabled; failing either test skips them.
                if (diaType == DIAType.DeferredInputVAT || diaType == DIAType.DeferredOutputVAT) {
                    if (Sys.GlobalData.CountryCode != "PH" || !Sys.SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue.EnableInvoiceTaxType))
                        continue;
                }

                // Accrued payables, the two deposit types and the finance charge type are each
                // shown only while their own module is enabled.
                if (diaType == DIAType.AccruedAccountsPayable) {
                    if (!Sys.SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue2.Estimated_Cost_Entry))
                        continue;
                }

                if (diaType == DIAType.DebtorDepositAccount || diaType == DIAType.CreditorDepositAccount) {
                    if (!Sys.SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue.Deposit_Account))
                        continue;
                }


                if (diaType == DIAType.FinanceChargeAccount) {
                    if (!Sys.SysaVelModuleHelper.IsModuleEnabled(Sys.ModuleValue.Finance_Charge))
                        continue;
                }

                // Items are created through the object space like the view's other objects; the
                // lookup that follows uses the enum's integer as the stored row's key.
                var matrixItem = objectSpace.CreateObject<DefaultInterfaceAccountItem>();
                matrixItem.DIAType = diaType;
                var diaRecord = objectSpace.GetObjectByKey<DefaultInterfaceAccounts>((int)diaType);
                if (diaRecord != null)
                    matrixItem.GLAccount = diaRecord.GLAccount;
                // Forwards each item's change to RaiseChanged, so an edit on any row reaches
                // subscribers of the matrix's Changed event.
                matrixItem.ItemChanged += new EventHandler((s, evt) => { RaiseChanged(); });
                _MatrixItems.Add(matrixItem);
            }
        }

        /// <summary>
        /// Copies each item's account to its stored row. An existing row takes the item's account
        /// even when it is null, which clears it; a missing row is created only when an account was
        /// chosen, so unassigned types leave no empty rows. Changes stay in the object space, since
        /// nothing here commits them.
        /// </summary>
        public void SaveChanges(DevExpress.ExpressApp.IObjectSpace objectSpace) {
            if (MatrixItems != null) {
                foreach (var item in _MatrixItems) {
                    var diaRecord = objectSpace.GetObjectByKey<DefaultInterfaceAccounts>((int)item.DIAType);
                    if (diaRecord != null) diaRecord.GLAccount = item.GLAccount;
                    else if (item.GLAccount != null) {
                        diaRecord = objectSpace.CreateObject<DefaultInterfaceAccounts>();
                        diaRecord.Id = (int)item.DIAType;
                        diaRecord.GLAccount = item.GLAccount;
                    }
                }
            }
        }

        /// <summary>
        /// Raises Changed with empty arguments when at least one handler is attached.
        /// </summary>
        internal void RaiseChanged() {
            if (Changed != null) {
                Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// One editable row of the matrix, held only in memory. It mirrors DefaultInterfaceAccounts but
    /// switches on DIAType directly, and its Category and LookUpCriteria tables repeat that class's
    /// tables case for case, so a change to one needs the same change in the other.
    /// </summary>
    [NonPersistent]
    [ImageName("BO_COA")]
    [Attributes.ProcessCurrentObject(false)]
    [DevExpress.ExpressApp.DC.XafDisplayName("Default Interface Account")]
    public class DefaultInterfaceAccountItem : PersistentBase {
        public DefaultInterfaceAccountItem(Session session) : base(session) {
        }

        [Attributes.CellHAlignment(DevExpress.Utils.HorzAlignment.Near)]
        public DIACategory Category {
            get {
                switch (DIAType) {
                    case PelriNo.Common.DIAType.BankAccount:
                    case PelriNo.Common.DIAType.BankCharges:
                    case PelriNo.Common.DIAType.DebtorControlAccount:
                    case PelriNo.Common.DIAType.CreditorControlAccount:
                    case PelriNo.Common.DIAType.UnrealisedForexGain:
                    case PelriNo.Common.DIAType.UnrealisedForexLoss:
                    case PelriNo.Common.DIAType.DebtorControlForeignExchangeAccount:
                    case PelriNo.Common.DIAType.CreditorControlForeignExchangeAccount:
                    case PelriNo.Common.DIAType.RoundingAdjustment:
                    case PelriNo.Common.DIAType.AccruedAccountsPayable:
                    case PelriNo.Common.DIAType.DebtorDepositAccount:
                    case PelriNo.Common.DIAType.CreditorDepositAccount:
                    case PelriNo.Common.DIAType.FinanceChargeAccount:
                    case PelriNo.Common.DIAType.UnrealisedForexGainGL:
                    case PelriNo.Common.DIAType.UnrealisedForexLossGL:
                        return Common.DIACategory.General;
                    case PelriNo.Common.DIAType.CashFromCashSales:
                    case PelriNo.Common.DIAType.CreditSalesReturns:
                        return Common.DIACategory.Sales;
                    case PelriNo.Common.DIAType.CashFromCashPurchase:
                        return Common.DIACategory.Purchases;
                    case PelriNo.Common.DIAType.DeferredInputVAT:
                    case PelriNo.Common.DIAType.DeferredOutputVAT:
                        return Common.DIACategory.VAT;
                    default:
                        return Common.DIACategory.LandingCost;
                }
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.DC.XafDisplayName("DIA")]
        public DIAType DIAType {
            get;
            set;
        }

        PelriNo.BO.GL.GLAccount _GLAccount;

        [ImmediatePostData]
        [DataSourceCriteriaProperty("LookUpCriteria")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Account")]
        public PelriNo.BO.GL.GLAccount GLAccount {
            get {
                return _GLAccount;
            }
            // Stores the account through SetPropertyValue and then raises ItemChanged with the
            // property name, which the matrix forwards as Changed. ItemChanged fires on every set,
            // including a set to the same value.
            set {
                SetPropertyValue<GLAccount>("GLAccount", ref _GLAccount, value);
                if (ItemChanged != null)
                    ItemChanged(this, new PropertyChangedEventArgs("GLAccount"));
            }
        }

        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("DIA.Description", FontColor = "Blue", FontStyle = FontStyle.Bold)]
        public string Description {
            get { return GLAccount == null ? "" : GLAccount.Description; }
        }

        /// <summary>
        /// Same filter table as DefaultInterfaceAccounts.LookUpCriteria, switched on the enum
        /// instead of the integer Id.
        /// </summary>
        [Browsable(false)]
        public DevExpress.Data.Filtering.CriteriaOperator LookUpCriteria {
            get {
                string filterString = string.Empty;
                switch (DIAType) {
                    case DIAType.DebtorControlAccount:
                        filterString = "IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false";
                        break;
                    case DIAType.CreditorControlAccount:
                        filterString = "IsActive = True AND SpecialAccount.Id = 6 AND HasChildInCoa = false";
                        break;
                    case DIAType.BankAccount:
                        filterString = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)";
                        break;
                    case DIAType.CashFromCashSales:
                    case DIAType.CashFromCashPurchase:
                        filterString = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)";
                        break;
                    case DIAType.DebtorDepositAccount:
                    case DIAType.CreditorDepositAccount:
                        filterString = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 16";
                        break;
                    default:
                        filterString = "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))";
                        break;
                }

                return DevExpress.Data.Filtering.CriteriaOperator.Parse(filterString);
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as the matrix, can subscribe.
        /// </summary>
        internal event EventHandler ItemChanged;
    }
}
