/*
 * Holds general-ledger objects for the DevExpress XAF/XPO layer. AccountMonthlyValue is an
 * in-memory tree node with twelve month amounts: leaves store the amounts and parents return the
 * recursive sum of their children. ADAccountLink pairs a fixed-asset account with a depreciation
 * account, offers lookup lists that leave out accounts other links already use, and can resolve
 * accounts from code strings. BankReconciliation copies a GL transaction into a reconciliation
 * row, keeps local debit and credit mutually exclusive, and tracks clear-date edits for
 * posting-period validation. Deletion is gated by the static BankReconciliationHelper registry and
 * a system setting. BankStatementBalances keeps one statement balance per account and date and
 * refuses deletion before the first-level posting period.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using PelriNo.BO.Posting;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Common;
using PelriNo.ValidationRules;
using PelriNo.BO.GL;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// Not stored in the database, so values exist only while the object lives. A tree is built by
    /// adding nodes to Children and setting Parent. Adding a child does not set its Parent, so both
    /// links must be made by the code that builds the tree.
    /// </summary>
    [NonPersistent]
    public class AccountMonthlyValue : PersistentBase, IMonthlyValue, ITreeNode
    {
        /// <summary>
        /// These backing fields matter only while the node is a leaf. After children are added, the
        /// fields keep any earlier values, but GetMonthValue ignores them until every child is
        /// removed.
        /// </summary>
        private decimal _December;
        private decimal _November;
        private decimal _October;
        private decimal _September;
        private decimal _August;
        private decimal _July;
        private decimal _June;
        private decimal _May;
        private decimal _April;
        private decimal _March;
        private decimal _February;
        private decimal _January;

        /// <summary>
        /// Readonly, so the same list instance backs both the public Children property and
        /// ITreeNode.Children. Adding the first item switches this node from stored values to
        /// summed values.
        /// </summary>
        private readonly BindingList<AccountMonthlyValue> _children = new BindingList<AccountMonthlyValue>();


        public AccountMonthlyValue (Session session): base(session)
        {
            
        }

        /// <summary>
        /// Each month property passes a fixed month number, January 1 to December 12, to
        /// GetMonthValue or SetMonthValue. On a parent node, reading returns the children's sum and
        /// writing has no effect.
        /// </summary>
        [XafDisplayName("Jan")]
        public decimal January
        {
            get { return GetMonthValue(1); }
            set { SetMonthValue(1, value);  }
        }

        [XafDisplayName("Feb")]
        public decimal February
        {
            get { return GetMonthValue(2); }
            set { SetMonthValue(2, value); }
        }

        [XafDisplayName("Mar")]
        public decimal March
        {
            get { return GetMonthValue(3); }
            set { SetMonthValue(3, value); }
        }

        [XafDisplayName("Apr")]
        public decimal April
        {
            get { return GetMonthValue(4); }
            set { SetMonthValue(4, value); }
        }

        [XafDisplayName("May")]
        public decimal May
        {
            get { return GetMonthValue(5); }
            set { SetMonthValue(5, value); }
        }

        [XafDisplayName("Jun")]
        public decimal June
        {
            get { return GetMonthValue(6); }
            set { SetMonthValue(6, value); }
        }

        [XafDisplayName("Jul")]
        public decimal July
        {
            get { return GetMonthValue(7); }
            set { SetMonthValue(7, value); }
        }

        [XafDisplayName("Aug")]
        public decimal August
        {
            get { return GetMonthValue(8); }
            set { SetMonthValue(8, value); }
        }

        [XafDisplayName("Sept")]
        public decimal September
        {
            get { return GetMonthValue(9); }
            set { SetMonthValue(9, value); }
        }

        [XafDisplayName("Oct")]
        public decimal October
        {
            get { return GetMonthValue(10); }
            set { SetMonthValue(10, value); }
        }

        [XafDisplayName("Nov")]
        public decimal November
        {
            get { return GetMonthValue(11); }
            set { SetMonthValue(11, value); }
        }

        [XafDisplayName("Dec")]
        public decimal December
        {
            get { return GetMonthValue(12); }
            set { SetMonthValue(12, value); }
        }

        /// <summary>
        /// A parent returns the sum of its children and a leaf returns its own field. Example: a
        /// parent whose two leaf children hold 100 and 250 for month 3 returns 350, and a
        /// grandparent above it adds that 350 to its other children's totals.
        /// </summary>
        public decimal GetMonthValue(byte month)
        {
            if (HasChildren) return SumChildrenMonthValue(month);
            switch (month)
            {
                case 1:
                    return _January;
                case 2:
                    return _February;
                case 3:
                    return _March;
                case 4:
                    return _April;
                case 5:
                    return _May;
                case 6:
                    return _June;
                case 7:
                    return _July;
                case 8:
                    return _August;
                case 9:
                    return _September;
                case 10:
                    return _October;
                case 11:
                    return _November;
                case 12:
                    return _December;
            }
            // A month outside 1 to 12 falls through to zero rather than throwing. For a parent
            // every child returns zero, so the sum is zero too.
            return 0;
        }

        /// <summary>
        /// Values written to a leaf are kept in its fields. If children are later added, these
        /// values are hidden but not erased, and they show again once the children are gone.
        /// </summary>
        public void SetMonthValue(byte month, decimal value)
        {
            // Writes to parent nodes are silently dropped, as are months outside 1 to 12.
            if (HasChildren) return;
            switch (month)
            {
                case 1:
                    _January = value;
                    break;
                case 2:
                    _February = value;
                    break;
                case 3:
                    _March = value;
                    break;
                case 4:
                    _April = value;
                    break;
                case 5:
                    _May = value;
                    break;
                case 6:
                    _June = value;
                    break;
                case 7:
                    _July = value;
                    break;
                case 8:
                    _August = value;
                    break;
                case 9:
                    _September = value;
                    break;
                case 10:
                    _October = value;
                    break;
                case 11:
                    _November = value;
                    break;
                case 12:
                    _December = value;
                    break;
            }
        }

        /// <summary>
        /// Exposed as an IBindingList so the tree and list editors can bind to it. Callers add and
        /// remove nodes through this list directly.
        /// </summary>
        public IBindingList Children
        {
            get { return _children; }
        }

        public AccountMonthlyValue Parent { get; set; }

        /// <summary>
        /// The only test that decides between stored and summed values, in both the getter and the
        /// setter.
        /// </summary>
        public bool HasChildren
        {
            get { return Children.Count > 0; }
        }

        public int ChartSequence
        {
            get;
            set;
        }

        /// <summary>
        /// Calls GetMonthValue on each child instead of reading its fields, so a child that has
        /// children of its own adds in its whole subtree. An empty list yields 0.
        /// </summary>
        private decimal SumChildrenMonthValue(byte month)
        {
            var r = 0m;

            foreach(var c in _children)
            {
                r += c.GetMonthValue(month);
            }
            return r;
        }

        /// <summary>
        /// The explicit interface members forward to the public ones, so the tree editor sees the
        /// same child list and parent as other code.
        /// </summary>
        IBindingList ITreeNode.Children
        {
            get
            {
                return Children;
            }
        }
                
        /// <summary>
        /// The setter is protected, so Name can be assigned only from this class or a subclass.
        /// </summary>
        public string Name { get; protected set; }

        ITreeNode ITreeNode.Parent
        {
            get
            {
                return Parent;
            }
        }
    }

    /// <summary>
    /// Stored in the ADAccountLinks table. The import compound key is built from the two
    /// non-persistent code properties, FAAccountCode and DAAccountCode, which resolve to the linked
    /// accounts.
    /// </summary>
    [SysaVelStarterPackModule("")]
    [SysaVelModule(ModuleValue.Accounting)]
    [NavigationItem("GL"),System.ComponentModel.DisplayName("Assets And Depreciation"), ImageName("BO_AAD")]
    [Persistent("ADAccountLinks"), Attributes.OnlineVideo(typeof(ADAccountLink)), Attributes.ImportCompoundKey("FAAccountCode,DAAccountCode")]
    [DefaultClassOptions]
    public class ADAccountLink : XPBaseObject, INotifyMessage
    {

        private int fId;
        private GLAccount fFAAccount;
        private GLAccount fDAAccount;
        public ADAccountLink(Session session) : base(session) { }

        #region AfterConstruction
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        #endregion

        #region Id
        /// <summary>
        /// Key(true) makes XPO generate the integer key when the object is saved.
        /// </summary>
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }
        #endregion

        #region FA Account
        /// <summary>
        /// Stored in the FAAccountId column. The required-field rule blocks saving a link without a
        /// fixed-asset account.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Fixed Asset Acc#")]
        [Persistent("FAAccountId"), RuleRequiredField]
        public GLAccount FAAccount
        {
            get
            {
                return fFAAccount;
            }
            set
            {
                SetPropertyValue<GLAccount>("FAAccount", ref fFAAccount, value);
            }
        }
        #endregion
        #region DA Account
        /// <summary>
        /// Stored in the DAAccountId column and required, like the fixed-asset side.
        /// </summary>
        [DevExpress.Xpo.DisplayName("Depreciation Acc#")]
        [Persistent("DAAccountId"), RuleRequiredField]
        public GLAccount DAAccount
        {
            get
            {
                return fDAAccount;
            }
            set
            {
                SetPropertyValue<GLAccount>("DAAccount", ref fDAAccount, value);
            }
        }
        #endregion

        #region DADataSource
        /// <summary>
        /// Builds the candidate list for the depreciation lookup on every read. It filters to
        /// active, non-sub accounts whose account type code is "BFA" and whose SACode is ADA, then
        /// drops any account used as DAAccount by any link. Example: candidates A, B and C, where
        /// another link uses B and this link holds C, give the list A and C.
        /// </summary>
        [Browsable(false)]
        public IList<GLAccount> DADataSource
        {
            get
            {
                var accounts = (from a in new XPQuery<GLAccount>(Session)
                                where a.IsActive && (!a.IsSubAccount) && a.AccountType.AccountCode == "BFA" && a.SACode == SAType.ADA
                                select a).ToList();

                // This query also finds this link itself once it is saved. The exception for the
                // current DAAccount below keeps the existing choice in the list while the link is
                // edited.
                var linked = (from l in new XPQuery<ADAccountLink>(Session)
                              where l.DAAccount != null
                              select l.DAAccount.Id).ToList();

                var dataSource = accounts.Where(a => !linked.Contains(a.Id) || a == DAAccount).ToList();
                return dataSource;
            }
        }
        #endregion

        #region FADataSource
        /// <summary>
        /// Works like DADataSource, but keeps accounts with no SpecialAccount instead of filtering
        /// on SACode, and excludes accounts already used as FAAccount.
        /// </summary>
        [Browsable(false)]
        public IList<GLAccount> FADataSource
        {
            get
            {
                var accounts = (from a in new XPQuery<GLAccount>(Session)
                                where a.IsActive && (!a.IsSubAccount) && a.AccountType.AccountCode == "BFA" && a.SpecialAccount == null
                                select a).ToList();

                var linked = (from l in new XPQuery<ADAccountLink>(Session)
                              where l.FAAccount != null
                              select l.FAAccount.Id).ToList();

                var dataSource = accounts.Where(a => !linked.Contains(a.Id) || a == FAAccount).ToList();
                return dataSource;
            }
        }
        #endregion

        /// <summary>
        /// Cached code string. While it is empty, the getter derives the code from the linked
        /// DAAccount instead.
        /// </summary>
        private string fDAAccountCode;
        [NonPersistent, Browsable(false)]
        public string DAAccountCode
        {
            // Re-queries by the linked account's code and returns the code it finds. Any exception
            // from the lookup, such as SingleOrDefault finding more than one account with that
            // code, is swallowed and the getter returns null.
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fDAAccountCode))
                    {
                        var da = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == DAAccount.GLAccountCode);
                        if (da != null)
                            return da.GLAccountCode;
                        else
                            return null;
                    }
                    else
                        return fDAAccountCode;
                }
                catch
                {
                    return null;
                }
            }
            // The string is cached first, then resolved. Example: a code that matches one account
            // assigns that account, and a code that matches none clears DAAccount. A null or empty
            // value leaves DAAccount unchanged, and the getter then falls back to the account's
            // own code.
            set
            {
                fDAAccountCode = value;
                try
                {
                    if (!string.IsNullOrEmpty(fDAAccountCode))
                    {
                        var da = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == fDAAccountCode);
                        if (da != null)
                        {
                            DAAccount = da;
                        }
                        else
                        {
                            DAAccount = null;
                        }
                    }
                }
                catch
                {
                    DAAccount = null;
                }
            }
        }

        /// <summary>
        /// Cached code for the fixed-asset side. It follows the same caching, lookup and fallback
        /// rules as DAAccountCode.
        /// </summary>
        private string fFAAccountCode;
        [NonPersistent, Browsable(false)]
        public string FAAccountCode
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(fFAAccountCode))
                    {
                        var fa = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == FAAccount.GLAccountCode);
                        if (fa != null)
                            return fa.GLAccountCode;
                        else
                            return null;
                    }
                    else
                        return fFAAccountCode;
                }
                catch
                {
                    return null;
                }
            }
            // Same rules as the DAAccountCode setter. An unmatched code or a failed lookup sets
            // FAAccount to null, which the required-field rule then rejects on save.
            set
            {
                fFAAccountCode = value;
                try
                {
                    if (!string.IsNullOrEmpty(fFAAccountCode))
                    {
                        var fa = Session.Query<GLAccount>().SingleOrDefault(o => o.GLAccountCode == fFAAccountCode);
                        if (fa != null)
                        {
                            FAAccount = fa;
                        }
                        else
                        {
                            FAAccount = null;
                        }
                    }
                }
                catch
                {
                    FAAccount = null;
                }
            }
        }

        #region INotifyMessage Members
        /// <summary>
        /// A non-persistent message for INotifyMessage. It is hidden from the standard detail and
        /// list views and styled red and bold by the appearance rule.
        /// </summary>
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
        #endregion
    }

    /// <summary>
    /// Each row mirrors one GL transaction line. ClearDate records when the line cleared, and that
    /// date, once set, restricts deletion and is validated against posting periods.
    /// </summary>
    [SysaVelModule(ModuleValue.Accounting)]
    [NavigationItem("GL"), ImageName("Bank")]

    public class BankReconciliation : XPBaseObject, IPosition, Interfaces.IAuditDataItemCreated, IUserDefineField
    {

        private Guid fId;
        private GLAccount fGLAccount;
        private int fOpeningPos;
        private GLTransaction fGLTransaction;
        private DateTime fEntryDate;
        private string fDescription;
        private Currencies fCurrency;
        private decimal fCurrencyRate;
        private decimal fDebitLocal;
        private decimal fCreditLocal;
        private decimal fDebitForeign;
        private decimal fCreditForeign;
        private TableType fTableType;
        private TranxType fTransactionType;
        private Guid fSourceKey;
        private Guid fDocumentId;
        private string fDocumentCode;
        private string fReferenceNo;
        /// <summary>
        /// Not stored. When true, OnDeleting allows a cleared row to be deleted even though the
        /// AllowModifyAfterBankRecon setting is off.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public bool AllowDeleteAsReplaced { get; set; }
        /// <summary>
        /// Reads and writes fOpeningPos directly, bypassing SetPropertyValue, so changes made
        /// through IPosition raise no change notification and do not reach OnChanged.
        /// </summary>
        int IPosition.Pos
        {
            get
            {
                return fOpeningPos;
            }
            set
            {
                fOpeningPos = value;
            }
        }

        public BankReconciliation(Session session) : base(session) { }

        /// <summary>
        /// Currency is assigned before the foreign amounts because their condition reads
        /// Currency.IsForeign. For a local currency both foreign amounts become 0. DebitLocal is
        /// set after CreditLocal, so under the OnChanged rule a source with both local amounts
        /// non-zero ends up with its credit zeroed.
        /// </summary>
        public BankReconciliation(GLTransaction tranx) : base(tranx.Session)
        {
            fGLTransaction = tranx;
            Currency = tranx.Currency;
            CurrencyRate = tranx.CurrencyRate;
            CreditLocal = tranx.CreditLocal;
            CreditForeign = Currency.IsForeign ? tranx.CreditForeign : 0;
            DebitLocal = tranx.DebitLocal;
            DebitForeign = Currency.IsForeign ? tranx.DebitForeign : 0;
            Description = tranx.Description;
            GLAccount = tranx.GLAccount;
            ReferenceNo = tranx.ReferenceNo;
            TableType = tranx.TableType;
            SourceKey = tranx.SourceKey;
            DocumentId = tranx.DocumentId;
            DocumentCode = tranx.DocumentCode;
            EntryDate = tranx.TransactionDate;
            TransactionType = tranx.TransactionType;
            IsPostDatedCheque = tranx.IsPostDatedCheque;
        }

        /// <summary>
        /// Becomes true on any ClearDate change. Both posting-period rules use it in their
        /// TargetCriteria, so unchanged rows are not revalidated.
        /// </summary>
        bool fIsClearDateUpdated = false;

        #region OnLoaded
        /// <summary>
        /// Keeps the clear date as loaded in OClearDate. If the user later clears the date, the
        /// original value can still be checked against posting periods.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            OClearDate = ClearDate;
        }
        #endregion

        #region AfterConstruction
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        #endregion

        #region OnChanged
        /// <summary>
        /// Keeps only one of the two local amounts non-zero. Example: with DebitLocal at 100,
        /// entering a CreditLocal of 40 sets DebitLocal to 0. That nested change re-enters
        /// OnChanged, but its test fails because DebitLocal is now 0, so the calls do not loop.
        /// Foreign amounts are not coupled this way.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == "CreditLocal")
            {
                if (CreditLocal != 0 && DebitLocal != 0)
                    DebitLocal = 0;

                // Raised even when nothing was zeroed, so the bound editor for the other amount
                // refreshes after each ImmediatePostData edit.
                RaisePropertyChangedEvent("DebitLocal");
            }
            else if (propertyName == "DebitLocal")
            {
                if (DebitLocal != 0 && CreditLocal != 0)
                    CreditLocal = 0;

                RaisePropertyChangedEvent("CreditLocal");
            }
            else if (propertyName == "ClearDate")
            {
                IsClearDateUpdated = true;
            }
            
            base.OnChanged(propertyName, oldValue, newValue);
        }
        #endregion

        #region OnDeleting()
        /// <summary>
        /// Rows whose DocumentId is registered in BankReconciliationHelper skip the check
        /// completely. Otherwise a cleared row can be deleted only if the AllowModifyAfterBankRecon
        /// setting is true or AllowDeleteAsReplaced is set. A null ClearDate makes the lifted
        /// comparison false, so uncleared rows always pass.
        /// </summary>
        protected override void OnDeleting()
        {
            if(!BankReconciliationHelper.IsBankReconToUpdate(DocumentId))
            {

                if (ClearDate > DateTime.MinValue)
                {
                    if (!SystemData.GetSystemData<bool>(Session, "AllowModifyAfterBankRecon", false) && !AllowDeleteAsReplaced)
                    {
                        // The message text comes from the localized "Exceptions" group under
                        // "BankReconCleared" and is formatted with DocumentCode.
                        throw new DevExpress.ExpressApp.UserFriendlyException(String.Format(DevExpress.ExpressApp.Utils.CaptionHelper.GetLocalizedText(@"Exceptions", @"BankReconCleared"), DocumentCode));
                    }
                }
            }
            
            base.OnDeleting();
        }
        #endregion

        #region PelriNo.Interfaces.IAuditDataItemCreated Members
        /// <summary>
        /// Cancels every audit item except object creation and deletion, so property edits such as
        /// a changed clear date are not written to the audit trail.
        /// </summary>
        void PelriNo.Interfaces.IAuditDataItemCreated.OnAuditDataItemCreated(PelriNo.Interfaces.AuditDataItemCreatedEventArgs e)
        {
            if (e.Item.OperationType != DevExpress.Persistent.AuditTrail.AuditOperationType.ObjectCreated
                && e.Item.OperationType != DevExpress.Persistent.AuditTrail.AuditOperationType.ObjectDeleted)
                e.Cancel = true;
        }
        #endregion

        /// <summary>
        /// Key(true) makes XPO generate the Guid key on save.
        /// </summary>
        [Key(true),Browsable(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }
        [Persistent("GLAccountId"), VisibleInDetailView(false)]
        public  GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue("GLAccount", ref fGLAccount, value); }
        }

        [VisibleInDetailView(false)]
        public int OpeningPos
        {
            get { return fOpeningPos; }
            set { SetPropertyValue("OpeningPos", ref fOpeningPos, value);}
        }
        [Persistent("GLTransactionId"),VisibleInDetailView(false), VisibleInListView(false)]
        public  GLTransaction GLTransaction
        {
            get { return fGLTransaction; }
            set { SetPropertyValue("GLTransaction", ref fGLTransaction, value); }
        }
        [DevExpress.Xpo.DisplayName("Date"), RuleRequiredField()]
        public DateTime EntryDate
        {
            get { return fEntryDate; }
            set { SetPropertyValue("EntryDate", ref fEntryDate, value);}
        }
        [Size(250)]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }
        [Persistent("CurrencyId"), VisibleInDetailView(false)]
        public  Currencies Currency
        {
            get { return fCurrency; }
            set { SetPropertyValue("Currency", ref fCurrency, value); }
        }
        [VisibleInDetailView(false), SysaVelModule1Member(ModuleValue.MultiCurrency)]
        public decimal CurrencyRate
        {
            get { return fCurrencyRate; }
            set { SetPropertyValue("CurrencyRate", ref fCurrencyRate, value); }
        }
        /// <summary>
        /// Stored in the Debit column and hidden from the detail view. ImmediatePostData sends each
        /// edit right away, so the OnChanged exclusion shows at once.
        /// </summary>
        [DevExpress.Xpo.Persistent("Debit"), ImmediatePostData, VisibleInDetailView(false)]
        public decimal DebitLocal
        {
            get { return fDebitLocal; }
            set { SetPropertyValue("DebitLocal", ref fDebitLocal, value); }
        }
        [DevExpress.Xpo.Persistent("Credit"), ImmediatePostData, VisibleInDetailView(false)]
        public decimal CreditLocal
        {
            get { return fCreditLocal; }
            set { SetPropertyValue("CreditLocal", ref fCreditLocal, value); }
        }
        /// <summary>
        /// Shown with the caption "Debit" while the local amounts are hidden from the detail view.
        /// The constructor fills it only for foreign currencies.
        /// </summary>
        [DevExpress.ExpressApp.DC.XafDisplayName("Debit")]
        public decimal DebitForeign
        {
            get { return fDebitForeign; }
            set { SetPropertyValue("DebitForeign", ref fDebitForeign, value); }
        }
        [DevExpress.ExpressApp.DC.XafDisplayName("Credit")]
        public decimal CreditForeign
        {
            get { return fCreditForeign; }
            set { SetPropertyValue("CreditForeign", ref fCreditForeign, value); }
        }

        [Persistent("TableId"), Browsable(false)]
        public TableType TableType
        {
            get { return fTableType; }
            set { SetPropertyValue("TableType", ref fTableType, value); }
        }
        [Persistent("TransactionTypeId"), Browsable(false)]
        public TranxType TransactionType
        {
            get { return fTransactionType; }
            set { SetPropertyValue("TransactionType", ref fTransactionType, value); }
        }
        /// <summary>
        /// Stored in the TransactionId column and copied from the transaction's SourceKey.
        /// </summary>
        [Persistent("TransactionId"), Browsable(false)]
        public Guid SourceKey
        {
            get { return fSourceKey; }
            set { SetPropertyValue("SourceKey", ref fSourceKey, value); }
        }
        [Browsable(false)]
        public Guid DocumentId
        {
            get { return fDocumentId; }
            set { SetPropertyValue("DocumentId", ref fDocumentId, value); }
        }
        [Size(30), RuleRequiredField(), DevExpress.Xpo.DisplayName("Doc#")]
        public string DocumentCode
        {
            get { return fDocumentCode; }
            set { SetPropertyValue("DocumentCode", ref fDocumentCode, value); }
        }
        [Size(50), DevExpress.Xpo.DisplayName("Ref.No")]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue("ReferenceNo", ref fReferenceNo, value); }
        }


        private DateTime? fClearDate;
        /// <summary>
        /// The posting-period rule checks this date only when it has been edited in this session
        /// and is not null.
        /// </summary>
        [RulePostingPeriod(TargetCriteria = "IsClearDateUpdated And ClearDate Is Not Null")]
        public DateTime? ClearDate
        {
            get { return fClearDate; }
            set
            {
                SetPropertyValue("ClearDate", ref fClearDate, value);
            }
        }
        [NonPersistent, Browsable(false)]
        public bool IsClearDateUpdated
        {
            get { return fIsClearDateUpdated; }
            set
            {
                SetPropertyValue("IsClearDateUpdated", ref fIsClearDateUpdated, value);
            }
        }

        private DateTime? fOClearDate;

        /// <summary>
        /// Checks the original loaded date only when the user has removed the clear date, so a
        /// clearing made in a locked period cannot be undone.
        /// </summary>
        [NonPersistent,RulePostingPeriod(TargetCriteria = "IsClearDateUpdated And ClearDate Is Null And OClearDate Is Not Null", CustomMessageTemplate = "This document is not allow to modify. This is due to it's original transaction date was locked by non-postable period."), XafDisplayName("Clear Date")]
        [Browsable(false)]
        public DateTime? OClearDate
        {
            get { return fOClearDate; }
            set
            {
                SetPropertyValue("OClearDate", ref fOClearDate, value);
            }
        }

        private bool fIsPostDatedCheque;
        [VisibleInDetailView(false)]
        public  bool IsPostDatedCheque
        {
            get { return fIsPostDatedCheque; }
            set { SetPropertyValue<bool>("IsPostDatedCheque", ref fIsPostDatedCheque, value); }
        }

        /// <summary>
        /// The only table type this object reports is BankReconciliation.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.BankReconciliation };
        }
    }

    /// <summary>
    /// A process-wide registry of document ids with pending clear dates, shared by every session
    /// and thread and guarded by a single lock. While an id is registered,
    /// BankReconciliation.OnDeleting skips its cleared-row check for that document. Entries stay
    /// until ClearBankReconToUpdate empties the whole registry.
    /// </summary>
    public static class BankReconciliationHelper
    {
        /// <summary>
        /// Only the first registration of a document is kept. Example: adding an id with date d1
        /// and then with date d2 leaves d1, which GetClearDateToUpdate returns.
        /// </summary>
        public static void AddBankReconToUpdate(Guid documentId, DateTime? clearDate)
        {
            lock (bankReconToUpdateLock)
            {
                if (!bankReconToUpdate.ContainsKey(documentId))
                    bankReconToUpdate.Add(documentId, clearDate);
            }
        }

        public static bool IsBankReconToUpdate(Guid documentId)
        {
            lock (bankReconToUpdateLock)
                return bankReconToUpdate.ContainsKey(documentId);
        }

        public static void ClearBankReconToUpdate()
        {
            lock (bankReconToUpdateLock)
                bankReconToUpdate.Clear();
        }

        /// <summary>
        /// Returns null both for an unknown id and for an id registered with a null date.
        /// IsBankReconToUpdate tells the two cases apart.
        /// </summary>
        public static DateTime? GetClearDateToUpdate(Guid documentId)
        {
            lock (bankReconToUpdateLock)
            {
                if (bankReconToUpdate.ContainsKey(documentId))
                    return bankReconToUpdate[documentId];
            }

            return null;
        }

        /// <summary>
        /// A static field, so entries persist between calls and across sessions until cleared.
        /// </summary>
        static Dictionary<Guid, DateTime?> bankReconToUpdate = new Dictionary<Guid, DateTime?>();

        static readonly object bankReconToUpdateLock = new object();
    }

    /// <summary>
    /// One statement balance per account and as-of date: the uniqueness rule rejects a second row
    /// for the same pair. The appearance entry sets the visibility of the New and SaveAndNew
    /// actions.
    /// </summary>
    [Persistent("BankStatementBalances")]
    [ImageName("BO_BR")]
    [Appearance("BankStatementBalances_HiddenActions", AppearanceItemType = "Action", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show, TargetItems = "New;SaveAndNew")]

    [RuleCombinationOfPropertiesIsUnique("GLAccount;AsOfDate", CustomMessageTemplate = "The statement balance for this date of this account is already exists in the database. Please click inquiry to retrieve the data.")]
    public class BankStatementBalances : XPBaseObject
    {
        private Guid fId;
        private decimal fStatementBalance;
        private GLAccount fGLAccount;
        private DateTime fAsOfDate;
        public BankStatementBalances(Session session) : base(session) { }

        #region AfterConstruction
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        #endregion

        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }


        public decimal StatementBalance
        {
            get { return fStatementBalance; }
            set { SetPropertyValue("StatementBalance", ref fStatementBalance, value); }
        }

        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue("GLAccount", ref fGLAccount, value); }
        }

        [Persistent("AsOfDate")]
        public DateTime AsOfDate
        {
            get { return fAsOfDate; }
            set { SetPropertyValue("AsOfDate", ref fAsOfDate, value); }
        }

        #region OnDeleting()
        /// <summary>
        /// Reads the posting periods through this object's own Session. If a first-level period
        /// exists and AsOfDate falls before its ValidDateFrom, deletion throws. If there is no such
        /// period, deletion goes ahead with no date check.
        /// </summary>
        protected override void OnDeleting()
        {
            using (var wrkSession = new Session())
            {
                // FirstOrDefault takes whichever flagged period the query returns first, and its
                // ValidDateFrom is the lower bound for deletions.
                var firstLevelPostingPeriod = Session.Query<Maint.ValidPostingPeriods>().Where(o => o.IsFirstLevel == true).FirstOrDefault();

                if (firstLevelPostingPeriod != null)
                {
                    var d1 = firstLevelPostingPeriod.ValidDateFrom;

                    if (AsOfDate < d1)
                    {
                        throw new DevExpress.ExpressApp.UserFriendlyException("The date is not in valid posting period");
                    }
                }

            }
        }
        #endregion OnDeleting()
    }
}
