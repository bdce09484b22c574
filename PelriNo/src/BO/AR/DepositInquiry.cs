/*
 * Works out, for one sales document set through one of the five document properties, which of the
 * debtor's deposit documents still have a balance left and how much of each this document already
 * takes. Each setter copies the document's id, debtor, debtor GL account, due amount, date and
 * currency rate into shared fields, and ReloadData reads only those fields, so a setter must run
 * before ReloadData. ReloadData totals what each deposit has used elsewhere and subtracts that
 * from its net total. It keeps deposits with a positive balance, then LoadCurrentKnockOffInfo
 * fills in the amounts already taken by the current document. GetDepositItems returns the rows the
 * caller should save.
 */
using DevExpress.Xpo;
using PelriNo.BO.Sales;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Not stored by XPO; the session is used only to run queries and to load related documents.
    /// </summary>
    [NonPersistent]
    public class DepositInquiry : PersistentBase
    {
        /// <summary>
        /// Stays null until ReloadData runs, so OutstandingItems can return null while
        /// GetDepositItems returns an empty list.
        /// </summary>
        List<DepositOutstandingItem> _OutstandingItems;
        /// <summary>
        /// Holds the distinct ids of the sales orders and delivery orders the current document was
        /// transferred from; LoadSalesTransferInfo fills it, and ReloadData needs it to leave out
        /// their deposit links.
        /// </summary>
        List<Guid> _SalesDoc;
        /// <summary>
        /// These fields hold whatever the most recent document setter wrote; setters never clear
        /// the other document properties.
        /// </summary>
        Guid _CurrentDocumentId = Guid.Empty;
        Guid _CompanyId = Guid.Empty;
        Guid _GLAccountId = Guid.Empty;
        decimal _KnockOffAmount;
        /// <summary>
        /// True for sales and delivery orders, false for both invoice types and cash sales; each
        /// outstanding item receives it.
        /// </summary>
        bool _IsSODO;
        DateTime _InvDate;
        decimal _InvCurrencyRate;

        SalesOrders _SalesOrder;
        DeliveryOrders _DeliveryOrder;
        SalesInvoices _SalesInvoice;
        Invoices _Invoice;
        CashSales _CS;

        /// <summary>
        /// Mutable so the ReloadData loop can lower Outstanding in place, starting from the
        /// deposit's net total.
        /// </summary>
        private class DepositDocInquiryResult
        {
            public Deposits Deposit { get; set; }
            public decimal Outstanding { get; set; }
        }

        public DepositInquiry(Session session)
            : base(session)
        {
        }

        public SalesOrders SalesOrder
        {
            get => _SalesOrder;
            set
            {
                _SalesOrder = value;
                _CurrentDocumentId = _SalesOrder.Id;
                _CompanyId = _SalesOrder.Debtor.Id;
                _GLAccountId = _SalesOrder.Debtor.GLAccount.Id;
                _KnockOffAmount = _SalesOrder.DueAmount;
                _IsSODO = true;
                _InvDate = _SalesOrder.SalesOrderDate;
                _InvCurrencyRate = _SalesOrder.CurrencyRate;
            }
        }

        public DeliveryOrders DeliveryOrder
        {
            get => _DeliveryOrder;
            set
            {
                _DeliveryOrder = value;
                _CurrentDocumentId = _DeliveryOrder.Id;
                _CompanyId = _DeliveryOrder.Debtor.Id;
                _GLAccountId = _DeliveryOrder.Debtor.GLAccount.Id;
                _KnockOffAmount = _DeliveryOrder.DueAmount;
                _IsSODO = true;
                _InvDate = _DeliveryOrder.DeliveryOrderDate;
                _InvCurrencyRate = _DeliveryOrder.CurrencyRate;
            }
        }

        public SalesInvoices SalesInvoice
        {
            get => _SalesInvoice;
            set
            {
                _SalesInvoice = value;
                _CurrentDocumentId = _SalesInvoice.Id;
                _CompanyId = _SalesInvoice.Debtor.Id;
                _GLAccountId = _SalesInvoice.Debtor.GLAccount.Id;
                _KnockOffAmount = _SalesInvoice.DueAmount;
                _IsSODO = false;
                _InvDate = _SalesInvoice.SalesInvoiceDate;
                _InvCurrencyRate = _SalesInvoice.CurrencyRate;
            }
        }

        public Invoices Invoice
        {
            get => _Invoice;
            set
            {
                _Invoice = value;
                _CurrentDocumentId = _Invoice.Id;
                // When Debtor is null, the company and GL account ids keep their earlier values,
                // which is Guid.Empty if no setter has run yet.
                if (_Invoice.Debtor != null)
                {
                    _CompanyId = _Invoice.Debtor.Id;
                    _GLAccountId = _Invoice.Debtor.GLAccount.Id;
                }
                _KnockOffAmount = _Invoice.DueAmount;
                _IsSODO = false;
                _InvDate = _Invoice.DocDate;
                _InvCurrencyRate = _Invoice.CurrencyRate;
            }
        }

        public CashSales CashSale
        {
            get => _CS;
            set
            {
                _CS = value;
                _CurrentDocumentId = _CS.Id;
                _CompanyId = _CS.Debtor.Id;
                _GLAccountId = _CS.Debtor.GLAccount.Id;
                _KnockOffAmount = _CS.DueAmount;
                _IsSODO = false;
                _InvDate = _CS.CashSalesDate;
                _InvCurrencyRate = _CS.CurrencyRate;
            }
        }

        public List<DepositOutstandingItem> OutstandingItems => _OutstandingItems;

        /// <summary>
        /// Returns rows that are ticked with a positive amount, and also rows that were ticked on
        /// load (HiddenChecked) but now have zero taken, so a cleared knock-off is still passed
        /// back; for example, Checked true with TakenAmt 0 and HiddenChecked false is left out.
        /// </summary>
        public IList<DepositOutstandingItem> GetDepositItems()
        {
            if (_OutstandingItems == null)
                return new List<DepositOutstandingItem>();

            List<DepositOutstandingItem> results = _OutstandingItems.Where(o => (o.Checked && o.TakenAmt > 0) || (o.HiddenChecked && o.TakenAmt == 0)).ToList();
            return results;
        }
        public void ReloadData()
        {
            // Groups the uncancelled matched rows on the debtor's GL account that pay documents
            // other than the current one, keyed by the paying deposit.
            var mg = Session.Query<ARMatchedData>()
                                  .Where(m => m.IsCancelled == false && m.PayForId != _CurrentDocumentId && m.GLAccount.Id == _GLAccountId)
                                  .GroupBy(m => m.PaymentId);
            // Maps deposit id to the total already applied elsewhere, for example deposit D to
            // 300.
            var tr = mg.Select(g => new { PaymentId = g.Key, TotalPaid = g.Sum(m => m.Payment) })
                        .ToDictionary(o => o.PaymentId, o => o.TotalPaid);
            // Fetches the deposit links held by the current document when it is a sales order or
            // delivery order.
            var db = Session.Query<SalesDepositLink>()
                                  .Where(o => (o.SalesOrder != null && o.SalesOrder.IsCancelled == false && o.SalesOrder.Id == _CurrentDocumentId)
                                   || (o.DeliveryOrder != null && o.DeliveryOrder.IsCancelled == false && o.DeliveryOrder.Id == _CurrentDocumentId))
                                  .Select(o => new { Deposit = o }).ToList();
            foreach (var dtl in db)
            {
                // Lowers only deposits already in the map; for example, D goes from 300 to 200
                // when this document links 100 of it. A link whose deposit has no matched rows
                // changes nothing.
                if (tr.ContainsKey(dtl.Deposit.Deposit.Id))
                    tr[dtl.Deposit.Deposit.Id] -= dtl.Deposit.DepositAmount;
            }
            // Must run before the next query, because that query reads _SalesDoc, which is still
            // null the first time through.
            LoadSalesTransferInfo();
            // Links on other uncancelled, untransferred sales or delivery orders count as used,
            // but links on the current document's own source documents are left out here.
            var dbo = Session.Query<SalesDepositLink>()
                                  .Where(o => (o.DeliveryOrder == null && o.SalesOrder != null && o.SalesOrder.IsCancelled == false && String.IsNullOrEmpty(o.SalesOrder.TransferToInfo) &&
                                                o.SalesOrder.Id != _CurrentDocumentId && !_SalesDoc.Contains(o.SalesOrder.Id))
                                   || (o.SalesOrder == null && o.DeliveryOrder != null && o.DeliveryOrder.IsCancelled == false && String.IsNullOrEmpty(o.DeliveryOrder.TransferToInfo) &&
                                                o.DeliveryOrder.Id != _CurrentDocumentId && !_SalesDoc.Contains(o.DeliveryOrder.Id))
                                   || (o.SalesOrder != null && o.SalesOrder.IsCancelled == false && String.IsNullOrEmpty(o.SalesOrder.TransferToInfo) &&
                                                o.SalesOrder.Id != _CurrentDocumentId && !_SalesDoc.Contains(o.SalesOrder.Id) &&
                                               o.DeliveryOrder != null && o.DeliveryOrder.IsCancelled == false && String.IsNullOrEmpty(o.DeliveryOrder.TransferToInfo) &&
                                                o.DeliveryOrder.Id != _CurrentDocumentId && !_SalesDoc.Contains(o.DeliveryOrder.Id))
                                   )
                                  .Select(o => new { Deposit = o }).ToList();
            // Adds each link amount to the map, creating the entry when the deposit has no matched
            // rows yet.
            foreach (var dtl in dbo)
            {
                if (tr.ContainsKey(dtl.Deposit.Deposit.Id))
                    tr[dtl.Deposit.Deposit.Id] += dtl.Deposit.DepositAmount;
                else
                    tr.Add(dtl.Deposit.Deposit.Id, dtl.Deposit.DepositAmount);
            }

            // Starts every uncancelled deposit document of the debtor at its full NetTotalAmount.
            var results = Session.Query<Deposits>().Where(o => o.Debtor.Id == _CompanyId && o.IsDepositDoc == true && o.IsCancelled == false)
                               .Select(o => new DepositDocInquiryResult() { Deposit = o, Outstanding = o.NetTotalAmount }).ToList();
            foreach (DepositDocInquiryResult o in results)
            {
                // For example, a net total of 1000 with 600 used leaves 400; with 1000 used it
                // leaves 0, and the row is dropped below.
                if (tr.ContainsKey(o.Deposit.Id))
                    o.Outstanding -= tr[o.Deposit.Id];
            }
            // Each kept item also carries the current document's due amount, type flag, date and
            // rate.
            _OutstandingItems = results.Where(o => o.Outstanding > 0)
                                .Select(o => new DepositOutstandingItem(o.Deposit, o.Outstanding)
                                {
                                    InvAmount = _KnockOffAmount,
                                    IsSODO = _IsSODO,
                                    InvDate = _InvDate,
                                    InvCurrencyRate = _InvCurrencyRate
                                })
                                .ToList();
            // Runs last because it looks up items in the list just built; deposits with nothing
            // left have no item and are skipped there.
            LoadCurrentKnockOffInfo();
        }

        /// <summary>
        /// Collects source document ids through each detail's TransferLink: delivery orders yield
        /// sales orders, while sales invoices and cash sales yield both. For a sales order or an
        /// Invoice the list stays empty. The delivery order is checked first, so it wins when
        /// several properties are set.
        /// </summary>
        void LoadSalesTransferInfo()
        {
            _SalesDoc = new List<Guid>();
            if (DeliveryOrder != null)
            {
                foreach (DeliveryOrderDetails dtl in DeliveryOrder.DeliveryOrderDetailsCollection)
                {
                    if (dtl.TransferLink != null)
                    {
                        if (dtl.TransferLink.SalesOrderDetail != null)
                        {
                            // Loads the parent order through the session by key, and Contains
                            // keeps each id once.
                            SalesOrders so = Session.GetObjectByKey<SalesOrders>(dtl.TransferLink.SalesOrderDetail.SalesOrder.Id);
                            if (!_SalesDoc.Contains(so.Id))
                                _SalesDoc.Add(so.Id);
                        }
                    }
                }
            } else if (SalesInvoice != null) {
                foreach (SalesInvoiceDetails dtl in SalesInvoice.SalesInvoiceDetailsCollection)
                {
                    if (dtl.TransferLink != null)
                    {
                        if (dtl.TransferLink.DeliveryOrderDetail != null)
                        {
                            DeliveryOrders dlo = Session.GetObjectByKey<DeliveryOrders>(dtl.TransferLink.DeliveryOrderDetail.DeliveryOrder.Id);
                            if (!_SalesDoc.Contains(dlo.Id))
                                _SalesDoc.Add(dlo.Id);
                        }
                        if (dtl.TransferLink.SalesOrderDetail != null)
                        {
                            SalesOrders so = Session.GetObjectByKey<SalesOrders>(dtl.TransferLink.SalesOrderDetail.SalesOrder.Id);
                            if (!_SalesDoc.Contains(so.Id))
                                _SalesDoc.Add(so.Id);
                        }
                    }
                }
            } else if (CashSale != null) {
                foreach (CashSalesDetails dtl in CashSale.CashSalesDetailsCollection)
                {
                    if (dtl.TransferLink != null)
                    {
                        if (dtl.TransferLink.DeliveryOrderDetail != null)
                        {
                            DeliveryOrders dlo = Session.GetObjectByKey<DeliveryOrders>(dtl.TransferLink.DeliveryOrderDetail.DeliveryOrder.Id);
                            if (!_SalesDoc.Contains(dlo.Id))
                                _SalesDoc.Add(dlo.Id);
                        }
                        if (dtl.TransferLink.SalesOrderDetail != null)
                        {
                            SalesOrders so = Session.GetObjectByKey<SalesOrders>(dtl.TransferLink.SalesOrderDetail.SalesOrder.Id);
                            if (!_SalesDoc.Contains(so.Id))
                                _SalesDoc.Add(so.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ticks the items the current document already takes. The document's type chooses whether
        /// the data comes from deposit links or from matched payments.
        /// </summary>
        void LoadCurrentKnockOffInfo()
        {
            if (SalesOrder != null)
            {
                // Reads only this sales order's own links.
                var db = Session.Query<SalesDepositLink>()
                                  .Where(o => o.SalesOrder != null && o.SalesOrder.IsCancelled == false && o.SalesOrder.Id == _CurrentDocumentId)
                                  .Select(o => new { Deposit = o }).ToList();
                foreach (var dtl in db)
                {
                    // The list holds one item per deposit, so at most one row matches; a deposit
                    // with no remaining balance returns null and is skipped.
                    var item = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (item != null)
                    {
                        item.TakenAmt = dtl.Deposit.DepositAmount;
                        // HiddenChecked keeps the state at load time so GetDepositItems can tell
                        // when a user has cleared a row.
                        item.HiddenChecked = item.Checked = (dtl.Deposit.DepositAmount > 0);
                        if (dtl.Deposit.DeliveryOrder != null)
                            item.IsTransferred = true;
                        else if (dtl.Deposit.SalesOrder != null)
                        {
                            // A sales order counts as transferred once any of its detail lines has
                            // a Transferred quantity above zero.
                            if (dtl.Deposit.SalesOrder.SalesOrderDetailsCollection.Where(o => o.Transferred > 0).Count() > 0)
                                item.IsTransferred = true;
                        }
                    }
                }
            } else if (DeliveryOrder != null) {
                // Includes links on the sales orders this delivery order came from, as well as
                // this delivery order's own links.
                var db = Session.Query<SalesDepositLink>()
                                  .Where(o => (o.SalesOrder != null && o.SalesOrder.IsCancelled == false && _SalesDoc.Contains(o.SalesOrder.Id))
                                   || (o.DeliveryOrder != null && o.DeliveryOrder.IsCancelled == false && o.DeliveryOrder.Id == _CurrentDocumentId))
                                  .Select(o => new { Deposit = o }).ToList();
                foreach (var dtl in db)
                {
                    var item = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (item != null)
                    {
                        item.TakenAmt = dtl.Deposit.DepositAmount;
                        item.HiddenChecked = item.Checked = (dtl.Deposit.DepositAmount > 0);
                        // A deposit that came in through a source sales order is always marked
                        // transferred.
                        if (dtl.Deposit.SalesOrder != null && _SalesDoc.Contains(dtl.Deposit.SalesOrder.Id))
                            item.IsTransferred = true;
                        else if (dtl.Deposit.DeliveryOrder != null)
                        {
                            if (dtl.Deposit.DeliveryOrder.DeliveryOrderDetailsCollection.Where(o => o.Transferred > 0).Count() > 0)
                                item.IsTransferred = true;
                        }
                    }
                }
            }
            else if (SalesInvoice != null || Invoice != null || CashSale != null)
            {                
                // Matched payments against this invoice or cash sale give the amount taken and the
                // forex posting date.
                var apamts = Session.Query<ARMatchedData>()
                                  .Where(o => o.IsCancelled == false && o.PayForId == _CurrentDocumentId)
                                  .Select(o => new { Payment = o }).ToList();
                foreach (var dtl in apamts)
                {
                    var item = _OutstandingItems.Where(o => o.Doc.Id == dtl.Payment.PaymentId).SingleOrDefault();
                    if (item != null)
                    {
                        item.TakenAmt = dtl.Payment.Payment;
                        item.HiddenChecked = item.Checked = (dtl.Payment.Payment > 0);
                        // ForexPostingDate is copied only for rows that end up ticked.
                        if (item.Checked)
                            item.ForexPostingDate = dtl.Payment.ForexPostingDate;
                    }
                }
                // Links on the source orders are read after the matched payments, so for the same
                // deposit they overwrite TakenAmt and the ticks and also mark the item
                // transferred; for an Invoice _SalesDoc is empty and nothing is fetched.
                var db = Session.Query<SalesDepositLink>()
                                  .Where(o => (o.SalesOrder != null && o.SalesOrder.IsCancelled == false && _SalesDoc.Contains(o.SalesOrder.Id))
                                   || (o.DeliveryOrder != null && o.DeliveryOrder.IsCancelled == false && _SalesDoc.Contains(o.DeliveryOrder.Id)))
                                  .Select(o => new { Deposit = o }).ToList();
                foreach (var dtl in db)
                {
                    var item = _OutstandingItems.Where(o => o.Doc.Id == dtl.Deposit.Deposit.Id).SingleOrDefault();
                    if (item != null)
                    {
                        item.TakenAmt = dtl.Deposit.DepositAmount;
                        item.HiddenChecked = item.Checked = (dtl.Deposit.DepositAmount > 0);
                        if ((dtl.Deposit.SalesOrder != null && _SalesDoc.Contains(dtl.Deposit.SalesOrder.Id)) ||
                            (dtl.Deposit.DeliveryOrder != null && _SalesDoc.Contains(dtl.Deposit.DeliveryOrder.Id)))
                            item.IsTransferred = true;
                    }
                }
            }
        }
    }
}
