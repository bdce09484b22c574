using DevExpress.Xpo;
using PelriNo.BO.Inventory;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Contains helpers to provide information to the end-user about the transfers between modules.
    /// </summary>
    public static class TransferInfoHelper
    {
        /// <summary>
        /// Get the impacting information as string that should be displayed as transferred references.
        /// </summary>
        /// <param name="detailItems">The detailed items of the given source document to be transferred to.</param>
        /// <returns></returns>
        public static string GetTransferFromInfo(IEnumerable<IInventoryTransferTo> detailItems)
        {
            // Items without a transfer link contribute nothing, and a document code repeated
            // across several detail lines is listed once.
            var referenceDocs = detailItems.Where(o => o.TransferLink != null).Select(o => o.TransferLink.FromDocCode).Distinct();
            // A null code is dropped here and not in the Distinct step, so an item whose link has
            // no code leaves no empty entry between the commas; no linked items gives an empty
            // string.
            var transferFrom = string.Join(", ", referenceDocs.Where(s => s != null));

            return transferFrom;
        }

        /// <summary>
        /// Get the impacting information as string that should be displayed as transferred references.
        /// </summary>
        /// <param name="detailItems">The detailed items of the given source document to be transferred to.</param>
        /// <returns></returns>
        public static string GetTransferFromSalesInfo(IEnumerable<IInventorySOtoPOTransferTo> detailItems)
        {
            // Same rules as GetTransferFromInfo, applied to detail lines linked from a sales order
            // to a purchase order.
            var referenceDocs = detailItems.Where(o => o.TransferLink != null).Select(o => o.TransferLink.FromDocCode).Distinct();
            var transferFrom = string.Join(", ", referenceDocs.Where(s => s != null));

            return transferFrom;
        }

        #region Purchase

        /// <summary>
        /// Get the information string of the transfer to documents.
        /// </summary>
        /// <param name="fromDoc">
        /// The document which are to be transferred from.
        /// </param>
        public static string GetPurchaseTransferToInfo(Session session, PurchaseBaseObject fromDoc)
        {
            // Transfer Link IDs.
            Guid[] transferLinkIds = null;
            // Only requisitions, orders and received notes are matched; any other purchase
            // document leaves the IDs null and gets an empty string.
            if (fromDoc is PurchaseRequisitions)
                transferLinkIds = session.QueryInTransaction<PurchaseTransferLink>().Where(link => link.PurchaseRequisitionDetail.PurchaseRequisition.Id == fromDoc.Id).Select(link => link.Id).ToArray();
            else if(fromDoc is PurchaseOrders)
            {
                // Links are found through the source detail line's parent, so every detail of this
                // order adds its links to the set.
                transferLinkIds = session.QueryInTransaction<PurchaseTransferLink>().Where(link => link.PurchaseOrderDetail.PurchaseOrder.Id == fromDoc.Id).Select(link => link.Id).ToArray();
            }
            else if(fromDoc is GoodsReceivedNotes)
            {
                transferLinkIds = session.QueryInTransaction<PurchaseTransferLink>().Where(link => link.GoodsReceivedNoteDetail.GoodsReceivedNote.Id == fromDoc.Id).Select(link => link.Id).ToArray();
            }

            // Returning early skips the four target queries when nothing was transferred from this
            // document.
            if (transferLinkIds == null || transferLinkIds.Length == 0)
                return string.Empty;

            // Will be referenced by Purchase Order
            var purchaseOrders = session.QueryInTransaction<PurchaseOrderDetails>().Where(po => transferLinkIds.Contains(po.TransferLink.Id)).Select(po => po.PurchaseOrder.PurchaseOrderCode).Distinct().ToArray();
            // Will be referenced by Goods Received Note
            var goodsReceivedNotes = session.QueryInTransaction<GoodsReceivedNoteDetails>().Where(o => o.TransferLink != null).Where(grn => transferLinkIds.Contains(grn.TransferLink.Id)).Select(grn => grn.GoodsReceivedNote.GoodsReceivedNoteCode).Distinct().ToList();
            // Will be referenced by Purchase Invoice
            var purchaseInvoices = session.QueryInTransaction<PurchaseInvoiceDetails>().Where(o => o.TransferLink != null).Where(pi => transferLinkIds.Contains(pi.TransferLink.Id)).Select(pi => pi.PurchaseInvoice.PurchaseInvoiceCode).Distinct().ToList();
            // Will be referenced by Cash Purchase
            var cashPurchases = session.QueryInTransaction<CashPurchaseDetails>().Where(o => o.TransferLink != null).Where(cp => transferLinkIds.Contains(cp.TransferLink.Id)).Select(cp => cp.CashPurchase.CashPurchaseCode).Distinct().ToList();

            // Codes are grouped by target type in this order: orders, received notes, invoices,
            // cash purchases. Distinct runs per type only, so the same code could appear twice if
            // two types shared it.
            var transferTo = string.Join(", ", purchaseOrders.Concat(goodsReceivedNotes).Concat(purchaseInvoices).Concat(cashPurchases).Where(o => o != null));

            return transferTo;
        }
        #endregion

        #region Sales

        /// <summary>
        /// Get the information string of the transfer to documents.
        /// </summary>
        /// <param name="fromDoc">
        /// The document which are to be transferred from.
        /// </param>
        public static string GetSalesTransferToInfo(Session session, SalesBaseObject fromDoc)
        {
            // Transfer Link IDs.
            Guid[] transferLinkIds = null;
            // Only quotations, sales orders and delivery orders are matched; any other sales
            // document gets an empty string.
            if (fromDoc is Quotations)
                transferLinkIds = session.QueryInTransaction<SalesTransferLink>().Where(link => link.QuotationDetail.Quotation.Id == fromDoc.Id).Select(link => link.Id).ToArray();
            else if (fromDoc is SalesOrders)
            {
                // Links are gathered from every detail line of this sales order.
                transferLinkIds = session.QueryInTransaction<SalesTransferLink>().Where(link => link.SalesOrderDetail.SalesOrder.Id == fromDoc.Id).Select(link => link.Id).ToArray();
            }
            else if (fromDoc is DeliveryOrders)
            {
                transferLinkIds = session.QueryInTransaction<SalesTransferLink>().Where(link => link.DeliveryOrderDetail.DeliveryOrder.Id == fromDoc.Id).Select(link => link.Id).ToArray();
            }

            // Returning early skips the four target queries when nothing was transferred from this
            // document.
            if (transferLinkIds == null || transferLinkIds.Length == 0)
                return string.Empty;

            // Will be referenced by Sales Order
            var SalesOrders = session.QueryInTransaction<SalesOrderDetails>().Where(so => transferLinkIds.Contains(so.TransferLink.Id)).Select(so => so.SalesOrder.SalesOrderCode).Distinct().ToArray();
            // Will be referenced by Delivery Order
            var deliveryOrders = session.QueryInTransaction<DeliveryOrderDetails>().Where(ord => transferLinkIds.Contains(ord.TransferLink.Id)).Select(ord => ord.DeliveryOrder.DeliveryOrderCode).Distinct().ToList();
            // Will be referenced by Sales Invoice
            var salesInvoices = session.QueryInTransaction<SalesInvoiceDetails>().Where(inv => transferLinkIds.Contains(inv.TransferLink.Id)).Select(inv => inv.SalesInvoice.SalesInvoiceCode).Distinct().ToList();
            // Will be referenced by Cash Sales
            var cashSales = session.QueryInTransaction<CashSalesDetails>().Where(cs => transferLinkIds.Contains(cs.TransferLink.Id)).Select(cs => cs.CashSales.CashSalesCode).Distinct().ToList();

            // Codes are grouped by target type: sales orders, delivery orders, sales invoices,
            // cash sales, with nulls dropped.
            var transferTo = string.Join(", ", SalesOrders.Concat(deliveryOrders).Concat(salesInvoices).Concat(cashSales).Where(o => o != null));

            return transferTo;
        }

        /// <summary>
        /// Lists the purchase orders created from a sales order's lines through the
        /// sales-to-purchase link; other sales documents get an empty string.
        /// </summary>
        public static string GetSalesTransferToPurchaseInfo(Session session, SalesBaseObject fromDoc)
        {
            // Transfer Link IDs.
            Guid[] transferLinkIds = null;
            // Only sales orders are matched here.
            if (fromDoc is SalesOrders)
            {
                transferLinkIds = session.QueryInTransaction<SOTOPOTransferLink>().Where(link => link.SalesOrderDetails.SalesOrder.Id == fromDoc.Id).Select(link => link.Id).ToArray();
            }

            if (transferLinkIds == null || transferLinkIds.Length == 0)
                return string.Empty;

            // Will be referenced by Purchase Order
            var SalesOrders = session.QueryInTransaction<PurchaseOrderDetails>().Where(po => transferLinkIds.Contains(po.SOTOPOTransferLink.Id)).Select(po => po.PurchaseOrder.PurchaseOrderCode).Distinct().ToArray();

            var transferTo = string.Join(", ", SalesOrders.Where(o => o != null));

            return transferTo;
        }
        #endregion

        #region Stock

        /// <summary>
        /// Lists the stock-in documents created from this stock-out's lines; a null document gives
        /// an empty string.
        /// </summary>
        public static string GetStockTransferToInfo(Session session, StockOuts fromDoc)
        {
            Guid[] transferLinkIds = null;

            if (fromDoc != null)
                transferLinkIds = session.QueryInTransaction<StockTransferLink>().Where(link => link.StockOutDetail.StockOut.Id == fromDoc.Id).Select(link => link.Id).ToArray();

            if (transferLinkIds == null || transferLinkIds.Length == 0)
                return string.Empty;

            // The variable holds stock-in codes, matched by the stock-in detail's transfer link.
            var SalesOrders = session.QueryInTransaction<StockInDetails>().Where(so => transferLinkIds.Contains(so.TransferLink.Id)).Select(so => so.StockIn.StockInCode).Distinct().ToArray();

            var transferTo = string.Join(", ", SalesOrders.Where(o => o != null));

            return transferTo;
        }

        /// <summary>
        /// Lists the assembly documents created from this assembly order's lines; a null document
        /// gives an empty string.
        /// </summary>
        public static string GetStockTransferToInfo(Session session, StockAssemblyOrder fromDoc)
        {
            Guid[] transferLinkIds = null;

            if (fromDoc != null)
                transferLinkIds = session.QueryInTransaction<StockTransferLink>().Where(link => link.StockAssemblyOrderDetail.StockAssemblyOrder.Id == fromDoc.Id).Select(link => link.Id).ToArray();

            if (transferLinkIds == null || transferLinkIds.Length == 0)
                return string.Empty;

            // The variable holds assembly codes taken from assembly details linked to this order.
            var SalesOrders = session.QueryInTransaction<StockAssemblyDetail>().Where(so => transferLinkIds.Contains(so.TransferLink.Id)).Select(so => so.StockAssembly.AssemblyCode).Distinct().ToArray();

            var transferTo = string.Join(", ", SalesOrders.Where(o => o != null));

            return transferTo;
        }

        #endregion
    }
}
