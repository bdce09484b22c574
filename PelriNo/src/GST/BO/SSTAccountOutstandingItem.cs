/*
 * Describes one outstanding account document row for SST bad-debt relief as a non-persistent XPO
 * object. Rows come from the public constructor, which wraps an account document and its SST item
 * with a given outstanding total. They also come from the session constructor, which XPO uses to
 * create objects. Related objects are found lazily and cached: Company by CompanyCode, TaxCode by
 * TaxCodeId, and CompanyInfo as the debtor or creditor behind Company. IsTaxInclusive falls back
 * to the wrapped item unless it is set explicitly.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System;
using System.ComponentModel;
using PelriNo.BO;
using PelriNo.BO.GST;
using PelriNo.Interfaces;
using PelriNo.Common;
using PelriNo.Report;
using PelriNo.BO.GL;

namespace PelriNo.GST.BO
{
    [DomainComponent]
    [NonPersistent]
    [FuncName("dbo.QFN_SSTBadDebtRelief")]
    public class SSTAccountOutstandingItem: XPLiteObject, ISSTAccountItem, IIsChecked
    {
        private ISSTAccountItem _Item;
        private IAccountDoc _Doc;
        private GLAccount _Company;
        private bool? _IsTaxInclusive = null;
        private ICompany _CompanyInfo;
        private TaxCodes _TaxCode;
        public SSTAccountOutstandingItem(IAccountDoc doc, ISSTAccountItem dtlItem,decimal totalOutstanding)
        {
            // Sets only the wrapped item, the document and Outstanding; the other fields keep
            // their defaults until assigned.
            _Item = dtlItem;
            _Doc = doc;
            Outstanding = totalOutstanding;
        }
        protected SSTAccountOutstandingItem(Session session) : base(session) { }
        #region Non Persitent
        [NonPersistent]
        [VisibleInListView(false)]
        public bool Checked { get; set; }
        [NonPersistent]
        [ModelDefault("GroupIndex", "0")]
        public GLAccount Company
        {
            
            get
            {
                // Looks up the GL account by CompanyCode in this object's session. A null result
                // is not cached, so the lookup repeats on each read until a match is found or a
                // value is set.
                if (_Company == null)
                    _Company = Session.FindObject<GLAccount>(new BinaryOperator("GLAccountCode", CompanyCode));
                return _Company;
            }
            set
            {
                // A set value replaces the cached account and skips the lookup.
                _Company = value;
            }
        }
        [Browsable(false)]
        public string DocType { get; set; }
        [Browsable(false)]
        public Guid Id { get; set; }
        public string DocCode { get; set; }
        public DateTime DocDate { get; set; }
        [XafDisplayName("Amount")]
        public decimal TaxExclusiveAmountLocal { get; set; }
        [XafDisplayName("Tax")]
        public decimal TaxAmountLocal { get; set; }
        [XafDisplayName("Net Amount")]
        public decimal NetTotalAmountLocal { get; set; }
        [Appearance("ItemOutstanding_Highlight_Red", Criteria = "Paid > 0", FontColor = "Red")]
        [XafDisplayName("Paid")]
        [VisibleInListView(false)]
        public decimal Paid { get; set; }
        [Appearance("Outstanding_Highlight_Red", Criteria = "Outstanding > 0", FontColor = "Red")]
        [XafDisplayName("O/S")]
        [ToolTip("Total Oustanding Amount")]
        public decimal Outstanding { get; set; }
        [XafDisplayName("O/S Tax Amount")]
        public decimal OutstandingTaxAmount { get; set; }
        [Browsable(false)]
        public Guid TaxCodeId { get; set; }
        [Browsable(false)]
        public Guid CompanyId { get; set; }
        [VisibleInListView(false)]
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        [VisibleInListView(false)]
        public decimal NetAmountLocal { get; set; }
        [VisibleInListView(false)]
        public DateTime TaxDate { get; set; }
        [XafDisplayName("Tax Inclusive")]
        [VisibleInListView(false)]
        public bool IsTaxInclusive
        {
            get
            {
                // An explicitly set value wins. Otherwise the wrapped item's flag is used, and the
                // result is false when there is no wrapped item.
                if (_IsTaxInclusive != null)
                    return (bool)_IsTaxInclusive;
                else
                    return _Item != null && _Item.IsTaxInclusive;
            }
            set { _IsTaxInclusive = value; }
        }
        [VisibleInListView(false)]
        public string Description { get; set; }
        [NonPersistent]
        [VisibleInListView(false)]
        public ICompany CompanyInfo
        {
            get
            {
                // A new session is opened and disposed on every read, even when the result is
                // already cached.
                using (DevExpress.Xpo.Session session = new DevExpress.Xpo.Session())
                {
                    if (Company != null && _CompanyInfo == null)
                        switch (Company.SACode)
                        {
                            case PelriNo.Common.SAType.AR: _CompanyInfo = session.FindObject<PelriNo.BO.AR.Debtors>
                                    (new BinaryOperator("CompanyCode", Company.GLAccountCode)); break;
                            case PelriNo.Common.SAType.AP: _CompanyInfo = session.FindObject<PelriNo.BO.AP.Creditors>
                                    (new BinaryOperator("CompanyCode", Company.GLAccountCode)); break;
                        }
                    return _CompanyInfo;
                }
            }
        }
        [NonPersistent]
        [VisibleInListView(false)]
        public TaxCodes TaxCode
        {
            get
            {
                // Resolved by TaxCodeId; a null result is looked up again on the next read.
                if (_TaxCode == null)
                    _TaxCode = Session.FindObject<TaxCodes>(new BinaryOperator("Id", TaxCodeId));
                return _TaxCode;
            }
        }
        [NonPersistent]
        [VisibleInListView(false)]
        public TaxCodes TakenTaxCode { get; set; }
        [NonPersistent]
        [VisibleInListView(false)]
        public GLAccount TakenGLAccount { get; set; }
        #endregion Non Persitent
        [NonPersistent]
        [Browsable(false)]
        public ISSTAccountItem SSTAccountItem
        {
            get
            {
                // Returns the wrapped item, which is null for rows created through the session
                // constructor.
                if (_Item != null)
                    return _Item;
                return null;
            }
        }
        /// <summary>
        /// Explicit interface member, so the document is reachable only through ISSTAccountItem.
        /// </summary>
        IDocBase ISSTAccountItem.Doc
        {
            get { return _Doc; }
        }

        [Browsable(false)]
        [VisibleInListView(false)]
        public string ZoomInObjectKey
        {
            get
            {
                // Gives the Guid in its default 36-character hyphenated form.
                return Id.ToString();
            }
        }
    }

}
