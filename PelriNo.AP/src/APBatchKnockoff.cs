/*
 * Backs the supplier knock-off screen, where choosing a creditor reloads the list of that
 * creditor's documents that can be knocked off. The overrides supply AP-specific queries against
 * the creditor's GL account, matched-amount totals and remarks read from APMatchedData, and items
 * for fake payments. Each APBatchKnockoffItem pairs one payment-like document with its matched
 * rows and builds its APKnockoff only when asked.
 */
using System;
using System.Drawing.Design;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

using PelriNo.Attributes;
using PelriNo.BO;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.AP;
using PelriNo.BO.SharedPart;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Security;

namespace PelriNo.AP {
    [DomainComponent]
    [SysaVelStarterPackModule("")]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.Accounting)]
    [NavigationItem("AP")]
    [XafDisplayName("Supplier Knock Off")]
    [ImageName("KnockOff")]
    [Appearance("ARBatchKnockoff_HiddenActions", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, TargetItems = "New;Delete;SaveAndNew;NextObject;PreviousObject;Delete")]
    [AutoCreatableObject]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [OnlineVideo("APBatchKnockoff")]
    public class APBatchKnockoff : BatchKnockoff {
        private Creditors _Creditor;

        [ModelDefault("LookupProperty", "CompanyCode")]
        [XafDisplayName("Supplier")]
        [LookupEditorMode(LookupEditorMode.Search)]
        public Creditors Creditor {
            get { return _Creditor; }
            set {
                // The equality check means reassigning the same creditor neither reloads the data
                // nor raises the change event.
                if(_Creditor != value) {
                    _Creditor = value;
                    // RefreshData runs before the change notification, so anything reacting to
                    // "Creditor" sees the data for the new creditor.
                    RefreshData();
                    RaisePropertyChangedEvent("Creditor");
                }
            }
        }

        /// <summary>
        /// With no creditor selected this returns null, so there is no account for the queries
        /// below to filter on.
        /// </summary>
        protected override GLAccount GLAccount {
            get { return Creditor == null ? null : Creditor.GLAccount; }
        }

        /// <summary>
        /// Not stored and not editable in views; nothing in this class assigns it.
        /// </summary>
        [NonPersistent]
        [XafDisplayName("Unmatched Amount")]
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public decimal UnmatchedAmountToDisplay { get; set; }

        /// <summary>
        /// Gathers four sources, all tied to the given account, with a positive amount and not
        /// cancelled: journal details with a net foreign debit, AP payments, AP credit notes and
        /// past AP payments. Each query is run with ToArray before its rows are wrapped, so the
        /// items are built in memory. AP payments are inner-joined to Payment on DocCode, so a
        /// payment is dropped when it has no matching Payment or that Payment is a bounced cheque
        /// or deposit document.
        /// </summary>
        protected override BatchKnockoffItem[] GetBatchKnockoffItems(Session session, PelriNo.BO.GL.GLAccount glaccount) {
            return new XPQuery<JournalDetail>(session).Where(o => o.GLAccount == glaccount 
                && o.NetDebitForeign > 0 && !o.Journal.IsCancelled).ToArray().Select(jv => new APBatchKnockoffItem(jv, jv.APMatchedData))
                .Concat((from pv in (new XPQuery<APPayment>(session)).Join(new XPQuery<Payment>(session), o => o.DocCode, p => p.DocCode,
                    (o, p) => new { o, p }).Where(c => c.o.Creditor.GLAccount == glaccount && c.o.NetTotalAmount > 0 && !c.o.IsCancelled && !c.p.IsBouncedCheque
                    && !c.p.IsDepositDoc).Select(h => h.o).ToArray()
                         select new APBatchKnockoffItem(pv, pv.MatchedDetails))
                .Concat((from cn in new XPQuery<APCN>(session).Where(o => o.Creditor.GLAccount == glaccount && o.NetTotalAmount > 0 && !o.IsCancelled)
                         .ToArray()
                         select new APBatchKnockoffItem(cn, cn.MatchedData)))
                .Concat((from pv in new XPQuery<PastAPPayment>(session).Where(o => o.Creditor.GLAccount == glaccount && o.NetTotalAmount > 0 && !o.IsCancelled)
                         .ToArray()
                         select new APBatchKnockoffItem(pv, pv.MatchedDetails))))
                .ToArray();
        }

        protected override decimal GetMatchedAmount(Session session, Guid paymentId) {
            // Totals the Payment column of every matched row recorded against this payment id.
            return new XPQuery<APMatchedData>(session).Where(o => o.PaymentId == paymentId).Sum(o => o.Payment);
        }

        protected override string GetPaymentRemark(Session session, Guid paymentId) {
            // Returns the remark of the first matched row found, or null when there is none; no
            // ordering is applied.
            return new XPQuery<APMatchedData>(session).Where(o => o.PaymentId == paymentId).Select(o => o.PaymentRemark).FirstOrDefault();
        }

        protected override BatchKnockoffItem CreateFakeKnockoff(FakePayment fakePayment) {
            // Matched data for a fake payment is loaded in that payment's own session, keyed by
            // its KnockoffRefId.
            return new APBatchKnockoffItem(fakePayment, new XPCollection<APMatchedData>(fakePayment.Session, new BinaryOperator("PaymentId", fakePayment.KnockoffRefId)));
        }
    }

    [DomainComponent]
    [DefaultListViewOptions(MasterDetailMode = MasterDetailMode.ListViewAndDetailView)]
    [ImageName("KnockOff")]
    public class APBatchKnockoffItem : BatchKnockoffItem {
        /// <summary>
        /// Kept only so GetKnockoff can hand it to the APKnockoff it creates.
        /// </summary>
        private XPCollection<APMatchedData> matchedData;
        private Knockoff _Knockoff;

        public APBatchKnockoffItem(IPayment knockoffObject, XPCollection<APMatchedData> matchedData) : base(knockoffObject) {
            this.matchedData = matchedData;
        }

        [VisibleInListView(false)]
        [EditorAlias("DetailProperty")]
        public override Knockoff Knockoff {
            // Stays null until GetKnockoff has been called.
            get { return _Knockoff; }
        }

        public override void GetKnockoff() {
            // The knockoff is built once and reused on later calls; its data is refreshed first
            // and the item's Remark is applied afterwards.
            if(_Knockoff == null) {
                _Knockoff = new APKnockoff(Pay, matchedData);
                _Knockoff.RefreshData();
                _Knockoff.UpdateRemarkValue(Remark);
            }
        }
    }
}
