/*
 * Keeps a persistent link from a document line to one source line (a quotation, sales order or
 * delivery order detail), together with the quantity moved from it in base units. LinkSource sets
 * the detail reference and SourceKey together. Balance uses SourceKey to total the other links
 * drawn from the same source. UpdateTransferred runs on every save and delete and writes the
 * running total and progress rate back to the source detail. GetRelatedLinks gathers the links
 * touching a document. SalesTransferPath follows detail links backwards to find the originating
 * quotation, sales order and delivery order.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.Xpo;
using Newtonsoft.Json;
using PelriNo.BO.Sales;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.Inventory
{
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    public class SalesTransferLink : XPBaseObject, IInventoryTransferLink, IKivSerializable
    {
        public SalesTransferLink(Session session) : base(session) { }
        /// <summary>
        /// Combines two sets: persisted links whose source detail belongs to doc, matched by
        /// document Id, and the TransferLink held by each of doc's own details when doc implements
        /// ISupportInventoryTransferByDoc. The query step runs only for saved Quotations,
        /// SalesOrders or DeliveryOrders; any other type starts from an empty list. The Cast throws
        /// if a detail's link is not a SalesTransferLink.
        /// </summary>
        public static ICollection<SalesTransferLink> GetRelatedLinks(SalesBaseObject doc)
        {
            Session session = doc.Session;
            List<SalesTransferLink> result = new List<SalesTransferLink>();
            // A new document has nothing persisted that could point at it, so the query is
            // skipped.
            if (!session.IsNewObject(doc))
            {
                if (doc is Quotations)
                {
                    result = session.QueryInTransaction<SalesTransferLink>()
                        .Where(o => o.QuotationDetail.Quotation.Id == doc.Id).ToList();
                }
                else if (doc is SalesOrders)
                {
                    result = session.QueryInTransaction<SalesTransferLink>()
                        .Where(o => o.SalesOrderDetail.SalesOrder.Id == doc.Id).ToList();
                }
                else if (doc is DeliveryOrders)
                {
                    result = session.QueryInTransaction<SalesTransferLink>()
                        .Where(o => o.DeliveryOrderDetail.DeliveryOrder.Id == doc.Id).ToList();
                }
            }
            if (doc is ISupportInventoryTransferByDoc)
            {
                result.AddRange(((ISupportInventoryTransferByDoc)doc).Details
                    .Where(o => o.TransferLink != null)
                    .Select(o => o.TransferLink)
                    .Cast<SalesTransferLink>().ToArray());
            }
            return result;
        }
        private SalesTransferPath _TransferPath;
        private Guid _Id;
        private QuotationDetails _QuotationDetail;
        private SalesOrderDetails _SalesOrderDetail;
        private DeliveryOrderDetails _DeliveryOrderDetail;
        private Guid _SourceKey;
        private decimal _TransferredBaseUnit;
        /// <summary>
        /// Server-side form of the source document code, usable in criteria and sorting. It checks
        /// the details in the same order as GetSourceDetail.
        /// </summary>
        [PersistentAlias("Iif(Not IsNull(QuotationDetail), QuotationDetail.Quotation.QuotationCode, Iif(Not IsNull(SalesOrderDetail), SalesOrderDetail.SalesOrder.SalesOrderCode, DeliveryOrderDetail.DeliveryOrder.DeliveryOrderCode))")]
        [Browsable(false)]
        public string FromDocCode
        {
            get { return EvaluateAlias(nameof(FromDocCode)) as string; }
        }
        /// <summary>
        /// Besides the key attribute, AfterConstruction assigns a Guid, so the key exists before
        /// the first save.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }
        public QuotationDetails QuotationDetail
        {
            get { return _QuotationDetail; }
            set
            {
                SetPropertyValue(nameof(QuotationDetail), ref _QuotationDetail, value);
            }
        }
        public SalesOrderDetails SalesOrderDetail
        {
            get { return _SalesOrderDetail; }
            set
            {
                SetPropertyValue(nameof(SalesOrderDetail), ref _SalesOrderDetail, value);
            }
        }
        public DeliveryOrderDetails DeliveryOrderDetail
        {
            get { return _DeliveryOrderDetail; }
            set
            {
                SetPropertyValue(nameof(DeliveryOrderDetail), ref _DeliveryOrderDetail, value);
            }
        }
        /// <summary>
        /// Uses the same precedence as GetSourceDocument, typed as IDocBase.
        /// </summary>
        public IDocBase SourceDocument
        {
            get
            {
                if (QuotationDetail != null)
                    return QuotationDetail.Quotation;
                if (SalesOrderDetail != null)
                    return SalesOrderDetail.SalesOrder;
                if (DeliveryOrderDetail != null)
                    return DeliveryOrderDetail.DeliveryOrder;
                return null;
            }
        }
        [PersistentAlias("SourceDocument"), Browsable(false)]
        public IDocBase SourceDoc
        {
            get { return (IDocBase)EvaluateAlias(nameof(SourceDoc)); }
        }
        /// <summary>
        /// Holds the Id of whichever detail LinkSource attached. This lets Balance find sibling
        /// links with one indexed column whatever the detail type.
        /// </summary>
        [Indexed]
        public Guid SourceKey
        {
            get { return _SourceKey; }
            set { SetPropertyValue(nameof(SourceKey), ref _SourceKey, value); }
        }
        /// <summary>
        /// Created once per instance on first access and never stored.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        public SalesTransferPath TransferPath
        {
            get
            {
                if (_TransferPath == null)
                    _TransferPath = new SalesTransferPath(this);
                return _TransferPath;
            }
        }
        /// <summary>
        /// Returns what remains of the source quantity in base units once every other link to the
        /// same source is counted. Example: Qty 10 with UOM.Rate 12 gives 120. Other links of 50
        /// and 30 leave 40. This link is left out by Id, so its own TransferredBaseUnit does not
        /// reduce its balance. The result is zero when there is no source or the source has no UOM.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal Balance
        {
            get
            {
                var source = GetSourceDetail();
                if (source != null)
                {
                    var balance = 0M;
                    // Throws if the source detail does not implement IInventoryTransferFrom.
                    var ilt = (IInventoryTransferFrom)source;
                    if (ilt.UOM != null)
                    {
                        var sourceId = (Guid)Session.GetKeyValue(source);
                        var transferredLinks = Session.QueryInTransaction<SalesTransferLink>().Where(o => o.Id != Id && o.SourceKey == sourceId).ToArray();
                        var transferred = transferredLinks.Sum(o => o.TransferredBaseUnit);
                        // Abs counts a negative source quantity as positive before subtracting.
                        balance = Math.Abs(ilt.UOM.Rate * ilt.Qty) - transferred;
                    }
                    return balance;
                }
                return decimal.Zero;
            }
        }
        public decimal TransferredBaseUnit
        {
            get { return _TransferredBaseUnit; }
            set { SetPropertyValue(nameof(TransferredBaseUnit), ref _TransferredBaseUnit, value); }
        }
        [PersistentAlias("IsDeleted")]
        public bool IsDeletedLink => (bool)EvaluateAlias(nameof(IsDeletedLink));
        public override void AfterConstruction()
        {
            // Set before base.AfterConstruction so the Id comparison in Balance works for unsaved
            // links.
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }
        /// <summary>
        /// When more than one reference is set, the first non-null one wins, in the order
        /// quotation, sales order, delivery order.
        /// </summary>
        public object GetSourceDetail()
        {
            if (QuotationDetail != null)
                return QuotationDetail;
            if (SalesOrderDetail != null)
                return SalesOrderDetail;
            if (DeliveryOrderDetail != null)
                return DeliveryOrderDetail;
            return null;
        }
        public object GetSourceDocument()
        {
            if (QuotationDetail != null)
                return QuotationDetail.Quotation;
            if (SalesOrderDetail != null)
                return SalesOrderDetail.SalesOrder;
            if (DeliveryOrderDetail != null)
                return DeliveryOrderDetail.DeliveryOrder;
            return null;
        }
        /// <summary>
        /// Sets only the reference that matches the runtime type and copies its Id into SourceKey.
        /// The other references are not cleared. Null or any other type leaves the link unchanged,
        /// which Deserialize relies on when no key resolves.
        /// </summary>
        public void LinkSource(object detail)
        {
            if (detail is QuotationDetails)
            {
                QuotationDetail = detail as QuotationDetails;
                SourceKey = QuotationDetail.Id;
            }
            else if (detail is SalesOrderDetails)
            {
                SalesOrderDetail = detail as SalesOrderDetails;
                SourceKey = SalesOrderDetail.Id;
            }
            else if (detail is DeliveryOrderDetails)
            {
                DeliveryOrderDetail = detail as DeliveryOrderDetails;
                SourceKey = DeliveryOrderDetail.Id;
            }
        }
        /// <summary>
        /// Sums TransferredBaseUnit over all links to the same detail, this one included, and
        /// stores the total as Transferred. It then sets ProgressInvoicingRate to that total over
        /// the detail's base quantity. Example: 60 transferred against Qty 10 at rate 12 gives 0.5.
        /// Only the first non-null reference is updated.
        /// </summary>
        public void UpdateTransferred()
        {
            if (QuotationDetail != null)
            {
                List<SalesTransferLink> transferredLinks = Session.QueryInTransaction<SalesTransferLink>()
                    .Where(o => o.QuotationDetail.Id == QuotationDetail.Id).ToList();
                var transfered = transferredLinks.Sum(o => o.TransferredBaseUnit);
                QuotationDetail.Transferred = transfered;

                // The guard avoids dividing by zero. When Qty is zero or UOM is null, the previous
                // ProgressInvoicingRate stays.
                if (QuotationDetail.Qty != decimal.Zero && QuotationDetail.UOM != null)
                    QuotationDetail.ProgressInvoicingRate = transfered / (QuotationDetail.Qty * QuotationDetail.UOM.Rate);
            }
            else if (SalesOrderDetail != null)
            {
                List<SalesTransferLink> transferredLinks = Session.QueryInTransaction<SalesTransferLink>()
                    .Where(o => o.SalesOrderDetail.Id == SalesOrderDetail.Id).ToList();
                var transfered = transferredLinks.Sum(o => o.TransferredBaseUnit);
                SalesOrderDetail.Transferred = transfered;
                if (SalesOrderDetail.Qty != decimal.Zero && SalesOrderDetail.UOM != null)
                    SalesOrderDetail.ProgressInvoicingRate = transfered / (SalesOrderDetail.Qty * SalesOrderDetail.UOM.Rate);
            }
            else if (DeliveryOrderDetail != null)
            {
                List<SalesTransferLink> transferredLinks = Session.QueryInTransaction<SalesTransferLink>()
                    .Where(o => o.DeliveryOrderDetail.Id == DeliveryOrderDetail.Id).ToList();
                var transfered = transferredLinks.Sum(o => o.TransferredBaseUnit);
                DeliveryOrderDetail.Transferred = transfered;

                if (DeliveryOrderDetail.Qty != decimal.Zero && DeliveryOrderDetail.UOM != null)
                    DeliveryOrderDetail.ProgressInvoicingRate = transfered / (DeliveryOrderDetail.Qty * DeliveryOrderDetail.UOM.Rate);
            }
        }
        protected override void OnDeleted()
        {
            // Refreshes the source detail's totals when a link is removed.
            UpdateTransferred();
            base.OnDeleted();
        }
        protected override void OnSaving()
        {
            // Runs before the base save, so a changed TransferredBaseUnit reaches the source
            // detail in the same save.
            UpdateTransferred();
            base.OnSaving();
        }

        void IKivSerializable.Deserialize(string valueAsString)
        {
            // Null or empty input leaves the link untouched.
            if (string.IsNullOrEmpty(valueAsString)) return;
            var sv = JsonConvert.DeserializeObject<SalesTransferLinkSerializableValues>(valueAsString);
            object linkSource = null;
            // Keys are checked in the order quotation, delivery order, sales order. Only the first
            // one present is used.
            if (sv.QuotationDetail.HasValue)
            {
                linkSource = Session.GetObjectByKey<QuotationDetails>(sv.QuotationDetail);
            }
            else if (sv.DeliveryOrderDetail.HasValue)
            {
                linkSource = Session.GetObjectByKey<DeliveryOrderDetails>(sv.DeliveryOrderDetail);
            }
            else if (sv.SalesOrderDetail.HasValue)
            {
                linkSource = Session.GetObjectByKey<SalesOrderDetails>(sv.SalesOrderDetail);
            }
            // If the key does not resolve to an object, LinkSource receives null and sets nothing.
            // TransferredBaseUnit is still assigned.
            LinkSource(linkSource);
            TransferredBaseUnit = sv.TransferredBaseUnit;
        }

        /// <summary>
        /// Writes the three detail Ids, null where a reference is absent, plus TransferredBaseUnit.
        /// Id and SourceKey are omitted; LinkSource rebuilds SourceKey on deserialization.
        /// </summary>
        string IKivSerializable.Serialize()
        {
            var sv = new SalesTransferLinkSerializableValues()
            {
                QuotationDetail = QuotationDetail?.Id,
                DeliveryOrderDetail = DeliveryOrderDetail?.Id,
                SalesOrderDetail = SalesOrderDetail?.Id,
                TransferredBaseUnit = TransferredBaseUnit
            };
            return JsonConvert.SerializeObject(sv);
        }
        /// <summary>
        /// Shape of the JSON exchanged by Serialize and Deserialize.
        /// </summary>
        private class SalesTransferLinkSerializableValues
        {
            public Guid? QuotationDetail { get; set; }
            public Guid? DeliveryOrderDetail { get; set; }
            public Guid? SalesOrderDetail { get; set; }
            public decimal TransferredBaseUnit { get; set; }
        }
    }
    /// <summary>
    /// Read-only view over one link that resolves each upstream line. Each detail's TransferLink
    /// names the link it was created from, which allows the walk backwards.
    /// </summary>
    [DomainComponent]
    public class SalesTransferPath
    {
        public SalesTransferPath(SalesTransferLink transferLink)
        {
            _TransferLink = transferLink;
        }
        /// <summary>
        /// May be null, in which case every property returns null.
        /// </summary>
        SalesTransferLink _TransferLink;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public Quotations FromQuotation
        {
            get
            {
                if (FromQuotationDetail != null)
                    return FromQuotationDetail.Quotation;
                return null;
            }
        }
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public QuotationDetails FromQuotationDetail
        {
            get
            {
                if (_TransferLink != null)
                {
                    if (_TransferLink.QuotationDetail != null)
                        return _TransferLink.QuotationDetail;
                    var fromSalesOrderDetail = FromSalesOrderDetail;
                    if (fromSalesOrderDetail != null && fromSalesOrderDetail.TransferLink != null && fromSalesOrderDetail.TransferLink.QuotationDetail != null)
                        return fromSalesOrderDetail.TransferLink.QuotationDetail;
                    var fromDeliveryOrderDetail = FromDeliveryOrderDetail;
                    if (fromDeliveryOrderDetail != null && fromDeliveryOrderDetail.TransferLink != null)
                    {
                        if (fromDeliveryOrderDetail.TransferLink.QuotationDetail != null)
                            return fromDeliveryOrderDetail.TransferLink.QuotationDetail;
                        // Reached when the delivery detail's link names a sales order detail
                        // instead of a quotation detail. It returns that detail's link's quotation
                        // detail, which can be null.
                        if (fromDeliveryOrderDetail.TransferLink.SalesOrderDetail != null && fromDeliveryOrderDetail.TransferLink.SalesOrderDetail.TransferLink != null)
                            return fromDeliveryOrderDetail.TransferLink.SalesOrderDetail.TransferLink.QuotationDetail;
                    }
                }
                return null;
            }
        }
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public SalesOrders FromSalesOrder
        {
            get
            {
                if (FromSalesOrderDetail != null)
                    return FromSalesOrderDetail.SalesOrder;
                return null;
            }
        }
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public SalesOrderDetails FromSalesOrderDetail
        {
            get
            {
                if (_TransferLink != null)
                {
                    if (_TransferLink.SalesOrderDetail != null)
                        return _TransferLink.SalesOrderDetail;
                    if (_TransferLink.DeliveryOrderDetail != null && _TransferLink.DeliveryOrderDetail.TransferLink != null && _TransferLink.DeliveryOrderDetail.TransferLink.SalesOrderDetail != null)
                        return _TransferLink.DeliveryOrderDetail.TransferLink.SalesOrderDetail;
                }
                return null;
            }
        }
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public DeliveryOrders FromDeliveryOrder
        {
            get
            {
                if (FromDeliveryOrderDetail == null)
                    return null;
                return FromDeliveryOrderDetail.DeliveryOrder;
            }
        }
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public DeliveryOrderDetails FromDeliveryOrderDetail
        {
            get
            {
                if (_TransferLink != null)
                    return _TransferLink.DeliveryOrderDetail;
                return null;
            }
        }
    }
}
