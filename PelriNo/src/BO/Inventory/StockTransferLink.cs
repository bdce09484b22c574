/*
 * An XPO persistent record that ties a transfer to one source detail line, either a stock-out
 * detail or an assembly-order detail, and records the quantity moved in base units. LinkSource
 * sets the detail reference and copies the detail's Id into SourceKey, which Balance then uses to
 * find the other links to the same source. On save and on delete, UpdateTransferred re-sums the
 * links that point at the same detail and writes the total back to that detail's Transferred. Each
 * lookup checks StockOutDetail first, so when it is set the assembly-order reference is never
 * consulted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.Interfaces;
using PelriNo.BO.Stock;

namespace PelriNo.BO.Inventory
{
    public class StockTransferLink : XPBaseObject, IInventoryTransferLink
    {
        public StockTransferLink(Session session) : base(session) { }
        /// <summary>
        /// AfterConstruction runs only for newly created objects, so new links get a fresh Guid key
        /// and loaded ones keep their stored Id.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }
        /// <summary>
        /// This is the remaining base-unit quantity on the source detail, not counting this link's
        /// own transfer. For example, Qty 10 with a UOM Rate of 12 gives 120, and two other links
        /// of 30 and 50 leave a Balance of 40.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public decimal Balance
        {
            get
            {
                object source = GetSourceDetail();
                if (source != null)
                {
                    decimal transferred = 0;
                    decimal balance = 0;
                    var srcDetail = (IInventoryTransferFrom)source;
                    if (srcDetail.UOM != null)
                    {
                        // The key is taken from the session rather than from SourceKey, and the
                        // cast assumes that the source detail has a Guid key.
                        Guid sourceId = (Guid)Session.GetKeyValue(source);
                        // QueryInTransaction also sees uncommitted changes in this session, and
                        // excluding this.Id keeps this link's own amount out of the sum.
                        var arr = Session.QueryInTransaction<StockTransferLink>().Where(o => o.Id != this.Id && o.SourceKey == sourceId).ToArray();
                        decimal sum = arr.Sum(o => o.TransferredBaseUnit);
                        transferred = sum;
                        balance = srcDetail.UOM.Rate * srcDetail.Qty - transferred;
                    }
                    // This stays zero when the source detail has no UOM, because there is then no
                    // Rate to convert Qty into base units.
                    return balance;
                }
                else
                    return decimal.Zero;
            }
        }

        Guid _Id;
        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        /// <summary>
        /// The owning header document is resolved in the same order as GetSourceDetail, and
        /// SourceDoc reads it back through an alias.
        /// </summary>
        public IDocBase SourceDocument
        {
            get
            {
                if (StockOutDetail != null)
                    return StockOutDetail.StockOut;
                else if (StockAssemblyOrderDetail != null)
                    return StockAssemblyOrderDetail.StockAssemblyOrder;
                else return null;
            }
        }

        [PersistentAlias("SourceDocument")]
        [System.ComponentModel.Browsable(false)]
        public IDocBase SourceDoc
        {
            get { return (IDocBase)EvaluateAlias(nameof(SourceDoc)); }
        }

        /// <summary>
        /// This is set only by LinkSource, and it is indexed because Balance filters links on it.
        /// </summary>
        Guid _SourceKey;
        [Indexed]
        public Guid SourceKey
        {
            get { return _SourceKey; }
            set { SetPropertyValue(nameof(SourceKey), ref _SourceKey, value); }
        }

        decimal _TransferredBaseUnit;
        public decimal TransferredBaseUnit
        {
            get { return _TransferredBaseUnit; }
            set { SetPropertyValue(nameof(TransferredBaseUnit), ref _TransferredBaseUnit, value); }
        }
        decimal _Qty;
        public decimal Qty
        {
            get { return _Qty; }
            set { SetPropertyValue(nameof(Qty), ref _Qty, value); }
        }

        UOMs _UOM;
        public UOMs UOM
        {
            get { return _UOM; }
            set { SetPropertyValue(nameof(UOM), ref _UOM, value); }
        }

        [PersistentAlias("IsDeleted")]
        public bool IsDeletedLink { get { return (bool)EvaluateAlias(nameof(IsDeletedLink)); } }

        /// <summary>
        /// The result collects each detail's TransferLink from doc and is an empty list when doc is
        /// null.
        /// </summary>
        public static ICollection<StockTransferLink> GetRelatedLinks(ISupportInventoryTransferByDoc doc)
        {
            List<StockTransferLink> ls = new List<StockTransferLink>();
            if (doc != null)
            {
                ls.AddRange(doc.Details.Where(o => o.TransferLink != null).Select(o => o.TransferLink).Cast<StockTransferLink>().ToArray());
            }
            return ls;
        }
        public object GetSourceDetail()
        {
            if (StockOutDetail != null)
                return StockOutDetail;
            else if (StockAssemblyOrderDetail != null)
                return StockAssemblyOrderDetail;
            else return null;
        }
        public object GetSourceDocument()
        {
            if (StockOutDetail != null)
                return StockOutDetail.StockOut;
            else if (StockAssemblyOrderDetail != null)
                return StockAssemblyOrderDetail.StockAssemblyOrder;
            else return null;
        }
        /// <summary>
        /// A detail of any other type leaves the link unchanged, and setting one reference does not
        /// clear the other.
        /// </summary>
        public void LinkSource(object detail)
        {
            if (detail is StockOutDetails sod)
            {
                StockOutDetail = sod;
                SourceKey = sod.Id;
            }
            else if (detail is StockAssemblyOrderDetail sao)
            {
                StockAssemblyOrderDetail = sao;
                SourceKey = sao.Id;
            }
        }
        /// <summary>
        /// The detail's Transferred is set to the sum of all links in the transaction that point at
        /// it. For example, links of 30 and 50 give 80.
        /// </summary>
        public void UpdateTransferred()
        {
            if (StockOutDetail != null)
            {
                var links = Session.QueryInTransaction<StockTransferLink>().Where(o => o.StockOutDetail.Id == StockOutDetail.Id).ToList();
                decimal sum = links.Sum(o => o.TransferredBaseUnit);
                StockOutDetail.Transferred = sum;
            }
            else if (StockAssemblyOrderDetail != null)
            {
                var links = Session.QueryInTransaction<StockTransferLink>().Where(o => o.StockAssemblyOrderDetail.Id == StockAssemblyOrderDetail.Id).ToList();
                decimal sum = links.Sum(o => o.TransferredBaseUnit);
                StockAssemblyOrderDetail.Transferred = sum;
            }
        }

        /// <summary>
        /// Recalculating here keeps the source detail's total in step with link removals and edits.
        /// </summary>
        protected override void OnDeleted()
        {
            UpdateTransferred();
            base.OnDeleted();
        }
        protected override void OnSaving()
        {
            UpdateTransferred();
            base.OnSaving();
        }

        StockOutDetails _FromStockOutDetail;
        /// <summary>
        /// This yields the stock-out code when StockOutDetail is set, and otherwise the assembly
        /// order code.
        /// </summary>
        [PersistentAlias("Iif(Not IsNull(StockOutDetail), StockOutDetail.StockOut.StockOutCode, StockAssemblyOrderDetail.StockAssemblyOrder.AssemblyOrderCode)")]
        [System.ComponentModel.Browsable(false)]
        public string FromDocCode => EvaluateAlias(nameof(FromDocCode)) as string;
        public StockOutDetails StockOutDetail
        {
            get { return _FromStockOutDetail; }
            set { SetPropertyValue(nameof(StockOutDetail), ref _FromStockOutDetail, value); }
        }
        StockAssemblyOrderDetail _FromStockAssemblyOrderDetail;
        public StockAssemblyOrderDetail StockAssemblyOrderDetail
        {
            get { return _FromStockAssemblyOrderDetail; }
            set { SetPropertyValue(nameof(StockAssemblyOrderDetail), ref _FromStockAssemblyOrderDetail, value); }
        }
    }
}
