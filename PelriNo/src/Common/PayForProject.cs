/*
 * Builds a per-project breakdown of one document that a payment is knocked off against, so the
 * matched payment can be spread across the document's projects. RefreshData asks
 * GetITaxableAccountDetailItems for the rows; that method picks the AR or AP reader from the
 * document type and the payment's knockoff account, and records the choice in isAR. Each reader
 * groups the document's lines by project and sums their amounts. RefreshData then gives every row
 * either its existing by-project match from the current matched data or the amount other payments
 * already paid, and fills the shared list. UnmatchedAmount and TotalPayment are recomputed from
 * that list on each read, and AutoMatch and UnmatchedAll act on its rows in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.Interfaces;

namespace PelriNo.Common
{
    /// <summary>
    /// Not stored by XPO: it exists only while a view holds it, and raises PropertyChanged itself
    /// so bound editors refresh.
    /// </summary>
    [NonPersistent]
    [DomainComponent]
    public class PayForProject : INotifyPropertyChanged
    {
        private IPayment fPayment;
        /// <summary>
        /// The document being paid; its Doc supplies the id, code and type used by every query
        /// here, and the object must also implement ISessionProvider for RefreshData.
        /// </summary>
        private IKnockoffObject fPayFor;
        /// <summary>
        /// May be null, in which case rows are loaded without any match information and
        /// UnmatchedAmount starts from zero.
        /// </summary>
        private IMatchedData fMatched;
        /// <summary>
        /// Set only inside GetITaxableAccountDetailItems, so it reads false until RefreshData has
        /// run once.
        /// </summary>
        private bool isAR;
        /// <summary>
        /// The same instance is returned by PayForProjectDetails and is cleared and refilled by
        /// RefreshData, so a caller holding it sees the new rows.
        /// </summary>
        private List<PayForProjectDetails> fPayForProjectDetails = new List<PayForProjectDetails>();

        /// <summary>
        /// Stores the three references only; the detail list stays empty until RefreshData is
        /// called.
        /// </summary>
        public PayForProject(IPayment payment, IKnockoffObject payFor, IMatchedData matchedData)
        {
            fPayment = payment;
            fPayFor = payFor;
            fMatched = matchedData;
        }

        public string PayForCode
        {
            get { return fPayFor.Doc.DocCode; }
        }

        /// <summary>
        /// Hidden from generated views while staying readable in code.
        /// </summary>
        [Browsable(false)]
        public IPayment Payment
        {
            get { return fPayment; }
        }

        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        public decimal UnmatchedAmount
        {
            // Matched payment less what the rows already take, e.g. 1000 matched with rows paying
            // 300 and 200 gives 500.
            get
            {
                var totalMatched = default(decimal);
                if (fPayForProjectDetails != null)
                {
                    totalMatched = fPayForProjectDetails.Sum(o => o.Payment);
                }
                return (fMatched != null ? fMatched.Payment : 0m) - totalMatched;
            }
            // The assigned value is ignored; the setter only signals a change so ImmediatePostData
            // editors re-read the computed getter.
            set { RaisePropertyChangedEvent("UnmatchedAmount"); }
        }

        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        public decimal TotalPayment
        {
            // Sum of the Payment of every row, or zero when there are no rows.
            get
            {
                var totalMatched = default(decimal);
                if (fPayForProjectDetails != null)
                {
                    totalMatched = fPayForProjectDetails.Sum(o => o.Payment);
                }
                return totalMatched;
            }
            // Like UnmatchedAmount, the value is discarded and only a change notification is
            // raised.
            set { RaisePropertyChangedEvent("TotalPayment"); }
        }

        /// <summary>
        /// Internal so other types in the assembly can trigger a refresh of these computed values;
        /// nothing is raised when no handler is attached.
        /// </summary>
        internal void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public void RefreshData()
        {
            // Clearing first keeps repeated refreshes from duplicating rows.
            fPayForProjectDetails.Clear();
            // XPO queries below run in the pay-for object's own session, so it must implement
            // ISessionProvider or this cast throws.
            Session session = ((ISessionProvider)fPayFor).Session;
            // This call must come before the loop because it sets isAR, which decides whether the
            // matched data is read as AR or AP.
            var details = GetITaxableAccountDetailItems(session, fPayFor.Doc);
            if (details != null)
            {
                foreach (var item in details)
                {
                    if (isAR && fMatched != null)
                    {
                        // A direct cast, so fMatched must be an ARMatchedData whenever the
                        // document resolves to AR.
                        var armatchdata = (ARMatchedData)fMatched;
                        ARMatchedDataByProject armatchproject = null;
                        var previousMatchedAmount = default(decimal);
                        if (armatchdata != null)
                        {
                            // Looks for this row's project among the match rows already attached
                            // to the current matched data; SingleOrDefault throws if more than one
                            // row shares the document, type and project.
                            var armatchproj = armatchdata.ARMatchedDataByProject.OfType<ARMatchedDataByProject>()
                                .SingleOrDefault(o => o.ARMatchedData.PayForId == fPayFor.Doc.Id &&
                                                      o.ARMatchedData.PayForType == item.PayForType &&
                                                      o.PayForProject == item.Project);
                            if (armatchproj != null)
                            {
                                armatchproject = armatchproj;
                            }
                            else
                            {
                                // With no existing row, the amount already paid is summed from the
                                // by-project matches of every other payment against the same
                                // document, type and project.
                                var previousmatch = session.Query<ARMatchedDataByProject>().Where(o =>
                                        o.ARMatchedData.PaymentId != fPayment.Doc.Id &&
                                        o.ARMatchedData.PayForId == fPayFor.Doc.Id &&
                                        o.ARMatchedData.PayForType == item.PayForType && o.PayForProject == item.Project)
                                    .ToList();
                                if (previousmatch != null)
                                    previousMatchedAmount = previousmatch.Sum(o => o.Payment);
                            }
                        }

                        // An existing row passes its TotalPaid; otherwise the earlier payments'
                        // sum is passed with a null row. Either way the row receives this object
                        // as its parent.
                        item.SetPayForProjectDetail(armatchproject,
                            armatchproject != null ? armatchproject.TotalPaid : previousMatchedAmount, fMatched, this);
                    }
                    else if (!isAR && fMatched != null)
                    {
                        // The AP side mirrors the AR branch, using APMatchedData and its
                        // by-project rows.
                        var armatchdata = (APMatchedData)fMatched;
                        APMatchedDataByProject armatchproject = null;
                        var previousMatchedAmount = default(decimal);
                        if (armatchdata != null)
                            {
                            var armatchproj = armatchdata.APMatchedDataByProject.OfType<APMatchedDataByProject>().SingleOrDefault(o => o.APMatchedData.PayForId == fPayFor.Doc.Id &&
                                                                                         o.APMatchedData.PayForType ==item.PayForType &&
                                                                                         o.PayForProject == item.Project);
                            if (armatchproj != null)
                            {
                                armatchproject = armatchproj;
                            }
                            else
                            {
                                // Excluding the current payment's id keeps this payment's own
                                // allocation out of the earlier-paid total.
                                var previousmatch=session.Query<APMatchedDataByProject>().Where(o =>
                                        o.APMatchedData.PaymentId != fPayment.Doc.Id &&
                                        o.APMatchedData.PayForId == fPayFor.Doc.Id &&
                                        o.APMatchedData.PayForType == item.PayForType && o.PayForProject == item.Project)
                                    .ToList();
                                if (previousmatch != null)
                                    previousMatchedAmount = previousmatch.Sum(o => o.Payment);
                            }
                        }
                        // Same hand-off as the AR branch: existing TotalPaid if found, else the
                        // sum of other payments.
                        item.SetPayForProjectDetail(armatchproject, armatchproject!=null? armatchproject.TotalPaid: previousMatchedAmount, fMatched, this);
                    }
                }
            }
            if (details != null)
            {
                // Rows are added only after each has been linked to its match data.
                fPayForProjectDetails.AddRange(details);
            }
        }

        [XafDisplayName("Details")]
        public IList<PayForProjectDetails> PayForProjectDetails
        {
            get { return fPayForProjectDetails; }
        }

        /// <summary>
        /// Reallocates the matched payment across the rows from scratch.
        /// </summary>
        public void AutoMatch()
        {
            // Every Payment is reset to zero first, so earlier allocations do not carry over into
            // this run.
            foreach (PayForProjectDetails detail in fPayForProjectDetails)
            {
                detail.Payment = 0.0m;
            }
            // Rows are filled in list order; as soon as one reports false the loop stops, leaving
            // the remaining rows at zero.
            foreach (PayForProjectDetails detail in fPayForProjectDetails)
            {
                if (!detail.AutoMatch())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Clears only the Matched flag on each row; payments are left as they are.
        /// </summary>
        public void UnmatchedAll()
        {
            foreach (PayForProjectDetails detail in fPayForProjectDetails)
            {
                detail.Matched = false;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Routes Invoices, ARDN, PastInvoices and PastARDN, and journals whose knockoff account is
        /// AR, to the AR reader; every other document goes to the AP reader. Both readers return an
        /// empty list for types they do not handle.
        /// </summary>
        private PayForProjectDetails[] GetITaxableAccountDetailItems(Session session, IAccountDoc doc)
        {
            List<PayForProjectDetails> tmp = new List<PayForProjectDetails>();
            if ((doc is Invoices || doc is ARDN || doc is PastInvoices || doc is PastARDN) || (doc is Journal && fPayment.KnockoffAccount.SACode==SAType.AR))
            {
                isAR = true;
                tmp = GetARDetailItems(session, doc);
            }
            else
            {
                isAR = false;
                tmp = GetAPDetailItems(session, doc);
            }
            // An empty list yields an empty array rather than null.
            return tmp.ToArray();
        }

        /// <summary>
        /// Returns one row per project for a bill, AP debit note or AP journal, in the order each
        /// project first appears.
        /// </summary>
        private List<PayForProjectDetails> GetAPDetailItems(Session session, IAccountDoc doc)
        {
            List<PayForProjectDetails> tmp = new List<PayForProjectDetails>();

            if (doc is Bills)
            {
                // Past bills are read from the header alone, giving a single row with the header
                // project and NetTotalAmount.
                if (doc is PastBills)
                {
                    // Single throws unless exactly one bill has this id.
                    var reader = session.Query<Bills>().Where(o => o.Id == doc.Id).Select(o => new { o })
                     .Single();
                    tmp.Add(new PayForProjectDetails(session,false)
                    {
                        Project = reader.o.Project,
                        Amount = reader.o.NetTotalAmount,
                        Doc = reader.o
                    });
                }
                else
                {
                    var q2 = session.Query<BillDetails>()
                        .Where(o => o.Bill.Id == doc.Id)
                        .Select(o => new { o });

                    // Lines are merged by project and document; for example lines for project A
                    // 100, project B 50 and project A 30 give rows A 130 and B 50.
                    foreach (var item in q2)
                    {
                        if(tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Bill).Count()==0)
                            tmp.Add(new PayForProjectDetails(session, false)
                            {
                                Project = item.o.Project,
                                Amount = item.o.NetAmount,
                                Doc = item.o.Bill
                            });
                        else
                            tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Bill).FirstOrDefault().Amount +=item.o.NetAmount;
                    }
                }
            }
            else if (doc is APDN)
            {
                // Past AP debit notes, like past bills, become one header-level row.
                if (doc is PastAPDN)
                {
                    var reader = session.Query<APDN>().Where(o => o.Id == doc.Id).Select(o => new { o })
                     .Single();
                    tmp.Add(new PayForProjectDetails(session, false)
                    {
                        Project = reader.o.Project,
                        Amount = reader.o.NetTotalAmount,
                        Doc = reader.o
                    });
                }
                else
                {
                    // Detail lines of the debit note, merged per project as for bills.
                    var q2 = session.Query<APDNDetails>()
                        .Where(o => o.APDN.Id == doc.Id)
                        .Select(o => new { o });

                    foreach (var item in q2)
                    {
                        if (tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.APDN).Count() == 0)
                            tmp.Add(new PayForProjectDetails(session, false)
                            {
                                Project = item.o.Project,
                                Amount = item.o.NetAmount,
                                Doc = item.o.APDN
                            });
                        else
                            tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.APDN).FirstOrDefault().Amount += item.o.NetAmount;
                    }
                }
            }
            else if (doc is Journal)
            {
                // A journal gives rows only when the payment knocks off an AP account; with any
                // other account code the list stays empty.
                if (fPayment.KnockoffAccount.SACode == SAType.AP)
                {
                    // Only credit lines posted to the knockoff account count, using their
                    // foreign-currency credit amount.
                    var jounal = session.Query<JournalDetail>()
                        .Where(o => o.Journal.Id == doc.Id && o.NetCreditForeign > 0
                            && o.GLAccount == fPayment.KnockoffAccount)
                        .Select(o => new { o });

                    foreach (var item in jounal)
                    {
                        if (tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Journal).Count() == 0)
                            tmp.Add(new PayForProjectDetails(session, false)
                            {
                                Project = item.o.Project,
                                Amount = item.o.NetCreditForeign,
                                Doc = item.o.Journal
                            });
                        else
                            tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Journal).FirstOrDefault().Amount += item.o.NetCreditForeign;
                    }
                }

            }
            return tmp;
        }

        /// <summary>
        /// Returns one row per project for an invoice, AR debit note or AR journal, each row
        /// created with the AR flag set to true.
        /// </summary>
        private List<PayForProjectDetails> GetARDetailItems(Session session, IAccountDoc doc)
        {
            List<PayForProjectDetails> tmp = new List<PayForProjectDetails>();

            if (doc is Invoices)
            {
                // Past invoices produce one row from the header's project and NetTotalAmount
                // instead of reading detail lines.
                if (doc is PastInvoices)
                {
                    var reader = session.Query<Invoices>().Where(o => o.Id == doc.Id).Select(o => new { o })
                     .Single();
                    tmp.Add(new PayForProjectDetails(session, true)
                    {
                        Project = reader.o.Project,
                        Amount = reader.o.NetTotalAmount,
                        Doc = reader.o
                    });
                }
                else
                {
                    // Invoice lines are merged by project, adding NetAmount into the first row
                    // found for that project.
                    var q2 = session.Query<InvoiceDetails>()
                        .Where(o => o.Invoice.Id == doc.Id)
                        .Select(o => new { o });
                    foreach (var item in q2)
                    {
                        if (tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Invoice).Count() == 0)
                            tmp.Add(new PayForProjectDetails(session, true)
                            {
                                Project = item.o.Project,
                                Amount = item.o.NetAmount,
                                Doc = item.o.Invoice
                            });
                        else
                            tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Invoice).FirstOrDefault().Amount += item.o.NetAmount;
                    }
                }

            }
            else if (doc is ARDN)
            {
                // Past AR debit notes likewise become a single header-level row.
                if (doc is PastARDN)
                {
                    var reader = session.Query<ARDN>().Where(o => o.Id == doc.Id).Select(o => new { o })
                     .Single();
                    tmp.Add(new PayForProjectDetails(session, true)
                    {
                        Project = reader.o.Project,
                        Amount = reader.o.NetTotalAmount,
                        Doc = reader.o
                    });
                }
                else
                {
                    var q2 = session.Query<ARDNDetails>()
                        .Where(o => o.ARDN.Id == doc.Id)
                        .Select(o => new { o });
                    foreach (var item in q2)
                    {
                        if (tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.ARDN).Count() == 0)
                            tmp.Add(new PayForProjectDetails(session, true)
                            {
                                Project = item.o.Project,
                                Amount = item.o.NetAmount,
                                Doc = item.o.ARDN
                            });
                        else
                            tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.ARDN).FirstOrDefault().Amount += item.o.NetAmount;
                    }
                }
            }
            else if (doc is Journal)
            {
                if (fPayment.KnockoffAccount.SACode == SAType.AR)
                {
                    // For AR journals, only debit lines on the knockoff account count, mirroring
                    // the credit-side filter used for AP journals.
                    var jounal = session.Query<JournalDetail>()
                        .Where(o => o.Journal.Id == doc.Id && o.NetDebitForeign > 0 
                            &&o.GLAccount==fPayment.KnockoffAccount)

                        .Select(o => new { o });

                    foreach (var item in jounal)
                    {
                        if (tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Journal).Count() == 0)
                            tmp.Add(new PayForProjectDetails(session, true)
                            {
                                Project = item.o.Project,
                                Amount = item.o.NetDebitForeign,
                                Doc = item.o.Journal
                            });
                        else
                            tmp.Where(o => o.Project == item.o.Project && o.Doc == item.o.Journal).FirstOrDefault().Amount += item.o.NetDebitForeign;
                    }
                }
            }
            // Any other document type returns an empty list.
            return tmp;
        }
    }
}
