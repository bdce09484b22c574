/*
 * Turns stock documents into StockTransactions rows, one per posting line, keyed back to the
 * document's Id and to each line's own Id. PostDoc is the entry point: it either clears a
 * document's rows, or clears them and writes them again from the lines the document returns from
 * GetStockPosting. Each line passes through the IStockTransactionItem overload of PostItem, which
 * sets the sign of the quantity. It then reaches the full PostItem overload, which copies dates,
 * references, cost centre, project, location, prices and amounts from whichever optional
 * interfaces the document and the line implement. All work goes through the caller's Session, so
 * nothing is saved here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.BO;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

// ReSharper disable PossibleMultipleEnumeration

namespace PelriNo.Helpers
{
    /// <summary>
    /// Stateless helper; every method takes the Session that owns the document and its
    /// transactions.
    /// </summary>
    public static class StockPostingHelper
    { 
        /// <summary>
        /// Removes every StockTransactions row whose Document equals docId; PostDoc uses it both to
        /// withdraw a document and to clear old rows before posting again.
        /// </summary>
        public static void CleanUpByDocId(Session session, Guid docId)
        {
            // CurrentBalanceUpdater.Instance.BeginUpdate is called on the session before any rows
            // are deleted.
            CurrentBalanceUpdater.Instance.BeginUpdate(session);

            // InTransaction evaluation makes the query see objects still pending in this session,
            // not only rows already in the database, so rows created earlier in the same unit of
            // work are also found.
            var stockTransactions = new XPCollection<StockTransactions>(PersistentCriteriaEvaluationBehavior.InTransaction, session, new BinaryOperator("Document", docId));

            session.Delete(stockTransactions);
        }
        
        /// <summary>
        /// Rows are written only for a live document; deleted, cancelled or past documents end with
        /// no rows at all.
        /// </summary>
        public static void PostDoc(Session session, IStockDocBase doc)
        {
            // True when the document is marked for deletion in this session but not yet committed.
            var deleted = session.IsObjectToDelete(doc);
            var cancelled = doc is ICancellable && (doc as ICancellable).IsCancelled;
            // Only the three document types in the switch can set this; for any other type it
            // stays false.
            var updateStop = false;

            IList<IStockTransactionItem> stockPostings;

            switch (doc)
            {
                case DeliveryOrders deliveryOrders:
                    updateStop = deliveryOrders.IsPast;
                    break;
                case GoodsReceivedNotes goodsReceivedNotes:
                    updateStop = goodsReceivedNotes.IsPast;
                    break;
                case StockOuts stockOuts:
                    updateStop = stockOuts.IsPast;
                    break;
            }

            // Any one of the three flags is enough to clear the rows without posting new ones.
            if (deleted || cancelled || updateStop)
            {
                CleanUpByDocId(session, doc.Id);
            }
            else
            {
                // Lines are fetched before any key is assigned, so GetStockPosting runs while a
                // new document may still hold an empty Id.
                stockPostings = doc.GetStockPosting();

                // A new document with an empty Id gets a fresh Guid so its transactions have a key
                // to point to, and it needs no clean-up because nothing can yet refer to it. Any
                // other document first loses its old rows, so posting again replaces rows instead
                // of adding duplicates.
                if (session.IsNewObject(doc) && doc.Id == Guid.Empty)
                {
                    if (doc.Id == Guid.Empty)
                    {
                        session.SetKeyValue(doc, Guid.NewGuid());
                    }
                }
                else
                    CleanUpByDocId(session, doc.Id);

                // OfType skips null entries in the list.
                foreach (var item in stockPostings.OfType<IStockTransactionItem>())
                {
                    PostItem(session, doc, item);
                }
            }
        }

        /// <summary>
        /// Turns a line's posting type into a signed quantity, negative for stock out and positive
        /// for stock in, less any cancelled quantity.
        /// </summary>
        public static void PostItem(Session session, IDocBase doc, IStockTransactionItem detail)
        {
            // Lines marked None produce no transaction.
            if (detail.PostingType == StockPostingType.None)
                return;

            // Posting types other than StockOut and StockIn leave qty at zero, and the overload
            // below then writes nothing.
            var qty = 0m;

            // Example: Qty 10 with CancelledQty 3 gives -10 + 3 = -7.
            if (detail.PostingType == StockPostingType.StockOut)
            {
                qty = -(detail.Qty);

                if (detail is ISupportCancelledQty)
                    qty += (detail as ISupportCancelledQty).CancelledQty;
            }
            else if (detail.PostingType == StockPostingType.StockIn)
            {
                // Example: Qty 10 with CancelledQty 3 gives 10 - 3 = 7.
                qty = detail.Qty;

                if (detail is ISupportCancelledQty)
                    qty -= (detail as ISupportCancelledQty).CancelledQty;
            }

            PostItem(session, doc, detail.Stock, detail.UOM, qty, detail.UnitPrice, detail);
        }

        /// <summary>
        /// Builds one StockTransactions row in the session from the document, the stock, the unit
        /// of measure, a signed quantity in that unit and a unit price. The detail argument
        /// supplies optional extra fields through the interfaces it implements.
        /// </summary>
        public static void PostItem(Session session, IDocBase doc, Stocks stock, UOMs uom, decimal qty, decimal price, object detail)
        {
            // A missing stock or unit of measure, or a zero quantity, produces no row.
            if (!(stock != null && uom != null) || qty == decimal.Zero)
                return;

            // Transfer lines keep whatever key they have; any other new line with an empty key
            // gets a Guid here, because Dtl below stores that key.
            if (detail is StockTransferToItem || detail is StockTransferFromItem)
                // By pass it
                ;
            else
                if (session.IsNewObject(detail) && object.Equals(session.GetKeyValue(detail), Guid.Empty))
                session.SetKeyValue(detail, Guid.NewGuid());

            var currentTime = DateTime.Now;

            // Only hour, minute and second are kept, so the stored time has no date part and no
            // fraction of a second.
            var timeSpan = new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second);

            var transaction = new StockTransactions(session)
                              {
                                  TransactionTime = timeSpan,
                                  Document = doc.Id,
                                  DocumentCode = doc.DocCode,
                                  Description = doc.Description
                              };

            // An unset PostingDate is filled from DocDate on the document itself, so calling this
            // changes the document as well as the transaction.
            if (doc is IPostingDate)
            {
                if ((doc as IPostingDate).PostingDate == DateTime.MinValue)
                    (doc as IPostingDate).PostingDate = doc.DocDate;
                transaction.TransactionDate = (doc as IPostingDate).PostingDate;
            }
            else
                transaction.TransactionDate = doc.DocDate;

            if (doc is IReferenceSimple)
            {
                // The reference is cut to its first 50 characters; null is copied as it is.
                if ((doc as IReferenceSimple).ReferenceNo != null &&
                    (doc as IReferenceSimple).ReferenceNo.Length > 50)
                    transaction.ReferenceNo = (doc as IReferenceSimple).ReferenceNo.Substring(0, 50);
                else
                    transaction.ReferenceNo = (doc as IReferenceSimple).ReferenceNo;
            }

            if (doc is IReferenceComplex)
            {
                transaction.Ref1 = (doc as IReferenceComplex).Ref1;
                transaction.Ref2 = (doc as IReferenceComplex).Ref2;
            }

            var docType = string.Empty;

            // The DocTypeAttribute code on the document's class takes priority; without one, the
            // bare class name is stored.
            var attr = (XafTypesInfo.CastTypeToTypeInfo(doc.GetType()) as ITypeInfo)
                       .FindAttribute<DocTypeAttribute>();

            if (attr != null)
                docType = attr.DocType;
            else
                docType = doc.GetType().Name;

            transaction.DocType = docType;
            
            // Cost centre and project come from the line first and fall back to the document only
            // when the line gives none.
            if (detail is ISupportCostCentre)
                transaction.CostCentre = (detail as ISupportCostCentre).CostCentre;

            if (transaction.CostCentre == null && doc is ISupportCostCentre)
                transaction.CostCentre = (doc as ISupportCostCentre).CostCentre;

            if (detail is ISupportProject)
                transaction.Project = (detail as ISupportProject).Project;

            if (transaction.Project == null && doc is ISupportProject)
                transaction.Project = (doc as ISupportProject).Project;

            if (detail is IPosition)
                transaction.DtlPos = (detail as IPosition).Pos;

            if (detail is IMultiLocation)
            {
                transaction.Location = (detail as IMultiLocation).StockLocation;
            }

            // Transfer lines never inherit the document's location, so each side keeps only the
            // location on its own line.
            if (transaction.Location == null && doc is IMultiLocation && !(detail is StockTransferToItem) && !(detail is StockTransferFromItem))
                transaction.Location = (doc as IMultiLocation).StockLocation;

            if (detail is ISupportDiscount)
            {
                transaction.Discount = (detail as ISupportDiscount).Discount;
                transaction.DiscountAmount = (detail as ISupportDiscount).DiscountAmount;
                transaction.DiscountAmountLocal = (detail as ISupportDiscount).DiscountAmountLocal;
            }

            if (detail is IBatchNo)
                transaction.StockBatchNumber = (detail as IBatchNo).StockBatchNumber;

            // Dtl links the row to its source line through the line's IBaseObject Id.
            transaction.Dtl = (detail as IBaseObject).Id;

            if(detail is IStockItemDescription)
                transaction.ItemDescription = (detail as IStockItemDescription).Description;

            transaction.Stock = stock;
            
            // Qty is stored in base units: -7 in a unit with Rate 12 gives -84, while UOMQty keeps
            // -7.
            transaction.Qty = qty * uom.Rate;

            transaction.UOM = uom;

            transaction.UOMQty = qty;

            transaction.UOMPrice = price;

            // This keeps the price before landing cost, since UOMPrice may be raised below.
            transaction.UOMPriceExcLandingCost = price;

            // Documents without IMultiCurrency use a rate of 1, so the WithDp values equal the
            // plain Amount.
            var rate = (doc is IMultiCurrency) ? (doc as IMultiCurrency).CurrencyRate : 1;

            // Landing cost is added only when the line supports it and the LandingCost module is
            // enabled.
            if (detail is ILandingCost && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.LandingCost) && qty != decimal.Zero)
            {
                // The local cost amounts are spread over the quantity: price 5, qty 4 and
                // CostALocal 8, with the other costs zero, gives 5 + 8/4 = 7.
                transaction.UOMPrice = price + ((detail as ILandingCost).CostALocal / qty)
                                             + ((detail as ILandingCost).CostBLocal / qty)
                                             + ((detail as ILandingCost).CostCLocal / qty)
                                             + ((detail as ILandingCost).CostDLocal / qty);

                // Amount fields add the foreign CostA to CostD; Local fields add the CostALocal to
                // CostDLocal values; WithDp fields add the local costs to the foreign amount times
                // the rate.
                if (detail is ISupportAmount)
                {
                    transaction.Amount = (detail as ISupportAmount).Amount + (detail as ILandingCost).CostA + (detail as ILandingCost).CostB + (detail as ILandingCost).CostC + (detail as ILandingCost).CostD;
                    transaction.AmountLocal = (detail as ISupportAmount).AmountLocal + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                    transaction.NetAmount = (detail as ISupportAmount).Amount + (detail as ILandingCost).CostA + (detail as ILandingCost).CostB + (detail as ILandingCost).CostC + (detail as ILandingCost).CostD;
                    transaction.NetAmountLocal = (detail as ISupportAmount).AmountLocal + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                    transaction.NetAmountLocalWithDp = (detail as ISupportAmount).Amount * rate + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                    transaction.TaxExclusiveAmount = (detail as ISupportAmount).Amount + (detail as ILandingCost).CostA + (detail as ILandingCost).CostB + (detail as ILandingCost).CostC + (detail as ILandingCost).CostD;
                    transaction.TaxExclusiveAmountLocal = (detail as ISupportAmount).AmountLocal + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                    transaction.TaxExclusiveAmountLocalWithDp = (detail as ISupportAmount).Amount * rate + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                }

                // Assigned after the ISupportAmount block, so a line's own NetAmount replaces the
                // net values taken from Amount.
                if (detail is ISupportNetAmount)
                {
                    transaction.NetAmount = (detail as ISupportNetAmount).NetAmount + (detail as ILandingCost).CostA + (detail as ILandingCost).CostB + (detail as ILandingCost).CostC + (detail as ILandingCost).CostD;
                    transaction.NetAmountLocal = (detail as ISupportNetAmount).NetAmountLocal + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                    transaction.NetAmountLocalWithDp = (detail as ISupportNetAmount).NetAmount * rate + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                }
                
                // Likewise replaces the tax-exclusive values taken from Amount.
                if (detail is ISupportTaxExclusiveAmount)
                {
                    transaction.TaxExclusiveAmount = (detail as ISupportTaxExclusiveAmount).TaxExclusiveAmount + (detail as ILandingCost).CostA + (detail as ILandingCost).CostB + (detail as ILandingCost).CostC + (detail as ILandingCost).CostD;
                    transaction.TaxExclusiveAmountLocal = (detail as ISupportTaxExclusiveAmount).TaxExclusiveAmountLocal + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                    transaction.TaxExclusiveAmountLocalWithDp = (detail as ISupportTaxExclusiveAmount).TaxExclusiveAmount * rate + (detail as ILandingCost).CostALocal + (detail as ILandingCost).CostBLocal + (detail as ILandingCost).CostCLocal + (detail as ILandingCost).CostDLocal;
                }
            }
            else
            {
                // Without landing cost, Amount seeds all three families of values: gross, net and
                // tax-exclusive.
                if (detail is ISupportAmount)
                {
                    transaction.Amount = (detail as ISupportAmount).Amount;
                    transaction.AmountLocal = (detail as ISupportAmount).AmountLocal;
                    transaction.NetAmount = (detail as ISupportAmount).Amount;
                    transaction.NetAmountLocal = (detail as ISupportAmount).AmountLocal;
                    // WithDp is the foreign amount times the document rate; with Amount 100 and
                    // rate 4.2 it is 420.
                    transaction.NetAmountLocalWithDp = (detail as ISupportAmount).Amount * rate;
                    transaction.TaxExclusiveAmount = (detail as ISupportAmount).Amount;
                    transaction.TaxExclusiveAmountLocal = (detail as ISupportAmount).AmountLocal;
                    transaction.TaxExclusiveAmountLocalWithDp = (detail as ISupportAmount).Amount * rate;
                }

                // Net and tax-exclusive values from their own interfaces replace the ones seeded
                // from Amount.
                if (detail is ISupportNetAmount)
                {
                    transaction.NetAmount = (detail as ISupportNetAmount).NetAmount;
                    transaction.NetAmountLocal = (detail as ISupportNetAmount).NetAmountLocal;
                    transaction.NetAmountLocalWithDp = (detail as ISupportNetAmount).NetAmount * rate;
                }

                if (detail is ISupportTaxExclusiveAmount)
                {
                    transaction.TaxExclusiveAmount = (detail as ISupportTaxExclusiveAmount).TaxExclusiveAmount;
                    transaction.TaxExclusiveAmountLocal = (detail as ISupportTaxExclusiveAmount).TaxExclusiveAmountLocal;
                    transaction.TaxExclusiveAmountLocalWithDp = (detail as ISupportTaxExclusiveAmount).TaxExclusiveAmount * rate;
                }
            }

            // The one-cent difference goes only into the local amount fields; Amount, NetAmount
            // and TaxExclusiveAmount stay unchanged.
            if (detail is IAccountDetailItem)
            {
                transaction.AmountLocal += (detail as IAccountDetailItem).LocalOneCentsDiff;
                transaction.NetAmountLocal += (detail as IAccountDetailItem).LocalOneCentsDiff;
                transaction.NetAmountLocalWithDp += (detail as IAccountDetailItem).LocalOneCentsDiff;
                transaction.TaxExclusiveAmountLocal += (detail as IAccountDetailItem).LocalOneCentsDiff;
                transaction.TaxExclusiveAmountLocalWithDp += (detail as IAccountDetailItem).LocalOneCentsDiff;
            }

            if (detail is IStockSubcode stockSubcode)
            {
                transaction.StockSubcode = stockSubcode.StockSubcode;
            }

            // The tax code comes only from the line, never from the document.
            if (detail is ITaxableAccountDetailItem taxableAccountDetailItem)
            {
                transaction.TaxCode = taxableAccountDetailItem.TaxCode;
            }
        }
    }
}
