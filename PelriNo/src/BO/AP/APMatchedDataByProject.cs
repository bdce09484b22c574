/*
 * Holds one project's share of a matched AP payment and hangs under APMatchedData through an
 * association. Each row stores the paid amount in document and local currency, plus the local
 * amount of the paid-for side; ForexGainLoss is derived from these. TotalPaid and TotalPaidLocal
 * are loaded lazily, once per instance, by summing rows from other payments against the same
 * paid-for document and project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.Utils;
using DevExpress.ExpressApp.Editors;
using PelriNo.Common;
using PelriNo.BO.Others;
using PelriNo.Interfaces;
using DevExpress.ExpressApp;

namespace PelriNo.BO.AP
{
    [XafDisplayName("AP Matched Data By Project")]
    [Persistent("APMatchedByProject")]
    [ImageName("Info")]
    public class APMatchedDataByProject : XPBaseObject,IMatchedDataByProject
    {
        public APMatchedDataByProject(Session session) : base(session) { }

        /// <summary>
        /// Assigns a fresh Guid before base setup, so the key exists as soon as the object is
        /// created.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
        }

        protected override void OnSaving()
        {
            base.OnSaving();
        }

        private Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// Many side of the APMatchedData-APMatchedDataByProject association, stored in column
        /// APMatchedId.
        /// </summary>
        private APMatchedData fAPMatchedId;
        [Persistent("APMatchedId"), Association("APMatchedData-APMatchedDataByProject")]
        [VisibleInListView(false)]
        public APMatchedData APMatchedData
        {
            get { return fAPMatchedId; }
            set { SetPropertyValue("APMatchedData", ref fAPMatchedId, value); }
        }

        private Project fPayForProject;
        [Persistent("PayForProjectId")]
        public Project PayForProject
        {
            get { return fPayForProject; }
            set { SetPropertyValue("PayForProject", ref fPayForProject, value); }
        }

        /// <summary>
        /// Stored in column Amount, while PaymentLocal is stored in APAmountLocal, so the column
        /// names differ from the property names.
        /// </summary>
        private decimal fPayment;
        [Persistent("Amount")]
        public decimal Payment
        {
            get { return fPayment; }
            set { SetPropertyValue("Payment", ref fPayment, value); }
        }

        private decimal fPaymentLocal;
        [Persistent("APAmountLocal")]
        [VisibleInListView(false)]
        public decimal PaymentLocal
        {
            get { return fPaymentLocal; }
            set { SetPropertyValue("PaymentLocal", ref fPaymentLocal, value); }
        }
        
        /// <summary>
        /// Local-currency value of the paid-for portion; it is the subtrahend in ForexGainLoss.
        /// </summary>
        private decimal fPayForAmountLocal;
        [VisibleInListView(false)]
        public decimal PayForAmountLocal
        {
            get { return fPayForAmountLocal; }
            set { SetPropertyValue("PayForAmountLocal", ref fPayForAmountLocal, value); }
        }



        /// <summary>
        /// PaymentLocal 430 against PayForAmountLocal 420 gives 10; a negative result means the
        /// payment is worth less locally. The property has only a getter, so XPO does not store it.
        /// </summary>
        public decimal ForexGainLoss
        {
            get { return PaymentLocal - PayForAmountLocal; }
        }

        private decimal _TotalPaid;
        /// <summary>
        /// Get total amount paid to PayForDoc for this project by other payments
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal TotalPaid
        {
            get
            {
                // Saved objects load the totals on first read. New objects skip the query and
                // report 0.
                if (!paymentHistoryLoaded && !Session.IsNewObject(this)) LoadPaymentHistory();
                return _TotalPaid;
            }
        }

        private decimal _TotalPaidLocal;
        /// <summary>
        /// Get total amount paid to PayForDoc for this project by other payments in local currency
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal TotalPaidLocal
        {
            get
            {
                if (!paymentHistoryLoaded && !Session.IsNewObject(this)) LoadPaymentHistory();
                return _TotalPaidLocal;
            }
        }

        /// <summary>
        /// Set once and never reset, so both totals keep their first loaded values for the life of
        /// this instance.
        /// </summary>
        bool paymentHistoryLoaded = false;
        private void LoadPaymentHistory()
        {
            // Matches rows for the same PayForId and project but a different PaymentId, which
            // leaves out this payment's own rows. Sum over an empty list yields 0.
            List<APMatchedDataByProject> paymentHistory = Session.Query<APMatchedDataByProject>().Where(o => o.APMatchedData.PayForId == this.APMatchedData.PayForId && o.APMatchedData.PaymentId != this.APMatchedData.PaymentId && o.PayForProject == PayForProject).ToList();
            if (paymentHistory != null)
            {
                _TotalPaid = paymentHistory.Sum(m => m.Payment);
                _TotalPaidLocal = paymentHistory.Sum(m => m.PaymentLocal);
            }
            paymentHistoryLoaded = true;
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }



        #region IMatchedDataByProject Members

        /// <summary>
        /// Exposes the typed parent through the IMatchedDataByProject interface.
        /// </summary>
        IMatchedData IMatchedDataByProject.MatchedData
        {
            get { return APMatchedData; }
        }

        #endregion
    }
}
