/*
 * Wraps a payment, the document it pays for and its matched data so the ARMatchedDataByWVat
 * records of that matched data can be listed and totalled. RefreshData loads those records into an
 * in-transaction XPCollection, keyed by the matched data's id, and only for AR-type documents.
 * Until then the collection is null, and TotalPayment and ClearItems fall back to the matched
 * data's own ARMatchedDataByWVat collection. IsAR classifies the matched data for the view's
 * appearance rule.
 */
using System;
using System.Linq;
using PelriNo.Interfaces;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp;
using DevExpress.Data.Filtering;
using PelriNo.BO.AR;
using PBase= DevExpress.Persistent.Base;
using PelriNo.BO;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using System.Collections.Generic;
using DevExpress.ExpressApp.Model;
using Xpand.Persistent.Base.General.Model.Attributes;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo.DB.Helpers;

namespace PelriNo.Common
{
    [DomainComponent]
    public class PayForWVat : INotifyPropertyChanged
    {
        private IPayment fPayment;
        private IKnockoffObject fPayFor;
        private IMatchedData fMatched;
        public PayForWVat(IPayment payment, IKnockoffObject payFor, IMatchedData matchedData)
        {
            fPayment = payment;
            fPayFor = payFor;
            fMatched = matchedData;
        }

        [PBase.VisibleInDetailView(false)]
        public IPayment PaymentOwner
        {
            get => this.fPayment;
        }
        [PBase.VisibleInDetailView(false)]
        public IMatchedData MatchedData
        {
            get => fMatched;
        }

        [
        PBase.ImmediatePostData,
         ModelDefault("AllowEdit", "false"),
         PBase.VisibleInDetailView(false)
        ]
        public decimal TotalPayment
        {
            get
            {
                // Sums WVatAmount from the loaded collection, or else from an AR matched data's
                // own records, and is 0 when neither applies; the setter only raises a
                // notification.
                decimal sum = new decimal(0);
                if (ARPayForWVatCollection != null)
                {
                    sum = ARPayForWVatCollection.Sum(o => o.WVatAmount);
                }else if (MatchedData != null) {
                    if(MatchedData is ARMatchedData)
                        sum = (MatchedData as ARMatchedData).ARMatchedDataByWVat.Sum(o => o.WVatAmount);
                }
                return sum;
            }
            set
            {
                RaisePropertyChangedEvent("TotalPayment");
            }
        }

        public void RefreshData(IObjectSpace os)
        {
            // The cast requires an XPO object space so the collection can share its session.
            Session session = (os as XPObjectSpace).Session;
            IAccountDoc Doc = fPayFor.Doc;
            // Invoices, ARDN, their past variants, and journals paid through a knockoff account
            // whose SACode is AR qualify; any other document leaves the collection as it was.
            if ((Doc is Invoices) || (Doc is ARDN) || (Doc is PastInvoices) || (Doc is PastARDN) || ((Doc is Journal) && this.fPayment.KnockoffAccount.SACode == SAType.AR))
            {
                Guid MatchedId = this.fMatched.Id;
                // InTransaction includes records created or changed in the session but not yet
                // committed.
                _ARPayForWVatCollection = new XPCollection<ARMatchedDataByWVat>(PersistentCriteriaEvaluationBehavior.InTransaction,
                            session, CriteriaOperator.Parse("ARMatchedData.Id = ?", MatchedId));                
            }
        }

        /// <summary>
        /// Null until RefreshData meets a qualifying document.
        /// </summary>
        XPCollection<ARMatchedDataByWVat> _ARPayForWVatCollection;
        [
        XafDisplayName("WVat Details (AR)"),
        Appearance("ARPayForWVatCollection", Visibility = ViewItemVisibility.Show, Criteria = "IsAR = False")
        ]
        public XPCollection<ARMatchedDataByWVat> ARPayForWVatCollection
        {
            get
            {
                return _ARPayForWVatCollection;
            }
        }

        [Browsable(false)]
        public bool IsAR {
            get {
                // AR matched data gives true and AP gives false; null or any other type also gives
                // true.
                if (this.MatchedData != null) {
                    if (this.MatchedData is ARMatchedData)
                        return true;
                    if (this.MatchedData is APMatchedData)
                        return false;
                }
                return true;
            }
        }


        public void ClearItems()
        {
            if (this.ARPayForWVatCollection != null)
                this.ARPayForWVatCollection.ToList().ForEach(a => this._ARPayForWVatCollection.Remove(a));
            else {
                if (this.MatchedData is ARMatchedData)
                    (this.MatchedData as ARMatchedData).ARMatchedDataByWVat.ToList().ForEach(a => (this.MatchedData as ARMatchedData).ARMatchedDataByWVat.Remove(a));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        internal void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
