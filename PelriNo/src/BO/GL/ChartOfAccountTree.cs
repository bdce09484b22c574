/*
 * Builds the chart of accounts in memory as a tree: one root per account type, and under it each
 * general ledger account nested below its parent account. ChartOfAccountTree orders the account
 * types and loads account and tax-link data once through a helper. Each tree item then reads its
 * own data and recurses into its children, and every node is collected in one flat list.
 * GLAccountTaxCodeLinks persists an account's default input and output tax codes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.Common;
using Xpand.Persistent.Base.General;
using PelriNo.Sys;
using PelriNo.BO.GST;
using PelriNo.Sys.Security;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// Holds the flat node list from the last PopulateNodes call; AllNodes is null until the first
    /// call.
    /// </summary>
    public class ChartOfAccountTree
    {
        BindingList<ChartOfAccountTreeDataItem> _Tree;
        public void PopulateNodes(IObjectSpace objectSpace)
        {
            Session session = ((XPObjectSpace)objectSpace).Session;
            // The cast fails for any object space that is not an XPObjectSpace.
            PopulateNodes(session);
        }
        public void PopulateNodes(Session session, bool includeDebtorCreditor = false)
        {
            // The previous list is emptied in place before a new one replaces it, so a caller
            // still holding the old AllNodes sees it empty rather than stale.
            if(_Tree != null)
                _Tree.Clear();

            BindingList<ChartOfAccountTreeDataItem> result = new BindingList<ChartOfAccountTreeDataItem>();
            var types = session.Query<AccountType>()
                .OrderBy(o => o.ChartSequence).ToArray();

            // For country code PH, the types are ordered by the PH sequence, and each root below
            // takes the PH sequence and account code.
            if(Sys.GlobalData.CountryCode == "PH")
            {
                types = session.Query<AccountType>().OrderBy(o => o.ChartSequencePH).ToArray();
            }

            ChartOfAccountDataHelper helper = new ChartOfAccountDataHelper();
            // The helper loads accounts and tax-code links once, and every ReadData call below
            // searches these in-memory lists.
            helper.FillData(session, includeDebtorCreditor);
            foreach(var o in types)
            {
                ChartOfAccountTreeDataItem type = new ChartOfAccountTreeDataItem(session);
                type.IsAccountType = true;
                AccountData data = new AccountData(){ Id = o.Id, AccountCode = o.AccountCode,Description = o.Description, ChartSequence = o.ChartSequence
                    , DRCR = o.DRCR.ToString()};
                if (Sys.GlobalData.CountryCode == "PH")
                {
                    data.ChartSequence = o.ChartSequencePH;
                    data.AccountCode = o.AccountCodePH;
                }
                // Each type is a root with no parent. Its ReadData adds the type and then its
                // whole subtree to result, parent before children, so result lists the types in
                // chart order with their accounts depth-first.
                type.ReadData(helper, null, data, ref result);
            }
            _Tree = result;
        }
        public IList<ChartOfAccountTreeDataItem> AllNodes { get { return _Tree; } }
    }

    /// <summary>
    /// A non-persistent tree node for one account type or account; the appearance rule shows root
    /// rows, the account types, in bold.
    /// </summary>
    [NavigationItem("GL")]
    [XafDisplayName("Chart of Accounts"),
    ImageName("BO_COA"),
    NonPersistent,
    AppearanceAttribute("RootNode", FontStyle = FontStyle.Bold, TargetItems = "*", Criteria = "IsNull(Parent)")]
    public class ChartOfAccountTreeDataItem : XPBaseObject, ITreeNode
    {
        BindingList<ChartOfAccountTreeDataItem> _Children = new BindingList<ChartOfAccountTreeDataItem>();
        public ChartOfAccountTreeDataItem(Session session) : base(session) { }

        public void ReadData(ChartOfAccountDataHelper helper, ChartOfAccountTreeDataItem parent, AccountData data, ref BindingList<ChartOfAccountTreeDataItem> allNodes)
        {
            // A child takes its parent's chart sequence, so all accounts under a type share the
            // type's sequence; a root without a sequence keeps 0.
            Parent = parent;
            if(parent != null)
            {
                ParentID = parent.ID;
                ChartSequence = parent.ChartSequence;
            }
            else if(data.ChartSequence.HasValue) 
                ChartSequence = data.ChartSequence.Value;

            Code = data.AccountCode;
            Name = data.Description;
            ID = data.Id;
            // Any value other than CR is read as DR.
            DRCR = data.DRCR == "CR" ? DRCR.CR : DRCR.DR;

            if(!string.IsNullOrEmpty(data.SACode))
                SACode = (SAType)Enum.Parse(typeof(SAType), data.SACode);
            else
                SACode = SAType.NONE;

            CurrencyCode = data.CurrencyCode;
            AccountTypeCode = data.AccountTypeCode;
            DefaultCurrencySalesRate = data.DefaultCurrencySalesRate;

            // Roots built from account types carry no ParentId, so only accounts get tax codes,
            // taken from the first link that names the account.
            if(data.ParentId != null)
            {
                GLAccountTaxCodeLinkData gLAccountTaxCodeLink = helper.GLAccountTaxCodeLinks.FirstOrDefault(o => o.GLAccountId == data.Id);
                if(gLAccountTaxCodeLink != null)
                {
                    InputTax = gLAccountTaxCodeLink.InputTaxCode;
                    OutputTax = gLAccountTaxCodeLink.OutputTaxCode;
                }
            }

            allNodes.Add(this);
            var accounts = GetChildrenAccounts(helper.GLAccounts, data.Id);

            foreach(AccountData account in accounts)
            {
                ChartOfAccountTreeDataItem item = new ChartOfAccountTreeDataItem(Session);
                item.ReadData(helper, this, account, ref allNodes);
                Children.Add(item);
            }


        }

        private IEnumerable<AccountData> GetChildrenAccounts(ICollection<AccountData> source, Guid parentId)
        {
            // Siblings are ordered by account code, then by description.
            var result = source.Where(o => o.ParentId == parentId).OrderBy(o => o.AccountCode).ThenBy(o => o.Description);
            return result;
        }

        [Browsable(false)]
        public ITreeNode Parent { get; set; }
        [Browsable(false)]
        public Guid ID { get; private set; }
        [Browsable(false)]
        public Guid ParentID { get; private set; }
        [Browsable(false)]
        public bool IsAccountType { get; set; }
        [VisibleInDetailView(false)]
        public IBindingList Children { get { return _Children; } }
        [VisibleInListView(false), VisibleInDetailView(false)]
        public int ChartSequence { get; private set; }
        [VisibleInListView(false), VisibleInDetailView(false), XafDisplayName("Account Code")]
        public string Code { get; private set; }
        [XafDisplayName("Description")]
        public string Name { get; private set; }
        [Browsable(false)]
        public string AccountTypeCode { get; private set; }
        public SAType SACode { get; private set; }
        public string CurrencyCode { get; private set; }
        [Browsable(false)]
        public decimal DefaultCurrencySalesRate { get; private set; }
        public string InputTax { get; private set; }
        public string OutputTax { get; private set; }
        [VisibleInListView(false), VisibleInDetailView(false)]
        public DRCR DRCR { get; private set; }
        /// <summary>
        /// Reorders only the direct children, inside the same list object, so views bound to
        /// Children see the change.
        /// </summary>
        public void SortChildren<TKey>(Func<ChartOfAccountTreeDataItem, TKey> keySelector)
        {
            List<ChartOfAccountTreeDataItem> list = _Children.OrderBy(keySelector).ToList();
            _Children.Clear();
            foreach(ChartOfAccountTreeDataItem item in list)
            {
                _Children.Add(item);
            }
        }
    }

    /// <summary>
    /// Persistent record of one account's default input and output tax codes, stored in the
    /// GLAccountId, DefaultInputTaxCodeId and DefaultOutputTaxCodeId columns. Its key is a Guid
    /// generated by XPO.
    /// </summary>
    [SalesPermissions("Navigate;Read"), PurchasePermissions("Navigate;Read"), ManagerPermissions("Navigate;Read")]
    public class GLAccountTaxCodeLinks : XPBaseObject
    {
        public GLAccountTaxCodeLinks(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        Guid _Id;
        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }
        GLAccount _GLAccount;
        [Persistent("GLAccountId"), Association("GLAccount-GLAccountTaxCodeLinks")]
        public GLAccount GLAccount
        {
            get { return _GLAccount; }
            set { SetPropertyValue("GLAccount", ref _GLAccount, value); }
        }
        TaxCodes _DefaultInputTaxCode;
        [Persistent("DefaultInputTaxCodeId")]
        public TaxCodes DefaultInputTaxCode
        {
            get { return _DefaultInputTaxCode; }
            set { SetPropertyValue("DefaultInputTaxCode", ref _DefaultInputTaxCode, value); }
        }
        TaxCodes _DefaultOutputTaxCode;
        [Persistent("DefaultOutputTaxCodeId")]
        public TaxCodes DefaultOutputTaxCode
        {
            get { return _DefaultOutputTaxCode; }
            set { SetPropertyValue("DefaultOutputTaxCode", ref _DefaultOutputTaxCode, value); }
        }
    }
}
