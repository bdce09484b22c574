/*
 * Turns accounting documents into general-ledger transactions and checks that their debit and
 * credit totals match. PostDocToGL is the entry point. It clears the document's earlier entries
 * and assigns missing keys. It then gathers lines through CollectPostingItems and the
 * Get...PostingItems builders: document account, detail lines, multi-payments, rounding, bank
 * charges and withholding taxes. It adds journal withholding lines and accrued-stock lines, passes
 * the list to GLTransactionHelper, and validates the result. Most builders emit lines in
 * offsetting pairs; bounced-cheque variants repeat them with signs flipped and grouping disabled.
 * Forex gain/loss rows are kept apart by transaction type and source key so reposting a document
 * leaves them alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using SYSAVEL.ERP.Sys.Plugin.Base;
using PelriNo.BO;
using PelriNo.BO.AP;

using PelriNo.BO.AR;

using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.MultiPayment;
using PelriNo.BO.Posting;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.SharedPart;
using PelriNo.BO.WTax;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Enums;
using PelriNo.Exceptions;
using PelriNo.Interfaces;
using PelriNo.Sys;

using PelriNo.Sys.Interfaces;

using PelriNo.BO.Stock;

using PelriNo.BO.Others;

namespace PelriNo.Helpers
{
	/// <summary>
	/// Stateless helper; all methods work on the caller's Session or IObjectSpace and read only
	/// GlobalData, module settings and default accounts.
	/// </summary>
	public static class GLPostingHelper
	{
		/// <summary>
		/// The order of steps matters: old entries are removed first, keys are assigned before any
		/// line is built, and ValidatePosting reads the transactions that GLTransactionHelper has
		/// just queued in the session. groupPosting is passed to CollectPostingItems and decides
		/// whether lines are merged per account before posting.
		/// </summary>
		public static void PostDocToGL<T>(Session session, T doc, bool groupPosting = true) where T : IAccountDoc, IGLPosting
		{
			// A null document returns before any cleanup, so existing ledger rows for it are left
			// untouched.
			if (doc == null) return;
			#region CheckTransactionLimit

			// The transaction-count check only runs when company registration info is loaded;
			// otherwise posting is never limited.
			if (GlobalData.CompanyRegInfo != null)
				CheckTransactionLimit();

			#endregion CheckTransactionLimit

			// Cleanup runs before the cancelled/deleted test, so deleting or cancelling a document
			// still removes its non-forex GL rows and bank reconciliation rows, and nothing new is
			// posted afterwards.
			CleanUp(session, doc.Id);
			if (session.IsObjectToDelete(doc) || doc.IsCancelled)
				return;

			//Primary Key is the most important thing
			//Should always calculate the GL Posting and assign the primary key before commit (deferred)
			var detailItems = doc.DetailItems ?? new IAccountDetailItem[0];

			// Builders key their lines by doc.Id or session.GetKeyValue, so an unsaved document or
			// detail line with an empty Guid must get its key here first.
			AssignPrimaryKey(session, doc, detailItems.ToArray());


			// The withholding and accrued lines added below are appended after grouping, so they
			// are never merged with the collected lines.
			List<IAccountDetailItem> postingItems = CollectPostingItems(session, doc, detailItems.ToArray(), groupPosting);

			// Journals under country code PH get withholding-tax lines per journal line, because a
			// journal is not handled by the ISupportWTax branch of CollectPostingItems for a
			// single WTax type; each line picks its own type from IsCreditable.
			if (GlobalData.CountryCode == "PH" && doc is Journal)
			{
				List<IAccountDetailItem> returnItems = new List<IAccountDetailItem>();
				foreach (var detailItem in detailItems)
				{
					var wTaxItem = detailItem as IWTax;
					if (wTaxItem != null && wTaxItem.WTaxCode != null && wTaxItem.WTaxAmount != 0)
					{
						// The hard cast assumes every IWTax line of a Journal is a JournalDetail.
						var tItem = (JournalDetail)detailItem;
						var items = new List<IWTax>() { wTaxItem };
						var wtaxType = tItem.IsCreditable ? WTaxType.Creditable : WTaxType.Payable;
						// A positive foreign credit is passed as isReverse, which flips both
						// lines' signs; for example, CreditForeign 500 with WTaxAmount 10 gives
						// +10 on the WTax account and −10 on the journal's account instead of the
						// opposite.
						var hasCrForeign =  tItem.CreditForeign > 0m;
						returnItems.AddRange(GLPostingHelper.GetWTaxPostingItems(session, doc, wtaxType, items,hasCrForeign));
					}
				}
				postingItems.AddRange(returnItems);
			}

			#region Compute Stock Accrued

			// Accrued stock reversal applies only to Bills when the stocktake module is enabled.
			if (doc is PelriNo.BO.AP.Bills && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.StockStocktake,
				    ModuleType.ERP))
			{
				var bill = doc as Bills;
				// The purchase invoice is found by sharing the bill's Id; if none exists, no
				// accrued lines are added.
				var PI = session.Query<PurchaseInvoices>().Where(a => a.Id == bill.Id).FirstOrDefault();

				if (PI != null)
				{
					var taxableDocs = new List<ITaxableAccountDoc>();
					var details = new List<GoodsReceivedNoteDetails>();
					foreach (var PIDetail in PI.PurchaseInvoiceDetailsCollection)
					{
						if (PIDetail.TransferLink != null && PIDetail.TransferLink.SourceDoc is GoodsReceivedNotes)
						{

							var GRN = PIDetail.TransferLink.SourceDoc as GoodsReceivedNotes;
							// Each goods received note is taken once even when several invoice
							// lines link to it, and only notes flagged IsPostAccruedAP count.
							if (GRN.IsPostAccruedAP && taxableDocs.Where(a => a.Id == GRN.Id).Count() == 0)
							{
								taxableDocs.Add(GRN);
								details.AddRange(GRN.GoodsReceivedNoteDetailsCollection);
							}
						}
					}

					if (taxableDocs.Count() > 0)
					{
						var accrued = new List<IAccountDetailItem>();
						//--Compute Accrued A/P
						var glAccount = DefaultInterfaceAccounts.GetDIA(DIAType.AccruedAccountsPayable, session);
						// A missing AccruedAccountsPayable default account aborts the whole
						// posting with an exception rather than posting a partial entry.
						if (glAccount != null)
						{
							// The accrued amount excludes tax: two notes with net 1060/tax 60 and
							// net 530/tax 30 give 1000 + 500 = 1500 on the accrued A/P line, with
							// the local sum computed the same way from the local totals.
							var accruedAmt = taxableDocs.Sum(a => a.NetTotalAmount - a.TaxTotalAmount);
							var accruedAmtLocal = taxableDocs.Sum(a => a.NetTotalAmountLocal - a.TaxTotalAmountLocal);
							//create a transaction entry for Accrued A/P
							var adi = new AccountDetailItem(taxableDocs.Select(a => a.Id).FirstOrDefault())
							{
								GLAccount = glAccount,
							};
							adi.SetAmount(accruedAmt, accruedAmtLocal);
							// The single accrued A/P line is attributed to the first collected
							// note, including its project.
							adi.Doc = taxableDocs.FirstOrDefault();
							adi.Project = taxableDocs.FirstOrDefault().Project;
							accrued.Add(adi);
						}
						else
						{
							throw new AccruedAccountPaymentNotDefined();
						}

						//--Reverse Inventory
						foreach (var detail in details)
						{
							// Each note detail's accrued purchase account comes from its stock's
							// StockAccountPreset; a missing account aborts posting.
							var stockAcctPreset = session.Query<PelriNo.BO.Stock.StockAccountPresets>().Where(a => a.Id == detail.Stock.StockAccountPreset.Id).Select(b => b.AccruedPurchaseAccount).FirstOrDefault();

							if (stockAcctPreset != null)
							{
								var adj = new AccountDetailItem(detail.GoodsReceivedNote.Id);
								adj.GLAccount = stockAcctPreset;
								adj.Doc = detail.GoodsReceivedNote;
								adj.Project = detail.GoodsReceivedNote.Project;
								// Details sharing an account are merged into one line by replacing
								// the earlier entry; this includes the accrued A/P line if the
								// preset account is the same account.
								if (accrued.Where(a => a.GLAccount == stockAcctPreset).Count() > 0)
								{

									var accAdj = accrued.Where(a => a.GLAccount == stockAcctPreset).Select(b => b).FirstOrDefault();
									
									// Merge example: an existing −400 plus a detail with net 636
									// and tax 36 gives −400 − 600 = −1000, which then replaces the
									// earlier line at its index.
									decimal amt = accAdj.Amount + -(detail.NetAmount - detail.TaxAmount);
									decimal amtlocal = accAdj.AmountLocal + -(detail.NetAmountLocal - detail.TaxAmountLocal);

									adj.SetAmount(amt, amtlocal);

									accrued[accrued.FindIndex(a => a.GLAccount == stockAcctPreset)] = adj;

								}
								else
								{
									// A first detail for an account posts the negated
									// tax-exclusive amount, offsetting the positive accrued A/P
									// line.
									adj.SetAmount(-(detail.NetAmount - detail.TaxAmount), -(detail.NetAmountLocal - detail.TaxAmountLocal));
									accrued.Add(adj);
								}
							}
							else
							{
								throw new AccruedAccountPurchaseNotDefined();
							}
						}
						var sAccrued = new List<IAccountDetailItem>();
						if (accrued.Count > 0)
							sAccrued.AddRange(accrued);

						if (sAccrued.Count > 0)
							postingItems.AddRange(sAccrued);

					}

				}
			} 





			#endregion
			// With no posting items, no GL transactions are created and no validation runs.
			if (postingItems.Count > 0)
			{
				GLTransactionHelper.CreateGLTransactions(session, doc, postingItems);
				// Balance validation only runs when ObjectSpaceHelper.IsRoot reports the document
				// as root; other documents are posted without the tally check.
				if (ObjectSpaceHelper.IsRoot(doc as XPBaseObject))
					ValidatePosting(session, doc);
			}
		}
		/// <summary>
		/// Collects lines in a fixed order: payment or document account, detail items, rounding,
		/// bank charges, withholding tax, withholding VAT, then the document's own handler.
		/// Grouping is applied last.
		/// </summary>
		private static List<IAccountDetailItem> CollectPostingItems(Session session, IAccountDoc doc, IAccountDetailItem[] detailItems, bool groupPosting)
		{
			var returnItems = new List<IAccountDetailItem>();

			#region Get PostingItems

			if (doc is ISupportMultiPayment)
			{
				var x = (ISupportMultiPayment)doc;
				// With multiple payments, the payment methods' local amounts are adjusted against
				// the document totals before their lines are built, so those lines carry the
				// adjusted local amounts.
				if (x.UseMultiPayment)
					PaymentMethod.AdjustPaymentLocalAmount(x.MultiPayments.OfType<PaymentMethod>(), x.TotalPayment, x.TotalPaymentLocal);
				returnItems.AddRange(GetMultiPaymentPostingItems(session, x));
				
			}
			else if (doc.GLAccount != null && (doc.TotalAmountLocal > 0 || (doc is ITaxableAccountDoc && ((ITaxableAccountDoc)doc).NetTotalAmountLocal > 0))) //Doc GL Account is optional
			{
				returnItems.AddRange(GetDocAccountItem(doc));
			}

			returnItems.AddRange(detailItems);

			// Delivery orders are excluded from rounding lines even when they support cash
			// rounding.
			if (doc is ICashRounding && !(doc is DeliveryOrders))
			{
				returnItems.AddRange(GetRoundingAdjustmentPostingItems(session, doc, doc as ICashRounding));
			}

			// Multi-payment documents get bank charges per payment method inside
			// GetMultiPaymentPostingItems, so they are skipped here to avoid posting them twice.
			if (doc is ISupportBankCharges && !(doc is ISupportMultiPayment))
			{
				returnItems.AddRange(GetBankChargesPostingItems(session, doc, doc as ISupportBankCharges));
			}

			if (doc is ISupportWTax)
			{
				// Only detail lines with a WTax code and a non-zero amount produce withholding
				// lines.
				var wtaxItems = detailItems.OfType<IWTax>().Where(
					o => o.WTaxCode != null && o.WTaxAmount != 0);
				returnItems.AddRange(GetWTaxPostingItems(session, doc, ((ISupportWTax)doc).WTaxType, wtaxItems));
			}

			if (doc is ISupportWVat)
			{
				var wvatItems = detailItems.OfType<IWVat>().Where(o => o.WVatCode != null && o.WVatAmount != 0);
				returnItems.AddRange(GetWVatPostingItems(session, doc, wvatItems));
			}


			// The handler receives the same returnItems list, so lines it adds or removes are what
			// gets grouped below.
			var args = new CollectGLPostingItemsArguments((IGLPosting)doc, returnItems);
			if (doc is IGLPosting)
				((IGLPosting)doc).OnCollectGLPostingItems(args);

			var finalPostingItems = new List<IAccountDetailItem>();
			if (returnItems.Count > 0)
			{
				if (groupPosting)
				{
					// Lines marked with GroupPosting false, such as bounced-cheque lines, are
					// moved out first so they stay as separate entries; ToArray snapshots them
					// before removal from the list being iterated.
					var FxLosses = returnItems.OfType<IGroupPosting>().Where(o => !o.GroupPosting).ToArray().Cast<IAccountDetailItem>();
					foreach (var item in FxLosses)
					{
						finalPostingItems.Add(item); returnItems.Remove(item);
					}
					// The remaining lines are split by runtime type into taxable and non-taxable
					// sets because each set has its own grouping routine.
					var posting = returnItems.Where(o => !typeof(ITaxableAccountDetailItem).IsAssignableFrom(o.GetType()));
					var taxableItems = returnItems.Where(o => typeof(ITaxableAccountDetailItem).IsAssignableFrom(o.GetType())).Cast<ITaxableAccountDetailItem>();


					finalPostingItems.AddRange(GroupPostingHelper.GroupNonTaxableDetailItems(posting));
					// The document account's description is handed to taxable grouping; a document
					// without an account passes null.
					finalPostingItems.AddRange(GroupPostingHelper.GroupTaxableDetailItems(doc.GLAccount == null ? null : doc.GLAccount.Description, taxableItems));
				}
				else
				{
					// Without grouping, every collected line is posted as built, in collection
					// order.
					finalPostingItems.AddRange(returnItems);
				}
			}

			#endregion

			return finalPostingItems;
		}
		/// <summary>
		/// Builds the line for the document's own account, normally the supplier or debtor account,
		/// negated against the detail lines. For example, a taxable invoice with NetTotalAmount
		/// 106.00 and NetTotalAmountLocal 440.00 plus a one-cent difference of 0.01 yields amounts
		/// −106.00 and −440.01.
		/// </summary>
		private static IEnumerable<IAccountDetailItem> GetDocAccountItem(IAccountDoc doc)
		{
			var detailItems = new List<IAccountDetailItem>();

			decimal amount, amountLocal;
			if (doc is ITaxableAccountDoc)
			{
				amount = ((ITaxableAccountDoc)doc).NetTotalAmount;
				amountLocal = ((ITaxableAccountDoc)doc).NetTotalAmountLocal;
				// The one-cent difference only adjusts the local amount; the foreign amount is
				// never changed.
				if (doc is ISupportOneCentsDiff)
					amountLocal += ((ITaxableAccountDoc)doc).TotalLocalOneCentsDiff;
			}
			else
			{
				amount = doc.TotalAmount;
				amountLocal = doc.TotalAmountLocal;
				if (doc is ISupportOneCentsDiff)
					amountLocal += doc.TotalLocalOneCentsDiff;
			}
			var detail = new AccountDetailItem(doc.Id);
			detail.Doc = doc;
			detail.GLAccount = doc.GLAccount; //Supplier/Debtor Account
			detail.Description = doc.Description;
			if (doc is IPostDescription)
			{
				var _doc = (IPostDescription)doc;
				//PostDescription
				if (_doc.PostGLDescription)
				{
					// When PostGLDescription is set, the description becomes the pay/receive text
					// and the post description joined by a comma, replacing doc.Description.
					detail.Description = _doc.PostPayReceiveDescription + ", " + _doc.PostDescription;
				}
			}
			//Patch for GL DOCTO field
			if (doc is APDoc)
			{
				// AP documents read ReferenceNo through the APDoc type instead of the interface,
				// letting that class supply the value posted as the GL DOCTO field.
				detail.ReferenceNo = ((APDoc)doc).ReferenceNo;
			}
			else
			{
				detail.ReferenceNo = doc.ReferenceNo;
			}

			detail.Department = doc.Department;
			detail.CostCentre = doc.CostCentre;
			detail.Project = doc.Project;
			// The negative sign places the document account on the opposite side of the positive
			// detail lines, so the set nets to zero.
			detail.SetAmount(-amount, -amountLocal);

			if (doc is IGLPostingDetailDescription)
				detail.DetailDescription = ((IGLPostingDetailDescription)doc).DetailDescription;

			if (doc is IPostDatedCheque)
				detail.IsPostDatedCheque = ((IPostDatedCheque)doc).IsPostDatedCheque;

			detailItems.Add(detail);

			//fill the detail pay for the sake of bounced cheque posting

			if (doc is IBouncedCheque && (doc as IBouncedCheque).IsBouncedCheque)
			{
				// A bounced cheque gets a mirror line on the same account with the positive
				// amount, dated by BouncedChequeDate, cancelling the original on that date.
				var detailBounced = new BouncedChequeAccountDetailItem(doc.Id);
				detailBounced.Doc = doc;

				detailBounced.GLAccount = doc.GLAccount;
				detailBounced.Description = string.Format("{0} ({1})", doc.Description, "Bounced");
				detailBounced.BouncedDate = (doc as IBouncedCheque).BouncedChequeDate;
				// GroupPosting false keeps the bounced line from being merged with the original
				// line during grouping.
				detailBounced.GroupPosting = false;

				if (doc is IPostDescription)
				{
					var _doc = (IPostDescription)doc;
					//PostDescription
					if (_doc.PostGLDescription)
					{
						detailBounced.Description = string.Format("{0}, {1} ({2})", _doc.PostPayReceiveDescription, _doc.PostDescription, "Bounced");
					}
				}
				//Patch for GL DOCTO field
				if (doc is APDoc)
				{
					detailBounced.ReferenceNo = ((APDoc)doc).ReferenceNo;
				}
				else
				{
					detailBounced.ReferenceNo = doc.ReferenceNo;
				}

				detailBounced.Department = doc.Department;
				detailBounced.CostCentre = doc.CostCentre;
				detailBounced.Project = doc.Project;
				detailBounced.SetAmount(amount, amountLocal);

				if (doc is IGLPostingDetailDescription)
					detailBounced.DetailDescription = ((IGLPostingDetailDescription)doc).DetailDescription;

				if (doc is IPostDatedCheque)
					detailBounced.IsPostDatedCheque = ((IPostDatedCheque)doc).IsPostDatedCheque;

				detailItems.Add(detailBounced);
			}


			return detailItems;
		}
		/// <summary>
		/// A persistent detail line without a key receives a new Guid here, as does the
		/// document itself.
		/// </summary>
		private static void AssignPrimaryKey(Session session, IAccountDoc doc, IAccountDetailItem[] detailItems)
		{
			// The Id is read before any key is set, so the check reflects the document's state on
			// entry.
			var docId = doc.Id;

			if (docId == Guid.Empty)
				session.SetKeyValue(doc, Guid.NewGuid());

			if (detailItems == null)
				return;

			// Only XPO persistent lines can take a key; plain in-memory detail items are skipped.
			foreach (var objLine in detailItems.OfType<PersistentBase>())
			{
				// Non-persistent classes derived from PersistentBase are also skipped because they
				// have no stored key.
				if (objLine.ClassInfo.IsPersistent)
				{
					if (((IAccountDetailItem)objLine).Id == Guid.Empty)
					{
						session.SetKeyValue(objLine, Guid.NewGuid());
					}
				}
			}
		}

		/// <summary>
		/// Compares debit and credit totals of the document's pending GL transactions and throws a
		/// user-facing error when the local totals differ after a possible one-cent repair.
		/// </summary>
		private static void ValidatePosting(Session session, IAccountDoc doc)
		{
			//Opening Balance can initiate a 0 for debit and 0 for Credit
			//therefore do not validate posting
			if (doc is IOpeningBalance)
				return;

			// Only objects queued for saving in this session are checked, so entries already
			// committed for the document are not included.
			var glTransactions = session.GetObjectsToSave().OfType<GLTransaction>().Where(o => o.DocumentId == doc.Id && !o.IsDeleted);
			// Each total is rounded to 2 decimals before comparing, so sub-cent differences
			// between lines do not cause a failure.
			decimal totalDebitLocal = AdjustmentHelper.RoundUp(glTransactions.Sum(o => o.DebitLocal), 2);
			decimal totalCreditLocal = AdjustmentHelper.RoundUp(glTransactions.Sum(o => o.CreditLocal), 2);

			decimal totalDebitForeign = AdjustmentHelper.RoundUp(glTransactions.Sum(o => o.DebitForeign), 2);
			decimal totalCreditForeign = AdjustmentHelper.RoundUp(glTransactions.Sum(o => o.CreditForeign), 2);
			// A local imbalance is only repaired when the foreign totals agree, since then the gap
			// can only come from conversion rounding.
			if (totalDebitForeign == totalCreditForeign && totalDebitLocal != totalCreditLocal)
				DoAdjustmentForLocalAmount(glTransactions, ref totalDebitLocal, ref totalCreditLocal);
			if (totalDebitLocal != totalCreditLocal)
				throw new UserFriendlyException(
					string.Format(
						"Posting entries' total debit and total credit are not tally.\nDoc # {0}\nTotal Debit: {1}    Total Credit: {2}",
						doc.DocCode, totalDebitLocal.ToString("0.00"), totalCreditLocal.ToString("0.00")));
		}

		/// <summary>
		/// Repairs a local difference of exactly 0.01 by moving it onto the first credit line whose
		/// account has special account code AR; any other difference, or no such line, leaves the
		/// totals unchanged for the caller to reject.
		/// </summary>
		private static void DoAdjustmentForLocalAmount(IEnumerable<GLTransaction> glTransactions, ref decimal totalDebitLocal, ref decimal totalCreditLocal)
		{
			decimal diff = totalDebitLocal - totalCreditLocal;
			// Example: debit 500.01 and credit 500.00 give diff 0.01, and the AR credit line grows
			// by 0.01; debit 500.00 and credit 500.01 give −0.01, and adding it shrinks the credit
			// line. Both branches therefore use the same addition.
			if (Math.Abs(diff) == 0.01m)
			{
				if (diff > 0)
				{
					var creditLine = glTransactions.Where(o => o.GLAccount.SpecialAccount?.SpecialAccountCode == "AR" && o.CreditLocal > 0).FirstOrDefault();
					if (creditLine != null)
					{
						creditLine.CreditLocal += diff;
					}
				}
				else
				{
					var creditLine = glTransactions.Where(o => o.GLAccount.SpecialAccount?.SpecialAccountCode == "AR" && o.CreditLocal > 0).FirstOrDefault();
					if (creditLine != null)
					{
						creditLine.CreditLocal += diff;
					}
				}
				// The totals are recomputed and passed back by ref so ValidatePosting compares the
				// repaired values.
				totalDebitLocal = AdjustmentHelper.RoundUp(glTransactions.Sum(o => o.DebitLocal), 2);
				totalCreditLocal = AdjustmentHelper.RoundUp(glTransactions.Sum(o => o.CreditLocal), 2);
			}
		}

		/// <summary>
		/// Adds a contra transaction for each new, non-deleted GL transaction of the document,
		/// swapping debit and credit and dating it on the bounced date, so the original posting is
		/// reversed without being deleted.
		/// </summary>
		public static void PopulateContraBouncedTransactions(Session session, DateTime bouncedDate, Guid docId)
		{
			// The query runs in transaction mode, so it also sees transactions created but not yet
			// committed in this session.
			var transactions = new XPQuery<GLTransaction>(session, true).Where(o => o.DocumentId == docId);
			foreach (var transaction in transactions)
			{
				//handle deleted objects
				if (transaction.IsDeleted)
					continue;

				// Only transactions created in this session are mirrored; already saved rows are
				// skipped, so rerunning after commit adds nothing.
				if (session.IsNewObject(transaction))
				{
					//local var used for Memberwise copy
					var _transaction = new GLTransaction(session);
					// Every persistent non-key member is copied, so the contra keeps account,
					// document and dimensions, and XPO assigns it a new key.
					foreach (var member in session.GetClassInfo<GLTransaction>().OwnMembers)
					{
						if (member.IsKey || !member.IsPersistent)
							continue;
						//just dirty copy of the properties
						_transaction.SetMemberValue(member.Name, transaction.GetMemberValue(member.Name));
					}
					//get the contra amount for debit and credit
					//get the contra DRCR
					_transaction.TransactionType = TranxType.NonSufficientFunds;
					_transaction.Description = string.Format("{0} (Bounced)", transaction.Description);
					// Foreign and local amounts are swapped separately, so the contra of debit 100
					// / credit 0 is debit 0 / credit 100 in both currencies.
					_transaction.DebitLocal = transaction.CreditLocal;
					_transaction.CreditLocal = transaction.DebitLocal;
					_transaction.DebitForeign = transaction.CreditForeign;
					_transaction.CreditForeign = transaction.DebitForeign;
					_transaction.PostingDate = bouncedDate;
					_transaction.TransactionDate = bouncedDate;
				}
			}
		}

		/// <summary>
		/// Unlike the Session overload, this removes all GL and bank reconciliation rows for the
		/// document, ForexGL rows included, through the object space.
		/// </summary>
		public static void CleanUp(IObjectSpace objectSpace, Guid docId)
		{
			var trans = objectSpace.GetObjects<GLTransaction>(new BinaryOperator("DocumentId", docId), true);

			var bank = objectSpace.GetObjects<PelriNo.BO.GL.BankReconciliation>(new BinaryOperator("DocumentId", docId), true);

			objectSpace.Delete(trans);
			objectSpace.Delete(bank);
		}

		/// <summary>
		/// Marks the document's GL transactions and bank reconciliation rows for deletion in the
		/// session, keeping ForexGL rows so forex postings from matching survive a repost.
		/// </summary>
		public static void CleanUp(Session session, Guid docId)
		{
			// Balance updates are put into update mode before the deletions.
			CurrentBalanceUpdater.Instance.BeginUpdate(session);
			// InTransaction evaluation makes the collection include rows added but not yet
			// committed in this session, so a repeated post in one unit of work also replaces
			// those rows.
			var xpc = new XPCollection<GLTransaction>(PersistentCriteriaEvaluationBehavior.InTransaction, session, CriteriaOperator.Parse("DocumentId = ? And TransactionType != ?", docId, TranxType.ForexGL));
			session.Delete(xpc);
			var bank = new XPCollection<PelriNo.BO.GL.BankReconciliation>(PersistentCriteriaEvaluationBehavior.InTransaction, session, CriteriaOperator.Parse("DocumentId = ? And TransactionType != ?", docId, TranxType.ForexGL));
			session.Delete(bank);
		}

		/// <summary>
		/// Deletes only the document's ForexGL transactions together with any linked bank
		/// reconciliation rows.
		/// </summary>
		public static void DeleteForexGLT(Session session, Guid docId)
		{
			var query = new XPQuery<GLTransaction>(session, true);
			var glTransactions = (query.Where(o => o.DocumentId == docId && o.TransactionType == TranxType.ForexGL)).ToList();
			foreach (var glt in glTransactions) //In order to avoid this deletion being wrapped in a transaction (causing issues to revert posting when this error happens)
			{
				// The linked reconciliation row is deleted first so it does not outlive its
				// transaction.
				if (glt.BankRecon != null)
					glt.BankRecon.Delete();
				glt.Delete();
			}
		}
		/// <summary>
		/// Builds the SST pair for a supplier deposit when it carries a tax code, a positive rate
		/// and a positive amount; otherwise it returns an empty list.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetAPDepositPostingItems(Session session, IAccountDoc doc, APDeposits sourceDoc)
		{
			var detailItems = new List<IAccountDetailItem>();
			if (sourceDoc.IsDepositDoc && sourceDoc.TaxCode != null && sourceDoc.TaxRate > 0 && sourceDoc.Amount > 0)
			{
				// Tax is charged on top of the amount: 1000.00 at rate 0.06 gives 60.00, and at
				// currency rate 4.5 the local amount is 270.00, rounded after conversion.
				var sstAmount = AdjustmentHelper.RoundUp(sourceDoc.Amount * sourceDoc.TaxRate, 2);
				var sstAmountLocal = AdjustmentHelper.RoundUp(sstAmount * sourceDoc.CurrencyRate, 2);
				// The positive line goes to the SSTFromSupplierDeposit preset account and the
				// negative one to the tax code's self-recipient account, so the pair nets to zero.
				var detailCredit = new AccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = sourceDoc.TaxCode.GLAccount.Description + ", " + sourceDoc.PayTo,
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = sstAmount,
					AmountLocal = sstAmountLocal,
					GLAccount = GSTSetting.GetPresetAccount(session, GSTPresetAccountType.SSTFromSupplierDeposit)
				};
				var detailDebit = new AccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = detailCredit.GLAccount.Description + ", " + sourceDoc.PayTo,
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = -sstAmount,
					AmountLocal = -sstAmountLocal,
					GLAccount = sourceDoc.TaxCode.GLAccountSelfRecipient
				};
				detailItems.Add(detailDebit);
				detailItems.Add(detailCredit);
			}
			return detailItems;
		}
		/// <summary>
		/// Reverses the supplier-deposit SST pair with opposite signs, net amounts set and grouping
		/// off, dated at the deposit's bounced cheque date.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetRevertAPDepositPostingItems(Session session, IAccountDoc doc, APDeposits sourceDoc)
		{
			var detailItems = new List<IAccountDetailItem>();
			if (sourceDoc.IsDepositDoc && sourceDoc.TaxCode != null && sourceDoc.TaxRate > 0 && sourceDoc.Amount > 0)
			{
				var sstAmount = AdjustmentHelper.RoundUp(sourceDoc.Amount * sourceDoc.TaxRate, 2);
				var sstAmountLocal = AdjustmentHelper.RoundUp(sstAmount * sourceDoc.CurrencyRate, 2);
				var detailCredit = new BouncedChequeAccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = sourceDoc.TaxCode.GLAccount.Description + ", " + sourceDoc.PayTo + " (" + "Bounced" + ")",
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = -sstAmount,
					AmountLocal = -sstAmountLocal,
					NetAmount = -sstAmount,
					NetAmountLocal = -sstAmountLocal,
					GLAccount = GSTSetting.GetPresetAccount(session, GSTPresetAccountType.SSTFromSupplierDeposit),
					BouncedDate = sourceDoc.BouncedChequeDate,
					GroupPosting = false
				};
				var detailDebit = new BouncedChequeAccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = detailCredit.GLAccount.Description + ", " + sourceDoc.PayTo + " (" + "Bounced" + ")",
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = sstAmount,
					AmountLocal = sstAmountLocal,
					NetAmount = sstAmount,
					NetAmountLocal = sstAmountLocal,
					GLAccount = sourceDoc.TaxCode.GLAccountSelfRecipient,
					BouncedDate = sourceDoc.BouncedChequeDate,
					GroupPosting = false
				};
				detailItems.Add(detailDebit);
				detailItems.Add(detailCredit);
			}
			return detailItems;
		}

		/// <summary>
		/// Builds the GST pair for a customer deposit with the same conditions as the supplier
		/// version, but treats the amount as tax-inclusive.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetDepositPostingItems(Session session, IAccountDoc doc, Deposits sourceDoc)
		{
			var detailItems = new List<IAccountDetailItem>();
			if (sourceDoc.IsDepositDoc && sourceDoc.TaxCode != null && sourceDoc.TaxRate > 0 && sourceDoc.Amount > 0)
			{
				// Tax is extracted from the gross: 1060.00 at rate 0.06 gives 1060 × 0.06 / 1.06 =
				// 60.00, and the local amount is 60.00 times the currency rate, rounded to 2
				// decimals.
				var gstAmount = AdjustmentHelper.RoundUp(sourceDoc.Amount * sourceDoc.TaxRate / (1 + sourceDoc.TaxRate), 2);
				var gstAmountLocal = AdjustmentHelper.RoundUp(gstAmount * sourceDoc.CurrencyRate, 2);
				// The GSTFromDeposit preset account takes the negative amount and the tax code's
				// account the positive one.
				var detailDebit = new AccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = sourceDoc.TaxCode.GLAccount.Description + ", " + sourceDoc.ReceivedFrom,
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = -gstAmount,
					AmountLocal = -gstAmountLocal,
					GLAccount = GSTSetting.GetPresetAccount(session, GSTPresetAccountType.GSTFromDeposit)
				};

				var detailCredit = new AccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = detailDebit.GLAccount.Description + ", " + sourceDoc.ReceivedFrom,
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = gstAmount,
					AmountLocal = gstAmountLocal,
					GLAccount = sourceDoc.TaxCode.GLAccount
				};
				detailItems.Add(detailCredit);
				detailItems.Add(detailDebit);
			}
			return detailItems;
		}
		/// <summary>
		/// Reverses the customer-deposit GST pair with signs flipped and grouping off, dated at the
		/// bounced cheque date.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetRevertDepositPostingItems(Session session, IAccountDoc doc, Deposits sourceDoc)
		{
			var detailItems = new List<IAccountDetailItem>();
			if (sourceDoc.IsDepositDoc && sourceDoc.TaxCode != null && sourceDoc.TaxRate > 0 && sourceDoc.Amount > 0)
			{
				var gstAmount = AdjustmentHelper.RoundUp(sourceDoc.Amount * sourceDoc.TaxRate / (1 + sourceDoc.TaxRate), 2);
				var gstAmountLocal = AdjustmentHelper.RoundUp(gstAmount * sourceDoc.CurrencyRate, 2);
				var detailDebit = new BouncedChequeAccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = sourceDoc.TaxCode.GLAccount.Description + ", " + sourceDoc.ReceivedFrom + " (" + "Bounced" + ")",
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = gstAmount,
					AmountLocal = gstAmountLocal,
					NetAmount = gstAmount,
					NetAmountLocal = gstAmountLocal,
					GLAccount = GSTSetting.GetPresetAccount(session, GSTPresetAccountType.GSTFromDeposit),
					BouncedDate = sourceDoc.BouncedChequeDate,
					GroupPosting = false
				};

				var detailCredit = new BouncedChequeAccountDetailItem(sourceDoc.Id)
				{
					Doc = doc,
					Description = detailDebit.GLAccount.Description + ", " + sourceDoc.ReceivedFrom + " (" + "Bounced" + ")",
					ReferenceNo = sourceDoc.ReferenceNo,
					Department = sourceDoc.Department,
					CostCentre = sourceDoc.CostCentre,
					Project = sourceDoc.Project,
					Amount = -gstAmount,
					AmountLocal = -gstAmountLocal,
					NetAmount = -gstAmount,
					NetAmountLocal = -gstAmountLocal,
					GLAccount = sourceDoc.TaxCode.GLAccount,
					BouncedDate = sourceDoc.BouncedChequeDate,
					GroupPosting = false
				};
				detailItems.Add(detailCredit);
				detailItems.Add(detailDebit);
			}
			return detailItems;
		}
		
		/// <summary>
		/// Builds bounced-cheque lines for bank charges. Posting them as-is mirrors
		/// GetBankChargesPostingItems; isRevertPosting flips every sign again.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetRevertBankChargesPostingItems(Session session, IAccountDoc doc, ISupportBankCharges sourceDoc, bool isRevertPosting = false)
		{
			var returnItems = new List<IAccountDetailItem>();
			var bc = sourceDoc.BankCharges;
			if (bc == null) return returnItems;
			// A bank charges object without a key gets one here because every line is keyed by it.
			var bcid = (Guid)session.GetKeyValue(bc);
			if (bcid == Guid.Empty)
			{
				bcid = Guid.NewGuid();
				session.SetKeyValue(bc, bcid);
			}

			GLAccount crAC = sourceDoc.BankAccount;
			// Debit documents post the charges line negative and the bank line positive; credit
			// documents the reverse.
			decimal mutiplier = 1.0m;
			if (doc.DRCR == DRCR.DR)
				mutiplier = -1.0m;
			else
				mutiplier = 1.0m;

			if (isRevertPosting) mutiplier = -mutiplier;

			if ((bc != null && crAC != null) //Check if Charges and Account is entered
				&& (bc.BankChargesAccount != null) //charges account is entered
				&& (bc.BankChargesAmount != 0) //charges amount is entered
				)
			{
				//Check if it is Receive/Payment
				//If it is Receive/Payment, then post based on bank charges strategy
				var isGroupPosting = false;
				// ReceivePayment charges group unless DetailPosting is chosen, Payment charges
				// group only when GroupPosting is chosen, and any other charges type stays
				// ungrouped.
				if (sourceDoc.ChargesType == BankChargesType.ReceivePayment)
				{
					if (bc.PostingStrategy == GLPostingStrategy.DetailPosting)
						isGroupPosting = false;
					else
						isGroupPosting = true;
				}
				else if (sourceDoc.ChargesType == BankChargesType.Payment)
				{
					if (bc.PostingStrategy == GLPostingStrategy.GroupPosting)
						isGroupPosting = true;
					else
						isGroupPosting = false;
				}
				//post Bank Charges Account

				var detailBC = new BouncedChequeAccountDetailItem(bcid)
				{
					GLAccount = bc.BankChargesAccount,
					Description = string.Format("{0} ({1})", sourceDoc.BankAccount.Description, "Bounced"),
					Doc = doc,
					Currency = bc.Currency,
					CurrencyRate = bc.CurrencyRate,
					TaxCode = bc.BankChargesTaxCode,
					Amount = bc.BankChargesAmount * mutiplier,
					AmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate) * mutiplier, 2),
					SubAmount = bc.BankChargesAmount * mutiplier,
					SubAmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate) * mutiplier, 2),
					TaxAmount = bc.BankChargesTaxAmount * mutiplier,
					TaxAmountLocal = bc.BankChargesTaxAmountLocal * mutiplier,
					NetAmount = (bc.BankChargesAmount + bc.BankChargesTaxAmount) * mutiplier,
					// Currency conversion same as Doc's Total/Local (i.e. for Local, only apply tax rate)
					NetAmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate + bc.BankChargesTaxAmountLocal) * mutiplier, 2),
					BouncedDate = ((IBouncedCheque)sourceDoc).BouncedChequeDate,
					GroupPosting = isGroupPosting
				};

				detailBC.LoadValues(doc);
				returnItems.Add(detailBC);
				// The bank-account side takes the opposite sign of the charges line, then is
				// flipped again for revert posting.
				if (doc.DRCR == DRCR.DR)
					mutiplier = 1.0m;
				else
					mutiplier = -1.0m;
				if (isRevertPosting) mutiplier = -mutiplier;
				//post the CR

				var detailCr = new BouncedChequeAccountDetailItem(bcid)
				{
					GLAccount = sourceDoc.BankAccount,
					Description = string.Format("{0} ({1})", bc.BankChargesAccount.Description, "Bounced"),
					Doc = doc,
					Currency = bc.Currency,
					CurrencyRate = bc.CurrencyRate,
					Amount = bc.BankChargesAmount * mutiplier,
					AmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate) * mutiplier, 2),
					NetAmount = bc.BankChargesAmount * mutiplier,
					NetAmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate) * mutiplier, 2),
					BouncedDate = ((IBouncedCheque)sourceDoc).BouncedChequeDate,
					GroupPosting = isGroupPosting
				};
				detailCr.LoadValues(doc);
				returnItems.Add(detailCr);
				// A tax line on the bank account is added only for a tax code with a positive tax
				// amount.
				if (bc.BankChargesTaxCode != null && bc.BankChargesTaxAmount > 0.0m)
				{
					var detailTC = new BouncedChequeAccountDetailItem(bcid)
					{ //For CR, always post in bacnk account line, since there is only 1 BankCharges Account
						GLAccount = sourceDoc.BankAccount,
						Description = string.Format("{0} ({1})", bc.BankChargesTaxCode.GLAccount == null ? bc.BankChargesAccount.Description : bc.BankChargesTaxCode.GLAccount.Description, "Bounced"),
						Doc = doc,
						Currency = bc.Currency,
						CurrencyRate = bc.CurrencyRate,
						Amount = bc.BankChargesTaxAmount * mutiplier,
						AmountLocal = bc.BankChargesTaxAmountLocal * mutiplier,
						NetAmount = bc.BankChargesTaxAmount * mutiplier,
						NetAmountLocal = bc.BankChargesTaxAmountLocal * mutiplier,
						BouncedDate = ((IBouncedCheque)sourceDoc).BouncedChequeDate,
						GroupPosting = isGroupPosting
					};

					detailTC.LoadValues(doc);
					returnItems.Add(detailTC);
				}
			}
			return returnItems;
		}

		/// <summary>
		/// Posts bank charges as a taxable charges line plus offsetting bank-account lines for the
		/// amount and, when present, the tax. Example for a debit document with 10.00 charges, tax
		/// 0.60, rate 4.2 and local tax 2.52: the charges line is −10.00 with net −10.60, local
		/// −42.00 and net local −44.52; the bank lines are +10.00/+42.00 and +0.60/+2.52.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetBankChargesPostingItems(Session session, IAccountDoc doc, ISupportBankCharges sourceDoc)
		{
			var returnItems = new List<IAccountDetailItem>();
			var bc = sourceDoc.BankCharges;
			if (bc == null) return returnItems;
			var bcid = (Guid)session.GetKeyValue(bc);
			if (bcid == Guid.Empty)
			{
				bcid = Guid.NewGuid();
				session.SetKeyValue(bc, bcid);
			}

			GLAccount crAC = sourceDoc.BankAccount;
			decimal mutiplier = 1.0m;
			if (doc.DRCR == DRCR.DR)
				mutiplier = -1.0m;
			else
				mutiplier = 1.0m;

			// Nothing is posted unless the bank account, the charges account and a non-zero
			// charges amount are all present.
			if ((bc != null && crAC != null) //Check if Charges and Account is entered
				&& (bc.BankChargesAccount != null) //charges account is entered
				&& (bc.BankChargesAmount != 0) //charges amount is entered
				)
			{
				//Check if it is Receive/Payment
				//If it is Receive/Payment, then post based on bank charges strategy
				var isGroupPosting = false;
				if (sourceDoc.ChargesType == BankChargesType.ReceivePayment)
				{
					if (bc.PostingStrategy == GLPostingStrategy.DetailPosting)
						isGroupPosting = false;
					else
						isGroupPosting = true;
				}
				else if (sourceDoc.ChargesType == BankChargesType.Payment)
				{
					if (bc.PostingStrategy == GLPostingStrategy.GroupPosting)
						isGroupPosting = true;
					else
						isGroupPosting = false;
				}
				//post Bank Charges Account

				var detailBC = new TaxableAccountDetailItem(bcid)
				{
					GLAccount = bc.BankChargesAccount,
					Description = sourceDoc.BankAccount.Description,
					Doc = doc,
					Currency = bc.Currency,
					CurrencyRate = bc.CurrencyRate,
					TaxCode = bc.BankChargesTaxCode,
					Amount = bc.BankChargesAmount * mutiplier,
					AmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate) * mutiplier, 2),
					SubAmount = bc.BankChargesAmount * mutiplier,
					SubAmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate) * mutiplier, 2),
					TaxAmount = bc.BankChargesTaxAmount * mutiplier,
					TaxAmountLocal = bc.BankChargesTaxAmountLocal * mutiplier,
					NetAmount = (bc.BankChargesAmount + bc.BankChargesTaxAmount) * mutiplier,
					// Currency conversion same as Doc's Total/Local (i.e. for Local, only apply tax rate)
					NetAmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate + bc.BankChargesTaxAmountLocal) * mutiplier, 2),
					GroupPosting = isGroupPosting
				};

				detailBC.LoadValues(doc);
				returnItems.Add(detailBC);
				// The bank-account lines take the opposite sign of the charges line so the set
				// balances.
				if (doc.DRCR == DRCR.DR)
					mutiplier = 1.0m;
				else
					mutiplier = -1.0m;
				//post the CR

				var detailCr = new AccountDetailItem(bcid)
				{
					GLAccount = sourceDoc.BankAccount,
					Description = bc.BankChargesAccount.Description,
					Doc = doc,
					Currency = bc.Currency,
					CurrencyRate = bc.CurrencyRate,
					Amount = bc.BankChargesAmount * mutiplier,
					AmountLocal = AdjustmentHelper.RoundUp((bc.BankChargesAmount * bc.CurrencyRate) * mutiplier, 2),
					GroupPosting = isGroupPosting
				};
				detailCr.LoadValues(doc);
				returnItems.Add(detailCr);
				// Charge tax is posted as its own bank-account line rather than folded into the
				// charges amount, because there is only one charges account.
				if (bc.BankChargesTaxCode != null && bc.BankChargesTaxAmount > 0.0m)
				{
					var detailTC = new AccountDetailItem(bcid)
					{//For CR, always post in bacnk account line, since there is only 1 BankCharges Account
						GLAccount = sourceDoc.BankAccount,
						Description = bc.BankChargesTaxCode.GLAccount == null ? bc.BankChargesAccount.Description : bc.BankChargesTaxCode.GLAccount.Description,
						Doc = doc,
						Currency = bc.Currency,
						CurrencyRate = bc.CurrencyRate,
						Amount = bc.BankChargesTaxAmount * mutiplier,
						AmountLocal = bc.BankChargesTaxAmountLocal * mutiplier,
						GroupPosting = isGroupPosting
					};

					detailTC.LoadValues(doc);
					returnItems.Add(detailTC);
				}
			}
			return returnItems;
		}

		/// <summary>
		/// Chooses the posting description for a line. AR/AP lines, documents without an account,
		/// and bank or cash documents keep the item's own text. Otherwise AR/AP invoices and notes
		/// show their addressee text when it differs from the party's full address, and the account
		/// description in every other case.
		/// </summary>
		internal static string GetDescription(IAccountDoc doc, IAccountDetailItem item)
		{
			if (item.GLAccount.SACode == SAType.AR || item.GLAccount.SACode == SAType.AP || doc.GLAccount == null)
				return item.Description;

			if (doc.GLAccount.SACode == SAType.BAC || doc.GLAccount.SACode == SAType.CAC || doc.GLAccount.SACode == SAType.BOAC)
				return item.Description;

			if (doc.GLAccount.SACode == SAType.AR)
			{
				// Check whether is for A/R Invoice
				if (item.Doc != null && item.Doc is Invoices)
				{
					var ari = item.Doc as Invoices;
					if (ari.InvoiceTo != null && ari.Debtor != null)
					{
						// An addressee equal to the debtor's full address is treated as default,
						// so the account description is used instead.
						if (ari.InvoiceTo == ari.Debtor.FullAddress)
							return doc.GLAccount.Description;
						else if (ari.InvoiceTo.Length > 250)
						{
							// Long addressee text is cut to 250 characters and then back to the
							// last space, so no word is split; a 300-character address ending a
							// word at 246 returns its first 246 characters.
							var x = ari.InvoiceTo.Substring(0, 250);
							return x.Substring(0, x.LastIndexOf(" "));
						}
						else
							return ari.InvoiceTo;
					}
				}
				if (item.Doc != null && item.Doc is ARDN)
				{
					var ardn = item.Doc as ARDN;
					if (ardn.DNTo != null && ardn.Debtor != null)
					{
						if (ardn.DNTo == ardn.Debtor.FullAddress)
							return doc.GLAccount.Description;
						else if( ardn.DNTo.Length > 250)
						{
							var x = ardn.DNTo.Substring(0, 250);
							return x.Substring(0, x.LastIndexOf(" "));
						}
						else
							return ardn.DNTo;
					}
				}
				if (item.Doc != null && item.Doc is ARCN)
				{
					var arcn = item.Doc as ARCN;
					if (arcn.CNTo != null && arcn.Debtor != null)
					{
						if (arcn.CNTo == arcn.Debtor.FullAddress)
							return doc.GLAccount.Description;
						else if(arcn.CNTo.Length > 250)
						{
							var x = arcn.CNTo.Substring(0, 250);
							return x.Substring(0, x.LastIndexOf(" "));
						}
						else
							return arcn.CNTo;
					}
				}
				// AR documents of other types, or invoices without addressee or debtor, fall back
				// to the account description.
				return doc.GLAccount.Description;
			}
			else if (doc.GLAccount.SACode == SAType.AP)
			{
				// Check whether is for A/P Invoice
				if (item.Doc != null && item.Doc is APDN)
				{
					var apdn = item.Doc as APDN;
					if (apdn.DNTo != null && apdn.Creditor != null)
					{
						if (apdn.DNTo == apdn.Creditor.FullAddress)
							return doc.GLAccount.Description;
						else if (apdn.DNTo.Length > 250)
						{
							var x = apdn.DNTo.Substring(0, 250);
							return x.Substring(0, x.LastIndexOf(" "));
						}
						else
							return apdn.DNTo;
					}
				}
				if (item.Doc != null && item.Doc is APCN)
				{
					var apcn = item.Doc as APCN;
					if (apcn.CNFrom != null && apcn.Creditor != null)
					{
						if (apcn.CNFrom == apcn.Creditor.FullAddress)
							return doc.GLAccount.Description;
						else if (apcn.CNFrom.Length > 250)
						{
							var x = apcn.CNFrom.Substring(0, 250);
							return x.Substring(0, x.LastIndexOf(" "));
						}
						else
							return apcn.CNFrom;
					}
				}
				if (item.Doc != null && item.Doc is Bills)
				{
					var bills = item.Doc as Bills;
					if (bills.BillFrom != null && bills.Creditor != null)
					{
						if (bills.BillFrom == bills.Creditor.FullAddress)
							return doc.GLAccount.Description;
						else if (bills.BillFrom.Length > 250)
						{
							var x = bills.BillFrom.Substring(0, 250);
							return x.Substring(0, x.LastIndexOf(" "));
						}
						else
							return bills.BillFrom;
					}
				}
				return doc.GLAccount.Description;
			}

			return doc.GLAccount.Description;

		}
		/// <summary>
		/// To be used by BankPayments/Receives to assign DocumentId for the sake of CashManagement validations
		/// </summary>
		internal static TableType GetTableTypeByClassInfo(XPClassInfo classInfo)
		{
			// An explicit TableIdAttribute takes precedence over the table name.
			var tableIdAttribute = classInfo.FindAttributeInfo(typeof(TableIdAttribute)) as TableIdAttribute;

			if (tableIdAttribute != null)
				return tableIdAttribute.TableType;

			var tableName = classInfo.TableName;
			// Without the attribute, the table name must exactly match a TableType member;
			// Enum.Parse throws when it does not.
			return (TableType)Enum.Parse(typeof(TableType), tableName);
		}

		/// <summary>
		/// Posts the local-currency gain or loss created when a payment is matched to a document at
		/// a different currency rate. It first clears earlier forex rows for the match so reposting
		/// replaces them.
		/// </summary>
		public static void PostMatchedDataForexGainLoss(Session session, IMatchedData matchedData)
		{
			if (matchedData == null)
				return;
			// Equal rates mean no forex effect even if local amounts differ. Otherwise, with
			// PaymentLocal 1050.00 and PayForAmountLocal 1000.00, the difference is 50.00.
			var diffLocal = matchedData.PaymentCurrencyRate == matchedData.PayForDocCurrencyRate ? 0.0m : matchedData.PaymentLocal - matchedData.PayForAmountLocal;

			ClearForexGainLossPosting(session, matchedData);

			// Clearing happens before this return, so a match that no longer has a difference also
			// loses its old forex rows.
			if (diffLocal == 0)
				return;


			var paymentObject = matchedData.GetPaymentObject();
			var payForObject = matchedData.GetPayForObject();
			AccountDetailItem detailDebit = null;
			AccountDetailItem detailCredit = null;
			GLAccount account = null;
			var kAcType = paymentObject.KnockoffAccount.SACode;
			// Payments in local currency or without a currency post nothing.
			if (paymentObject.Doc.Currency == null)
				return;
			else if (!paymentObject.Doc.Currency.IsForeign)
				return;

			var currencyLinks = session.Query<CurrencyLinks>().Where(o => o.Currency == paymentObject.Doc.Currency);
			// SingleOrDefault throws if more than one currency link exists for the currency.
			var forexAccount = currencyLinks.Select(o => new { ForexGainAccount = o.ForexGainAccount, ForexLossAccount = o.ForexLossAccount }).SingleOrDefault();

			//if gain profit or loss
			if ((diffLocal > 0 && kAcType == SAType.AR) || (diffLocal < 0 && kAcType == SAType.AP))
			{
				//forex gain/(loss)
				account = forexAccount == null ? null : forexAccount.ForexGainAccount;
			}
			else
			{
				//forex gain/(loss)
				account = forexAccount == null ? null : forexAccount.ForexLossAccount;
			}

			// A missing gain or loss account for the currency aborts with an exception naming that
			// currency.
			if (account == null)
			{
				throw new ForexAccountNotDefinedException(paymentObject.Doc.Currency.Id);
			}
			var cur = Currencies.GetLocalCurrency(session);

			// Both lines carry zero foreign amount because the difference exists only in local
			// currency.
			detailDebit = new AccountDetailItem(paymentObject.KnockoffRefId)
			{
				Amount = 0.0000m, //local entry/posting only
				AmountLocal = diffLocal,
				Description = paymentObject.Doc.Description,
				Doc = paymentObject.Doc,
				ReferenceNo = payForObject == null ? null : payForObject.Doc?.DocCode,
				GLAccount = account
			};

			detailCredit = new AccountDetailItem(paymentObject.KnockoffRefId)
			{
				Amount = 0.0000m, //local entry/posting only
				AmountLocal = -diffLocal,
				Description = paymentObject.Doc.Description,
				Doc = paymentObject.Doc,
				ReferenceNo = payForObject == null ? null : payForObject.Doc?.DocCode,
				GLAccount = paymentObject.KnockoffAccount
			};


			if (detailDebit != null)
			{
				var trDebit = GLTransactionHelper.CreateGLTransaction(session, paymentObject.Doc, detailDebit);
				var trCredit = GLTransactionHelper.CreateGLTransaction(session, paymentObject.Doc, detailCredit);
				// The ForexGL type and the match Id as SourceKey are what
				// ClearForexGainLossPosting and the Session CleanUp use to find or spare these
				// rows.
				trDebit.TransactionType = TranxType.ForexGL;
				trDebit.DocumentId = paymentObject.Doc.Id;
				trDebit.SourceKey = matchedData.Id;
				trDebit.Currency = cur;
				trDebit.CurrencyRate = 1.0000m;
				trDebit.Project = paymentObject.Project;
				trDebit.CostCentre = paymentObject.Doc.CostCentre;
				trCredit.TransactionType = TranxType.ForexGL;
				trCredit.DocumentId = paymentObject.Doc.Id;
				trCredit.SourceKey = matchedData.Id;
				trCredit.Currency = cur;
				trCredit.CurrencyRate = 1.0000m;
				trCredit.Project = paymentObject.Project;
				trCredit.CostCentre = paymentObject.Doc.CostCentre;

				// In the gain case with diff 50.00, the gain account is credited 50.00 and the
				// knock-off account debited 50.00; in the loss case the sides are swapped.
				var val = Math.Abs(diffLocal);
				if ((diffLocal > 0 && kAcType == SAType.AR) || (diffLocal < 0 && kAcType == SAType.AP))
				{
					trDebit.ApplyAmount(DRCR.CR, val, val, true);
					trCredit.ApplyAmount(DRCR.DR, val, val, true);
				}
				else
				{
					trDebit.ApplyAmount(DRCR.DR, val, val, true);
					trCredit.ApplyAmount(DRCR.CR, val, val, true);
				}
				// Each row records the other row's account as its FromAccount.
				trDebit.FromAccount = trCredit.GLAccount;
				trCredit.FromAccount = trDebit.GLAccount;
				// An unset ForexPostingDate (DateTime.MinValue) keeps the dates given at creation.
				if (matchedData.ForexPostingDate > DateTime.MinValue)
				{
					trDebit.PostingDate = matchedData.ForexPostingDate;
					trDebit.TransactionDate = matchedData.ForexPostingDate;
					trCredit.PostingDate = matchedData.ForexPostingDate;
					trCredit.TransactionDate = matchedData.ForexPostingDate;
				}
			}
		}

		/// <summary>
		/// Forex rows are matched by the match Id or by either side's Id, so rows keyed by payment
		/// or pay-for document are removed too.
		/// </summary>
		public static void ClearForexGainLossPosting(Session session, IMatchedData matchedData)
		{
			var query = new XPQuery<GLTransaction>(session, true);
			var glTransactions = (query.Where(o => o.TransactionType == TranxType.ForexGL && (o.SourceKey == matchedData.Id || o.SourceKey == matchedData.PayForId || o.SourceKey == matchedData.PaymentId))).ToList();
			session.Delete(glTransactions);
		}



		/// <summary>
		/// Posts the cash rounding adjustment against the rounding account with the negated amount
		/// on FromAccount; for example, rounding 0.02 gives +0.02 on the rounding account and −0.02
		/// on FromAccount.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetRoundingAdjustmentPostingItems(Session session, IAccountDoc doc, ICashRounding rounding)
		{
			var detailItems = new List<IAccountDetailItem>();
			var roundingAdjustment = rounding.RoundingAdjustment;
			var roundingAdjustmentLocal = rounding.RoundingAdjustmentLocal;

			// With both the foreign and the local adjustment at zero, no lines are produced.
			if (roundingAdjustment == 0 && roundingAdjustmentLocal == 0)
				return detailItems;

			if (rounding.RoundingAdjustmentAccount == null)
			{
				// A missing rounding account is filled from the default interface account and
				// written back to the document, so later calls reuse it.
				rounding.RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, session);
				if (rounding.RoundingAdjustmentAccount == null)
					throw new DefaultInterfaceAccountNotDefined(DIAType.RoundingAdjustment);
			}

			var detail = new AccountDetailItem(doc.Id)
			{
				GLAccount = rounding.RoundingAdjustmentAccount,
				Doc = doc,
				ReferenceNo = doc.ReferenceNo,
				Description = "ROUNDING ADJ"
			};
			detail.LoadValues(doc);
			detail.SetAmount(roundingAdjustment, roundingAdjustmentLocal);
			detailItems.Add(detail);

			// Without a FromAccount only the rounding line is emitted, and the offset must come
			// from other lines.
			if (rounding.FromAccount != null)
			{
				var detailOther = new AccountDetailItem(doc.Id)
				{
					GLAccount = rounding.FromAccount,
					Doc = doc,
					ReferenceNo = doc.ReferenceNo,
					Description = doc.Description
				};
				detailOther.LoadValues(doc);
				//handle sales exceptions here
				#region Patch for GL DOCTO field

				if (doc is APDoc)
				{
					detailOther.ReferenceNo = ((APDoc)doc).ReferenceNo;
				}

				#endregion

				detailOther.SetAmount(-roundingAdjustment, -roundingAdjustmentLocal);
				detailItems.Add(detailOther);
			}

			// Bounced cheques repeat both lines with signs swapped and grouping off to reverse the
			// rounding on the bounced date.
			if (doc is IBouncedCheque && (doc as IBouncedCheque).IsBouncedCheque)
			{
				var detail1 = new BouncedChequeAccountDetailItem(doc.Id)
				{
					GLAccount = rounding.RoundingAdjustmentAccount,
					Doc = doc,
					ReferenceNo = doc.ReferenceNo,
					Description = string.Format("ROUNDING ADJ ({0})", "Bounced"),
					BouncedDate = (doc as IBouncedCheque).BouncedChequeDate,
					GroupPosting = false
				};
				detail1.LoadValues(doc);
				detail1.SetAmount(-roundingAdjustment, -roundingAdjustmentLocal);
				detailItems.Add(detail1);

				if (rounding.FromAccount != null)
				{
					var detailOther = new BouncedChequeAccountDetailItem(doc.Id)
					{
						GLAccount = rounding.FromAccount,
						Doc = doc,
						ReferenceNo = doc.ReferenceNo,
						Description = string.Format("{0} ({1})", doc.Description, "Bounced"),
						BouncedDate = (doc as IBouncedCheque).BouncedChequeDate,
						GroupPosting = false
					};
					detailOther.LoadValues(doc);
					//handle sales exceptions here
					#region Patch for GL DOCTO field

					if (doc is APDoc)
					{
						detailOther.ReferenceNo = ((APDoc)doc).ReferenceNo;
					}

					#endregion

					detailOther.SetAmount(roundingAdjustment, roundingAdjustmentLocal);
					detailItems.Add(detailOther);

				}
			}

			return detailItems;
		}
		public static string GetDetailDescription(IEnumerable<string> descriptions)
		{
			// Empty or null entries are dropped and duplicates removed, keeping first-seen order:
			// A, empty, A and B become "A, B".
			var distinctedDescriptions = descriptions.Where(desc => !string.IsNullOrEmpty(desc)).Distinct().ToArray();
			return string.Join(", ", distinctedDescriptions);
		}

		/// <summary>
		/// Chooses the payment methods to post: every entry of MultiPayments when enabled;
		/// otherwise the owner itself if it is a payment method; otherwise none, which yields no
		/// lines.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetMultiPaymentPostingItems<T>(Session session, T multiPaymentOwner) where T : ISupportMultiPayment
		{
			var paymentMethods = new List<IPaymentMethod>();
			if (multiPaymentOwner.UseMultiPayment)
			{
				paymentMethods.AddRange(multiPaymentOwner.MultiPayments);
			}
			else if (multiPaymentOwner is IPaymentMethod)
				paymentMethods.Add(multiPaymentOwner as IPaymentMethod);

			var result = GetMultiPaymentPostingItems(session, (IAccountDoc)multiPaymentOwner, paymentMethods);

			return result;
		}

		/// <summary>
		/// For each payment method, posts its amount negated to its DepositTo account, a positive
		/// mirror line for bounced cheques, and that method's bank charges.
		/// </summary>
		private static IEnumerable<IAccountDetailItem> GetMultiPaymentPostingItems(Session session, IAccountDoc doc,
			IEnumerable<IPaymentMethod> paymentMethods)
		{
			var returnItems = new List<IAccountDetailItem>();

			foreach (var mp in paymentMethods)
			{
				//Customer Payment Item
				var detailItem = new AccountDetailItem(doc.Id)
				{
					CostCentre = doc.CostCentre,
					Department = doc.Department,
					Description = mp.Description,
					Doc = doc,
					GLAccount = mp.DepositTo,
					Project = doc.Project,
					ReferenceNo = doc.ReferenceNo
				};

				// A non-empty reference on the payment method overrides the document's reference.
				if (mp is IReferenceSimple)
				{
					var docRefNo = ((IReferenceSimple)mp).ReferenceNo;
					if (!string.IsNullOrEmpty(docRefNo))
						detailItem.ReferenceNo = docRefNo;
				}

				if (doc is IPostDescription)
				{
					var _doc = (IPostDescription)doc;
					//PostDescription
					if (_doc.PostGLDescription)
					{
						detailItem.Description = string.Format("{0}, {1}", _doc.PostPayReceiveDescription, _doc.PostDescription);
					}
				}
				if (doc is IGLPostingDetailDescription)
					detailItem.DetailDescription = ((IGLPostingDetailDescription)doc).DetailDescription;

				if (doc is IPostDatedCheque)
					detailItem.IsPostDatedCheque = ((IPostDatedCheque)doc).IsPostDatedCheque;

				// Lines are negated to sit opposite the document's positive detail lines.
				detailItem.SetAmount(-mp.Amount, -mp.AmountLocal);
				returnItems.Add(detailItem);

				if (doc is IBouncedCheque && (doc as IBouncedCheque).IsBouncedCheque)
				{
					// The bounced line is keyed by the payment method's own key rather than the
					// document's Id.
					var detailItemBounced = new BouncedChequeAccountDetailItem((Guid)session.GetKeyValue(mp))
					{
						CostCentre = doc.CostCentre,
						Department = doc.Department,
						Description = string.Format("{0} ({1})", mp.Description, "Bounced"),
						Doc = doc,
						GLAccount = mp.DepositTo,
						Project = doc.Project,
						ReferenceNo = doc.ReferenceNo,
						BouncedDate = (doc as IBouncedCheque).BouncedChequeDate,
						GroupPosting = false
					};

					if (mp is IReferenceSimple)
					{
						var docRefNo = ((IReferenceSimple)mp).ReferenceNo;
						if (!string.IsNullOrEmpty(docRefNo))
							detailItemBounced.ReferenceNo = docRefNo;
					}

					if (doc is IPostDescription)
					{
						var _doc = (IPostDescription)doc;
						//PostDescription
						if (_doc.PostGLDescription)
						{
							detailItemBounced.Description = string.Format("{0}, {1} ({2})", _doc.PostPayReceiveDescription, _doc.PostDescription, "Bounced");
						}
					}

					if (doc is IPostDatedCheque)
						detailItemBounced.IsPostDatedCheque = ((IPostDatedCheque)doc).IsPostDatedCheque;

					detailItemBounced.SetAmount(mp.Amount, mp.AmountLocal);
					returnItems.Add(detailItemBounced);
				}


				if (mp is ISupportBankCharges)
				{
					var bankChargesPostingItems = GetBankChargesPostingItems(session, doc, (ISupportBankCharges)mp);
					returnItems.AddRange(bankChargesPostingItems);
				}
			}
			return returnItems;
		}

		/// <summary>
		/// Builds withholding-tax pairs per detail line: the WTax account (payable or creditable by
		/// wtaxType) takes the negated tax, and the document's account the positive tax; isReverse
		/// swaps both signs.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetWTaxPostingItems(Session session, IAccountDoc doc, WTaxType wtaxType, IEnumerable<IWTax> wtaxItems, bool isReverse = false)
		{
			var returnItems = new List<IAccountDetailItem>();
			// Bounced cheques produce no withholding lines.
			if (doc is IBouncedCheque && (doc as IBouncedCheque).IsBouncedCheque)
				return returnItems;
			else
			{
				//for MYSST to be totally separate with MYWTax
				if (GlobalData.CountryCode == "MY" && doc is ISelfBearWTax && (doc as ISelfBearWTax).IsSelfBearWTax)
				{
					// Under country code MY, self-borne withholding drops lines with the excluded
					// code or with a self-bear account, leaving those to be posted elsewhere.
					wtaxItems = wtaxItems.Where(a => a.WTaxCode != null && a.WTaxCode.Code != "ROYALTY-10%" && a.WTaxCode.SelfBearWTaxAccount == null);
				}

				foreach (var detailItem in wtaxItems)
				{
					if (detailItem.WTaxCode == null || detailItem.WTaxAmount == 0) continue;
					// Amounts are rounded half away from zero to 2 decimals, so 12.345 becomes
					// 12.35 and −12.345 becomes −12.35.
					var taxAmount = Math.Round(detailItem.WTaxAmount, 2, MidpointRounding.AwayFromZero);
					var taxAmountLocal = Math.Round(detailItem.WTaxAmountLocal, 2, MidpointRounding.AwayFromZero);
					
					// Cost centre and project prefer the detail-level interfaces, then the support
					// interfaces, then the document; department has only one override level.
					var cc = detailItem is IDetailCostCentre ? ((IDetailCostCentre)detailItem).CostCentre : (detailItem is ISupportCostCentre ? ((ISupportCostCentre)detailItem).CostCentre : doc.CostCentre);
					var dept = detailItem is ISupportDepartment ? ((ISupportDepartment)detailItem).Department : doc.Department;
					var proj = detailItem is IDetailProject ? ((IDetailProject)detailItem).Project : (detailItem is ISupportProject ? ((ISupportProject)detailItem).Project : doc.Project);
					
					// The line's own reference is used when non-empty, otherwise the document's.
					string refNo = detailItem is IReferenceSimple ? ((IReferenceSimple)detailItem).ReferenceNo: null;
					if (string.IsNullOrEmpty(refNo)) refNo = doc.ReferenceNo;

					if (wtaxType == WTaxType.Payable)
					{
						var detail1 = new AccountDetailItem((Guid)session.GetKeyValue(detailItem))
						{
							Description = doc.Description,
							Doc = doc,
							GLAccount = detailItem.WTaxCode.PayableAccount,
							ReferenceNo = refNo,
							CostCentre = cc,
							Department = dept,
							Project = proj
						};
						if (isReverse) detail1.SetAmount(taxAmount, taxAmountLocal);
						else detail1.SetAmount(-taxAmount, -taxAmountLocal);
						// The document-account line keeps the document's reference and dimensions,
						// not the detail's.
						var detail2 = new AccountDetailItem((Guid)session.GetKeyValue(detailItem))
						{
							Doc = doc,
							GLAccount = doc.GLAccount,
							ReferenceNo = doc.ReferenceNo, //#SR - 16600 - send same ReferenceNo
							CostCentre = doc.CostCentre,
							Department = doc.Department,
							Project = doc.Project
						};
						if (isReverse) detail2.SetAmount(-taxAmount, -taxAmountLocal);
						else detail2.SetAmount(taxAmount, taxAmountLocal);
						returnItems.AddRange(new AccountDetailItem[] { detail1, detail2 });
					}
					else
					{
						var detail1 = new AccountDetailItem((Guid)session.GetKeyValue(detailItem))
						{
							Description = doc.Description,
							Doc = doc,
							GLAccount = detailItem.WTaxCode.CreditableAccount,
							ReferenceNo = refNo,
							CostCentre = cc,
							Department = dept,
							Project = proj
						};
						if (isReverse) detail1.SetAmount(taxAmount, taxAmountLocal);
						else detail1.SetAmount(-taxAmount, -taxAmountLocal);
						var detail2 = new AccountDetailItem((Guid)session.GetKeyValue(detailItem))
						{
							Doc = doc,
							GLAccount = doc.GLAccount,
							ReferenceNo = doc.ReferenceNo, //#SR - 16600 - send same ReferenceNo
							CostCentre = doc.CostCentre,
							Department = doc.Department,
							Project = doc.Project
						};
						if (isReverse) detail2.SetAmount(-taxAmount, -taxAmountLocal);
						else detail2.SetAmount(taxAmount, taxAmountLocal);
						returnItems.AddRange(new AccountDetailItem[] { detail1, detail2 });
					}
				}
			}
			return returnItems;
		}

		/// <summary>
		/// Builds withholding-VAT pairs like the WTax builder: the creditable account takes the
		/// negated amount and the document account the positive one, without rounding or a reverse
		/// option.
		/// </summary>
		public static IEnumerable<IAccountDetailItem> GetWVatPostingItems(Session session, IAccountDoc doc, IEnumerable<IWVat> detailItems)
		{
			var returnItems = new List<IAccountDetailItem>();

			foreach (var detailItem in detailItems)
			{
				if (detailItem.WVatCode == null || detailItem.WVatAmount == 0) continue;

				var cc = detailItem is IDetailCostCentre ? ((IDetailCostCentre)detailItem).CostCentre : (detailItem is ISupportCostCentre ? ((ISupportCostCentre)detailItem).CostCentre : doc.CostCentre);
				var dept = detailItem is ISupportDepartment ? ((ISupportDepartment)detailItem).Department : doc.Department;
				var proj = detailItem is IDetailProject ? ((IDetailProject)detailItem).Project : (detailItem is ISupportProject ? ((ISupportProject)detailItem).Project : doc.Project);
				string refNo = detailItem is IReferenceSimple ? ((IReferenceSimple)detailItem).ReferenceNo : null;
				if (string.IsNullOrEmpty(refNo)) refNo = doc.ReferenceNo;

				// A W/VAT code without a creditable account stops posting with a user-facing
				// error.
				if (detailItem.WVatCode.CreditableAccount == null) throw new UserFriendlyException("W/Vat Code [" + detailItem.WVatCode.Code + "]'s creditable account is not configured!");
				var detail1 = new AccountDetailItem((Guid)session.GetKeyValue(detailItem))
				{
					Description = doc.Description,
					Doc = doc,
					GLAccount = detailItem.WVatCode.CreditableAccount,
					ReferenceNo = refNo,
					CostCentre = cc,
					Department = dept,
					Project = proj
				};
				detail1.SetAmount(-detailItem.WVatAmount, -detailItem.WVatAmountLocal);
				var detail2 = new AccountDetailItem((Guid)session.GetKeyValue(detailItem))
				{
					Doc = doc,
					GLAccount = doc.GLAccount,
					ReferenceNo = doc.ReferenceNo, //#SR - 16600 - send same ReferenceNo
					CostCentre = doc.CostCentre,
					Department = doc.Department,
					Project = doc.Project
				};
				detail2.SetAmount(detailItem.WVatAmount, detailItem.WVatAmountLocal);
				returnItems.AddRange(new AccountDetailItem[] { detail1, detail2 });

			}
			return returnItems;
		}

		/// <summary>
		/// Throws once the ledger holds more transactions than the registered limit; a limit of
		/// zero is treated as 1000.
		/// </summary>
		static void CheckTransactionLimit()
		{
			int limit = GlobalData.CompanyRegInfo.TranxAllowed;
			if (limit == 0) limit = 1000;

			var count = GetCurrentTranxCount();

			// The comparison is strict, so posting is still allowed while the count equals the
			// limit.
			if (count > limit)
			{
				throw new UserFriendlyException(string.Format("Transaction Limit Reached!\nYou are only allowed of up to {0} transactions", limit));
			}
		}

		/// <summary>
		/// Counts all rows in the GLTransactions table through a separate Session, so uncommitted
		/// rows in the caller's session are not included.
		/// </summary>
		public static int GetCurrentTranxCount()
		{
			var count = 0;

			using (var xs = new Session())
			{
				object result = xs.ExecuteScalar("SELECT COUNT(Id) FROM GLTransactions");
				// A null or non-numeric scalar leaves the count at 0.
				if (result != null)
					int.TryParse(result.ToString(), out count);
			}

			return count;
		}
	}
}
