/*
 * SOTOPOTransferLink is an XPO record that ties a sales order detail to a purchase document detail
 * and holds a quantity, an amount in base units and a UOM. LinkSource sets the sales order detail
 * and copies its key into SourceKey, which GetSourceDetail and GetSourceDocument then read from.
 * GetSalesRelatedLinks searches the stored links of a saved sales order. GetPurchaseRelatedLinks
 * collects the links that a purchase document's detail lines hold.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.Inventory
{
    public class SOTOPOTransferLink : XPBaseObject, IInventoryTransferLink
    {

        public SOTOPOTransferLink(Session session) : base(session) { }

        #region Properties               
        private System.Guid _Id;
        [Key(true)]
        [ModelDefault("AllowEdit", "false")]
        public System.Guid Id
        {
            get { return _Id; }
            set
            {
                SetPropertyValue(nameof(Id), ref _Id, value);
            }
        }

        /// <summary>
        /// Evaluates the code of the sales order that owns the linked detail.
        /// </summary>
        [PersistentAlias("SalesOrderDetails.SalesOrder.SalesOrderCode"), Browsable(false)]
        public string FromDocCode => EvaluateAlias(nameof(FromDocCode)) as string;

        private decimal _qty = 0;
        [ModelDefault("AllowEdit", "false")]
        public decimal Qty
        {
            get { return _qty; }
            set { SetPropertyValue(nameof(Qty), ref _qty, value); }
        }

        /// <summary>
        /// Returns the linked sales order detail, or null if none is set.
        /// </summary>
        public object GetSourceDetail()
        {
            if (_salesOrderDetails != null)
                return _salesOrderDetails;
            else
                return null;
        }

        /// <summary>
        /// Returns the order that owns the linked detail, or null if no detail is set.
        /// </summary>
        public object GetSourceDocument()
        {
            if (_salesOrderDetails != null)
                return _salesOrderDetails.SalesOrder;
            else
                return null;
        }

        /// <summary>
        /// Writes the backing field directly instead of using the SalesOrderDetails setter, then
        /// sets SourceKey through its setter. A detail that is not a SalesOrderDetails leaves the
        /// link unchanged.
        /// </summary>
        public void LinkSource(object detail)
        {
            if (detail is SalesOrderDetails)
            {
                _salesOrderDetails = detail as SalesOrderDetails;
                SourceKey = _salesOrderDetails.Id;
            }
        }

        private System.Guid _sourceKey;
        /// <summary>
        /// Indexed for lookups of links by source detail key.
        /// </summary>
        [Indexed]
        [ModelDefault("AllowEdit", "false")]
        public System.Guid SourceKey
        {
            get { return _sourceKey; }
            set { SetPropertyValue(nameof(SourceKey), ref _sourceKey, value); }
        }

        private decimal _transferredBaseUnit;
        [ModelDefault("AllowEdit", "false")]
        public decimal TransferredBaseUnit
        {
            get { return _transferredBaseUnit; }
            set { SetPropertyValue(nameof(TransferredBaseUnit), ref _transferredBaseUnit, value); }
        }

        private UOMs _uom;
        [Browsable(false)]
        public UOMs UOM
        {
            get { return _uom; }
            set { SetPropertyValue(nameof(UOM), ref _uom, value); }
        }

        /// <summary>
        /// Exposes XPO's IsDeleted flag through an alias expression.
        /// </summary>
        [PersistentAlias("IsDeleted")]
        public bool IsDeletedLink => (bool)(EvaluateAlias(nameof(IsDeletedLink)));

        private SalesOrderDetails _salesOrderDetails;

        [Browsable(false)]
        public SalesOrderDetails SalesOrderDetails
        {
            get
            {
                return _salesOrderDetails;
            }
            set
            {
                SetPropertyValue(nameof(SalesOrderDetails), ref _salesOrderDetails, value);
            }
        }

        /// <summary>
        /// Display-only; reads the code through the linked detail's SalesOrder.
        /// </summary>
        [XafDisplayName("SO #"), NonPersistent]
        public string SalesOrderCode
        {
            get
            {
                return _salesOrderDetails.SalesOrder.SalesOrderCode;
            }
        }

        #endregion

        /// <summary>
        /// Only a saved SalesOrders object is searched; a new document or any other sales type
        /// gives an empty list.
        /// </summary>
        public static ICollection<SOTOPOTransferLink> GetSalesRelatedLinks(SalesBaseObject doc)
        {
            var uow = doc.Session;
            List<SOTOPOTransferLink> result = new List<SOTOPOTransferLink>();
            if (!uow.IsNewObject(doc))
            {
                if (doc is SalesOrders)
                {
                    result = (from links in uow.QueryInTransaction<SOTOPOTransferLink>()
                              where links.SalesOrderDetails.SalesOrder.Id == doc.Id
                              select links).ToList();
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the TransferLink from each detail line of doc that has one; a document that does
        /// not implement ISupportInventoryTransferSOtoPO gives an empty list.
        /// </summary>
        public static ICollection<SOTOPOTransferLink> GetPurchaseRelatedLinks(PelriNo.BO.Purchase.PurchaseBaseObject doc)
        {
            var uow = doc.Session;
            List<SOTOPOTransferLink> result = new List<SOTOPOTransferLink>();
            if (doc is ISupportInventoryTransferSOtoPO)
            {
                result.AddRange((from details in ((ISupportInventoryTransferSOtoPO)doc).Details.Where(o => o.TransferLink != null) select details.TransferLink).Cast<SOTOPOTransferLink>().ToArray());
            }
            return result;
        }

        public override void AfterConstruction()
        {
            // Id is assigned before base.AfterConstruction runs.
            Id = System.Guid.NewGuid();
            base.AfterConstruction();
        }
    }
}
