/*
 * Two abstract, non-persistent inquiry bases hold lists of SST bad-debt items. Derived classes
 * fill these lists in RefreshDataCore, which is reached through the public ReloadData.
 * GetWriteOffItems on each base picks the checked items, resolves the chosen GL account and tax
 * code by key, and stamps them onto those items before returning them. The recover variant sets
 * the tax code on every checked item; the outstanding variant sets it only on items that already
 * carry a tax code.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.GST.BO;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.BO.AR
{
    [NonPersistent]
    public abstract class SSTBadDebtRecoverInquiry : PersistentBase
    {
        #region fields
        /// <summary>
        /// Null until a derived RefreshDataCore assigns it; GetWriteOffItems needs it loaded first.
        /// </summary>
        protected List<SSTBadDebtPaymentRecover> _SSTRecoverItems;
        #endregion

        public SSTBadDebtRecoverInquiry(Session session) : base(session) { }

        #region public methods
        public List<SSTBadDebtPaymentRecover> SSTRecoverItems { get { return _SSTRecoverItems; } }
        public void ReloadData()
        {
            RefreshDataCore();
        }

        public IList<SSTBadDebtPaymentRecover> GetWriteOffItems(object glaccountKey, object taxCodeKey)
        {
            // The returned list is new but holds the same item objects, so the assignments below
            // also show up in SSTRecoverItems.
            List<SSTBadDebtPaymentRecover> writeoffItems = _SSTRecoverItems.Where(o => o.Checked).ToList();

            GLAccount taxadjustGLAccount = null;
            // A null or DBNull key leaves the lookup null, which clears TakenGLAccount on every
            // checked item; the tax code key works the same way.
            if (glaccountKey != null && glaccountKey != DBNull.Value)
                taxadjustGLAccount = Session.GetObjectByKey<GLAccount>(glaccountKey);
            TaxCodes adjustmenttCode = null;
            if (taxCodeKey != null && taxCodeKey != DBNull.Value)
                adjustmenttCode = Session.GetObjectByKey<TaxCodes>(taxCodeKey);

            foreach (SSTBadDebtPaymentRecover taxAdjust in writeoffItems)
            {
                taxAdjust.TakenGLAccount = taxadjustGLAccount;
                taxAdjust.TakenTaxCode = adjustmenttCode;
            }
            return writeoffItems;
        }
        #endregion

        #region abstract methods
        /// <summary>
        /// Derived classes rebuild the item list here.
        /// </summary>
        protected abstract void RefreshDataCore();
        #endregion
    }


    [NonPersistent]
    public abstract class SSTBadDebtOutstandingItemsInquiry : PersistentBase
    {
        #region fields

        /// <summary>
        /// Null until a derived RefreshDataCore assigns it; the Where in GetWriteOffItems needs it
        /// loaded first.
        /// </summary>
        protected List<SSTAccountOutstandingItem> _SSTOutstandingItems;
        #endregion

        public SSTBadDebtOutstandingItemsInquiry(Session session) : base(session) { }

        public List<SSTAccountOutstandingItem> SSTOutstandingItems { get { return _SSTOutstandingItems; } }

        #region public methods
        public void ReloadData()
        {
            RefreshDataCore();
        }

        public IList<SSTAccountOutstandingItem> GetWriteOffItems(object glaccountKey, object taxCodeKey)
        {
            // The returned list is new, but its items are the same objects held in
            // SSTOutstandingItems, so the assignments below change them there too.
            List<SSTAccountOutstandingItem> writeoffItems = _SSTOutstandingItems.Where(o => o.Checked).ToList();

            GLAccount taxadjustGLAccount = null;
            if (glaccountKey != null && glaccountKey != DBNull.Value)
                taxadjustGLAccount = Session.GetObjectByKey<GLAccount>(glaccountKey);
            TaxCodes adjustmenttCode = null;
            if (taxCodeKey != null && taxCodeKey != DBNull.Value)
                adjustmenttCode = Session.GetObjectByKey<TaxCodes>(taxCodeKey);

            foreach (SSTAccountOutstandingItem taxAdjust in writeoffItems)
            {
                taxAdjust.TakenGLAccount = taxadjustGLAccount;
                // Items with no tax code of their own keep their TakenTaxCode unchanged.
                if (taxAdjust.TaxCode != null)
                {
                    taxAdjust.TakenTaxCode = adjustmenttCode;
                }
            }
            return writeoffItems;
        }
        #endregion

        #region abstract methods
        protected abstract void RefreshDataCore();
        #endregion
    }
}
