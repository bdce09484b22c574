/*
 * Holds the tax configuration for the application as a single persistent row with key 1, read
 * through the static GetInstance helpers and edited in one detail view. Most account and
 * tax-inclusive properties are not stored on that row. Each one reads and writes a separate child
 * record, keyed by the preset type number or by the document type's full name, through the Get/Set
 * helper pairs near the end of the class. Those helpers go through lazily created session-wide
 * collections and two per-instance dictionaries that cache every lookup. OnLoaded clears the
 * dictionaries so values are rebuilt after a reload. OnChanged and several setters keep linked
 * options consistent, and they recompute the default filing due date whenever the effective date
 * or the taxable period changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Sys;
using DevExpress.Persistent.Base;
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using Xpand.Persistent.Base.General.Model;
using DevExpress.ExpressApp.Model.DomainLogics;
using PelriNo.Enums;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Attributes;
using System.Data;
using PelriNo.Sys.Security;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GST {
    /// <summary>
    /// The two DisableGlobal/DisableIndividual appearance rules are mirror images keyed on
    /// UseGlobalOption. When it is false the global option is greyed out, and when it is true every
    /// per-document tax-inclusive property listed is greyed out, so only one set can be edited at a
    /// time. The target list must name the non-persistent properties further down exactly, or a
    /// newly added document property stays editable. HideActions hides the listed navigation and
    /// refresh actions on views of this object.
    /// </summary>
    [SysaVelStarterPackModule("")]
    [NavigationItem("GST")]
    [XafDisplayName("GST Settings")]
    [ImageName("Properties")]
    [SysaVelModule(ModuleValue.Tax)]
    [DefaultPermissions("Read")]
    [Appearance("DisableGlobalOption", Criteria = "UseGlobalOption == False", TargetItems = "GlobalTaxInclusiveOption", Enabled = false)]
    [Appearance("DisableIndividualOption", Criteria = "UseGlobalOption == True", TargetItems = "JournalTaxInclusive;ReceiptTaxInclusive;PaymentTaxInclusive;ARInvoiceTaxInclusive;ARDNTaxInclusive;ARCNTaxInclusive;APBillTaxInclusive;APDNTaxInclusive;APCNTaxInclusive;QuotationTaxInclusive;SalesOrderTaxInclusive;DeliveryOrderTaxInclusive;SalesInvoiceTaxInclusive;CashSalesTaxInclusive;SalesDNTaxInclusive;SalesCNTaxInclusive;PosTaxInclusive;PurchaseRequisitionTaxInclusive;PurchaseOrderTaxInclusive;GRNTaxInclusive;PurchaseInvoiceTaxInclusive;PurchaseReturnTaxInclusive;PurchaseDNTaxInclusive;CashPurchaseTaxInclusive", Enabled = false)]
    [Appearance("HideActions", Visibility = ViewItemVisibility.Hide, AppearanceItemType = "Action", TargetItems = "Refresh;PreviousObject,NextObject,ShowListView")]
    public class GSTSetting : XPBaseObject, IDefaultEditMode, INotifyMessage {
        /// <summary>
        /// Cache of preset GL accounts by preset type. A null value is also cached, meaning "looked
        /// up, none set", so ContainsKey rather than a null check decides whether the collection
        /// must be searched again.
        /// </summary>
        private readonly Dictionary<GSTPresetAccountType, GLAccount> _PresetAccountDict = new Dictionary<GSTPresetAccountType, GLAccount>();
        /// <summary>
        /// Cache of tax-inclusive choices keyed by the document Type. The stored rows are matched
        /// by Type.FullName, so two types with the same full name would share one row.
        /// </summary>
        private readonly Dictionary<Type, TaxInclusiveType> _TaxInclusiveSettingDict = new Dictionary<Type, TaxInclusiveType>();
        /// <summary>
        /// Initialised here so that a brand-new object already has FollowLastSaving. A loaded row
        /// can still overwrite it with the enum's default value, which is why both GetInstance
        /// overloads patch that case.
        /// </summary>
        private TaxInclusiveType _GlobalTaxInclusiveOption = TaxInclusiveType.FollowLastSaving;

        public GSTSetting(Session session) : base(session) {
        }

        /// <summary>
        /// Runs after the base change notification. It enforces two rules: the single-code and
        /// chart-of-accounts major industry code switches are always opposites, and choosing an SST
        /// type drives EnableSST.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            // Setting UseSingleMICode flips UseCOAMICode. That in turn raises this method again
            // for UseCOAMICode, which tries to set UseSingleMICode to the value it already has.
            // SetPropertyValue sees no change there, so the round trip stops after one bounce. For
            // example, setting UseSingleMICode to true sets UseCOAMICode to false, then assigns
            // true again to UseSingleMICode and stops.
            if (propertyName == "UseSingleMICode") {
                if (Convert.ToBoolean(newValue)) UseCOAMICode = false;
                else UseCOAMICode = true;
            } else if (propertyName == "UseCOAMICode") {
                // Mirror of the branch above, so either checkbox can be the one the user clicks.
                if (Convert.ToBoolean(newValue)) UseSingleMICode = false;
                else UseSingleMICode = true;
            } else if (propertyName == nameof(SSTType)) {
                // newValue is unboxed straight to SSTTypes, so this branch relies on only SSTTypes
                // values arriving under this property name. Picking the registrant option also
                // forces TaxableMonth to Month2. That goes through the TaxableMonth setter, which
                // clears and recomputes NextFilingDate outside loading and saving.
                if ((SSTTypes)newValue == SSTTypes.SSTRegistrant) {
                    EnableSST = true;
                    TaxableMonth = Months.Month2;
                } else EnableSST = false;
            }
        }

        /// <summary>
        /// Returns the settings row with key 1, or null if none exists. No object is created here;
        /// AfterConstruction assigns key 1 only when a caller creates one.
        /// </summary>
        public static GSTSetting GetInstance(Session session) {
            var o = session.Query<GSTSetting>().Where(x => x.Id == 1).FirstOrDefault();
            // A stored zero for the global option is replaced in memory by FollowLastSaving. This
            // is an ordinary property assignment, so the object becomes modified and the value is
            // written on the next commit of this session.
            if (o != null && o.GlobalTaxInclusiveOption == default(TaxInclusiveType)) o.GlobalTaxInclusiveOption = TaxInclusiveType.FollowLastSaving;
            return o;
        }
        /// <summary>
        /// Same lookup as the Session overload, but through an XAF object space.
        /// </summary>
        public static GSTSetting GetInstance(IObjectSpace objectSpace) {
            var o = objectSpace.GetObjectByKey<GSTSetting>(1);
            if (o != null) {
                // ReloadObject refreshes the instance from storage, so values committed elsewhere
                // since it was cached are seen. It also triggers OnLoaded, which empties both
                // lookup caches.
                objectSpace.ReloadObject(o);
                if (o.GlobalTaxInclusiveOption == default(TaxInclusiveType)) o.GlobalTaxInclusiveOption = TaxInclusiveType.FollowLastSaving;
            }
            return o;
        }
        /// <summary>
        /// Static lookup that does not need a settings instance. It queries the preset account row
        /// whose Id equals the enum's numeric value and returns its GL account, or null when no row
        /// exists. SingleOrDefault throws if two rows share that Id.
        /// </summary>
        public static GLAccount GetPresetAccount(Session session, GSTPresetAccountType presetType) {
            var o = session.Query<GSTPresetAccount>().SingleOrDefault(x => x.Id == (int)presetType);
            if (o != null) return o.GLAccount;
            else return null;
        }
        /// <summary>
        /// Reads the setting with raw SQL instead of through the object layer. Only what is already
        /// in the table is seen, not unsaved GSTTaxInclusiveSettings objects in this session. With
        /// no matching row, ExecuteScalar returns null and the result falls back to
        /// FollowLastSaving, the same default the instance getter uses.
        /// </summary>
        public static TaxInclusiveType GetTaxInclusiveSettingFromDb(Session session, Type objectType) {
            string sql = "SELECT TOP 1 TaxInclusiveSetting FROM dbo.GSTTaxInclusiveSettings WHERE ObjectTypeName = @p0";
            // The type's full name is passed as the @p0 parameter value rather than concatenated
            // into the SQL text. The scalar is cast to int before the enum because the enum cannot
            // be unboxed directly from a boxed database integer.
            object o = session.ExecuteScalar(sql, new object[] { objectType.FullName });
            if (o != null) return (TaxInclusiveType)(int)o;
            else return TaxInclusiveType.FollowLastSaving;
        }
        /// <summary>
        /// Tells callers whether the last saved document of this type was tax inclusive. Both a
        /// missing row and a false flag give false, so the result is simply the flag when a row
        /// exists.
        /// </summary>
        public static bool GetIsLastSavingTaxInclusive(Session session, Type objectType) {
            var o = session.Query<GSTTaxInclusiveSettings>().SingleOrDefault(x => x.ObjectTypeName == objectType.FullName);
            if (o != null) {
                if (o.IsLastSavingTaxInclusive) return o.IsLastSavingTaxInclusive;
                else return false;
            } else return false;
        }
        /// <summary>
        /// Reads only the FreeGiftLimit column of the first settings row. An absent row and a
        /// stored zero both yield the decimal default 0, and both are then replaced by 500, the
        /// same figure AfterConstruction assigns.
        /// </summary>
        public static decimal GetFreeGiftLimit(Session session) {
            var o = session.Query<GSTSetting>().Select(x => x.FreeGiftLimit).FirstOrDefault();
            if (o == 0) o = 500;
            return o;
        }

        #region Properties
        /// <summary>
        /// Key of the singleton row. AutoGenerate is off, so the value must be supplied;
        /// AfterConstruction writes 1, which is the key both GetInstance overloads look up.
        /// </summary>
        private int _Id;
        [VisibleInDetailView(false)]
        [Key(AutoGenerate = false)]
        public int Id {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }
        /// <summary>
        /// Public static, so it is shared by all instances in the process and is never saved with
        /// the settings row.
        /// </summary>
        public static bool UseTX_N43_Tax = false;
        /// <summary>
        /// True by default on new objects, as set in AfterConstruction.
        /// </summary>
        private bool _IsTaxReportWatermark;
        [XafDisplayName("Original Tax Invoice Control")]
        [ToolTip("System will show 'ORIGINAL' watermark in your first print tax invoices, debit notes, and credit notes, or 'DUPLICATE' in the second print")]
        [DbType("bit")]
        [Country("MY;BN")]
        public bool IsTaxReportWatermark {
            get { return _IsTaxReportWatermark; }
            set {
                SetPropertyValue(nameof(IsTaxReportWatermark), ref _IsTaxReportWatermark, value);
            }
        }
        /// <summary>
        /// Process-wide mutable static used as the earliest allowed effective date for new settings
        /// in AfterConstruction.
        /// </summary>
        public static DateTime DefaultGSTDate = new DateTime(2015, 04, 01);
        /// <summary>
        /// Recomputed from EffectiveDate and TaxableMonth by UpdateDefaultNextFilingDate, which
        /// only ever moves it later. GetTaxablePeriod uses it as the reference date when its year
        /// is after 2000.
        /// </summary>
        private DateTime _NextFilingDate;
        [XafDisplayName("Filing Due Date")]
        [DbType("Date")]
        [Country("MY;BN;SG")]
        public DateTime NextFilingDate {
            get { return _NextFilingDate; }
            set {
                SetPropertyValue(nameof(NextFilingDate), ref _NextFilingDate, value);
            }
        }
        private DateTime _ExpiryDate;
        [XafDisplayName("De-registration Date")]
        [DbType("Date")]
        [Country("MY;BN;SG")]
        public DateTime ExpiryDate {
            get { return _ExpiryDate; }
            set { SetPropertyValue(nameof(ExpiryDate), ref _ExpiryDate, value); }
        }
        /// <summary>
        /// ImmediatePostData sends each edit back at once, so the filing date recalculated by the
        /// setter shows up in the view straight away.
        /// </summary>
        private DateTime _EffectiveDate;
        [DbType("Date")]
        [ImmediatePostData]
        [Country("MY;BN;SG")]
        public DateTime EffectiveDate {
            get { return _EffectiveDate; }
            set {
                SetPropertyValue(nameof(EffectiveDate), ref _EffectiveDate, value);
                // The guard keeps loading from storage and saving from rewriting a stored due
                // date. On a user edit the due date is first reset to MinValue. Without that
                // reset, UpdateDefaultNextFilingDate would only accept a later date, and moving
                // the effective date earlier would leave the old due date in place.
                if (!IsLoading && !IsSaving) {
                    NextFilingDate = DateTime.MinValue;
                    UpdateDefaultNextFilingDate();
                }
            }
        }
        /// <summary>
        /// Its numeric enum value is used as a month count in UpdateDefaultNextFilingDate and
        /// GetTaxablePeriod, so the order of the Months values matters.
        /// </summary>
        private Months _TaxableMonth;
        [ImmediatePostData]
        [Country("MY;BN;SG")]
        [DisplayName("Taxable Period Category")]
        public Months TaxableMonth {
            get { return _TaxableMonth; }
            set {
                SetPropertyValue<Months>(nameof(TaxableMonth), ref _TaxableMonth, value);
                // Same reset-and-recompute step as EffectiveDate, so changing the period length
                // can also shorten the due date.
                if (!IsLoading && !IsSaving) {
                    NextFilingDate = DateTime.MinValue;
                    UpdateDefaultNextFilingDate();
                }
            }
        }
        /// <summary>
        /// New objects start with PromptAsError, set in AfterConstruction.
        /// </summary>
        private DO21DaysRule _DO21DaysRuleControl;
        [ImmediatePostData]
        [Country("MY;BN")]
        [DisplayName("Delivery Order's 21 Days Rule Control")]
        public DO21DaysRule DO21DaysRuleControl {
            get { return _DO21DaysRuleControl; }
            set {
                SetPropertyValue<DO21DaysRule>(nameof(DO21DaysRuleControl), ref _DO21DaysRuleControl, value);
            }
        }
        /// <summary>
        /// Created on first use by GetPresetAccount over every GSTPresetAccount in the session,
        /// with no criteria. Rows are told apart only by their Id.
        /// </summary>
        private XPCollection<GSTPresetAccount> _PresetAccounts;
        /// <summary>
        /// Created on first use by GetTaxInclusiveSetting over every GSTTaxInclusiveSettings row in
        /// the session. Rows are told apart only by ObjectTypeName.
        /// </summary>
        private XPCollection<GSTTaxInclusiveSettings> _TaxInclusiveSettings;
        /// <summary>
        /// Always the opposite of UseCOAMICode because of OnChanged, and it enables MICode through
        /// that property's appearance rule.
        /// </summary>
        private bool _UseSingleMICode;
        [ImmediatePostData]
        [XafDisplayName("Use Single Major Industry Code")]
        [Country("MY;BN")]
        public bool UseSingleMICode {
            get { return _UseSingleMICode; }
            set { SetPropertyValue(nameof(UseSingleMICode), ref _UseSingleMICode, value); }
        }
        /// <summary>
        /// Editable only while UseSingleMICode is true, and limited to 10 characters in storage.
        /// </summary>
        private string _MICode;
        [Size(10)]
        [Appearance("DisableMICode", Criteria = "UseSingleMICode == False", Enabled = false)]
        [XafDisplayName("Major Industry Code")]
        [Country("MY;BN")]
        public string MICode {
            get { return _MICode; }
            set { SetPropertyValue(nameof(MICode), ref _MICode, value); }
        }
        private bool _UseCOAMICode;
        [ImmediatePostData]
        [XafDisplayName("Use Major Industry Code from Chart of Account")]
        [Country("MY;BN")]
        public bool UseCOAMICode {
            get { return _UseCOAMICode; }
            set { SetPropertyValue(nameof(UseCOAMICode), ref _UseCOAMICode, value); }
        }
        /// <summary>
        /// This and the three MSIC code properties that follow are enabled only while UseCOAMICode
        /// is true, the opposite of the rule on MICode. Only one of the two code sources is
        /// editable at a time.
        /// </summary>
        private string _DepositMICode;
        [Size(10)]
        [Appearance("DisableDepositMICode", Criteria = "UseCOAMICode == False", Enabled = false)]
        [XafDisplayName("MSIC Code for Deposit Received")]
        [Country("MY;BN")]
        public string DepositMICode {
            get { return _DepositMICode; }
            set { SetPropertyValue(nameof(DepositMICode), ref _DepositMICode, value); }
        }
        private string _FreeGiftMICode;
        [Size(10)]
        [Appearance("DisableFreeGiftMICode", Criteria = "UseCOAMICode == False", Enabled = false)]
        [XafDisplayName("MSIC Code for Free Gift")]
        [Country("MY;BN")]
        public string FreeGiftMICode {
            get { return _FreeGiftMICode; }
            set { SetPropertyValue(nameof(FreeGiftMICode), ref _FreeGiftMICode, value); }
        }
        private string _ImportedServiceMICode;
        [Size(10)]
        [Appearance("DisableImportedServiceMICode", Criteria = "UseCOAMICode == False", Enabled = false)]
        [XafDisplayName("MSIC Code for Imported Services")]
        [Country("MY;BN")]
        public string ImportedServiceMICode {
            get { return _ImportedServiceMICode; }
            set { SetPropertyValue(nameof(ImportedServiceMICode), ref _ImportedServiceMICode, value); }
        }
        private string _ATMSMICode;
        [Size(10)]
        [Appearance("DisableATMSMICode", Criteria = "UseCOAMICode == False", Enabled = false)]
        [XafDisplayName("MSIC Code for ATMS")]
        [Country("MY;BN")]
        public string ATMSMICode {
            get { return _ATMSMICode; }
            set { SetPropertyValue(nameof(ATMSMICode), ref _ATMSMICode, value); }
        }
        private string _BadDebtMICode;
        [Size(10)]
        [Appearance("DisableBadDebtMICode", Criteria = "UseCOAMICode == False", Enabled = false)]
        [XafDisplayName("MSIC Code for Bad Debt Output Tax")]
        [Country("MY;BN")]
        public string BadDebtMICode {
            get { return _BadDebtMICode; }
            set { SetPropertyValue(nameof(BadDebtMICode), ref _BadDebtMICode, value); }
        }

        /// <summary>
        /// Like every NonPersistent GLAccount property in this class, it has no column of its own.
        /// The getter and setter route to a GSTPresetAccount row whose Id is the numeric value of
        /// the named preset type. The DataSourceCriteria limits the lookup editor to active,
        /// non-sub accounts whose special account is empty or one of the listed ids.
        /// </summary>
        [NonPersistent]
        [DisplayName("Bad Debt Written Off")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTClaimableWrittenOff {
            get { return GetPresetAccount(GSTPresetAccountType.GSTClaimableWrittenOff); }
            set {
                // RaisePropertyChangedEvent is needed because SetPresetAccount never calls
                // SetPropertyValue on this object, so without it bound editors would not refresh.
                // During loading or saving the setter writes nothing, but the event is still
                // raised.
                SetPresetAccount(GSTPresetAccountType.GSTClaimableWrittenOff, value);
                RaisePropertyChangedEvent(nameof(GSTClaimableWrittenOff));
            }
        }
        [NonPersistent]
        [DisplayName("Bad Debt Recovered")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTClaimableRecovered {
            get { return GetPresetAccount(GSTPresetAccountType.GSTClaimableRecovered); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTClaimableRecovered, value);
                RaisePropertyChangedEvent(nameof(GSTClaimableRecovered));
            }
        }
        [NonPersistent]
        [DisplayName("GST Bad Debt AR Liability")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTBadDebtAR {
            get { return GetPresetAccount(GSTPresetAccountType.GSTBadDebtAR); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTBadDebtAR, value);
                RaisePropertyChangedEvent(nameof(GSTBadDebtAR));
            }
        }
        [NonPersistent]
        [DisplayName("GST Bad Debt AP Claimable")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTBadDebtAP {
            get { return GetPresetAccount(GSTPresetAccountType.GSTBadDebtAP); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTBadDebtAP, value);
                RaisePropertyChangedEvent(nameof(GSTBadDebtAP));
            }
        }

        [NonPersistent]
        [DisplayName("GST Payable")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTPayable {
            get { return GetPresetAccount(GSTPresetAccountType.GSTPayable); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTPayable, value);
                RaisePropertyChangedEvent(nameof(GSTPayable));
            }
        }
        [NonPersistent]
        [DisplayName("GST Claimable")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTClaimable {
            get { return GetPresetAccount(GSTPresetAccountType.GSTClaimable); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTClaimable, value);
                RaisePropertyChangedEvent(nameof(GSTClaimable));
            }
        }
        [NonPersistent]
        [DisplayName("GST Input")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTInput {
            get { return GetPresetAccount(GSTPresetAccountType.GSTInput); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTInput, value);
                RaisePropertyChangedEvent(nameof(GSTInput));
            }
        }

        [NonPersistent]
        [DisplayName("GST Output")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTOutput {
            get { return GetPresetAccount(GSTPresetAccountType.GSTOutput); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTOutput, value);
                RaisePropertyChangedEvent(nameof(GSTOutput));
            }
        }

        [NonPersistent]
        [DisplayName("GST Expense")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTExpense {
            // The property name is singular while the preset key is GSTExpenses. Renaming either
            // side must keep this mapping, or the account will be read from a different row.
            get { return GetPresetAccount(GSTPresetAccountType.GSTExpenses); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTExpenses, value);
                RaisePropertyChangedEvent(nameof(GSTExpense));
            }
        }

        [NonPersistent]
        [DisplayName("GST From Deposit")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTFromDeposit {
            get { return GetPresetAccount(GSTPresetAccountType.GSTFromDeposit); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTFromDeposit, value);
                RaisePropertyChangedEvent(nameof(GSTFromDeposit));
            }
        }
        /// <summary>
        /// Same preset-row mechanism as the GST accounts, but shown only for the MY country
        /// setting.
        /// </summary>
        [NonPersistent]
        [DisplayName("SST From Supplier Deposit")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY")]
        public GLAccount SSTFromSupplierDeposit {
            get { return GetPresetAccount(GSTPresetAccountType.SSTFromSupplierDeposit); }
            set {
                SetPresetAccount(GSTPresetAccountType.SSTFromSupplierDeposit, value);
                RaisePropertyChangedEvent(nameof(SSTFromSupplierDeposit));
            }
        }

        /// <summary>
        /// Reads and writes its own preset key like the other account properties above. The ToolTip
        /// text is what users see when choosing it.
        /// </summary>
        [NonPersistent]
        [DisplayName("GST From DO")]
        [ToolTip("GST posting account of delivery orders.")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTFromDO {
            get { return GetPresetAccount(GSTPresetAccountType.GSTFromDO); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTFromDO, value);
                RaisePropertyChangedEvent(nameof(GSTFromDO));
            }
        }

        [NonPersistent]
        [DisplayName("GST Control Account")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTControlAccount {
            get { return GetPresetAccount(GSTPresetAccountType.GSTControlAccount); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTControlAccount, value);
                RaisePropertyChangedEvent(nameof(GSTControlAccount));
            }
        }

        [NonPersistent]
        [DisplayName("Partial Exemption GST Expense")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount PartialExemptionGSTExpenses {
            get { return GetPresetAccount(GSTPresetAccountType.PartialExemptionGSTExpenses); }
            set {
                SetPresetAccount(GSTPresetAccountType.PartialExemptionGSTExpenses, value);
                RaisePropertyChangedEvent(nameof(PartialExemptionGSTExpenses));
            }
        }

        [NonPersistent]
        [DisplayName("Residual Input Tax")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount ResidualInputTax {
            get { return GetPresetAccount(GSTPresetAccountType.ResidualInputTax); }
            set {
                SetPresetAccount(GSTPresetAccountType.ResidualInputTax, value);
                RaisePropertyChangedEvent(nameof(ResidualInputTax));
            }
        }

        /// <summary>
        /// Stored directly as a reference to the tax code, not through a preset row. The lookup is
        /// limited to active output tax codes with the TaxDescription given in the criteria.
        /// </summary>
        private TaxCodes _DeemedSupplyTaxCode;
        [DataSourceCriteria("IsActive = True And IsOutputTax = True And TaxDescription = 'DS'")]
        [Country("MY;BN")]
        public TaxCodes DeemedSupplyTaxCode {
            get { return _DeemedSupplyTaxCode; }
            set {
                SetPropertyValue(nameof(DeemedSupplyTaxCode), ref _DeemedSupplyTaxCode, value);
            }
        }
        /// <summary>
        /// Direct reference whose lookup is limited to active codes carrying the TaxDescription
        /// value given in the criteria. Unlike the deemed supply code, there is no output or input
        /// filter.
        /// </summary>
        private TaxCodes _InputTaxAdjustmentTaxCode;
        [DataSourceCriteria("IsActive = True And TaxDescription = 'AP'")]
        [Country("MY;BN")]
        public TaxCodes InputTaxAdjustmentTaxCode {
            get { return _InputTaxAdjustmentTaxCode; }
            set {
                SetPropertyValue(nameof(InputTaxAdjustmentTaxCode), ref _InputTaxAdjustmentTaxCode, value);
            }
        }
        private TaxCodes _OutputTaxAdjustmentTaxCode;
        [DataSourceCriteria("IsActive = True And TaxDescription = 'AS'")]
        [Country("MY;BN")]
        public TaxCodes OutputTaxAdjustmentTaxCode {
            get { return _OutputTaxAdjustmentTaxCode; }
            set {
                SetPropertyValue(nameof(OutputTaxAdjustmentTaxCode), ref _OutputTaxAdjustmentTaxCode, value);
            }
        }
        /// <summary>
        /// Limited to active codes that are not output tax.
        /// </summary>
        private TaxCodes _BankChargesTaxCode;
        [DataSourceCriteria("IsActive = True And IsOutputTax = False")]
        [Country("MY;BN")]
        public TaxCodes BankChargesTaxCode {
            get { return _BankChargesTaxCode; }
            set {
                SetPropertyValue(nameof(BankChargesTaxCode), ref _BankChargesTaxCode, value);
            }
        }

        /// <summary>
        /// The receipt and payment bank charge strategies are stored separately, so each document
        /// side can post differently.
        /// </summary>
        private GLPostingStrategy _ReceiptBankChargesPostingStrategy;
        [Country("MY;BN")]
        public GLPostingStrategy ReceiptBankChargesPostingStrategy {
            get { return _ReceiptBankChargesPostingStrategy; }
            set {
                SetPropertyValue(nameof(ReceiptBankChargesPostingStrategy), ref _ReceiptBankChargesPostingStrategy, value);
            }
        }
        private GLPostingStrategy _PaymentBankChargesPostingStrategy;
        [Country("MY;BN")]
        public GLPostingStrategy PaymentBankChargesPostingStrategy {
            get { return _PaymentBankChargesPostingStrategy; }
            set {
                SetPropertyValue(nameof(PaymentBankChargesPostingStrategy), ref _PaymentBankChargesPostingStrategy, value);
            }
        }

        /// <summary>
        /// Has no DisplayName, so the view shows a caption built from the property name.
        /// </summary>
        [NonPersistent]
        [Country("MY;BN")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        public GLAccount FreeGiftCostGLAccount {
            get { return GetPresetAccount(GSTPresetAccountType.FreeGiftCostGLAccount); }
            set {
                SetPresetAccount(GSTPresetAccountType.FreeGiftCostGLAccount, value);
                RaisePropertyChangedEvent(nameof(FreeGiftCostGLAccount));
            }
        }
        /// <summary>
        /// This and InputTaxAdjControl below have separate preset keys, even though
        /// InputTaxAdjControl's caption is the same as GSTControlAccount's.
        /// </summary>
        [NonPersistent]
        [XafDisplayName("GST Expense Account")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount OutputTaxAdjExpense {
            get { return GetPresetAccount(GSTPresetAccountType.OutputTaxAdjExpense); }
            set {
                SetPresetAccount(GSTPresetAccountType.OutputTaxAdjExpense, value);
                RaisePropertyChangedEvent(nameof(OutputTaxAdjExpense));
            }
        }
        [NonPersistent]
        [XafDisplayName("GST Control Account")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount InputTaxAdjControl {
            get { return GetPresetAccount(GSTPresetAccountType.InputTaxAdjControl); }
            set {
                SetPresetAccount(GSTPresetAccountType.InputTaxAdjControl, value);
                RaisePropertyChangedEvent(nameof(InputTaxAdjControl));
            }
        }
        /// <summary>
        /// Stored per settings row. The static GetFreeGiftLimit treats a stored zero as 500 on
        /// read.
        /// </summary>
        private decimal _FreeGiftLimit;
        [Country("MY;BN")]
        public decimal FreeGiftLimit {
            get { return _FreeGiftLimit; }
            set {
                SetPropertyValue(nameof(FreeGiftLimit), ref _FreeGiftLimit, value);
            }
        }

        [NonPersistent]
        [DisplayName("GST Realized Gain Account")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY;BN")]
        public GLAccount GSTRealizedGainAccount {
            get { return GetPresetAccount(GSTPresetAccountType.GSTRealizedGainAccount); }
            set {
                SetPresetAccount(GSTPresetAccountType.GSTRealizedGainAccount, value);
                RaisePropertyChangedEvent(nameof(GSTRealizedGainAccount));
            }
        }

        /// <summary>
        /// Output tax codes only, but with no TaxDescription filter, unlike the adjustment codes
        /// above.
        /// </summary>
        private TaxCodes _GSTRealizedGainTaxCode;
        [DisplayName("Tax Code of GST Realized Gain")]
        [DataSourceCriteria("IsActive = True And IsOutputTax = True")]
        [Country("MY;BN")]
        public TaxCodes GSTRealizedGainTaxCode {
            get { return _GSTRealizedGainTaxCode; }
            set {
                SetPropertyValue(nameof(GSTRealizedGainTaxCode), ref _GSTRealizedGainTaxCode, value);
            }
        }

        /// <summary>
        /// Enables SalesTariffCode through that property's appearance rule, just as the service
        /// switch below enables ServiceTariffCode.
        /// </summary>
        private bool _UseSingleTariffCodeSales;
        [ImmediatePostData]
        [XafDisplayName("Use Single Tariff Code (Sales)")]
        [Country("MY")]
        public bool UseSingleTariffCodeSales {
            get { return _UseSingleTariffCodeSales; }
            set { SetPropertyValue(nameof(UseSingleTariffCodeSales), ref _UseSingleTariffCodeSales, value); }
        }
        /// <summary>
        /// Up to 12 characters, editable only while UseSingleTariffCodeSales is true.
        /// </summary>
        private string _SalesTariffCode;
        [Size(12)]
        [Country("MY")]
        [Appearance("DisableSalesTariffCode", Criteria = "UseSingleTariffCodeSales == False", Enabled = false)]
        public string SalesTariffCode {
            get { return _SalesTariffCode; }
            set { SetPropertyValue(nameof(SalesTariffCode), ref _SalesTariffCode, value); }
        }
        bool _UseSingleTariffCodeService;
        [ImmediatePostData]
        [XafDisplayName("Use Single Service Type Code (Service)")]
        [Country("MY")]
        public bool UseSingleTariffCodeService {
            get { return _UseSingleTariffCodeService; }
            set { SetPropertyValue(nameof(UseSingleTariffCodeService), ref _UseSingleTariffCodeService, value); }
        }
        private string _ServiceTariffCode;
        [Size(12)]
        [Country("MY")]
        [Appearance("DisableServiceTariffCode", Criteria = "UseSingleTariffCodeService == False", Enabled = false)]
        public string ServiceTariffCode {
            get { return _ServiceTariffCode; }
            set { SetPropertyValue(nameof(ServiceTariffCode), ref _ServiceTariffCode, value); }
        }
        /// <summary>
        /// A plain stored date with no setter logic, unlike EffectiveDate.
        /// </summary>
        private DateTime _SSTBadDebtEffectiveDate;
        [Country("MY")]
        public DateTime SSTBadDebtEffectiveDate {
            get { return _SSTBadDebtEffectiveDate; }
            set { SetPropertyValue(nameof(SSTBadDebtEffectiveDate), ref _SSTBadDebtEffectiveDate, value); }
        }

        /// <summary>
        /// This and the following SST account properties are shown only for MY. They use the same
        /// preset-row mechanism as the GST accounts.
        /// </summary>
        [NonPersistent]
        [DisplayName("SST Payable")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY")]
        public GLAccount SSTPayable {
            get { return GetPresetAccount(GSTPresetAccountType.SSTPayable); }
            set {
                SetPresetAccount(GSTPresetAccountType.SSTPayable, value);
                RaisePropertyChangedEvent(nameof(SSTPayable));
            }
        }
        [NonPersistent]
        [DisplayName("SST Service Tax")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY")]
        public GLAccount SSTServiceTax {
            get { return GetPresetAccount(GSTPresetAccountType.SSTServiceTax); }
            set {
                SetPresetAccount(GSTPresetAccountType.SSTServiceTax, value);
                RaisePropertyChangedEvent(nameof(SSTServiceTax));
            }
        }
        [NonPersistent]
        [DisplayName("SST Deferred Tax")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY")]
        public GLAccount SSTDeferredTax {
            get { return GetPresetAccount(GSTPresetAccountType.SSTDeferredTax); }
            set {
                SetPresetAccount(GSTPresetAccountType.SSTDeferredTax, value);
                RaisePropertyChangedEvent(nameof(SSTDeferredTax));
            }
        }
        [NonPersistent]
        [DisplayName("SST Bad Debt")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY")]
        public GLAccount SSTBadDebt {
            get { return GetPresetAccount(GSTPresetAccountType.SSTBadDebt); }
            set {
                SetPresetAccount(GSTPresetAccountType.SSTBadDebt, value);
                RaisePropertyChangedEvent(nameof(SSTBadDebt));
            }
        }
        [NonPersistent]
        [DisplayName("SST Bad Debt Recover")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("MY")]
        public GLAccount SSTBadDebtRecover {
            get { return GetPresetAccount(GSTPresetAccountType.SSTBadDebtRecover); }
            set {
                SetPresetAccount(GSTPresetAccountType.SSTBadDebtRecover, value);
                RaisePropertyChangedEvent(nameof(SSTBadDebtRecover));
            }
        }

        /// <summary>
        /// ImmediatePostData makes the class-level appearance rules re-evaluate as soon as the
        /// checkbox changes. This switches which tax-inclusive editors are enabled.
        /// </summary>
        private bool _UseGlobalOption;
        [ImmediatePostData]
        [XafDisplayName("Use Global Option")]
        public bool UseGlobalOption {
            get { return _UseGlobalOption; }
            set { SetPropertyValue(nameof(UseGlobalOption), ref _UseGlobalOption, value); }
        }
        /// <summary>
        /// A stored column that both GetInstance overloads patch from the enum's default value to
        /// FollowLastSaving.
        /// </summary>
        [XafDisplayName("Global Option")]
        public TaxInclusiveType GlobalTaxInclusiveOption {
            get { return _GlobalTaxInclusiveOption; }
            set { SetPropertyValue<TaxInclusiveType>(nameof(GlobalTaxInclusiveOption), ref _GlobalTaxInclusiveOption, value); }
        }
        /// <summary>
        /// Each property from here to CashPurchaseTaxInclusive is a non-persistent view of a
        /// GSTTaxInclusiveSettings row keyed by the document type's full name. Adding a document
        /// type needs a new property here and its name in the DisableIndividualOption target list.
        /// </summary>
        [NonPersistent]
        public TaxInclusiveType JournalTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.GL.Journal)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.GL.Journal), value); }
        }
        [NonPersistent]
        public TaxInclusiveType ReceiptTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.GL.Receipt)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.GL.Receipt), value); }
        }
        [NonPersistent]
        public TaxInclusiveType PaymentTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.GL.Payment)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.GL.Payment), value); }
        }
        [NonPersistent]
        public TaxInclusiveType ARInvoiceTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.AR.Invoices)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.AR.Invoices), value); }
        }
        [NonPersistent]
        public TaxInclusiveType ARDNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.AR.ARDN)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.AR.ARDN), value); }
        }
        [NonPersistent]
        public TaxInclusiveType ARCNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.AR.ARCN)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.AR.ARCN), value); }
        }
        [NonPersistent]
        public TaxInclusiveType APBillTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.AP.Bills)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.AP.Bills), value); }
        }
        [NonPersistent]
        public TaxInclusiveType APDNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.AP.APDN)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.AP.APDN), value); }
        }
        [NonPersistent]
        public TaxInclusiveType APCNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.AP.APCN)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.AP.APCN), value); }
        }
        [NonPersistent]
        public TaxInclusiveType QuotationTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.Quotations)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.Quotations), value); }
        }
        [NonPersistent]
        public TaxInclusiveType SalesOrderTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesOrders)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesOrders), value); }
        }
        [NonPersistent]
        public TaxInclusiveType DeliveryOrderTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.DeliveryOrders)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.DeliveryOrders), value); }
        }
        [NonPersistent]
        public TaxInclusiveType SalesInvoiceTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesInvoices)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesInvoices), value); }
        }
        [NonPersistent]
        public TaxInclusiveType CashSalesTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.CashSales)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.CashSales), value); }
        }
        [NonPersistent]
        public TaxInclusiveType SalesDNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesDN)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesDN), value); }
        }
        [NonPersistent]
        public TaxInclusiveType SalesCNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesCN)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Sales.SalesCN), value); }
        }
        [NonPersistent]
        public TaxInclusiveType PosTaxInclusive {
            // The key is taken from the POS cash-sales type in the BS namespace, so its row name
            // differs from the PelriNo document types.
            get { return GetTaxInclusiveSetting(typeof(BS.BO.POS.POSCashSales)); }
            set { SetTaxInclusiveSetting(typeof(BS.BO.POS.POSCashSales), value); }
        }
        [NonPersistent]
        public TaxInclusiveType PurchaseRequisitionTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseRequisitions)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseRequisitions), value); }
        }
        [NonPersistent]
        public TaxInclusiveType PurchaseOrderTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseOrders)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseOrders), value); }
        }
        [NonPersistent]
        public TaxInclusiveType GRNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.GoodsReceivedNotes)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.GoodsReceivedNotes), value); }
        }
        [NonPersistent]
        public TaxInclusiveType PurchaseInvoiceTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseInvoices)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseInvoices), value); }
        }
        [NonPersistent]
        public TaxInclusiveType PurchaseReturnTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseReturns)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseReturns), value); }
        }
        [NonPersistent]
        public TaxInclusiveType PurchaseDNTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseDN)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.PurchaseDN), value); }
        }
        [NonPersistent]
        public TaxInclusiveType CashPurchaseTaxInclusive {
            get { return GetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.CashPurchases)); }
            set { SetTaxInclusiveSetting(typeof(PelriNo.BO.Purchase.CashPurchases), value); }
        }

        /// <summary>
        /// Hidden from views and set only by OnChanged when SSTType changes. It has no explicit
        /// backing field, so the value lives in the object's own property store.
        /// </summary>
        [ToolTip("If this option is enabled, the GST taxes will become inactive and will be replaced by SST taxes.")]
        [Country("MY")]
        [Browsable(false)]
        public bool EnableSST {
            get => GetPropertyValue<bool>(nameof(EnableSST));
            set => SetPropertyValue(nameof(EnableSST), value);
        }
        /// <summary>
        /// Not persisted, so after a reload it reads as the enum's zero value, SSTRegistrant, until
        /// set again. Selecting a value drives EnableSST and TaxableMonth through OnChanged, and
        /// ImmediatePostData makes those changes appear straight away.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        [Country("MY")]
        public SSTTypes SSTType {
            get => GetPropertyValue<SSTTypes>(nameof(SSTType));
            set => SetPropertyValue(nameof(SSTType), value);
        }
        /// <summary>
        /// Aggregated makes the per-period default tax rows owned by this settings object. They are
        /// edited inside its view and removed along with it.
        /// </summary>
        [Association("GSTDefaultTaxByPeriodReferencesGSTSetting", typeof(GSTDefaultTaxByPeriod))]
        [Aggregated]
        public XPCollection<GSTDefaultTaxByPeriod> GSTDefaultTaxByPeriodCollection { get { return GetCollection<GSTDefaultTaxByPeriod>(nameof(GSTDefaultTaxByPeriodCollection)); } }

        /// <summary>
        /// Values 0 and 1 are compared only by equality in OnChanged.
        /// </summary>
        [System.Flags]
        [Browsable(false)]
        public enum SSTTypes {
            [XafDisplayName("SST Registrant")]
            SSTRegistrant = 0,
            [XafDisplayName("Non SST Registrant")]
            NonSSTRegistrant = 1
        }

        #endregion
        /// <summary>
        /// Seeds a new settings row. Fields are assigned directly instead of through the property
        /// setters, so neither OnChanged nor the setters' recompute logic runs for them. The one
        /// filing date calculation at the end then uses the final values.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
            // Fixes the key at 1 so that both GetInstance overloads find this row.
            _Id = 1;
            _FreeGiftLimit = 500;
            _IsTaxReportWatermark = true;
            _TaxableMonth = Months.Month3;
            _DO21DaysRuleControl = DO21DaysRule.PromptAsError;
            // Takes the later of DefaultGSTDate and the application's working date, so a new setup
            // never starts before DefaultGSTDate.
            _EffectiveDate = DefaultGSTDate < AppData.WorkingDate ? AppData.WorkingDate : DefaultGSTDate;
            // NextFilingDate is still MinValue on a new object, so the computed date is always
            // accepted here when the effective date passes the guard.
            UpdateDefaultNextFilingDate();
        }
        /// <summary>
        /// Emptying the caches after the base load makes the next getter call read the current rows
        /// again. ReloadObject in GetInstance(IObjectSpace) relies on this to avoid showing
        /// pre-reload values.
        /// </summary>
        protected override void OnLoaded() {
            base.OnLoaded();
            _PresetAccountDict.Clear();
            _TaxInclusiveSettingDict.Clear();
        }
        /// <summary>
        /// Writes one preset account to its GSTPresetAccount row, creating the row if needed, and
        /// updates the cache. During loading or saving the call does nothing, so the row and the
        /// cache are left unchanged.
        /// </summary>
        public void SetPresetAccount(GSTPresetAccountType presetType, GLAccount value) {
            if (!IsLoading && !IsSaving) {
                // The getter is called only for its side effect of creating _PresetAccounts, so
                // the Where below has a collection to search.
                if (_PresetAccounts == null) GetPresetAccount(presetType);
                var o = _PresetAccounts.Where(x => x.Id == (int)presetType).SingleOrDefault();
                // A new row is built with the preset type as its identity and added to the
                // in-memory collection. This lets later lookups in this instance find it before it
                // has been saved.
                if (o == null) {
                    o = new GSTPresetAccount(Session, presetType);
                    _PresetAccounts.Add(o);
                }
                o.GLAccount = value;
                // The cache is written at the same time as the row, so the getter returns the new
                // value without searching again.
                _PresetAccountDict[presetType] = value;
            }
        }
        /// <summary>
        /// Returns the GL account for a preset type, searching the collection only on the first
        /// request per type. Example: the first read of GSTPayable searches for Id equal to the
        /// numeric value of GSTPresetAccountType.GSTPayable and caches the account or null, and
        /// later reads come straight from the dictionary.
        /// </summary>
        public GLAccount GetPresetAccount(GSTPresetAccountType presetType) {
            // Created lazily so that objects never reading these properties do not load the preset
            // rows.
            if (_PresetAccounts == null) _PresetAccounts = new XPCollection<GSTPresetAccount>(Session);
            if (!_PresetAccountDict.ContainsKey(presetType)) {
                var o = _PresetAccounts.Where(x => x.Id == (int)presetType).SingleOrDefault();
                // Caching null when no row exists stops repeated searches for unset presets.
                // SingleOrDefault throws if two rows share the Id.
                if (o != null) _PresetAccountDict[presetType] = o.GLAccount;
                else _PresetAccountDict[presetType] = null;
            }
            return _PresetAccountDict[presetType];
        }
        /// <summary>
        /// Stores a tax-inclusive choice for one document type, creating its
        /// GSTTaxInclusiveSettings row on first use. Like SetPresetAccount, it does nothing during
        /// loading or saving.
        /// </summary>
        public void SetTaxInclusiveSetting(Type objectType, TaxInclusiveType value) {
            if (!IsLoading && !IsSaving) {
                // Called only so that _TaxInclusiveSettings is created before it is searched.
                if (_TaxInclusiveSettings == null) GetTaxInclusiveSetting(objectType);
                var o = _TaxInclusiveSettings.Where(x => x.ObjectTypeName == objectType.FullName).SingleOrDefault();
                if (o == null) {
                    o = new GSTTaxInclusiveSettings(Session) { ObjectTypeName = objectType.FullName };
                    // Only a newly created row gets its last-saving flag seeded: false for
                    // TaxExclusive and true for any other choice. An existing row keeps the flag
                    // it already had.
                    if (value == TaxInclusiveType.TaxExclusive) o.IsLastSavingTaxInclusive = false;
                    else o.IsLastSavingTaxInclusive = true;
                    _TaxInclusiveSettings.Add(o);
                }
                // The choice is written to the row and to the cache together, so the getter and
                // the stored value stay in step.
                o.TaxInclusiveSetting = value;
                _TaxInclusiveSettingDict[objectType] = value;
            }
        }
        /// <summary>
        /// Returns the tax-inclusive choice for a document type, searching by the type's full name
        /// on the first request only. A type with no row yields FollowLastSaving, which is also
        /// cached.
        /// </summary>
        public TaxInclusiveType GetTaxInclusiveSetting(Type objectType) {
            if (_TaxInclusiveSettings == null) _TaxInclusiveSettings = new XPCollection<GSTTaxInclusiveSettings>(Session);
            if (!_TaxInclusiveSettingDict.ContainsKey(objectType)) {
                var o = _TaxInclusiveSettings.Where(x => x.ObjectTypeName == objectType.FullName).SingleOrDefault();
                if (o != null) _TaxInclusiveSettingDict[objectType] = o.TaxInclusiveSetting;
                else _TaxInclusiveSettingDict[objectType] = TaxInclusiveType.FollowLastSaving;
            }
            return _TaxInclusiveSettingDict[objectType];
        }

        /// <summary>
        /// Sets the default due date to the last day of the taxable period that starts at
        /// EffectiveDate, but never moves an existing later due date back. The setters reset it to
        /// MinValue first whenever a recompute should be free to go earlier.
        /// </summary>
        private void UpdateDefaultNextFilingDate() {
            // Skips the calculation for an unset effective date, and for one whose year is 8888 or
            // later.
            if (_EffectiveDate > DateTime.MinValue && _EffectiveDate.Year < 8888) {
                // Adds the enum's month value plus one, then steps back a day. Example: for an
                // effective date on the 1st of month M with a numeric TaxableMonth of 2, adding 3
                // months gives the 1st of M+3, and subtracting a day gives the last day of M+2.
                var date = _EffectiveDate.AddMonths((int)_TaxableMonth + 1).AddDays(-1);
                // Because NextFilingDate is accessed through its property, the assignment also
                // raises the normal change notification. The explicit event raised afterwards
                // repeats the refresh for bound editors.
                if (date > NextFilingDate) {
                    NextFilingDate = date;
                    RaisePropertyChangedEvent(nameof(NextFilingDate));
                }
            }
        }

        /// <summary>
        /// Works out the current taxable period and returns its length in months, with the range in
        /// the out parameters. The period ends on the day before the month in which NextFilingDate,
        /// or else the working date, falls.
        /// </summary>
        public static int GetTaxablePeriod(Session session, out DateTime dateFrom, out DateTime dateTo) {
            var refDate = DateTime.MinValue;
            dateFrom = DateTime.MinValue;
            // A count of 3 is used when no settings row exists.
            int taxablePeriod = 3;
            // GetInstance may patch GlobalTaxInclusiveOption on the loaded object as a side
            // effect, which marks it modified in this session.
            var gst = GetInstance(session);
            if (gst != null) {
                taxablePeriod = (int)gst.TaxableMonth;
                // A due date in year 2000 or earlier, including the unset MinValue, is ignored and
                // the working date is used instead.
                if (gst.NextFilingDate.Year > 2000) refDate = gst.NextFilingDate;
            }
            if (refDate == DateTime.MinValue) {
                refDate = AppData.WorkingDate;
            }
            // Example with a reference date on the last day of month M+2 and a period count n of
            // 2: adding a day gives the 1st of M+3, and subtracting n+1 months gives the 1st of M.
            dateFrom = refDate.AddDays(1).AddMonths(-(taxablePeriod + 1));
            // Snaps the start to the first day of its month. This matters when the reference date
            // is not a month end, such as the working date.
            dateFrom = new DateTime(dateFrom.Year, dateFrom.Month, 1);
            // Clamps the start so that no period begins before this fixed date, which has the same
            // value as DefaultGSTDate.
            if (dateFrom < new DateTime(2015, 4, 1)) dateFrom = new DateTime(2015, 4, 1);
            // Example continued: the 1st of M plus n=2 months minus a day gives the last day of
            // M+1, so the range covers exactly n whole months from dateFrom.
            dateTo = dateFrom.AddMonths(taxablePeriod).AddDays(-1);
            return taxablePeriod;
        }

        #region PH tax mapping
        /// <summary>
        /// Shown only for PH and hidden by Browsable(false), but it still reads and writes its
        /// preset row like the accounts above.
        /// </summary>
        [NonPersistent]
        [DisplayName("Deferred OUTPUT VAT Account")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("PH")]
        [Browsable(false)]
        public GLAccount DeferredOutputVATAccount {
            get { return GetPresetAccount(GSTPresetAccountType.DeferredOutputVATAccount); }
            set {
                SetPresetAccount(GSTPresetAccountType.DeferredOutputVATAccount, value);
                RaisePropertyChangedEvent(nameof(DeferredOutputVATAccount));
            }
        }
        /// <summary>
        /// The property name carries an extra letter, but it maps to the DeferredInputVATAccount
        /// preset key, and the raised change event uses the property's own name.
        /// </summary>
        [NonPersistent]
        [DisplayName("Deferred INPUT VAT Account")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [Country("PH")]
        [Browsable(false)]
        public GLAccount DeferredtInputVATAccount {
            get { return GetPresetAccount(GSTPresetAccountType.DeferredInputVATAccount); }
            set {
                SetPresetAccount(GSTPresetAccountType.DeferredInputVATAccount, value);
                RaisePropertyChangedEvent(nameof(DeferredtInputVATAccount));
            }
        }
        #endregion

        #region INotifyMessage Members
        /// <summary>
        /// A plain auto-property outside the persistent store, used for the INotifyMessage
        /// contract. It is hidden from both list and detail views, and where a label editor shows
        /// it, the appearance rule draws it in bold red.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string Message { get; set; }
        #endregion
    }
}
