/*
 * Splits one AR matched payment across projects. For each project it holds the amount paid, in
 * document and local currency, and the local amount of what was paid for; a forex gain or loss is
 * derived from these. Earlier payments against the same paid-for item and project are summed
 * lazily on the first read of TotalPaid or TotalPaidLocal. Those totals are then cached for the
 * object's lifetime, so later changes to the other records are not reflected. The parent
 * ARMatchedData is exposed through the IMatchedDataByProject contract.
 */
namespace PelriNo.BO.AR
{
    using System.Linq;
    using PelriNo.BO.Others;
    using DevExpress.ExpressApp.DC;
    using DevExpress.Persistent.Base;
    using DevExpress.Xpo;
    using PelriNo.Interfaces;

    [ImageName("Info")]
    [XafDisplayName("AR Matched Data By Project")]
    [Persistent("ARMatchedByProject")]
    public class ARMatchedDataByProject : XPBaseObject, IMatchedDataByProject
    {
        /// <summary>
        /// Read-only explicit member, so code working through IMatchedDataByProject can reach the
        /// parent match without knowing the AR type.
        /// </summary>
        IMatchedData IMatchedDataByProject.MatchedData { get => this.ARMatchedData; }
        #region Id Property
        private System.Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        public System.Guid Id
        {
            get
            {
                return this.fId;
            }
            set
            {
                this.SetPropertyValue(nameof(Id), ref this.fId, value);
            }
        }
        #endregion

        #region ARMatchedData Field
        private ARMatchedData fARMatchedId;
        [Association("ARMatchedData-ARMatchedDataByProject")]
        [Persistent("ARMatchedId")]
        [VisibleInListView(false)]
        public ARMatchedData ARMatchedData
        {
            get
            {
                return this.fARMatchedId;
            }
            set
            {
                this.SetPropertyValue(nameof(ARMatchedData), ref this.fARMatchedId, value);
            }
        }
        #endregion

        #region PayForProject
        private Project fPayForProject;
        [Persistent("PayForProjectId")]
        public Project PayForProject
        {
            get
            {
                return this.fPayForProject;
            }
            set
            {
                this.SetPropertyValue(nameof(PayForProject), ref this.fPayForProject, value);
            }
        }
        #endregion

        #region Amount Property
        private decimal fPayment;
        [Persistent("Amount")]
        public decimal Payment
        {
            get
            {
                return this.fPayment;
            }
            set
            {
                this.SetPropertyValue(nameof(Payment), ref this.fPayment, value);
            }
        }
        #endregion

        #region Amount Local Property
        private decimal fPaymentLocal;
        [Persistent("ARAmountLocal")]
        [VisibleInListView(false)]
        public decimal PaymentLocal
        {
            get
            {
                return this.fPaymentLocal;
            }
            set
            {
                this.SetPropertyValue(nameof(PaymentLocal), ref this.fPaymentLocal, value);
            }
        }
        #endregion

        #region PayFor Amount Local
        private decimal fPayForAmountLocal;
        [VisibleInListView(false)]
        public decimal PayForAmountLocal
        {
            get
            {
                return this.fPayForAmountLocal;
            }
            set
            {
                this.SetPropertyValue(nameof(PayForAmountLocal), ref this.fPayForAmountLocal, value);
            }
        }
        #endregion

        /// <summary>
        /// Local value received minus the local value of what it paid for. For example, 4,300 local
        /// paid against 4,200 local billed gives 100; a positive result is a gain and a negative
        /// one a loss. It is not stored and is recomputed on each read.
        /// </summary>
        public decimal ForexGainLoss => this.PaymentLocal - this.PayForAmountLocal;

        #region TotalPaid
        private decimal _TotalPaid;
        [NonPersistent()]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal TotalPaid
        {
            get
            {
                // New, unsaved objects skip the query and report zero. Stored ones query once and
                // then reuse the cached totals.
                if (!paymentHistoryLoaded && !Session.IsNewObject(this)) LoadPaymentHistory();
                return _TotalPaid;
            }
        }

        private decimal _TotalPaidLocal;
        [NonPersistent()]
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
        #endregion

        #region Payment History
        /// <summary>
        /// Set after the first query and never cleared, so both totals stay fixed until a new
        /// instance is loaded.
        /// </summary>
        private bool paymentHistoryLoaded = false;
        private void LoadPaymentHistory()
        {
            // Selects the other project splits whose match pays for the same item, for the same
            // project, but under a different payment, so the current payment is left out of its
            // own history. ARMatchedData is dereferenced here, so it must be set before either
            // total is read.
            var prevPay = new XPQuery<ARMatchedDataByProject>(Session)
                .Where(o => o.ARMatchedData.PayForId == this.ARMatchedData.PayForId
                    && o.ARMatchedData.PaymentId != this.ARMatchedData.PaymentId
                    && o.PayForProject == this.PayForProject).ToList();

            if (prevPay != null)
            {
                // A sum over an empty list is zero, so an item with no earlier payments reports
                // zero totals.
                _TotalPaid = prevPay.Sum(m => m.Payment);
                _TotalPaidLocal = prevPay.Sum(m => m.PaymentLocal);
            }

            paymentHistoryLoaded = true;
        }
        #endregion

        public ARMatchedDataByProject(Session session)
           : base(session)
        {
        }

        public override void AfterConstruction()
        {
            // The key is set before base.AfterConstruction runs, and only for newly created
            // objects, never for loaded ones.
            Id = System.Guid.NewGuid();
            base.AfterConstruction();
        }

        /// <summary>
        /// The delete, save and load hooks only call the base class and add no behavior of their
        /// own.
        /// </summary>
        protected override void OnDeleting()
        {
            base.OnDeleting();
        }

        protected override void OnSaving()
        {
            base.OnSaving();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
    }
}
