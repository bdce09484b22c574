/*
 * Presents the withholding-tax details of one knockoff match as a non-persistent view object. It
 * holds the payment, the knocked-off object and the match passed to its constructor. RefreshData
 * loads either the AR or the AP withholding-tax rows for that match into a session collection, and
 * IsAR hides whichever collection does not apply. TotalPayment and ClearItems work on a loaded
 * collection when there is one and otherwise fall back to the rows held by the match itself.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.Common
{
    [DomainComponent]
    public class PayForWTax : INotifyPropertyChanged
    {
        private IPayment fPayment;
        private IKnockoffObject fPayFor;
        private IMatchedData fMatched;

        public PayForWTax(IPayment payment, IKnockoffObject payFor, IMatchedData matchedData)
        {
            this.fPayment = payment;
            this.fPayFor = payFor;
            this.fMatched = matchedData;
        }

        [VisibleInDetailView(false)]
        public IPayment PaymentOwner { get { return fPayment; } }

        [VisibleInDetailView(false)]
        public IMatchedData MatchedData { get { return fMatched; } }

        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        [VisibleInDetailView(false)]
        public decimal TotalPayment
        {
            // Sources are tried in order: loaded AR collection, loaded AP collection, then the
            // match's own rows; e.g. rows of 10 and 5 give 15, and no source gives 0.
            get
            {
                decimal result = 0;
                if (ARPayForWTaxCollection != null)
                {
                    result = ARPayForWTaxCollection.Sum(o => o.WTaxAmount);
                }
                else if (APPayForWTaxCollection != null)
                {
                    result = APPayForWTaxCollection.Sum(o => o.WTaxAmount);
                }
                else if (MatchedData != null)
                {
                    if (MatchedData is ARMatchedData)
                        result = (MatchedData as ARMatchedData).ARMatchedDataByWTax.Sum(o => o.WTaxAmount);
                    else if (MatchedData is APMatchedData)
                        result = (MatchedData as APMatchedData).APMatchedDataByWTax.Sum(o => o.WTaxAmount);
                }

                return result;
            }
            // The assigned value is discarded; setting only raises a change notification so bound
            // views read the computed sum again.
            set
            {
                RaisePropertyChangedEvent("TotalPayment");
            }
        }

        public void RefreshData(IObjectSpace os)
        {
            // Expects an XPObjectSpace so that its session can be used for the collection.
            Session session = (os as XPObjectSpace).Session;
            IAccountDoc op = fPayFor.Doc;
            // AR rows are loaded for current or past invoices and AR debit notes, and for journals
            // whose payment knockoff account has the AR sub-account code; the AP branch does the
            // same for bills and AP debit notes, and any other document leaves both collections
            // unchanged.
            if ((op is BO.AR.Invoices || op is BO.AR.ARDN || op is BO.AR.PastInvoices || op is BO.AR.PastARDN) ||
                ((op is BO.GL.Journal) && fPayment.KnockoffAccount.SACode == SAType.AR))
            {
                System.Guid ARMatchedDataId = fMatched.Id;
                // InTransaction evaluation makes the collection include uncommitted changes in the
                // session, filtered to the rows of this match by Id.
                _ARPayForWTaxCollection = new DevExpress.Xpo.XPCollection<ARMatchedDataByWTax>(PersistentCriteriaEvaluationBehavior.InTransaction, session, DevExpress.Data.Filtering.CriteriaOperator.Parse("ARMatchedData.Id = ?", ARMatchedDataId));
            }
            else if ((op is BO.AP.Bills || op is BO.AP.APDN || op is BO.AP.PastBills || op is BO.AP.PastAPDN) ||
                ((op is BO.GL.Journal) && fPayment.KnockoffAccount.SACode == SAType.AP))
            {
                System.Guid APMatchedDataId = fMatched.Id;
                _APPayForWTaxCollection = new XPCollection<APMatchedDataByWTax>(PersistentCriteriaEvaluationBehavior.InTransaction, session, DevExpress.Data.Filtering.CriteriaOperator.Parse("APMatchedData.Id = ?", APMatchedDataId));
            }
        }

        [XafDisplayName("WTax Details (AR)")]
        [Appearance("ARPayForWTaxCollection", Visibility = ViewItemVisibility.Hide, Criteria = "IsAR = False")]
        public XPCollection<ARMatchedDataByWTax> ARPayForWTaxCollection { get { return _ARPayForWTaxCollection; } }
        private XPCollection<ARMatchedDataByWTax> _ARPayForWTaxCollection = null;

        [XafDisplayName("WTax Details (AP)")]
        [Appearance("APPayForWTaxCollection", Visibility = ViewItemVisibility.Hide, Criteria = "IsAR = True")]
        public XPCollection<APMatchedDataByWTax> APPayForWTaxCollection { get { return _APPayForWTaxCollection; } }
        private XPCollection<APMatchedDataByWTax> _APPayForWTaxCollection = null;

        [Browsable(false)]
        public bool IsAR
        {
            get
            {
                // Treated as AR unless the match is an APMatchedData, so with no match the AP
                // collection is hidden and the AR one is shown.
                if (MatchedData != null)
                {
                    if (MatchedData is ARMatchedData)
                        return true;
                    else if (MatchedData is APMatchedData)
                        return false;
                }
                return true;
            }
        }

        public void ClearItems()
        {
            // Only the first available source is cleared, and each is copied with ToList before
            // removal so the collection is not changed while it is being enumerated.
            if (ARPayForWTaxCollection != null)
                ARPayForWTaxCollection.ToList().ForEach(a => _ARPayForWTaxCollection.Remove(a));
            else if (APPayForWTaxCollection != null)
                APPayForWTaxCollection.ToList().ForEach(a => _APPayForWTaxCollection.Remove(a));
            else if (MatchedData is ARMatchedData)
                (MatchedData as ARMatchedData).ARMatchedDataByWTax.ToList().ForEach(a => (MatchedData as ARMatchedData).ARMatchedDataByWTax.Remove(a));
            else if (MatchedData is APMatchedData)
                (MatchedData as APMatchedData).APMatchedDataByWTax.ToList().ForEach(a => (MatchedData as APMatchedData).APMatchedDataByWTax.Remove(a));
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
