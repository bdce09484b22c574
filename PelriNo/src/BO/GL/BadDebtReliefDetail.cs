/*
 * Stores one persisted line of a bad debt relief: a link to one source document or document line,
 * and the relief amount and relief tax in document and local currency. SetutstandingItem and
 * SetOutstandingItem each clear one group of optional references and then set the one chosen by an
 * outstanding item. Doc, Doc2, AccountItemId, SSTAccountItemId and the three alias properties read
 * those references back, taking the first non-null one in a fixed priority order. The explicit
 * interface members serve tax, GL and SST code: tax code and GL account come from the parent
 * BadDebtRelief, and the descriptive fields come from the linked JournalDetail. Tax is treated as
 * inclusive, so the tax-exclusive amount is the relief amount minus the relief tax.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.BO.GST;
using PelriNo.BO.Others;
using PelriNo.Common;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// One detail row of a BadDebtRelief. The same object is used as a taxable account detail, a GL
    /// account detail and an SST account item, each through explicit interface members.
    /// </summary>
    public class BadDebtReliefDetail : XPBaseObject, ITaxableAccountDetailItem, IAccountDetailItem, PelriNo.Interfaces.ISSTAccountItem
    {
        #region Fields
        /// <summary>
        /// Backing fields for the four relief amount properties. ReliefTaxAmount reads and writes
        /// _ReliefTaxableAmount; the remaining three use the field with the matching name.
        /// </summary>
        decimal _ReliefTaxAmountLocal, _ReliefTaxableAmount, _ReliefAmountLocal, _ReliefAmount;
        /// <summary>
        /// Primary key. Key(true) on the Id property lets XPO generate the Guid when the object is
        /// first saved.
        /// </summary>
        Guid _Id;
        /// <summary>
        /// Parent relief. It supplies the tax code and GL account used by the interface members
        /// below.
        /// </summary>
        BadDebtRelief _BadDebtRelief;
        /// <summary>
        /// Linked journal line, loaded together with the row. Description, reference, project,
        /// department, cost centre, position and tax class are all read through it.
        /// </summary>
        JournalDetail _JournalDetail;

        /// <summary>
        /// Held only in memory and hidden from the debugger display. It starts at zero for every
        /// new or reloaded instance.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal _LocalOneCentsDiff = 0;
        #endregion
        /// <summary>
        /// XPO constructor. The object belongs to the given session, and the setters below load
        /// referenced objects through that session.
        /// </summary>
        public BadDebtReliefDetail(Session session) : base(session) { }

        #region Persistent Properties
        /// <summary>
        /// Every From... reference is Delayed, so its value is fetched from the database only when
        /// first read. A getter chain that tests several references can therefore issue several
        /// loads. The string passed to Get/SetDelayedPropertyValue must match the property name.
        /// </summary>
        [Persistent("FromInvoiceDetailId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AR.InvoiceDetails FromInvoiceDetail
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.InvoiceDetails>("FromInvoiceDetail"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.InvoiceDetails>("FromInvoiceDetail", value); }
        }

        [Persistent("FromARDNDetailId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AR.ARDNDetails FromARDNDetail
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.ARDNDetails>("FromARDNDetail"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.ARDNDetails>("FromARDNDetail", value); }
        }

        [Persistent("FromJournalDetailId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public JournalDetail FromJournalDetail
        {
            get { return GetDelayedPropertyValue<JournalDetail>("FromJournalDetail"); }
            set { SetDelayedPropertyValue<JournalDetail>("FromJournalDetail", value); }
        }

        [Persistent("FromBillDetailId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AP.BillDetails FromBillDetail
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AP.BillDetails>("FromBillDetail"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AP.BillDetails>("FromBillDetail", value); }
        }

        [Persistent("FromAPDNDetailId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AP.APDNDetails FromAPDNDetail
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AP.APDNDetails>("FromAPDNDetail"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AP.APDNDetails>("FromAPDNDetail", value); }
        }

        [Persistent("FromPastInvoiceId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AR.PastInvoices FromPastInvoice
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.PastInvoices>("FromPastInvoice"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.PastInvoices>("FromPastInvoice", value); }
        }

        [Persistent("FromPastARDNId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AR.PastARDN FromPastARDN
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.PastARDN>("FromPastARDN"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.PastARDN>("FromPastARDN", value); }
        }

        [Persistent("FromPastBillId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AP.PastBills FromPastBill
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AP.PastBills>("FromPastBill"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AP.PastBills>("FromPastBill", value); }
        }

        [Persistent("FromPastAPDNId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AP.PastAPDN FromPastAPDN
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AP.PastAPDN>("FromPastAPDN"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AP.PastAPDN>("FromPastAPDN", value); }
        }

        [Persistent("FromBillId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AP.Bills FromBill
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AP.Bills>("FromBill"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AP.Bills>("FromBill", value); }
        }

        [Persistent("FromCashSalesDetailId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.Sales.CashSalesDetails FromCashSalesDetail
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.Sales.CashSalesDetails>("FromCashSalesDetail"); }
            set { SetDelayedPropertyValue<PelriNo.BO.Sales.CashSalesDetails>("FromCashSalesDetail", value); }
        }

        /// <summary>
        /// Key column. The explicit interface Id members return this value.
        /// </summary>
        [Key(true), Browsable(false)]
        public Guid Id
        {
            get { return _Id; }
            set
            {
                SetPropertyValue("Id", ref _Id, value);
            }
        }

        [Persistent("FromInvoiceId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AR.Invoices FromInvoice
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.Invoices>("FromInvoice"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.Invoices>("FromInvoice", value); }
        }

        [Persistent("FromARDNId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AR.ARDN FromARDN
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AR.ARDN>("FromARDN"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AR.ARDN>("FromARDN", value); }
        }

        [Persistent("FromJournalId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public Journal FromJournal
        {
            get { return GetDelayedPropertyValue<Journal>("FromJournal"); }
            set { SetDelayedPropertyValue<Journal>("FromJournal", value); }
        }

        [Persistent("FromAPDNId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.AP.APDN FromAPDN
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.AP.APDN>("FromAPDN"); }
            set { SetDelayedPropertyValue<PelriNo.BO.AP.APDN>("FromAPDN", value); }
        }

        [Persistent("FromCashSalesId"), VisibleInListView(false), VisibleInDetailView(false), Delayed()]
        public PelriNo.BO.Sales.CashSales FromCashSales
        {
            get { return GetDelayedPropertyValue<PelriNo.BO.Sales.CashSales>("FromCashSales"); }
            set { SetDelayedPropertyValue<PelriNo.BO.Sales.CashSales>("FromCashSales", value); }
        }

        /// <summary>
        /// Many-to-one side of the association. Setting it through SetPropertyValue lets XPO keep
        /// the parent's BadDebtReliefDetails collection in step.
        /// </summary>
        [Association("BadDebtRelief-BadDebtReliefDetails"), Persistent("BadDebtReliefId")]
        public BadDebtRelief BadDebtRelief
        {
            get { return _BadDebtRelief; }
            set { SetPropertyValue<BadDebtRelief>("BadDebtRelief", ref _BadDebtRelief, value); }
        }

        /// <summary>
        /// Unlike the From... references, this one is not delayed. It is read directly by many
        /// interface members.
        /// </summary>
        [Persistent("JournalDetailId"), VisibleInListView(false), VisibleInDetailView(false)]
        public JournalDetail JournalDetail
        {
            get { return _JournalDetail; }
            set { SetPropertyValue<JournalDetail>("JournalDetail", ref _JournalDetail, value); }
        }

        #endregion

        /// <summary>
        /// Returns the document behind the first non-null reference. Line-level references resolve
        /// to their header document, while past documents and header references are returned as
        /// they are. Example: with both FromInvoiceDetail and FromJournal set, the invoice detail's
        /// Invoice wins because it is tested earlier. The cash sales casts throw
        /// InvalidCastException if the object does not implement ITaxableAccountDoc. The result is
        /// null when no reference is set.
        /// </summary>
        [NonPersistent()]
        public ITaxableAccountDoc Doc
        {
            get
            {
                if (FromJournalDetail is not null) return FromJournalDetail.Journal;
                else if (FromInvoiceDetail is not null) return FromInvoiceDetail.Invoice;
                else if (FromARDNDetail is not null) return FromARDNDetail.ARDN;
                else if (FromBillDetail is not null) return FromBillDetail.Bill;
                else if (FromAPDNDetail is not null) return FromAPDNDetail.APDN;
                else if (FromPastInvoice is not null) return FromPastInvoice;
                else if (FromPastARDN is not null) return FromPastARDN;
                else if (FromPastBill is not null) return FromPastBill;
                else if (FromPastAPDN is not null) return FromPastAPDN;
                else if (FromBill is not null) return FromBill;
                else if (FromCashSalesDetail is not null) return (ITaxableAccountDoc)FromCashSalesDetail;
                else if (FromJournal is not null) return FromJournal;
                else if (FromInvoice is not null) return FromInvoice;
                else if (FromARDN is not null) return FromARDN;
                else if (FromBill is not null) return FromBill;
                else if (FromAPDN is not null) return FromAPDN;
                else if (FromCashSales is not null) return (ITaxableAccountDoc)FromCashSales;
                return null;
            }
        }

        /// <summary>
        /// Like Doc, but only past-document and header references are tested; line-level references
        /// are ignored. Each result is cast to ISSTAccountItem, and a cast throws if the referenced
        /// type does not implement it.
        /// </summary>
        [NonPersistent()]
        public PelriNo.Interfaces.ISSTAccountItem Doc2
        {
            get
            {
                if (FromPastInvoice is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromPastInvoice;
                else if (FromPastARDN is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromPastARDN;
                else if (FromPastBill is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromPastBill;
                else if (FromPastAPDN is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromPastAPDN;
                else if (FromBill is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromBill;
                else if (FromJournal is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromJournal;
                else if (FromInvoice is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromInvoice;
                else if (FromARDN is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromARDN;
                else if (FromBill is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromBill;
                else if (FromAPDN is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromAPDN;
                else if (FromCashSales is not null) return (PelriNo.Interfaces.ISSTAccountItem)FromCashSales;
                return null;
            }
        }

        /// <summary>
        /// A criteria expression, so XPO can evaluate it in queries as well as in memory. The
        /// nested Iif picks the first non-null reference in the same order as Doc. For
        /// FromJournalDetail and FromCashSalesDetail it yields the line's own Id; for the other
        /// detail references it yields the header's Id.
        /// </summary>
        [PersistentAlias("Iif(FromJournalDetail IS NOT NULL, FromJournalDetail.Id, \r\nIif(FromInvoiceDetail IS NOT NULL, FromInvoiceDetail.Invoice.Id, \r\nIif(FromARDNDetail IS NOT NULL, FromARDNDetail.ARDN.Id,\r\nIif(FromBillDetail IS NOT NULL, FromBillDetail.Bill.Id,\r\nIif(FromAPDNDetail IS NOT NULL, FromAPDNDetail.APDN.Id,\r\nIif(FromPastInvoice IS NOT NULL, FromPastInvoice.Id,\r\nIif(FromPastARDN IS NOT NULL, FromPastARDN.Id,\r\nIif(FromPastBill IS NOT NULL, FromPastBill.Id,\r\nIif(FromPastAPDN IS NOT NULL, FromPastAPDN.Id,\r\nIif(FromBill IS NOT NULL, FromBill.Id,\r\nIif(FromCashSalesDetail IS NOT NULL, FromCashSalesDetail.Id,\r\nIif(FromJournal IS NOT NULL, FromJournal.Id, \r\nIif(FromInvoice IS NOT NULL, FromInvoice.Id, \r\nIif(FromARDN IS NOT NULL, FromARDN.Id,\r\nIif(FromBill IS NOT NULL, FromBill.Id,\r\nIif(FromAPDN IS NOT NULL, FromAPDN.Id,\r\nIif(FromCashSales IS NOT NULL, FromCashSales.Id,\r\nNULL)))))))))))))))))")]
        [Browsable(false)]
        public Guid? KnockoffRefId
        {
            get
            {
                // EvaluateAlias computes the expression from the loaded references. A null result
                // means no reference is set; otherwise the boxed Guid is unboxed.
                var r = EvaluateAlias("KnockoffRefId");
                if (r is not null) return (Guid)r;
                return null;
            }
        }

        /// <summary>
        /// Uses exactly the same expression as KnockoffRefId, so both return the same value for a
        /// given row.
        /// </summary>
        [PersistentAlias("Iif(FromJournalDetail IS NOT NULL, FromJournalDetail.Id, \r\nIif(FromInvoiceDetail IS NOT NULL, FromInvoiceDetail.Invoice.Id, \r\nIif(FromARDNDetail IS NOT NULL, FromARDNDetail.ARDN.Id,\r\nIif(FromBillDetail IS NOT NULL, FromBillDetail.Bill.Id,\r\nIif(FromAPDNDetail IS NOT NULL, FromAPDNDetail.APDN.Id,\r\nIif(FromPastInvoice IS NOT NULL, FromPastInvoice.Id,\r\nIif(FromPastARDN IS NOT NULL, FromPastARDN.Id,\r\nIif(FromPastBill IS NOT NULL, FromPastBill.Id,\r\nIif(FromPastAPDN IS NOT NULL, FromPastAPDN.Id,\r\nIif(FromBill IS NOT NULL, FromBill.Id,\r\nIif(FromCashSalesDetail IS NOT NULL, FromCashSalesDetail.Id,\r\nIif(FromJournal IS NOT NULL, FromJournal.Id, \r\nIif(FromInvoice IS NOT NULL, FromInvoice.Id, \r\nIif(FromARDN IS NOT NULL, FromARDN.Id,\r\nIif(FromBill IS NOT NULL, FromBill.Id,\r\nIif(FromAPDN IS NOT NULL, FromAPDN.Id,\r\nIif(FromCashSales IS NOT NULL, FromCashSales.Id,\r\nNULL)))))))))))))))))")]
        [Browsable(false)]
        public Guid? DocId
        {
            get
            {
                var r = EvaluateAlias("DocId");
                if (r is not null) return (Guid)r;
                return null;
            }
        }

        /// <summary>
        /// Also uses the KnockoffRefId expression, so DetailId, DocId and KnockoffRefId agree for
        /// any row.
        /// </summary>
        [PersistentAlias("Iif(FromJournalDetail IS NOT NULL, FromJournalDetail.Id, \r\nIif(FromInvoiceDetail IS NOT NULL, FromInvoiceDetail.Invoice.Id, \r\nIif(FromARDNDetail IS NOT NULL, FromARDNDetail.ARDN.Id,\r\nIif(FromBillDetail IS NOT NULL, FromBillDetail.Bill.Id,\r\nIif(FromAPDNDetail IS NOT NULL, FromAPDNDetail.APDN.Id,\r\nIif(FromPastInvoice IS NOT NULL, FromPastInvoice.Id,\r\nIif(FromPastARDN IS NOT NULL, FromPastARDN.Id,\r\nIif(FromPastBill IS NOT NULL, FromPastBill.Id,\r\nIif(FromPastAPDN IS NOT NULL, FromPastAPDN.Id,\r\nIif(FromBill IS NOT NULL, FromBill.Id,\r\nIif(FromCashSalesDetail IS NOT NULL, FromCashSalesDetail.Id,\r\nIif(FromJournal IS NOT NULL, FromJournal.Id, \r\nIif(FromInvoice IS NOT NULL, FromInvoice.Id, \r\nIif(FromARDN IS NOT NULL, FromARDN.Id,\r\nIif(FromBill IS NOT NULL, FromBill.Id,\r\nIif(FromAPDN IS NOT NULL, FromAPDN.Id,\r\nIif(FromCashSales IS NOT NULL, FromCashSales.Id,\r\nNULL)))))))))))))))))")]
        [Browsable(false)]
        public Guid? DetailId
        {
            get
            {
                var r = EvaluateAlias("DetailId");
                if (r is not null) return (Guid)r;
                return null;
            }
        }

        /// <summary>
        /// Relief amount in document currency, including tax. SubAmount, NetAmount and
        /// IAccountDetailItem.Amount all return this value.
        /// </summary>
        public decimal ReliefAmount
        {

            get { return _ReliefAmount; }
            set { SetPropertyValue("ReliefAmount", ref _ReliefAmount, value); }
        }

        /// <summary>
        /// Local-currency counterpart of ReliefAmount. SubAmountLocal, NetAmountLocal, AmountLocal
        /// and NetTotalAmountLocal all return it.
        /// </summary>
        public decimal ReliefAmountLocal
        {
            get { return _ReliefAmountLocal; }
            set { SetPropertyValue("ReliefAmountLocal", ref _ReliefAmountLocal, value); }
        }

        /// <summary>
        /// Tax part of the relief in document currency. Change notifications use the name
        /// ReliefTaxAmount even though the value lives in _ReliefTaxableAmount.
        /// </summary>
        public decimal ReliefTaxAmount
        {
            get { return _ReliefTaxableAmount; }
            set { SetPropertyValue("ReliefTaxAmount", ref _ReliefTaxableAmount, value); }
        }
        /// <summary>
        /// Tax part in local currency. TaxExclusiveAmountLocal subtracts it from ReliefAmountLocal.
        /// </summary>
        public decimal ReliefTaxAmountLocal
        {
            get { return _ReliefTaxAmountLocal; }
            set { SetPropertyValue("ReliefTaxAmountLocal", ref _ReliefTaxAmountLocal, value); }
        }

        #region DataOfDoc
        /// <summary>
        /// Id of the first non-null line-level or past-document reference. Example: with
        /// FromInvoiceDetail set, this returns the detail's Id while DocId returns the invoice's
        /// Id. It returns Guid.Empty rather than null when nothing is set, and the header
        /// references set by SetOutstandingItem are not tested here.
        /// </summary>
        [NonPersistent(), Browsable(false)]
        public Guid AccountItemId
        {
            get
            {
                if (FromJournalDetail is not null) return FromJournalDetail.Id;
                else if (FromInvoiceDetail is not null) return FromInvoiceDetail.Id;
                else if (FromARDNDetail is not null) return FromARDNDetail.Id;
                else if (FromBillDetail is not null) return FromBillDetail.Id;
                else if (FromAPDNDetail is not null) return FromAPDNDetail.Id;
                else if (FromPastInvoice is not null) return FromPastInvoice.Id;
                else if (FromPastARDN is not null) return FromPastARDN.Id;
                else if (FromPastBill is not null) return FromPastBill.Id;
                else if (FromPastAPDN is not null) return FromPastAPDN.Id;
                else if (FromBill is not null) return FromBill.Id;
                else if (FromCashSalesDetail is not null) return FromCashSalesDetail.Id;
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Id of the first non-null header or past-document reference, for the SST path.
        /// FromJournal is tested first here, whereas Doc tests FromJournalDetail first. Returns
        /// Guid.Empty when none is set.
        /// </summary>
        [NonPersistent(), Browsable(false)]
        public Guid SSTAccountItemId
        {
            get
            {
                if (FromJournal is not null) return FromJournal.Id;
                else if (FromInvoice is not null) return FromInvoice.Id;
                else if (FromARDN is not null) return FromARDN.Id;
                else if (FromBill is not null) return FromBill.Id;
                else if (FromAPDN is not null) return FromAPDN.Id;
                else if (FromPastInvoice is not null) return FromPastInvoice.Id;
                else if (FromPastARDN is not null) return FromPastARDN.Id;
                else if (FromPastBill is not null) return FromPastBill.Id;
                else if (FromPastAPDN is not null) return FromPastAPDN.Id;
                else if (FromCashSales is not null) return FromCashSales.Id;
                return Guid.Empty;
            }
        }
        #endregion
        /// <summary>
        /// Clears the eleven references of the line-level and past-document group and then sets at
        /// most one of them from the item. The header references FromJournal, FromInvoice,
        /// FromARDN, FromAPDN and FromCashSales are left untouched. FromBill belongs to both groups
        /// and is cleared here.
        /// </summary>
        public void SetutstandingItem(AccountOutstandingItem item)
        {
            FromJournalDetail = null;
            FromInvoiceDetail = null;
            FromARDNDetail = null;
            FromBillDetail = null;
            FromAPDNDetail = null;
            FromPastInvoice = null;
            FromPastARDN = null;
            FromPastBill = null;
            FromPastAPDN = null;
            FromBill = null;
            FromCashSalesDetail = null;

            // A null item leaves every reference in this group cleared.
            if (item is not null)
            {
                // With no account item, doc item or K1Doc, nothing identifies a source, so all
                // references in the group stay null.
                if (item.AccountItem is null && item.DocItem is null && item.K1Doc is null) return;
                // The runtime type of AccountItem is tested first, then DocItem, then K1Doc. A
                // CashSalesDetails DocItem is reached only when K1Doc is null. Each object is
                // re-fetched by item.Id through this object's session so that it belongs to the
                // same session; GetObjectByKey yields null if no row has that key.
                if (item.AccountItem is JournalDetail) FromJournalDetail = Session.GetObjectByKey<JournalDetail>(item.Id);
                else if (item.AccountItem is PelriNo.BO.AR.ARDNDetails) FromARDNDetail = Session.GetObjectByKey<PelriNo.BO.AR.ARDNDetails>(item.Id);
                else if (item.AccountItem is PelriNo.BO.AR.InvoiceDetails) FromInvoiceDetail = Session.GetObjectByKey<PelriNo.BO.AR.InvoiceDetails>(item.Id);
                else if (item.AccountItem is PelriNo.BO.AP.APDNDetails) FromAPDNDetail = Session.GetObjectByKey<PelriNo.BO.AP.APDNDetails>(item.Id);
                else if (item.AccountItem is PelriNo.BO.AP.BillDetails) FromBillDetail = Session.GetObjectByKey<PelriNo.BO.AP.BillDetails>(item.Id);
                else if (item.DocItem is PelriNo.BO.AR.PastInvoices) FromPastInvoice = Session.GetObjectByKey<PelriNo.BO.AR.PastInvoices>(item.Id);
                else if (item.DocItem is PelriNo.BO.AR.PastARDN) FromPastARDN = Session.GetObjectByKey<PelriNo.BO.AR.PastARDN>(item.Id);
                else if (item.DocItem is PelriNo.BO.AP.PastBills) FromPastBill = Session.GetObjectByKey<PelriNo.BO.AP.PastBills>(item.Id);
                else if (item.DocItem is PelriNo.BO.AP.PastAPDN) FromPastAPDN = Session.GetObjectByKey<PelriNo.BO.AP.PastAPDN>(item.Id);
                else if (item.K1Doc is not null) FromBill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(item.Id);
                else if (item.DocItem is PelriNo.BO.Sales.CashSalesDetails) FromCashSalesDetail = Session.GetObjectByKey<PelriNo.BO.Sales.CashSalesDetails>(item.Id);
            }
        }

        /// <summary>
        /// Clears the ten header and past-document references, then sets the one named by the
        /// item's DocType code. The line-level references set by SetutstandingItem are left as they
        /// are.
        /// </summary>
        public void SetOutstandingItem(PelriNo.GST.BO.SSTAccountOutstandingItem item)
        {
            FromJournal = null;
            FromInvoice = null;
            FromARDN = null;
            FromBill = null;
            FromAPDN = null;
            FromPastInvoice = null;
            FromPastARDN = null;
            FromPastBill = null;
            FromPastAPDN = null;
            FromCashSales = null;
            // A null item or an unmatched DocType leaves all ten references null.
            if (item is not null)
            {
                // Codes are compared with ordinal, case-sensitive string equality. Example: "PINV"
                // loads a PastInvoices by item.Id, and "pinv" matches nothing.
                if (item.DocType == ("JV")) FromJournal = Session.GetObjectByKey<Journal>(item.Id);
                else if (item.DocType == ("ARDN")) FromARDN = Session.GetObjectByKey<PelriNo.BO.AR.ARDN>(item.Id);
                else if (item.DocType == ("INV")) FromInvoice = Session.GetObjectByKey<PelriNo.BO.AR.Invoices>(item.Id);
                else if (item.DocType == ("APDN")) FromAPDN = Session.GetObjectByKey<PelriNo.BO.AP.APDN>(item.Id);
                else if (item.DocType == ("BIL")) FromBill = Session.GetObjectByKey<PelriNo.BO.AP.Bills>(item.Id);
                else if (item.DocType == ("PINV")) FromPastInvoice = Session.GetObjectByKey<PelriNo.BO.AR.PastInvoices>(item.Id);
                else if (item.DocType == ("PARDN")) FromPastARDN = Session.GetObjectByKey<PelriNo.BO.AR.PastARDN>(item.Id);
                else if (item.DocType == ("PBIL")) FromPastBill = Session.GetObjectByKey<PelriNo.BO.AP.PastBills>(item.Id);
                else if (item.DocType == ("PAPDN")) FromPastAPDN = Session.GetObjectByKey<PelriNo.BO.AP.PastAPDN>(item.Id);
                else if (item.DocType == ("CS")) FromCashSales = Session.GetObjectByKey<PelriNo.BO.Sales.CashSales>(item.Id);
            }
        }

        #region ITaxableAccountDetailItem Members
        /// <summary>
        /// Tax code of the parent relief, or null when the detail has no parent yet.
        /// </summary>
        PelriNo.BO.GST.TaxCodes ITaxableAccountDetailItem.TaxCode
        {
            get
            {
                if (BadDebtRelief is not null) return BadDebtRelief.TaxCode;
                return null;
            }
        }

        /// <summary>
        /// Relief amounts are stated inclusive of tax, which is why the tax-exclusive amounts below
        /// subtract the tax.
        /// </summary>
        bool ITaxableAccountDetailItem.IsTaxInclusive
        {
            get { return true; }
        }

        /// <summary>
        /// Falls back to a rate of 0 when either the parent or its tax code is missing.
        /// </summary>
        decimal ITaxableAccountDetailItem.TaxRate
        {
            get
            {
                if (BadDebtRelief is not null && BadDebtRelief.TaxCode is not null) return BadDebtRelief.TaxCode.TaxRate;
                return 0;
            }
        }

        /// <summary>
        /// Tax class is taken from the linked journal line. Without one, it is NonApplicable.
        /// </summary>
        PelriNo.Common.TaxClass ITaxableAccountDetailItem.TaxClass
        {
            get
            {
                if (JournalDetail is not null) return JournalDetail.TaxClass;
                return TaxClass.NonApplicable;
            }
        }

        /// <summary>
        /// Like TaxClass, these come from the linked journal line and are null without one.
        /// </summary>
        string ITaxableAccountDetailItem.TaxClassValue
        {
            get
            {
                if (JournalDetail is not null) return JournalDetail.TaxClassValue;
                return null;
            }
        }

        string ITaxableAccountDetailItem.TaxClassValueRef
        {
            get
            {
                if (JournalDetail is not null) return JournalDetail.TaxClassValueRef;
                return null;
            }
        }

        /// <summary>
        /// With tax inclusive, both the sub amount and the net amount equal the full relief amount.
        /// </summary>
        decimal ITaxableAccountDetailItem.SubAmount
        {
            get { return ReliefAmount; }
        }

        decimal ITaxableAccountDetailItem.SubAmountLocal
        {
            get { return ReliefAmountLocal; }
        }

        decimal ITaxableAccountDetailItem.TaxAmount
        {
            get { return ReliefTaxAmount; }
        }

        decimal ITaxableAccountDetailItem.TaxAmountLocal
        {
            get { return ReliefTaxAmountLocal; }
        }

        /// <summary>
        /// Example: ReliefAmount 106 with ReliefTaxAmount 6 gives 100.
        /// </summary>
        decimal ITaxableAccountDetailItem.TaxExclusiveAmount
        {
            get { return ReliefAmount - ReliefTaxAmount; }
        }

        /// <summary>
        /// Same rule in local currency: ReliefAmountLocal minus ReliefTaxAmountLocal.
        /// </summary>
        decimal ITaxableAccountDetailItem.TaxExclusiveAmountLocal
        {
            get { return ReliefAmountLocal - ReliefTaxAmountLocal; }
        }

        decimal ITaxableAccountDetailItem.NetAmount
        {
            get { return ReliefAmount; }
        }

        decimal ITaxableAccountDetailItem.NetAmountLocal
        {
            get { return ReliefAmountLocal; }
        }

        #endregion

        #region IAccountDetailItem Members
        /// <summary>
        /// GL account of the parent relief, or null without a parent.
        /// </summary>
        GLAccount IAccountDetailItem.GLAccount
        {
            get
            {
                if (BadDebtRelief is not null) return BadDebtRelief.GLAccount;
                return null;
            }
        }

        Guid IAccountDetailItem.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// These descriptive members read the backing field directly and return null, or 0 for Pos,
        /// when no journal line is linked.
        /// </summary>
        string IAccountDetailItem.Description
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.Description;
                return null;
            }
        }

        string IAccountDetailItem.ReferenceNo
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.ReferenceNo;
                return null;
            }
        }

        PelriNo.BO.Others.Project IAccountDetailItem.Project
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.Project;
                return null;
            }
        }

        PelriNo.BO.Department IAccountDetailItem.Department
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.Department;
                return null;
            }
        }

        PelriNo.BO.CostCentre IAccountDetailItem.CostCentre
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.CostCentre;
                return null;
            }
        }

        decimal IAccountDetailItem.Amount
        {
            get { return ReliefAmount; }
        }

        decimal IAccountDetailItem.AmountLocal
        {
            get { return ReliefAmountLocal; }
        }

        int IAccountDetailItem.Pos
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.Pos;
                return 0;
            }
        }

        /// <summary>
        /// This is the journal that owns the linked journal line. It is not the source document
        /// returned by the public Doc property.
        /// </summary>
        IDocBase IAccountDetailItem.Doc
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.Journal;
                return null;
            }
        }

        #endregion

        #region ISSTAccountItem Members
        Guid PelriNo.Interfaces.ISSTAccountItem.Id
        {
            get { return Id; }
        }

        /// <summary>
        /// Company is answered with the parent's GL account, the same value as
        /// IAccountDetailItem.GLAccount.
        /// </summary>
        GLAccount PelriNo.Interfaces.ISSTAccountItem.Company
        {
            get
            {
                if (BadDebtRelief is not null) return BadDebtRelief.GLAccount;
                return null;
            }
        }

        PelriNo.BO.GST.TaxCodes PelriNo.Interfaces.ISSTAccountItem.TaxCode
        {
            get
            {
                if (BadDebtRelief is not null) return BadDebtRelief.TaxCode;
                return null;
            }
        }

        bool PelriNo.Interfaces.ISSTAccountItem.IsTaxInclusive
        {
            get { return true; }
        }

        /// <summary>
        /// Tax-inclusive local total, equal to ReliefAmountLocal.
        /// </summary>
        decimal PelriNo.Interfaces.ISSTAccountItem.NetTotalAmountLocal
        {
            get { return ReliefAmountLocal; }
        }

        decimal PelriNo.Interfaces.ISSTAccountItem.TaxAmountLocal
        {
            get { return ReliefTaxAmountLocal; }
        }

        string PelriNo.Interfaces.ISSTAccountItem.Description
        {
            get
            {
                // The check uses the backing field and the read uses the property. Both refer to
                // the same object.
                if (_JournalDetail is not null) return JournalDetail.Description;
                return null;
            }
        }

        /// <summary>
        /// Same result as IAccountDetailItem.Doc: the journal of the linked journal line, or null.
        /// </summary>
        IDocBase PelriNo.Interfaces.ISSTAccountItem.Doc
        {
            get
            {
                if (_JournalDetail is not null) return _JournalDetail.Journal;
                return null;
            }
        }

        /// <summary>
        /// Not persisted. Any value set here is lost when the object is reloaded from the database.
        /// </summary>
        [NonPersistent()]
        [System.ComponentModel.Browsable(false)]
        public decimal LocalOneCentsDiff { get => _LocalOneCentsDiff; set => _LocalOneCentsDiff = value; }
        #endregion
    }
}
