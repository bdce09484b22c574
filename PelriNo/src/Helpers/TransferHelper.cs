/*
 * Copies stock lines from one document into another, links each new line back to its source line,
 * and removes those lines and links again. TransferDoc and TransferDocFromSalesToPurchases read
 * the source lines in Pos order through GetDocDetails and hand each line to a TransferItem
 * overload. That overload finds or creates the target row, copies writable members by reflection
 * over the XPO class metadata, and recalculates amounts when the quantity or unit of measure
 * changed. Bundled parents and their sub-items are matched through Guid maps, so a sub-item's row
 * can point at its parent's new row. TransferDocInfo and TransferDocInfoFromSales copy header
 * fields from the document that the first linked row points back to.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelriNo.BO;
using PelriNo.BO.Base;
using PelriNo.BO.BatchNumber;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Purchase;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Calculators;
using DevExpress.Xpo.Helpers;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Static and stateful: the processing list and the bundle map are shared by every caller in
    /// the process.
    /// </summary>
    public static class TransferHelper
    {
        /// <summary>
        /// Amount members that depend on quantity and UOM. They are copied from the source only
        /// when quantity and UOM are unchanged. Otherwise they are left out of the copy and
        /// computed again by Evaluator.
        /// </summary>
        private static readonly string[] RecalculateMembers = new string[]{
            "TaxAmount", "TaxAmountLocal", "Amount", "AmountLocal", "SubAmount", "SubAmountLocal", "DiscountAmount",
            "DiscountAmountLocal", "TaxExclusiveAmount", "TaxExclusiveAmountLocal", "NetAmount", "NetAmountLocal",
            "WTaxAmount", "WTaxAmountLocal",
        };

        /// <summary>
        /// Holds target rows while TransferItem is writing their members. Each row is added before
        /// the writes and removed in a finally block.
        /// </summary>
        readonly static List<object> processingObjects = new List<object>();
        public static List<object> ProcessingObjects { get => processingObjects; }

        /// <summary>
        /// A single evaluator shared by every call, used to recompute RecalculateMembers on a row
        /// after its quantity or UOM changed.
        /// </summary>
        static readonly ObjectEvaluator Evaluator = new ObjectEvaluator();
        /// <summary>
        /// Maps a bundled source line's Id to the Id of the target row created for it, and is
        /// filled by the TransferItem overloads. Entries persist across calls, because this class
        /// only ever adds to the map.
        /// </summary>
        static Dictionary<Guid, Guid> bundledItems = new Dictionary<Guid, Guid>();

        /// <summary>
        /// Transfers every source line of fromDoc into masterObject, skipping lines that are
        /// already fully cancelled or fully transferred. It then links bundle sub-item rows to
        /// their parent's row.
        /// </summary>
        public static void TransferDoc(Session session, ISupportInventoryTransferByDoc masterObject, IXPSimpleObject fromDoc)
        {
            // This local map is separate from the static field of the same name. It only relates
            // source Ids to target row Ids within this one call.
            Dictionary<Guid, Guid> bundledItems = new Dictionary<Guid, Guid>();
            // The lines arrive sorted by Pos. The bundle step below relies on a parent being
            // handled before its sub-items, so that the parent's Id is already in the map.
            IInventoryTransferFrom[] details = GetDocDetails(session, fromDoc);
            foreach (IInventoryTransferFrom detail in details)
            {
                if (detail is ISupportCancelledQty)
                {
                    // A line with some quantity cancelled and nothing left in balance has nothing
                    // to transfer.
                    if ((detail as ISupportCancelledQty).CancelledQty != 0 && (detail as ISupportCancelledQty).BalanceQty == 0)
                        continue;

                    // If the line has no UOM of its own, the stock item's base UOM is used.
                    UOMs uom = detail.UOM ?? detail.Stock?.BaseUOM;
                    if (uom != null)
                    {
                        // Remaining quantity in base units. Example: Rate 1, Qty 10, CancelledQty
                        // 4, Transferred 6 gives 1*(10-4)-6 = 0, so the line is skipped because
                        // part of it was already transferred.
                        decimal balQty = uom.Rate * (detail.Qty - (detail as ISupportCancelledQty).CancelledQty) - detail.Transferred;
                        if (detail.Transferred != 0 && balQty <= 0)
                            continue;
                    }
                }

                // Creates or updates the target row for this line.
                TransferItem(session, masterObject, detail);

                if (detail is DetailBaseObject dbo)
                {
                    // The master must expose exactly one public collection of
                    // IStockTransactionItem elements. Single throws if there are none or more than
                    // one.
                    XPMemberInfo collString = session.GetClassInfo(masterObject).Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
                    IList coll = (IList)collString.GetValue(masterObject);

                    // Finds the row just written, matching on source line, location, batch number
                    // and unit price. SingleOrDefault throws if more than one row matches.
                    IInventoryTransferTo row = coll.OfType<IInventoryTransferTo>().SingleOrDefault(o => o.TransferLink != null && o.TransferLink.GetSourceDetail() == detail
                                                        && o.StockLocation == detail.StockLocation && o.StockBatchNumber == detail.StockBatchNumber && o.UnitPrice == detail.UnitPrice);
                    XPBaseObject xpObj = row as XPBaseObject;
                    // For a bundle parent, its target row Id is recorded. For a sub-item, the row
                    // is flagged and pointed at the parent's target row when the parent has
                    // already been recorded.
                    if (dbo.IsBundled != null && dbo.IsBundled.Value && row != null)
                    {
                        Guid id = (Guid)xpObj.GetMemberValue("Id");
                        if (!bundledItems.ContainsKey(dbo.Id))
                            bundledItems.Add(dbo.Id, id);
                    }
                    else if (dbo.IsSubItem && row != null)
                    {
                        xpObj.SetMemberValue("IsSubItem", true);
                        if (bundledItems.ContainsKey(dbo.BundledTransactionId))
                            xpObj.SetMemberValue("BundledTransactionId", bundledItems[dbo.BundledTransactionId]);
                    }
                }
            }
        }

        /// <summary>
        /// Sales-to-purchases version of TransferDoc. It has no check for cancelled or fully
        /// transferred lines, and it matches rows on source line and unit price only.
        /// </summary>
        public static void TransferDocFromSalesToPurchases(Session session, ISupportInventoryTransferByDoc masterObject, IXPSimpleObject fromDoc)
        {
            Dictionary<Guid, Guid> bundledItems = new Dictionary<Guid, Guid>();
            IInventoryTransferFrom[] details = GetDocDetails(session, fromDoc);
            foreach (IInventoryTransferFrom detail in details)
            {
                // Creates or updates the purchase-side row for this line.
                TransferItemFromSalesToPurchases(session, masterObject, detail);

                if (detail is DetailBaseObject dbo)
                {
                    XPMemberInfo collString = session.GetClassInfo(masterObject).Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
                    IList coll = (IList)collString.GetValue(masterObject);

                    // Matching ignores location and batch number. SingleOrDefault throws if two
                    // rows for the same source line share a unit price.
                    IInventorySOtoPOTransferTo row = coll.OfType<IInventorySOtoPOTransferTo>().SingleOrDefault(o => o.TransferLink != null && o.TransferLink.GetSourceDetail() == detail && o.UnitPrice == detail.UnitPrice);
                    XPBaseObject xpObj = row as XPBaseObject;
                    // Same bundle handling as TransferDoc: the parent row's Id is recorded, and
                    // each sub-item row is pointed at it.
                    if (dbo.IsBundled != null && dbo.IsBundled.Value && row != null)
                    {
                        Guid id = (Guid)xpObj.GetMemberValue("Id");
                        if (!bundledItems.ContainsKey(dbo.Id))
                            bundledItems.Add(dbo.Id, id);
                    }
                    else if (dbo.IsSubItem && row != null)
                    {
                        xpObj.SetMemberValue("IsSubItem", true);
                        if (bundledItems.ContainsKey(dbo.BundledTransactionId))
                            xpObj.SetMemberValue("BundledTransactionId", bundledItems[dbo.BundledTransactionId]);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the target row of each source line in fromDoc. Each call to RemoveItem renumbers
        /// the remaining rows.
        /// </summary>
        public static void RemoveDoc(Session session, ISupportInventoryTransferByDoc masterObject, IXPSimpleObject fromDoc)
        {
            IInventoryTransferFrom[] details = GetDocDetails(session, fromDoc);

            foreach (IInventoryTransferFrom detail in details)
            {
                RemoveItem(session, masterObject, detail);
            }
        }

        /// <summary>
        /// Works out the quantity still open on a source line and its UOM, then calls the full
        /// TransferItem overload.
        /// </summary>
        public static void TransferItem(Session session, ISupportInventoryTransferByDoc masterObject, IInventoryTransferFrom fromDetailObject)
        {
            UOMs uom = fromDetailObject.UOM;
            decimal qty = fromDetailObject.Qty;
            StockLocations location = fromDetailObject.StockLocation;
            StockBatchNumbers batchNo = fromDetailObject.StockBatchNumber;
            decimal unitPrice = fromDetailObject.UnitPrice;
            if (fromDetailObject is ISupportCancelledQty)
            {
                decimal cancelledQty = (fromDetailObject as ISupportCancelledQty).CancelledQty;
                // The cancelled quantity is taken off before the transferred amount is compared.
                qty -= cancelledQty;
            }
            // Transferred is kept in base units, so the remaining quantity is converted. Example:
            // Rate 12, Qty 10, CancelledQty 2 leaves qty 8. With Transferred 36, the result is
            // (12*8-36)/12 = 5 in the line's UOM.
            if (fromDetailObject.Transferred > 0 && uom != null)
            {
                if (uom.Rate > 0)
                    qty = (uom.Rate * qty - fromDetailObject.Transferred) / uom.Rate;
                else
                {
                    // With a rate of zero or less, the remainder is kept as a base-unit figure and
                    // the UOM switches to the stock's base UOM. Stock must be non-null here.
                    qty = uom.Rate * qty - fromDetailObject.Transferred;
                    uom = fromDetailObject.Stock.BaseUOM;
                }
            }
            // When qty is 0, the inner test is true only if Transferred is not 0. Such a line is
            // skipped when it has a stock item whose ItemTypeCode is null. A zero-qty line that
            // was never transferred still goes through.
            if (fromDetailObject.Stock != null && qty == 0)
            {
                if (!(qty == 0 && fromDetailObject.Transferred == 0) && fromDetailObject.Stock.ItemTypeCode == null)
                    return;
            }

            TransferItem(session, masterObject, fromDetailObject, uom, qty, location, batchNo, unitPrice);
        }

        /// <summary>
        /// Same quantity calculation as TransferItem, but without batch numbers and without
        /// skipping zero quantities.
        /// </summary>
        public static void TransferItemFromSalesToPurchases(Session session, ISupportInventoryTransferByDoc masterObject, IInventoryTransferFrom fromDetailObject)
        {
            UOMs uom = fromDetailObject.UOM;
            decimal qty = fromDetailObject.Qty;
            StockLocations location = fromDetailObject.StockLocation;
            decimal unitPrice = fromDetailObject.UnitPrice;
            if (fromDetailObject is ISupportCancelledQty)
            {
                decimal cancelledQty = (fromDetailObject as ISupportCancelledQty).CancelledQty;
                qty -= cancelledQty;
            }
            // Converts the remainder in the same way as TransferItem. Example: Rate 6, qty 4,
            // Transferred 12 gives (24-12)/6 = 2.
            if (fromDetailObject.Transferred > 0 && uom != null)
            {
                if (uom.Rate > 0)
                    qty = (uom.Rate * qty - fromDetailObject.Transferred) / uom.Rate;
                else
                {
                    qty = uom.Rate * qty - fromDetailObject.Transferred;
                    uom = fromDetailObject.Stock.BaseUOM;
                }
            }

            TransferItemFromSalesToPurchases(session, masterObject, fromDetailObject, uom, qty, location, unitPrice);
        }

        /// <summary>
        /// Core transfer step. It finds an existing linked row or creates a new one with a link
        /// object, sets its identity fields, then copies the remaining writable members from the
        /// source. The copy runs on new rows and on existing ones alike. Quantity, UOM and location
        /// are set only on new rows.
        /// </summary>
        public static void TransferItem(Session session, ISupportInventoryTransferByDoc masterObject,
            IStockTransactionItem fromDetailObject, UOMs UOM, decimal qty, StockLocations location, StockBatchNumbers batchNo, decimal unitPrice, bool isPartialTransfer = false)
        {
            XPClassInfo masterClass = session.GetClassInfo(masterObject);
            // The target collection and its element class are found through metadata, so this
            // works for any master type with exactly one stock-item collection.
            XPMemberInfo collString = masterClass.Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
            XPClassInfo detailClass = collString.CollectionElementType;
            // The link object's class is the declared type of the detail class's TransferLink
            // member, so GetMember throws if the detail class has no such member.
            XPClassInfo linkClass = session.GetClassInfo(detailClass.GetMember("TransferLink").MemberType);
            IList coll = (IList)collString.GetValue(masterObject);

            // Matches an existing row on source line, location, batch and unit price. The same
            // source line can therefore own several rows that differ in price or location.
            IInventoryTransferTo row = coll.OfType<IInventoryTransferTo>().FirstOrDefault(o => o.TransferLink != null && o.TransferLink.GetSourceDetail() == fromDetailObject
                                                && o.StockLocation == location && o.StockBatchNumber == batchNo && o.UnitPrice == unitPrice);
            bool? isBundled = null;
            if (fromDetailObject is DetailBaseObject)
                isBundled = (fromDetailObject as DetailBaseObject).IsBundled;

            // A row that already exists is reused unless this is a partial transfer and the
            // AllowedMultipleRowTransfers setting (default false) is on. In that case a fresh row
            // is always added.
            bool isNewRow = row == null || (isPartialTransfer && SystemData.GetSystemData<bool>(session, "AllowedMultipleRowTransfers", false));
            if (isNewRow)
            {
                row = (IInventoryTransferTo)detailClass.CreateNewObject(session);
                XPMemberInfo posString = detailClass.FindMember("Pos");
                // The row is added before Pos is set, so Pos equals the new collection size.
                // Example: with three rows already present, the new row gets Pos 4.
                coll.Add(row);
                if (posString != null)
                    posString.SetValue(row, coll.Count);

                IInventoryTransferLink link = (IInventoryTransferLink)linkClass.CreateNewObject(session);
                // The link records the source line, which GetSourceDetail and GetSourceDocument
                // later return.
                link.LinkSource(fromDetailObject);
                row.TransferLink = link;
            }

            // The source line's tax-inclusive flag is written to the master header when the header
            // has that member. A later line overwrites the value set by an earlier one.
            if (fromDetailObject is ITaxInclusive)
            {
                ITaxInclusive fromInventory = (ITaxInclusive)fromDetailObject;

                XPMemberInfo toMemberInfo = masterClass.FindMember("IsTaxInclusive");
                if (toMemberInfo != null)
                    toMemberInfo.SetValue(masterObject, fromInventory.IsTaxInclusive);
            }

            // The row is listed in ProcessingObjects while its members change. The finally block
            // removes it even if a setter or the copy throws.
            ProcessingObjects.Add(row);
            try
            {
                ((XPBaseObject)row).SetMemberValue("Stock", fromDetailObject.Stock);

                // Quantity, UOM, location and batch are written only on creation. An existing
                // matched row keeps its own quantity.
                if (isNewRow)
                {
                    ((XPBaseObject)row).SetMemberValue("UOM", UOM);
                    ((XPBaseObject)row).SetMemberValue("Qty", qty);
                    ((XPBaseObject)row).SetMemberValue("StockLocation", location);
                    // Not every detail class has a batch number, so the member is looked up first.
                    if (detailClass.FindMember("StockBatchNumber") != null)
                        ((XPBaseObject)row).SetMemberValue("StockBatchNumber", batchNo);

                    if (row is DetailBaseObject && fromDetailObject is DetailBaseObject)
                    {
                        // A bundled source line records its new row's Id in the static map. A
                        // sub-item row takes its parent's row Id from that map when the parent is
                        // already there.
                        if (isBundled != null && isBundled == true)
                        {
                            Guid id = (row as DetailBaseObject).Id;
                            if (!bundledItems.ContainsKey((fromDetailObject as DetailBaseObject).Id))
                                bundledItems.Add((fromDetailObject as DetailBaseObject).Id, id);
                        }
                        else if ((fromDetailObject as DetailBaseObject).IsSubItem)
                        {
                            ((XPBaseObject)row).SetMemberValue("IsSubItem", true);
                            if (bundledItems.ContainsKey((fromDetailObject as DetailBaseObject).BundledTransactionId))
                                ((XPBaseObject)row).SetMemberValue("BundledTransactionId", bundledItems[(fromDetailObject as DetailBaseObject).BundledTransactionId]);
                        }
                    }

                    if (fromDetailObject is IPackingUOM fromDetailObjectPackingUOM && row is IPackingUOM rowPackingUOM)
                    {
                        ((XPBaseObject)row).SetMemberValue("PackingUOM", fromDetailObjectPackingUOM.PackingUOM);
                        // Packing data is copied only when PackingQty is non-zero, which also
                        // keeps the division below from dividing by zero.
                        if (fromDetailObjectPackingUOM.PackingQty != 0)
                        {
                            ((XPBaseObject)row).SetMemberValue("PackingQty", fromDetailObjectPackingUOM.PackingQty);
                            // Each row kind (sales, purchase or stock) has its own setting, and
                            // each defaults to true. When the setting is on, Packing is derived
                            // from the transferred qty; otherwise the source's Packing is copied.
                            if ((row is IIsSalesType && SystemData.GetSystemData<bool>(session, "AutoRecalculatePackingSales", true)) ||
                                (row is IIsPurchaseType && SystemData.GetSystemData<bool>(session, "AutoRecalculatePackingPurchase", true)) ||
                                (row is IIsStockType && SystemData.GetSystemData<bool>(session, "AutoRecalculatePackingStock", true)))
                            {
                                // Example: qty 24 with PackingQty 6 gives Packing 4.
                                decimal packing = qty / fromDetailObjectPackingUOM.PackingQty;
                                ((XPBaseObject)row).SetMemberValue("Packing", packing);
                            }
                            else
                            {
                                ((XPBaseObject)row).SetMemberValue("Packing", fromDetailObjectPackingUOM.Packing);
                            }
                        }
                    }

                    if (fromDetailObject is IStockSubcode && row is IStockSubcode)
                    {
                        ((XPBaseObject)row).SetMemberValue("StockSubcode", (fromDetailObject as IStockSubcode).StockSubcode);
                    }

                }

                // New rows take the source price, and so do bundled lines, even on an existing
                // row.
                if (isNewRow || (isBundled != null && isBundled == true))
                    row.UnitPrice = fromDetailObject.UnitPrice;

                // If the UOM or quantity differs from the source line, its amounts no longer apply
                // to the row. Partial transfers and UOM fallbacks both take this path.
                bool recalc = (UOM != fromDetailObject.UOM || qty != fromDetailObject.Qty);
                // These members were set above or belong only to the source line, so the generic
                // copy must not overwrite them.
                List<string> excludeMembers = new List<string>(new string[] {
                        "Stock", "UOM", "Qty", "UnitPrice", "Pos", "Transferred", "StockLocation", "BundledTransactionId",
                        "IsSubItem", "CancelledQty", "StockBatchNumber", "IsBatchNoRequired", "ProgressInvoicingRate", "PackingUOM","PackingQty","Packing",
                        "StockSubcode", "StockType"
                    });
                if (recalc)
                {
                    excludeMembers.AddRange(RecalculateMembers);
                }

                // Copies writable, public, non-key members. It leaves out references back to the
                // master type, UOM-typed members, link members, and aggregated members that are
                // not collections.
                var trfMembers = detailClass.Members.Where(o => !o.IsReadOnly &&
                    o.IsPublic && o.MemberType != masterObject.GetType() && o.MemberType != typeof(UOMs) &&
                    !o.IsKey && !excludeMembers.Contains(o.Name) &&
                    !typeof(IInventoryTransferLink).IsAssignableFrom(o.MemberType) &&
                    (!o.IsAggregated || o.IsCollection)).ToArray();
                row.CopyFrom((IXPSimpleObject)fromDetailObject, trfMembers);
                if (recalc)
                    Evaluator.Recalculate(row, RecalculateMembers);
            }
            finally
            {
                ProcessingObjects.Remove(row);
            }

        }

        /// <summary>
        /// Sales-to-purchases version of the core step. It has no batch number, packing or subcode
        /// handling, and rows are matched on source line and unit price only.
        /// </summary>
        public static void TransferItemFromSalesToPurchases(Session session, ISupportInventoryTransferByDoc masterObject,
            IStockTransactionItem fromDetailObject, UOMs UOM, decimal qty, StockLocations location, decimal unitPrice, bool isPartialTransfer = false)
        {
            XPClassInfo masterClass = session.GetClassInfo(masterObject);
            XPMemberInfo collString = masterClass.Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
            XPClassInfo detailClass = collString.CollectionElementType;
            // The link class comes from the detail class's SOTOPOTransferLink member, so the
            // detail class must declare it.
            XPClassInfo linkClass = session.GetClassInfo(detailClass.GetMember("SOTOPOTransferLink").MemberType);
            IList coll = (IList)collString.GetValue(masterObject);

            // An existing row is reused when the same source line already has a row at this unit
            // price.
            IInventorySOtoPOTransferTo row = coll.OfType<IInventorySOtoPOTransferTo>().FirstOrDefault(o => o.TransferLink != null && o.TransferLink.GetSourceDetail() == fromDetailObject && o.UnitPrice == unitPrice);
            bool? isBundled = null;
            if (fromDetailObject is DetailBaseObject)
                isBundled = (fromDetailObject as DetailBaseObject).IsBundled;

            // Same new-row rule as TransferItem. A partial transfer creates a new row only when
            // AllowedMultipleRowTransfers is on.
            bool isNewRow = row == null || (isPartialTransfer && SystemData.GetSystemData<bool>(session, "AllowedMultipleRowTransfers", false));
            if (isNewRow)
            {
                row = (IInventorySOtoPOTransferTo)detailClass.CreateNewObject(session);
                XPMemberInfo posString = detailClass.FindMember("Pos");
                // Adding the row first makes Pos equal to the new collection size.
                coll.Add(row);
                if (posString != null)
                    posString.SetValue(row, coll.Count);

                IInventoryTransferLink link = (IInventoryTransferLink)linkClass.CreateNewObject(session);
                link.LinkSource(fromDetailObject);
                row.TransferLink = link;
            }

            // Same header tax-inclusive copy as in TransferItem.
            if (fromDetailObject is ITaxInclusive)
            {
                ITaxInclusive fromInventory = (ITaxInclusive)fromDetailObject;

                XPMemberInfo toMemberInfo = masterClass.FindMember("IsTaxInclusive");
                if (toMemberInfo != null)
                    toMemberInfo.SetValue(masterObject, fromInventory.IsTaxInclusive);
            }

            // The row is listed while it is being filled and removed in finally.
            ProcessingObjects.Add(row);
            try
            {
                ((XPBaseObject)row).SetMemberValue("Stock", fromDetailObject.Stock);

                if (isNewRow)
                {
                    ((XPBaseObject)row).SetMemberValue("UOM", UOM);
                    ((XPBaseObject)row).SetMemberValue("Qty", qty);
                    ((XPBaseObject)row).SetMemberValue("StockLocation", location);

                    // Same bundle mapping as TransferItem, using the shared static map.
                    if (row is DetailBaseObject && fromDetailObject is DetailBaseObject)
                    {
                        if (isBundled != null && isBundled == true)
                        {
                            Guid id = (row as DetailBaseObject).Id;
                            if (!bundledItems.ContainsKey((fromDetailObject as DetailBaseObject).Id))
                                bundledItems.Add((fromDetailObject as DetailBaseObject).Id, id);
                        }
                        else if ((fromDetailObject as DetailBaseObject).IsSubItem)
                        {
                            ((XPBaseObject)row).SetMemberValue("IsSubItem", true);
                            if (bundledItems.ContainsKey((fromDetailObject as DetailBaseObject).BundledTransactionId))
                                ((XPBaseObject)row).SetMemberValue("BundledTransactionId", bundledItems[(fromDetailObject as DetailBaseObject).BundledTransactionId]);
                        }
                    }
                }

                if (isNewRow || (isBundled != null && isBundled == true))
                    row.UnitPrice = fromDetailObject.UnitPrice;

                // Amounts are recalculated instead of copied when the UOM or quantity differs from
                // the source.
                bool recalc = (UOM != fromDetailObject.UOM || qty != fromDetailObject.Qty);
                // A shorter exclusion list than TransferItem: batch number, packing and subcode
                // members are not excluded here.
                List<string> excludeMembers = new List<string>(new string[] {
                        "Stock", "UOM", "Qty", "UnitPrice", "Pos", "Transferred", "StockLocation", "BundledTransactionId",
                        "IsSubItem", "CancelledQty", "IsBatchNoRequired"
                    });
                if (recalc)
                {
                    excludeMembers.AddRange(RecalculateMembers);
                }

                // Member filter as in TransferItem, but it excludes members typed as
                // IInventorySOtoPOTransferTo instead of link types.
                var trfMembers = detailClass.Members.Where(o => !o.IsReadOnly &&
                    o.IsPublic && o.MemberType != masterObject.GetType() && o.MemberType != typeof(UOMs) &&
                    !o.IsKey && !excludeMembers.Contains(o.Name) &&
                    !typeof(IInventorySOtoPOTransferTo).IsAssignableFrom(o.MemberType) &&
                    (!o.IsAggregated || o.IsCollection)).ToArray();
                row.CopyFrom((IXPSimpleObject)fromDetailObject, trfMembers);
                if (recalc)
                    Evaluator.Recalculate(row, RecalculateMembers);
            }
            finally
            {
                ProcessingObjects.Remove(row);
            }
        }

        /// <summary>
        /// Clears the given sales-to-purchase link from every purchase order line that refers to
        /// it. It then rebuilds each affected order's TransferFromSOInfo from its remaining
        /// sales-linked rows.
        /// </summary>
        public static void RemoveSOTOPOLink(Session session, SOTOPOTransferLink SOToPOlinks)
        {
            // The query runs against the database through XPQuery. Each use of PO_Details (Any and
            // the foreach) evaluates it again.
            IQueryable<PurchaseOrderDetails> PO_Details = new XPQuery<PurchaseOrderDetails>(session).Where(o => o.SOTOPOTransferLink.Id == SOToPOlinks.Id);

            if (PO_Details.Any())
            {
                foreach (PurchaseOrderDetails obj in PO_Details)
                {
                    obj.SOTOPOTransferLink = null;

                    if (obj.PurchaseOrder != null)
                    {
                        IEnumerable<IInventorySOtoPOTransferTo> Links = ((IMasterObject)obj.PurchaseOrder).DetailsCollection.OfType<IInventorySOtoPOTransferTo>();
                        // A null header value is treated as empty, so the comparison below does
                        // not count null against an empty result as a change.
                        string sOInfo = ((ITransferFromSalesInfo)obj.PurchaseOrder).TransferFromSOInfo ?? string.Empty;
                        string salesOrderInfo = TransferInfoHelper.GetTransferFromSalesInfo(Links);

                        // The header is assigned only when its text actually differs.
                        if (sOInfo != salesOrderInfo)
                            ((ITransferFromSalesInfo)obj.PurchaseOrder).TransferFromSOInfo = salesOrderInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the target row linked to one source line, together with its link object, then
        /// renumbers Pos over what remains.
        /// </summary>
        public static void RemoveItem(Session session, ISupportInventoryTransferByDoc masterObject, IInventoryTransferFrom fromDetailObject)
        {
            XPClassInfo masterClass = session.GetClassInfo(masterObject);
            XPMemberInfo collString = masterClass.Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
            IList coll = (IList)collString.GetValue(masterObject);

            // Uses the same match as TransferDoc: source line, location, batch and unit price.
            // SingleOrDefault throws if several rows match.
            IInventoryTransferTo row = coll.OfType<IInventoryTransferTo>().SingleOrDefault(o => o.TransferLink != null && o.TransferLink.GetSourceDetail() == fromDetailObject
                                                && o.StockLocation == fromDetailObject.StockLocation && o.StockBatchNumber == fromDetailObject.StockBatchNumber && o.UnitPrice == fromDetailObject.UnitPrice);
            if (row != null)
            {
                session.Delete(row);
                // The link is read from the row after the row is marked deleted. Both are deleted
                // in the session, and the row is also taken out of the in-memory collection.
                session.Delete(row.TransferLink);
                coll.Remove(row);
            }
            // Renumbering runs even when no row matched, so Pos gaps left by other edits are
            // closed too.
            ObjectPositionHelper.SyncPosition(coll.OfType<IPosition>());
        }

        /// <summary>
        /// Sales-to-purchases removal. Rows are matched on source line and unit price only, then
        /// deleted and renumbered as in RemoveItem.
        /// </summary>
        public static void RemoveItemTransferFromSalesToPurchases(Session session, ISupportInventoryTransferByDoc masterObject, IInventoryTransferFrom fromDetailObject)
        {
            XPClassInfo masterClass = session.GetClassInfo(masterObject);
            XPMemberInfo collString = masterClass.Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
            IList coll = (IList)collString.GetValue(masterObject);

            IInventorySOtoPOTransferTo row = coll.OfType<IInventorySOtoPOTransferTo>().SingleOrDefault(o => o.TransferLink != null && o.TransferLink.GetSourceDetail() == fromDetailObject && o.UnitPrice == fromDetailObject.UnitPrice);
            if (row != null)
            {
                session.Delete(row);
                session.Delete(row.TransferLink);
                coll.Remove(row);
            }
            ObjectPositionHelper.SyncPosition(coll.OfType<IPosition>());
        }

        /// <summary>
        /// Returns the lines of fromDoc's single stock-item collection, sorted by Pos. Every
        /// element must be both IInventoryTransferFrom and IPosition, or the cast throws.
        /// </summary>
        public static IInventoryTransferFrom[] GetDocDetails(Session session, IXPSimpleObject fromDoc)
        {
            XPMemberInfo fromCollString = session.GetClassInfo(fromDoc).Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
            XPBaseCollection fromColl = (XPBaseCollection)fromCollString.GetValue(fromDoc);
            IInventoryTransferFrom[] details = fromColl.Cast<IInventoryTransferFrom>().OrderBy(o => ((IPosition)o).Pos).ToArray();
            return details;
        }

        /// <summary>
        /// Copies header fields into masterObject from the source document of the first linked row.
        /// Nothing is copied when no row has a link or the link has no source document.
        /// </summary>
        public static void TransferDocInfo(Session session, IXPSimpleObject masterObject)
        {
            XPClassInfo masterClass = session.GetClassInfo(masterObject);
            XPMemberInfo collString = masterClass.Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
            IList coll = (IList)collString.GetValue(masterObject);

            // Cast throws if any element of the collection is not IInventoryTransferTo.
            IInventoryTransferLink link = coll.Cast<IInventoryTransferTo>().Where(o => o.TransferLink != null).Select(o => o.TransferLink).FirstOrDefault();
            if (link != null)
            {
                object fromDoc = link.GetSourceDocument();
                if (fromDoc != null)
                    CopyDocumentInfo(masterObject, (IXPSimpleObject)fromDoc);
            }
        }

        /// <summary>
        /// Same as TransferDocInfo for sales-to-purchase rows, copying through
        /// CopyDocumentInfoFromSales.
        /// </summary>
        public static void TransferDocInfoFromSales(Session session, IXPSimpleObject masterObject)
        {
            XPClassInfo masterClass = session.GetClassInfo(masterObject);
            XPMemberInfo collString = masterClass.Members.Single(o => o.IsPublic && o.IsCollection && typeof(IStockTransactionItem).IsAssignableFrom(o.CollectionElementType.ClassType));
            IList coll = (IList)collString.GetValue(masterObject);

            IInventoryTransferLink link = coll.Cast<IInventorySOtoPOTransferTo>().Where(o => o.TransferLink != null).Select(o => o.TransferLink).FirstOrDefault();
            if (link != null)
            {
                object fromDoc = link.GetSourceDocument();
                if (fromDoc != null)
                    CopyDocumentInfoFromSales(masterObject, (IXPSimpleObject)fromDoc);
            }
        }

        /// <summary>
        /// Copies the plain persistent scalar fields from one document header to another. Totals
        /// and transfer-info fields stay as they are.
        /// </summary>
        static void CopyDocumentInfo(IXPSimpleObject toDoc, IXPSimpleObject fromDoc)
        {
            string[] excludeMembers = new string[]{"TaxDate", "TotalAmount","NetTotalAmountLocal", "NetTotalAmount", "TotalAmountLocal", "TaxTotalAmount", "TaxTotalAmountLocal",
                "SubtotalAmount", "SubtotalAmountLocal", "TaxExclusiveTotalAmount", "TaxExclusiveTotalAmountLocal", "RoundingAdjustment", "RoundingAdjustmentLocal",
                "DiscountAmount", "DiscountAmountLocal","TransferFromInfo", "TransferToInfo" };

            // For a purchase requisition with no creditor, the list is replaced, not extended. In
            // that case only the creditor, contact and currency fields are held back, so the
            // target keeps its own supplier details.
            if(fromDoc is PurchaseRequisitions)
            {
                XPMemberInfo creditor = fromDoc.ClassInfo.FindMember("Creditor");
                var creditValue = creditor.GetValue(fromDoc);
                if (creditValue == null)
                    excludeMembers = new string[]{"Creditor", "CreditorName", "Address1", "Address2", "Address3", "Address4", "Attention", "Fax", "Phone", "Purchaser", "Term",
                                                  "Currency","CurrencyRate" };
            }

            // Associations, collections, aggregated, key and read-only members are never copied,
            // whatever the exclusion list holds.
            IEnumerable<XPMemberInfo> fromMembers = fromDoc.ClassInfo.Members.Where(o =>
                !o.IsAssociation && !o.IsReadOnly && !o.IsKey && !o.IsCollection && !o.IsAggregated &&
                o.IsPersistent && !excludeMembers.Contains(o.Name));


            toDoc.CopyFrom(fromDoc, fromMembers);
        }

        /// <summary>
        /// Matches CopyDocumentInfo in its exclusions, requisition rule and member filter.
        /// </summary>
        static void CopyDocumentInfoFromSales(IXPSimpleObject toDoc, IXPSimpleObject fromDoc)
        {
            string[] excludeMembers = new string[]{"TaxDate", "TotalAmount","NetTotalAmountLocal", "NetTotalAmount", "TotalAmountLocal", "TaxTotalAmount", "TaxTotalAmountLocal",
                "SubtotalAmount", "SubtotalAmountLocal", "TaxExclusiveTotalAmount", "TaxExclusiveTotalAmountLocal", "RoundingAdjustment", "RoundingAdjustmentLocal",
                "DiscountAmount", "DiscountAmountLocal","TransferFromInfo", "TransferToInfo" };

            // A purchase requisition without a creditor swaps the exclusion list for the creditor
            // and contact fields, as in CopyDocumentInfo.
            if (fromDoc is PurchaseRequisitions)
            {
                XPMemberInfo creditor = fromDoc.ClassInfo.FindMember("Creditor");
                var creditValue = creditor.GetValue(fromDoc);
                if (creditValue == null)
                    excludeMembers = new string[]{"Creditor", "CreditorName", "Address1", "Address2", "Address3", "Address4", "Attention", "Fax", "Phone", "Purchaser", "Term",
                                                  "Currency","CurrencyRate" };
            }

            // Only persistent, writable, non-key scalar members that are not on the exclusion list
            // are copied.
            IEnumerable<XPMemberInfo> fromMembers = fromDoc.ClassInfo.Members.Where(o =>
                !o.IsAssociation && !o.IsReadOnly && !o.IsKey && !o.IsCollection && !o.IsAggregated &&
                o.IsPersistent && !excludeMembers.Contains(o.Name));


            toDoc.CopyFrom(fromDoc, fromMembers);
        }
    }
}
