/*
 * Defines the persistent GL account entity for an XPO/XAF chart of accounts, along with reusable
 * criteria strings for filtering account lookups and static checks for whether an account is in
 * use or fits under a parent. Each account hangs under either an account type or another account
 * through a single ParentId Guid. SubAccount lazily resolves that Guid to a parent account.
 * Changing SubAccount or AccountType routes through SetParent, which copies the type, special
 * account and debit/credit side down from the parent. The child flags IsSubAccount and
 * HasChildInCoa are kept on the parent row, both when saving and through direct SQL updates.
 * Deletion is refused while other accounts still point at this one, and the account's tax-code
 * links are removed with it.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using System.Drawing;
using PelriNo.ValidationRules;
using PelriNo.BO.Others;
using System.Collections.Generic;
using PelriNo.Attributes;
using Newtonsoft.Json;
using System.Linq;
using System.ComponentModel;
using System;
using PelriNo.Sys.Security;

namespace PelriNo.BO.GL
{
    [SysaVelStarterPackModule("")]
    [XafDisplayName("GL Account")]
    [Persistent("GLAccounts")]
    [FriendlyKeyProperty(nameof(GLAccountCode))]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.GLManagement, ModuleValue.CompanyWizardMenu, ModuleValue.SmallBusinessGLPackage, ModuleValue.StartPackage, ModuleValue.BeginnerPackage, ModuleValue.HandCarryLaptop)]
    [NavigationItem("GL")]
    [ImageName("BO_COA")]
    [RuleObjectNotInUse("GLAccountTaxCodeLinks;Debtors;Creditors;CreditControl")]
    [XafDefaultProperty(nameof(GLAccountCode))]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    public class GLAccount : XPBaseObject, IAccountSimple, IMergable, IAuditObjectDisplayText
    {
        /// <summary>
        /// These are XPO criteria strings for lookup filters. Every one of them requires IsActive,
        /// and most also require IsSubAccount = False. OnSaving sets that flag to true when some
        /// account's ParentId is this account's Id, so such filters admit only accounts that
        /// nothing points at. The AR and AP variants test HasChildInCoa instead, which ignores
        /// children whose special account is 14 or 15.
        /// </summary>
        public const string AR_CONTROL_ACCOUNT = "IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false";
        public const string AP_CONTROL_ACCOUNT = "IsActive = True AND SpecialAccount.Id = 6 AND HasChildInCoa = false";
        public const string GENERAL_ACCOUNT = "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))";
        public const string JV_ACCOUNT = "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 2, 3, 4, 5, 9, 11, 13, 14, 15))";
        public const string GL_PAYMENT_RECEIPT_ACCOUNT = "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 2, 3, 4, 5, 9, 11, 13))";
        public const string BANK_OR_CASH_ACCOUNT = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)";

        public const string BANK_ACCOUNT = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 3";
        public const string BANK_ACCOUNT_AND_OVERDRAFT = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In (3,4)";
        public const string BANK_CHARGES_ACCOUNT = "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))";
        public const string DEPOSIT_ACCOUNT = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 16";
        /// <summary>
        /// Unlike the others, this filter selects on the account type's code rather than on the
        /// special account Id.
        /// </summary>
        public const string EXPENSES_ACCOUNT = "IsActive = True AND IsSubAccount = False AND AccountType.AccountCode = 'EXP'";

        public const string ADVANCE_CURRENCY_GL_ACCOUNT = "IsActive = True AND IsSubAccount = False AND IsRevaluation = True";

        /// <summary>
        /// Both advance-currency filters also require the account's currency to be flagged foreign,
        /// so an account in local currency with the right special account is still left out.
        /// </summary>
        public const string ADVANCE_CURRENCY_AR_ACCOUNT = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 15 And Currency.IsForeign = True";
        public const string ADVANCE_CURRENCY_AP_ACCOUNT = "IsActive = True AND IsSubAccount = False AND SpecialAccount.Id = 14 And Currency.IsForeign = True";


        /// <summary>
        /// Probes eight tables in a fixed order with one TOP 1 query each and returns on the first
        /// hit, so only that table's message is reported even if the account is used in several
        /// places. ExecuteScalar yields null when no row matches. When every probe comes back null,
        /// the method returns false and errorMessage stays empty.
        /// </summary>
        public static bool IsGLAccountInUse(GLAccount account,out string errorMessage)
        {
            Session session = account.Session;
            Guid id = account.Id;
            errorMessage = string.Empty;

            //CurrencyLinks
            string query = string.Format("SELECT TOP 1 Id FROM CurrencyLinks WHERE ForexGainAccountId = '{0}' OR ForexLossAccountId = '{0}'", id);
            object value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used as Foreign Gain/Loss account.";
                return true;
            }

            query = string.Format("SELECT TOP 1 Id FROM GLTransactions WHERE GLAccountId = '{0}'", id);
            value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used in transactions.";
                return true;
            }

            query = string.Format("SELECT TOP 1 Id FROM DefaultInterfaceAccounts WHERE GLAccountId = '{0}'", id);
            value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used in default interface account.";
                return true;
            }

            query = string.Format("SELECT TOP 1 Id FROM Creditors WHERE ControlAccountId = '{0}'", id);
            value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used as a creditor control account.";
                return true;
            }

            query = string.Format("SELECT TOP 1 Id FROM Debtors WHERE ControlAccountId = '{0}'", id);
            value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used as a debtor control account.";
                return true;
            }

            query = string.Format("SELECT TOP 1 Id FROM MonthlyBudgets WHERE GLAccountId = '{0}'", id);
            value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used in Monthly Budgets.";
                return true;
            }

            // Any of the three stock link columns counts as a use.
            query = string.Format("SELECT TOP 1 Id FROM StockAccountLinks WHERE SACAccountId = '{0}' OR OSTAccountId = '{0}' OR CSTAccountId = '{0}'", id);
            value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used in Monthly Stock.";
                return true;
            }

            query = string.Format("SELECT TOP 1 Id FROM ADAccountLinks WHERE FAAccountId = '{0}' OR DAAccountId = '{0}'", id);
            value = session.ExecuteScalar(query);
            if (value != null)
            {
                errorMessage = "This account is being used in Asset & Depreciation.";
                return true;
            }

            return false;
        }

        /// <summary>
        /// The parent must be an AccountType or a GLAccount; any other object fails the GLAccount
        /// casts below. When the parent is an AccountType, a child with no special role always
        /// matches. For example, a child with SACode NONE under any type returns true at the first
        /// test.
        /// </summary>
        public static bool IsAccountTypeMatch(GLAccount childAccount,object parent)
        {
            bool isAccountType = parent is AccountType;
            if (isAccountType && (childAccount.SACode == SAType.NONE || childAccount.AccountType == (AccountType)parent))
                return true;

            //Mac
            if (!isAccountType && ((GLAccount)parent).SACode == SAType.NONE && (childAccount.SACode == SAType.NONE || childAccount.SACode == SAType.OST || childAccount.SACode == SAType.CST))
            {
                GLAccount macSAccount = ((GLAccount)parent).SubAccount;
                if (macSAccount != null && macSAccount.SACode == SAType.MAC)
                    return true;
            }

            // This applies only to children of one fixed account type. A same-type parent is
            // enough for them, whatever their special role. This line reads
            // childAccount.AccountType, so the child must have a type set by this point.
            if (childAccount.AccountType.Id == Guid.Parse("1E20F94B-4DF1-493E-89F7-C7963B09CA14"))
            {
                if ((isAccountType && childAccount.AccountType == (AccountType)parent) || (!isAccountType && childAccount.AccountType == ((GLAccount)parent).AccountType))
                    return true;
            }

            // Otherwise the child's special role must equal the parent GLAccount's role. When
            // parent is an AccountType, there is no match.
            bool match = !isAccountType && childAccount.SACode == ((GLAccount)parent).SACode;

            return match;
        }
        
        /// <summary>
        /// Backing store for the persisted DRCR column, which holds the text "DR" or "CR". New
        /// accounts start as DR until SetParent copies a side from the parent.
        /// </summary>
        string fDRCR = "DR";
        [Persistent("DRCR")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [Browsable(false)]
        public string strDRCR
        {
            get => fDRCR;
            // The column name "DRCR" is passed here rather than the property name.
            set => SetPropertyValue("DRCR", ref fDRCR, value);
        }
        bool fIsCreditCard = false;
        bool fIsRevaluation = false;
        bool fIsActive = true;
        /// <summary>
        /// XPO requires a constructor that takes a session. Defaults are applied in
        /// AfterConstruction, not here.
        /// </summary>
        public GLAccount(Session session)
            : base(session)
        {
        }

        public List<BankAccountSettings> BankAccountSettings { get; set; }

        [NonPersistent]
        [VisibleInListView(false)]
        [Browsable(false)]
        public string FullName
        {
            get
            {
                // Produces "code: description". For example, code 1000 and description Cash give
                // "1000: Cash". ToString and the audit display text both reuse it.
                return string.Format("{0}: {1}", this.GLAccountCode, this.Description);
            }
        }

        [VisibleInListView(false), VisibleInDetailView(false)]
        public bool IsSubAccount { get => _IsSubAccount; set => SetPropertyValue(nameof(IsSubAccount), ref _IsSubAccount, value); }
        bool _IsSubAccount;
        [VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasChildInCoa { get => _HasChildInCoa; set => SetPropertyValue(nameof(HasChildInCoa), ref _HasChildInCoa, value); }
        bool _HasChildInCoa;

        /// <summary>
        /// The alias maps SACode onto the SpecialAccount's Id inside criteria. The getter itself,
        /// by contrast, parses the special account's text code.
        /// </summary>
        [PersistentAlias(nameof(SpecialAccount) + "." + nameof(SpecialAccount.Id))]
        public SAType SACode
        {
            get
            {
                SAType saType = SAType.NONE;
                // When the account has no special account, SACode stays NONE. If the code does not
                // parse, TryParse writes the enum's default value instead.
                if (this.SpecialAccount != null)
                    Enum.TryParse(this.SpecialAccount.SpecialAccountCode, out saType);
                return saType;
            }
            set
            {
                // The setter is ignored while the object is loading or saving. In those phases,
                // only SpecialAccount itself is authoritative.
                if (!IsSaving && !IsLoading)
                {
                    // The enum's integer value is used as the SpecialAccounts key, so enum values
                    // must match SpecialAccounts Ids.
                    this.SpecialAccount = Session.GetObjectByKey<SpecialAccounts>((int)value);
                }
            }
        }

        Guid _ParentId;
        [VisibleInDetailView(false)]
        public XPCollection<GLAccount> Children
        {
            get
            {
                // The collection is created on first access and then cached. Its criteria capture
                // Id at that moment, so a later change to Id is not reflected.
                if (_Children == null)
                {
                    _Children = new XPCollection<GLAccount>(Session,new BinaryOperator(nameof(ParentId), Id));
                }
                return _Children;
            }
        }
        private XPCollection<GLAccount> _Children;

        [Association("GLAccount-GLAccountTaxCodeLinks"), VisibleInDetailView(false)]
        [DevExpress.Xpo.Aggregated]
        public XPCollection<GLAccountTaxCodeLinks> GLAccountTaxCodeLinks
        {
            get
            {
                return GetCollection<GLAccountTaxCodeLinks>(nameof(GLAccountTaxCodeLinks));
            }
        }

        /// <summary>
        /// Both lookups use InTransaction, so children that were added or changed in this session
        /// but are not yet committed still count. Example: a new child whose ParentId equals this
        /// Id sets IsSubAccount to true when the parent is saved.
        /// </summary>
        protected override void OnSaving()
        {
            GLAccount subAccount = Session.FindObject<GLAccount>(PersistentCriteriaEvaluationBehavior.InTransaction, new BinaryOperator(nameof(ParentId), this.Id));
            // This second lookup ignores children whose special account is 14 or 15. A parent
            // whose only children have those roles gets HasChildInCoa = false.
            GLAccount sa = Session.FindObject<GLAccount>(PersistentCriteriaEvaluationBehavior.InTransaction, DevExpress.Data.Filtering.CriteriaOperator.Parse($"ParentId = '{this.Id}' AND (SpecialAccount.Id != 14 and SpecialAccount.Id != 15)"));
            this.IsSubAccount = subAccount != null ? true : false;
            this.HasChildInCoa = sa != null ? true : false;
            base.OnSaving();
        }

        protected override void OnDeleted()
        {
            // After the delete, the former parent's flags are recomputed so they no longer count
            // this account.
            GLAccount oldSubAccount = this.SubAccount;
            if (oldSubAccount != null)
            {
                oldSubAccount.UpdateIsSubAccount();
            }
            base.OnDeleted();
        }

        protected override void OnDeleting()
        {
            // This check runs against committed database rows. Any account whose ParentId is this
            // Id blocks the delete with a message the user can see.
            if (IsParentAccount(this))
                throw new UserFriendlyException("This account is being used as Parent Account.");

            // Delete Tax Code Link
            XPCollection<GLAccountTaxCodeLinks> lnkTaxCodeLinks = new XPCollection<GLAccountTaxCodeLinks>(Session, new BinaryOperator("GLAccount", this));
            Session.Delete(lnkTaxCodeLinks);
            base.OnDeleting();
        }

        private bool IsParentAccount(GLAccount acc)
        {
            string query = string.Format("SELECT TOP 1 Id FROM GLAccounts WHERE ParentId = '{0}'", acc.Id);
            object value = Session.ExecuteScalar(query);
            if (value != null)
                return true;

            return false;
        }

        /// <summary>
        /// Selecting a parent account re-parents the account under it. Clearing the parent
        /// re-parents it under its own AccountType. Changing AccountType re-parents only top-level
        /// accounts, meaning those with no SubAccount; otherwise the type stays whatever the parent
        /// account dictates.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(SubAccount))
            {
                if (newValue == null)
                {
                    //if not Sub Account
                    SetParent(this.AccountType);
                }
                else
                {
                    //if is Sub Account
                    SetParent(newValue as IAccountSimple);
                }
            }

            if (propertyName == nameof(AccountType))
            {
                if (newValue != null)
                {
                    if (this.SubAccount == null)
                    {
                        SetParent(newValue as IAccountSimple);
                    }
                }
            }
            // Base change handling runs only after the re-parenting, so listeners see the derived
            // fields already updated.
            base.OnChanged(propertyName, oldValue, newValue);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            this.IsActive = true;
            this.IsCreditCard = false;
            // New accounts default to active, to not being a credit card, and to the session's
            // local currency. Currency is a required field.
            this.Currency = Currencies.GetLocalCurrency(Session);
        }

        protected override void OnLoaded()
        {
            // The flag is reset so that the next SubAccount read resolves ParentId again after a
            // load or reload.
            _IsSubAccountLoaded = false;
            base.OnLoaded();
        }

        public override string ToString()
        {
            return FullName;
        }

        /// <summary>
        /// The parent's settings are written straight into the fAccountType and fSpecialAccount
        /// fields. Bypassing the setters means OnChanged is not raised again for those properties,
        /// so re-parenting does not recurse. The SubAccount value held on entry is captured so that
        /// its flags can be refreshed at the end.
        /// </summary>
        private void SetParent(IAccountSimple parent)
        {
            GLAccount oldSubAccount = this.SubAccount;
            if ((parent) is AccountType)
            {
                AccountType accountType = (AccountType)parent;
                // For a top-level account, ParentId holds the AccountType's Id. No GLAccount has
                // that key, so the SubAccount getter later resolves to null.
                this.ParentId = accountType.Id;
                this.DRCR = accountType.DRCR;
                this.fAccountType = accountType;
                // SubAccount is set to null here. If it is already null, SetPropertyValue raises
                // no change, so the OnChanged path that called SetParent is not re-entered.
                this.SubAccount = null;
            }
            else if (parent is GLAccount)
            {
                GLAccount parentAccount = (GLAccount)parent;
                if (parentAccount.AccountType != null)
                    this.fAccountType = parentAccount.AccountType;

                // The child inherits the parent's special account, except when the parent is a MAC
                // account. In that case the child keeps its own role, which matches the MAC case
                // accepted in IsAccountTypeMatch.
                if (parentAccount.SpecialAccount != null && parentAccount.SACode != SAType.MAC)
                {
                    this.fSpecialAccount = parentAccount.SpecialAccount;
                }

                this.DRCR = parentAccount.DRCR;

                // A parent that has not yet been saved may still have an empty Id. It gets a Guid
                // here so the child's ParentId can refer to it.
                if (parentAccount.Id == Guid.Empty)
                    parentAccount.Id = Guid.NewGuid();

                this.ParentId = parentAccount.Id;
                // The parent's flags are recomputed at once through SQL rather than waiting until
                // the parent is saved.
                parentAccount.UpdateIsSubAccount();
            }
            else
                this.ParentId = Guid.Empty;

            if (oldSubAccount != null)
                oldSubAccount.UpdateIsSubAccount();
        }

        /// <summary>
        /// This method recomputes both child flags for this account directly in the GLAccounts
        /// table, outside the object's change tracking. Each statement is a single IF EXISTS / ELSE
        /// block keyed by this Id. The in-memory IsSubAccount and HasChildInCoa values are not
        /// touched.
        /// </summary>
        void UpdateIsSubAccount()
        {
            int result = Session.ExecuteNonQuery(string.Format(
                @"If Exists (Select Top 1 1 from GLAccounts where ParentId = '{0}') 
                            BEGIN UPDATE GLAccounts set IsSubAccount = 0 where Id = '{1}' END 
                            ELSE 
                            BEGIN UPDATE GLAccounts set IsSubAccount = 1 where Id = '{2}' END ", this.Id, this.Id, this.Id));

            // HasChildInCoa becomes 1 only when a child exists with a special account other than
            // 14 or 15. This mirrors the second lookup in OnSaving.
            int result2 = Session.ExecuteNonQuery(string.Format(
               @"If Exists (Select Top 1 1 from GLAccounts where ParentId = '{0}' AND (SpecialAccountId != 14 and SpecialAccountId != 15)) 
                            BEGIN UPDATE GLAccounts set HasChildInCoa = 1 where Id = '{1}' END 
                            ELSE 
                            BEGIN UPDATE GLAccounts set HasChildInCoa = 0 where Id = '{2}' END ", this.Id, this.Id, this.Id));
        }

        [NonPersistent, Browsable(false)]
        public bool IsNew
        {
            get
            {
                // This is true until the object is committed. The Appearance rules use it to lock
                // SubAccount, AccountType and SpecialAccount on accounts that are already saved.
                return this.Session.IsNewObject(this);
            }
        }

        [Browsable(false)]
        [DevExpress.Xpo.Key(true)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref fId, value);
            }
        }
        Guid fId;

        [SerializationStrategy(SerializeStrategy.Id)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public Guid ParentId { get => _ParentId; set => SetPropertyValue(nameof(ParentId), ref _ParentId, value); }

        [Size(100)]
        [XafDisplayName("Bank Account #")]
        [Appearance("GLAccount_BankAccountNo", Visibility = ViewItemVisibility.Show, Enabled = false, Criteria = "SACode != 'BAC'")]
        public string BankAccountNo
        {
            get { return _BankAccountNo; }
            set
            {
                SetPropertyValue(nameof(BankAccountNo), ref _BankAccountNo, value);
            }
        }
        [DbType("varchar(40)")]
        private string _BankAccountNo;

        /// <summary>
        /// Uniqueness is enforced twice, once by the database index and once by the save-time
        /// validation rule.
        /// </summary>
        [Indexed(Name = "UQ_GLAccountCode", Unique = true), Size(20), RuleRequiredField, RuleUniqueValue(DefaultContexts.Save)]
        [Persistent(nameof(GLAccountCode))]
        [IncrementalSearchIndex(0), XafDisplayName("Account #")]
        [ExcelTemplateMember]
        [EditorAlias("GLAccountCodePropertyEditor")]
        public string GLAccountCode
        {
            get
            {
                return fGLAccountCode;
            }
            set
            {
                SetPropertyValue<string>("GLAccountCode", ref fGLAccountCode, value);
            }
        }

        [Size(20)]
        [Country("IN")]
        [ToolTip("Service Accounting Code")]
        public string SAC
        {
            // SAC has no backing field; XPO holds its value internally.
            get { return GetPropertyValue<string>(nameof(SAC)); }
            set { SetPropertyValue(nameof(SAC), value); }
        }

        [RuleRequiredField]
        [IncrementalSearchIndex(1), XafDisplayName("Account Name"), Size(100)]
        [ExcelTemplateMember]
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                SetPropertyValue<string>("Description", ref fDescription, value);                
            }
        }
        string fGLAccountCode;
        string fDescription;

        [Size(100)]
        [ExcelTemplateMember]
        public string Description2
        {
            get
            {
                return fDescription2;
            }
            set
            {
                SetPropertyValue<string>(nameof(Description2), ref fDescription2, value);
            }
        }
        string fDescription2;

        /// <summary>
        /// SubAccount is not persistent. Its value is derived from ParentId, and assigning it
        /// drives SetParent through OnChanged.
        /// </summary>
        [NonPersistent]
        [SerializationStrategy(SerializeStrategy.Basic)]
        [VisibleInListView(false)]
        [Appearance("GLAccount_SubAccount", Enabled = false, Criteria = "IsNew = False")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public GLAccount SubAccount
        {
            get
            {
                // The lookup runs only once per load. If ParentId holds an AccountType Id, no
                // GLAccount is found, SubAccount stays null, and the flag still blocks any retry.
                if (_SubAccount == null && !_IsSubAccountLoaded && _ParentId != Guid.Empty)
                {
                    _SubAccount = Session.GetObjectByKey<GLAccount>(_ParentId);
                    _IsSubAccountLoaded = true;
                }

                return _SubAccount;
            }
            set { SetPropertyValue(nameof(SubAccount), ref _SubAccount, value); }
        }
        bool _IsSubAccountLoaded;
        GLAccount _SubAccount;

        [Persistent("AccountId")]
        [RuleRequiredField]
        [Appearance("GLAccount_AccountType", Enabled = false, Criteria = "IsNew = False")]
        [ExcelTemplateMember]
        [ImmediatePostData]
        public AccountType AccountType
        {
            get { return fAccountType; }
            set
            {
                SetPropertyValue(nameof(AccountType), ref fAccountType, value);
            }
        }
        AccountType fAccountType;

        /// <summary>
        /// Editing is locked when the account has children, when UseSpecialAccount is false, or
        /// once the account has been saved. Any one of these three rules is enough to disable it.
        /// </summary>
        [Persistent(nameof(SpecialAccount) + nameof(Id))]
        [ExcelTemplateMember]
        [DataSourceCriteriaProperty(nameof(SpecialAccountLookUpCriteria))]
        [Appearance(nameof(SpecialAccount) + "_HasChildren", Criteria = nameof(Children) + ".Count() > 0", Enabled = false)]
        [Appearance(nameof(SpecialAccount) + "_UseSpecialAccount", Enabled = false, Criteria = nameof(UseSpecialAccount) + " = False")]
        [Appearance(nameof(SpecialAccount) + "_Disabled", Enabled = false, Criteria = nameof(IsNew) + " = False")]
        [ImmediatePostData]
        public SpecialAccounts SpecialAccount
        {
            get { return fSpecialAccount; }
            set { SetPropertyValue(nameof(SpecialAccount), ref fSpecialAccount, value); }
        }
        SpecialAccounts fSpecialAccount;

        [NonPersistent, Browsable(false)]
        public CriteriaOperator SpecialAccountLookUpCriteria
        {
            get
            {
                // The Id list is built from the enum values as integers, matching the cast used in
                // the SACode setter.
                List<SAType> validAccounts = SpecialAccounts.GetAvailableSpecialAccountCode(this.Session, this.AccountType);
                if (validAccounts.Count > 0)
                    return new InOperator("Id", validAccounts.Cast<int>());

                // When no codes are available, the method returns null, so no restriction is
                // placed on the lookup.
                return null;
            }
        }

        [Browsable(false)]
        public bool UseSpecialAccount
        {
            get
            {
                // An account without a type cannot take a special account.
                if (this.AccountType == null)
                    return false;

                string[] specialAccountList = new string[]
                {
                    "COG", //Cost of Goods Sold
                    "BFA", //Beginning Fixed Asset
                    "BCA", //Beginning Current Asset
                    "BCL", //Beginning Current Liabilities
                    "BEQ", //Beginning Equity
                    "BLL" //Beginning Long Term Liabilities
                };

                // The result is true only when the account type's code is one of the six listed.
                // For example, an account type coded EXP returns false, which disables the
                // SpecialAccount editor.
                return specialAccountList.Contains(this.AccountType.AccountCode);
            }
        }

        [Persistent(nameof(Currency) + nameof(Id))]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [SysaVelModule1Member(ModuleValue.MultiCurrencyManagement)]
        public Currencies Currency
        {
            get
            {
                return fCurrency;
            }
            set
            {
                base.SetPropertyValue<Currencies>("Currency", ref fCurrency, value);
            }
        }
        Currencies fCurrency;
    
        [DevExpress.Xpo.Size(2), RuleRequiredField, NonPersistent]
        [ExcelTemplateMember]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public DRCR DRCR
        {
            // Any stored text other than "DR" reads as CR, including null or an empty string.
            get { return strDRCR == "DR" ? DRCR.DR : DRCR.CR; }
            set
            {
                strDRCR = value == DRCR.DR ? "DR" : "CR";
            }
        }

        [VisibleInListView(false)]
        [Appearance("IsCreditCard_Disabled", Visibility = ViewItemVisibility.Show, Enabled = false, FontColor = "Gray", Criteria = "SACode != 'BAC' And SACode != 'CAC'")]
        public bool IsCreditCard
        {
            get
            {
                return fIsCreditCard;
            }
            set
            {
                SetPropertyValue<bool>("IsCreditCard", ref fIsCreditCard, value);
            }
        }

        [VisibleInListView(false)]
        [XafDisplayName("Revaluation Required")]
        [Appearance("IsRevaluation_Disabled", Visibility = ViewItemVisibility.Show, Enabled = false, FontColor = "Gray", Criteria = "SACode != 'BAC' And SACode != 'BOAC' And SACode != 'CAC'")]
        [SysaVelModule1Member(ModuleValue.MultiCurrencyManagement)]
        public bool IsRevaluation
        {
            get
            {
                return fIsRevaluation;
            }
            set
            {
                SetPropertyValue<bool>("IsRevaluation", ref fIsRevaluation, value);
            }
        }

        [VisibleInListView(false)]
        public bool IsActive
        {
            get
            {
                return fIsActive;
            }
            set
            {
                SetPropertyValue<bool>("IsActive", ref fIsActive, value);
            }
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelModule3Member(ModuleValue3.ExpertForecastAdvisor)]
        public bool IncludeInCashFlowForecastAdvisor
        {
            get
            {
                return fIncludeInCashFlowForecastAdvisor;
            }
            set
            {
                SetPropertyValue<bool>("IncludeInCashFlowForecastAdvisor", ref fIncludeInCashFlowForecastAdvisor, value);
            }
        }
        bool fIncludeInCashFlowForecastAdvisor;

        [Size(SizeAttribute.Unlimited)]
        public string Notes
        {
            get
            {
                return fNotes;
            }
            set
            {
                SetPropertyValue<string>("Notes", ref fNotes, value);
            }
        }
        string fNotes;

        [DataSourceCriteria("IsActive = True And IsOutputTax = False")]
        [NonPersistent]
        public TaxCodes DefaultInputTaxCode
        {
            get
            {
                // Input and output tax codes share one link object per account. The first link in
                // the aggregated collection that points back at this account is used. With no
                // link, the getter returns null.
                GLAccountTaxCodeLinks lnk = this.GLAccountTaxCodeLinks.FirstOrDefault(o => o.GLAccount == this);
                if (lnk != null)
                    return lnk.DefaultInputTaxCode;
                else
                    return null;
            }
            set
            {
                GLAccountTaxCodeLinks lnk = this.GLAccountTaxCodeLinks.FirstOrDefault(o => o.GLAccount == this);
                // The link is created on first set and added to the aggregated collection, so it
                // is saved along with the account. A later output-code set reuses the same link.
                if (lnk == null)
                {
                    lnk = new GLAccountTaxCodeLinks(base.Session) { GLAccount = this };
                    this.GLAccountTaxCodeLinks.Add(lnk);
                }
                lnk.DefaultInputTaxCode = value;
            }
        }

        [DataSourceCriteria("IsActive = True And IsOutputTax = True")]
        [NonPersistent]
        public TaxCodes DefaultOutputTaxCode
        {
            get
            {
                GLAccountTaxCodeLinks lnk = GLAccountTaxCodeLinks.FirstOrDefault(o => o.GLAccount == this);
                if (lnk != null)
                    return lnk.DefaultOutputTaxCode;
                else
                    return null;
            }
            set
            {
                // This follows the same find-or-create pattern as the input code, so setting
                // either code leaves a single link holding both.
                GLAccountTaxCodeLinks lnk = GLAccountTaxCodeLinks.FirstOrDefault(o => o.GLAccount == this);
                if (lnk == null)
                {
                    lnk = new GLAccountTaxCodeLinks(base.Session) { GLAccount = this };
                    this.GLAccountTaxCodeLinks.Add(lnk);
                }
                lnk.DefaultOutputTaxCode = value;
            }
        }

        [VisibleInListView(false)]
        [Size(10)]
        [Country("MY;BN")]
        [XafDisplayName("Major Industry Code")]
        public string GSTMSICCode
        {
            get
            {
                return fGSTMSICCode;
            }
            set
            {
                SetPropertyValue<string>(nameof(GSTMSICCode), ref fGSTMSICCode, value);
            }
        }
        string fGSTMSICCode;

        [Size(12)]
        [XafDisplayName("SST Tariff Code")]
        [Browsable(false)]
        [Country("MY")]
        [Obsolete("Replaced with TariffCode")]
        public string SSTTariffCode
        {
            get => GetPropertyValue<string>(nameof(SSTTariffCode));
            set => SetPropertyValue(nameof(SSTTariffCode), value);
        }

        [Persistent(nameof(TariffCode) + nameof(Id))]
        [XafDisplayName("SST Tariff Code")]
        [ExcelTemplateMember]
        [Country("MY")]
        [SysaVelMultipleModuleMember(ModuleValue.SalesServiceTax, ModuleValue2.GoodsServicesTax1_0)]
        [ImmediatePostData]
        public TariffCodes TariffCode
        {
            get => _TariffCode;
            set => SetPropertyValue(nameof(TariffCode), ref _TariffCode, value);
        }
        TariffCodes _TariffCode;

        [Persistent(nameof(ATCCode) + nameof(Id))]
        [XafDisplayName("ATC")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [Country("PH")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public ATCCodes ATCCode
        {
            // ATCCode is a delayed property, so XPO loads its value only when it is first read.
            get => GetDelayedPropertyValue<ATCCodes>(nameof(ATCCode));
            set => SetDelayedPropertyValue(nameof(ATCCode), value);
        }

        /// <summary>
        /// The query returns the Id of the first account whose special account Id is 2, or
        /// Guid.Empty when there is none. The method is true when no such account exists, or when
        /// the one found is this account.
        /// </summary>
        public bool ValidateAPLAC()
        {
            var id = (from o in new XPQuery<GLAccount>(Session) where o.SpecialAccount.Id == 2 select o.Id).FirstOrDefault();
            if (id == Guid.Empty)
                return true;
            else
                return object.Equals(id, Id);
        }

        /// <summary>
        /// This follows the same pattern as ValidateAPLAC, but matches on GLAccountCode. Example:
        /// if another saved account already uses this code, its Id differs from Id and the method
        /// returns false.
        /// </summary>
        public bool ValidateUniqueAccountCode()
        {
            var id = (from o in new XPQuery<GLAccount>(Session) where o.GLAccountCode == GLAccountCode select o.Id).FirstOrDefault();
            if (id == Guid.Empty)
                return true;
            else
                return object.Equals(id, Id);
        }
        string IAuditObjectDisplayText.GetDisplayText()
        {
            return FullName;
        }

        Guid IAccountSimple.Id => Id;

        Guid IAccountSimple.AccountId
        {
            get
            {
                // An account without a type reports Guid.Empty rather than throwing.
                return AccountType == null ? Guid.Empty : AccountType.Id;
            }
        }

        SAType IAccountSimple.SACode => SACode;

        string IAccountSimple.AccountCode => GLAccountCode;

        string IAccountSimple.Description => Description;

        string IMergable.Code => GLAccountCode;

        string IMergable.Name => Description;

        /// <summary>
        /// The Guid converts implicitly to Guid?, so this never yields null. A top-level account
        /// reports its AccountType's Id here.
        /// </summary>
        Guid? IAccountSimple.ParentId => ParentId;
    }
}
