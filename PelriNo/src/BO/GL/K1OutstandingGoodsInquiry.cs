/*
 * Builds the list of a creditor's outstanding bill, AP debit note and journal lines taxed as IM or
 * IS, which can then be picked and written off as input tax items. ReloadData first totals the
 * removed amounts from K1GoodsRemovedDetails per line and per document. It then queries the three
 * kinds of line, subtracts those totals, and keeps only rows where both remaining values are
 * positive. The result sits in OutstandingItems, which stays null until ReloadData runs.
 * GetWriteOffItems then stamps the checked items with the chosen GL account, tax code and import
 * declaration number. CompanyId and DocumentId must be set before ReloadData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GST;
using PelriNo.Common;

namespace PelriNo.BO.GL
{
	/// <summary>
	/// Not stored by XPO; the base class is used only for its Session, which every query and lookup
	/// here goes through.
	/// </summary>
	[NonPersistent]
	public class K1OutstandingGoodsInquiry : PersistentBase, IAccountItemsInquiry
	{
		/// <summary>
		/// Null until ReloadData runs, and replaced with new objects on each reload, so Checked and
		/// TakenAmt set on earlier items are not carried over.
		/// </summary>
		List<AccountOutstandingItem> _OutstandingItems;
		

		DateTime _ToDate;

        /// <summary>
        /// The document being edited: its own bill lines and the removals linked to it are left out
        /// of the totals.
        /// </summary>
        Guid _CurrentDocumentId;
		Guid _CompanyId;
        TaxCodes _TaxCode;
        string _ImportDeclarationNumber;
		public K1OutstandingGoodsInquiry(Session session)
			: base(session)
		{
		}

		public K1OutstandingGoodsInquiry(Session session, DateTime date, Guid currentDocumentId)
			: base(session)
		{
            _CurrentDocumentId = currentDocumentId;
			_ToDate = date;
		}

		public void SetDate(DateTime asOfDate)
		{
			_ToDate = asOfDate;
		}

		public Guid CompanyId
		{
			get { return _CompanyId; }
			set
			{
				_CompanyId = value; 
			}
		}

        public Guid DocumentId
        {
            get { return _CurrentDocumentId; }
            set
            {
                _CurrentDocumentId = value;
            }
        }

        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { _TaxCode = value; }
        }

        public string ImportDeclarationNumber
        {
            get { return _ImportDeclarationNumber; }
            set { _ImportDeclarationNumber = value; }
        }


        public List<AccountOutstandingItem> OutstandingItems
        {
            get
            {
                return _OutstandingItems;
            }
        }

        /// <summary>
        /// Bills and debit notes are matched on the creditor's Id, while removals and journal lines
        /// are matched on the creditor's GLAccount.
        /// </summary>
        public void ReloadData()
		{
            Creditors creditor = this.Session.GetObjectByKey<Creditors>(_CompanyId);
            // A removal counts only when it is linked to a payment or bill other than the current
            // document, so the document's own removals are not subtracted while it is being
            // edited.
            var goodsDetails = from o in Session.Query<K1GoodsRemovedDetails>()
                            where o.K1GoodsRemoved.GLAccount == creditor.GLAccount && ((o.K1GoodsRemoved.Payment != null && o.K1GoodsRemoved.Payment.Id != _CurrentDocumentId) || (o.K1GoodsRemoved.Bill != null && o.K1GoodsRemoved.Bill.Id != _CurrentDocumentId))
                            select o ;
            // dictPaid sums RemoveAmount per line Id and totalPaid sums it per document Id. For
            // example, removals of 300 and 200 on one line give dictPaid 500 for that line and add
            // 500 to its document's entry.
            Dictionary<Guid, decimal> dictPaid = new Dictionary<Guid, decimal>();
            Dictionary<Guid, decimal> totalPaid = new Dictionary<Guid, decimal>();
            foreach (K1GoodsRemovedDetails item in goodsDetails.ToArray())
            {
                if (dictPaid.ContainsKey(item.AccountItem.Id))
                    dictPaid[item.AccountItem.Id] += item.RemoveAmount;
                else
                    dictPaid.Add(item.AccountItem.Id, item.RemoveAmount);
                if (totalPaid.ContainsKey(item.AccountItem.Doc.Id))
                    totalPaid[item.AccountItem.Doc.Id] += item.RemoveAmount;
                else
                    totalPaid.Add(item.AccountItem.Doc.Id, item.RemoveAmount);
            }

            // Only bill lines above zero with a ledger account count. Their tax description must
            // be IM or IS and their tax class must not be ImportedServices. The bill being edited
            // is left out, and results are ordered by date and then code.
            var q = from o in this.Session.Query<BillDetails>()
                    where o.Bill.Creditor.Id == _CompanyId
                        && o.GLAccount != null
                     && o.NetAmount > 0
                         && (o.TaxCode.TaxDescription == TaxDescription.IS || o.TaxCode.TaxDescription == TaxDescription.IM)
                         && o.TaxClass != TaxClass.ImportedServices
                         && o.Bill.Id != _CurrentDocumentId
                    orderby o.Bill.DocDate, o.Bill.DocCode
                    select o;
            // The third argument is the line's NetAmount less its removed total; the fourth is the
            // bill's NetTotalAmountLocal less all removals on that bill. For example, a 1000 line
            // with 500 removed gives 500, and a 2500 bill with 500 removed gives 2000. Lines with
            // no removals keep their full amounts.
            var r = (from o in q
                     select new ac<Bills, BillDetails, decimal, decimal>(
                         o.Bill,
                         o,
                         dictPaid.ContainsKey(o.Id) ? o.NetAmount - dictPaid[o.Id] : o.NetAmount,
                         totalPaid.ContainsKey(o.Bill.Id) ? o.Bill.NetTotalAmountLocal - totalPaid[o.Bill.Id] : o.Bill.NetTotalAmountLocal)).ToList();

            // Debit note lines use the same filters as bill lines, but the current document is not
            // excluded here.
            var q1 = from o in this.Session.Query<APDNDetails>()
                     where o.APDN.Creditor.Id == _CompanyId
                         && o.GLAccount != null
                      && o.NetAmount > 0
                          && (o.TaxCode.TaxDescription == TaxDescription.IS || o.TaxCode.TaxDescription == TaxDescription.IM)
                          && o.TaxClass != TaxClass.ImportedServices
                     orderby o.APDN.DocDate, o.APDN.DocCode
                     select o;
            var r1 = (from o in q1
                      select new ac<APDN, APDNDetails, decimal, decimal>(
                          o.APDN,
                          o,
                          dictPaid.ContainsKey(o.Id) ? o.NetAmount - dictPaid[o.Id] : o.NetAmount,
                         totalPaid.ContainsKey(o.APDN.Id) ? o.APDN.NetTotalAmountLocal - totalPaid[o.APDN.Id] : o.APDN.NetTotalAmountLocal)).ToList();

            var q2 = from o in this.Session.Query<JournalDetail>()
                     where
                     o.GLAccount == creditor.GLAccount
                      && o.GLAccount != null
                      && o.NetCreditForeign > 0
                          && (o.TaxCode.TaxDescription == TaxDescription.IS || o.TaxCode.TaxDescription == TaxDescription.IM)
                          && o.TaxClass != TaxClass.ImportedServices
                     orderby o.Journal.DocDate, o.Journal.DocCode
                     select o;
            // Journal lines are selected on NetCreditForeign > 0, and both their outstanding
            // values are computed from NetCreditForeign, less only the per-line removed total.
            // Document-level removals in totalPaid are not applied to journals.
            var r2 = (from o in q2
                      select new ac<Journal, JournalDetail, decimal, decimal>(
                          o.Journal,
                          o,
                          dictPaid.ContainsKey(o.Id) ? o.NetCreditForeign - dictPaid[o.Id] : o.NetCreditForeign,
                         dictPaid.ContainsKey(o.Id) ? o.NetCreditForeign - dictPaid[o.Id] : o.NetCreditForeign)).ToList();


            // The bill, debit note and journal results are joined in that order, each already
            // sorted by date and code. A row is kept only when both computed values are above
            // zero. NetAmount keeps the remaining line amount. NetAmountLocal is that amount times
            // the document's CurrencyRate, rounded to 2 places by AdjustmentHelper.RoundUp away
            // from zero; for example, 500 at a rate of 4.2 gives 2100.00. The same local value is
            // also passed as the last constructor argument.
            _OutstandingItems = new List<AccountOutstandingItem>()
                .Concat(
                    (from o in r
					 where o.Outstanding > 0 && o.ItemOutstanding > 0
							select new AccountOutstandingItem(o.Doc, o.Item, 
                                 o.Outstanding, 
								AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero))
								{ NetAmount=o.ItemOutstanding,NetAmountLocal=AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero)
                                 
                                 }
                                 ))
				.Concat(
					(from o in r1
					 where o.Outstanding > 0 && o.ItemOutstanding > 0
					 select new AccountOutstandingItem(o.Doc, o.Item,
                      o.Outstanding, 
						AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero))
						{ NetAmount = o.ItemOutstanding, NetAmountLocal = AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero)

                          }
                          ))
                .Concat(
                    (from o in r2
                     where o.Outstanding > 0 && o.ItemOutstanding > 0
                     select new AccountOutstandingItem(o.Doc, o.Item,
                      o.Outstanding,
                        AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero))
                        {
                            NetAmount = o.ItemOutstanding,
                            NetAmountLocal = AdjustmentHelper.RoundUp(o.ItemOutstanding * o.Doc.CurrencyRate, 2, MidpointRounding.AwayFromZero)

                        }
                    ))
                    .ToList();

            

        }
		
		public IList<AccountOutstandingItem> GetWriteOffItems(object glaccountKey, object taxCodeKey)
		{
			// Returns an empty list when ReloadData has not run yet, instead of failing on the
			// null list.
			if (_OutstandingItems == null)
				return new List<AccountOutstandingItem>();
			
			// Only items the user checked and gave a taken amount above zero are returned and
			// updated.
			List<AccountOutstandingItem> items = _OutstandingItems.Where(o => o.Checked && o.TakenAmt > 0).ToList();
			
			// A null or DBNull key leaves the account null, so the loop clears TakenGLAccount on
			// every selected item; the tax code key works the same way.
			GLAccount d = null;
			if (glaccountKey != null && glaccountKey != DBNull.Value)
                    d = Session.GetObjectByKey<GLAccount>(glaccountKey);

        TaxCodes taxCode = null;
			if (taxCodeKey != null && taxCodeKey != DBNull.Value)
				taxCode = Session.GetObjectByKey<TaxCodes>(taxCodeKey);
			
			foreach(AccountOutstandingItem item in items)
			{
				item.TakenGLAccount = d;
				// Items without a TaxCode get only the GL account; their TakenTaxCode and
				// TaxClassValue are left untouched.
				if(item.TaxCode != null)
				{
					item.TakenTaxCode = taxCode;
                    // TaxClassValue carries the import declaration number set on this inquiry, not
                    // a tax class.
                    item.TaxClassValue = ImportDeclarationNumber;
                }
            }
			
			return items;
		}

        /// <summary>
        /// Always true: every item this inquiry yields is treated as an input tax item.
        /// </summary>
        public bool IsInputTaxItems
        {
            get { return true; }
        }
    }
}
