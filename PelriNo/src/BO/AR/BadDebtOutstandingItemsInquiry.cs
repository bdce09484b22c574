/*
 * Abstract, non-persistent XPO base for bad-debt outstanding-item inquiries. It keeps a company, a
 * current document and a date window, and subclasses fill _OutstandingItems in RefreshDataCore,
 * which ReloadData calls. GetWriteOffItems then reads that list, so it needs a reload first; this
 * class never assigns the list, and Where on a null list throws.
 */
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Sales;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// 坏账Match通用基类
    ///     通用属性: ToDate,FromDate
    ///     通用方法: SetDate
    ///               GetWriteOffItems
    /// </summary>
    [NonPersistent]
    public  abstract class BadDebtOutstandingItemsInquiry : PersistentBase, IAccountItemsInquiry
    {
        protected List<AccountOutstandingItem> _OutstandingItems; // 未清账单据列表(查询结果)
        protected DateTime _ToDate; // 账单日期截止
        protected DateTime _FromDate; // 账单日期起点

        private Guid _CompanyId; // 当前公司
        private Guid _CurrentDocumentId; // 当前明细行所操作单据
        bool _IsJournalBadDebt = false;
        public BadDebtOutstandingItemsInquiry(Session session) : base(session) { }

        public void SetDate(DateTime asOfDate)
        {
            // The window ends six months before the as-of date and starts six years before it. For
            // example, a mid-March date steps back to mid-September of the prior year before
            // MonthEnd is applied.
            _ToDate = asOfDate.AddMonths(-6).MonthEnd();
            _FromDate = asOfDate.AddYears(-6).MonthStart();
        }
        /// <summary>
        /// Repeats SetDate's window arithmetic, so any change to the window must be made in both
        /// places.
        /// </summary>
        public BadDebtOutstandingItemsInquiry(Session session, DateTime date, Guid companyId, Guid currentDocumentId)
            : base(session)
        {
            _CompanyId = companyId;
            _CurrentDocumentId = currentDocumentId;
            _ToDate = date.AddMonths(-6).MonthEnd();
            _FromDate = date.AddYears(-6).MonthStart();
        }

        public Guid CompanyId
        {
            get { return _CompanyId; }
            set { _CompanyId = value; }
        }
        public Guid DocumentId
        {
            get { return _CurrentDocumentId; }
            set { _CurrentDocumentId = value; }
        }

        public bool IsJournalBadDebt { get { return _IsJournalBadDebt; } set { _IsJournalBadDebt = value; } }
        public List<AccountOutstandingItem> OutstandingItems { get { return _OutstandingItems; } }
        public void ReloadData()
        {
            RefreshDataCore();
        }

        protected abstract void RefreshDataCore();

        public IList<AccountOutstandingItem> GetWriteOffItems(Object glaccountKey, Object taxCodeKey)
        {
            // Only ticked items with a positive taken amount are returned, as a new list.
            List<AccountOutstandingItem> ret = _OutstandingItems.Where(o => o.Checked && o.TakenAmt > 0M).ToList();

            GLAccount takenGLAccount = null;
            // A null or DBNull key leaves the account null, so each selected item's earlier
            // TakenGLAccount is overwritten with null.
            if (glaccountKey != null && glaccountKey != DBNull.Value)
                takenGLAccount = Session.GetObjectByKey<GLAccount>(glaccountKey);

            TaxCodes takenTaxCode = null;
            if (taxCodeKey != null && taxCodeKey != DBNull.Value)
                takenTaxCode = Session.GetObjectByKey<TaxCodes>(taxCodeKey);

            foreach (var item in ret)
            {
                item.TakenGLAccount = takenGLAccount;
                // Items without a tax code keep whatever TakenTaxCode they already had.
                if (item.TaxCode != null)
                {
                    item.TakenTaxCode = takenTaxCode;
                }
            }

            return ret;

        }

        /// <summary>
        /// Always true for every subclass, since the property is not virtual.
        /// </summary>
        public bool IsInputTaxItems
        {
            get { return true; }
        }
    }
}
