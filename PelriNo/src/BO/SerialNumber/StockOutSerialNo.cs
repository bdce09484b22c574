/*
 * Records a serial number taken out of stock and works out its document date on demand. The date
 * comes from the document named by the inherited DocType and DocId: a LINQ query against that
 * document's table in the object's Session. GetPurchaseDate runs the lookup and keeps the result
 * in _PurchaseDate. PurchaseDate exposes the same value through an XPO persistent alias. The From*
 * properties hold a second document reference that nothing in this class reads. UI attributes make
 * the record read-only and undeletable in views.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using Xpand.Persistent.Base.General;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using System.ComponentModel.DataAnnotations;
using PelriNo.BO.Sales;
using DevExpress.ExpressApp;
using PelriNo.BO.Purchase;
using PelriNo.BO.Stock;
using PelriNo.Attributes;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;

namespace PelriNo.BO.SerialNumber
{
    /// <summary>
    /// Appearance with TargetItems "*" disables every editor, and the two ModelDefault entries turn
    /// off editing and deleting in the application model, so records are shown read-only.
    /// </summary>
    [ProcessCurrentObject(false)]
    [Appearance("StockOutSerialNo", Enabled = false, TargetItems = "*")]
    [ModelDefault("AllowEdit", "false")]
    [ModelDefault("AllowDelete", "false")]
    public class StockOutSerialNo : StockSerialNo
    {

        #region Properties
        private string fFromDocType;
        private string fFromDocCode;
        private Guid fFromDocId;
        private Guid _FromDetailId;
        /// <summary>
        /// Nullable so that "not yet looked up" (null) can be told apart from "looked up, nothing
        /// found" (DateTime.MinValue); GetPurchaseDate depends on this difference.
        /// </summary>
        private DateTime? _PurchaseDate;
        /// <summary>
        /// FromDocType, FromDocCode, FromDocId and FromDetailId are stored through
        /// SetPropertyValue, which raises XPO change notification. All four are hidden in detail
        /// and list views.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string FromDocType
        {
            get { return fFromDocType; }
            set { SetPropertyValue<string>(nameof(FromDocType), ref fFromDocType, value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public string FromDocCode
        {
            get { return fFromDocCode; }
            set { SetPropertyValue<string>(nameof(FromDocCode), ref fFromDocCode, value); }
        }
        [VisibleInDetailView(false), VisibleInListView(false)]
        public Guid FromDocId
        {
            get { return fFromDocId; }
            set { SetPropertyValue<Guid>(nameof(FromDocId), ref fFromDocId, value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public Guid FromDetailId
        {
            get { return _FromDetailId; }
            set { SetPropertyValue(nameof(FromDetailId), ref _FromDetailId, value); }
        }
        /// <summary>
        /// Computed on every read and never stored, because it is NonPersistent; PurchaseDate
        /// reaches it through an alias.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [NonPersistent]
        public DateTime GetPurchaseDate
        {
            get
            {
                // A null _PurchaseDate compares unequal to MinValue under lifted comparison, so
                // the first read with a non-empty DocId goes on to the lookup. Once _PurchaseDate
                // holds MinValue, later reads take the else branch and return MinValue without
                // querying. For example, an empty DocId gives MinValue at once.
                if (this.DocId != Guid.Empty && _PurchaseDate != DateTime.MinValue)
                {
                    // A missing document type gives MinValue, which also blocks any later lookup
                    // on this instance.
                    if (DocType == null) _PurchaseDate = DateTime.MinValue;
                    else
                    {
                        // Each case maps a document-type code to its entity and date column. The
                        // query filters by Id and uses SingleOrDefault, so it throws if more than
                        // one row matches. If no row matches, it yields the default of the
                        // selected type.
                        switch (DocType)
                        {
                            case "SO":
                                _PurchaseDate=
                                    new XPQuery<SalesOrders>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.SalesOrderDate).SingleOrDefault();
                                break;
                            case "DO":
                                _PurchaseDate=
                                    new XPQuery<DeliveryOrders>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.DeliveryOrderDate).SingleOrDefault();
                                break;
                            case "SI":
                                _PurchaseDate=
                                    new XPQuery<SalesInvoices>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.SalesInvoiceDate).SingleOrDefault();
                                break;
                            case "CS":
                                _PurchaseDate =
                                    new XPQuery<CashSales>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.CashSalesDate).SingleOrDefault();
                                break;
                            case "SDN":
                                _PurchaseDate =
                                    new XPQuery<SalesDN>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.DNDate).SingleOrDefault();
                                break;
                            case "SOUT":
                                _PurchaseDate =
                                    new XPQuery<StockOuts>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.StockOutDate).SingleOrDefault();
                                break;
                            case "SOB":
                                _PurchaseDate =
                                    new XPQuery<StockOB>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.StockOBDate).SingleOrDefault();
                                break;
                            case "STT":
                                _PurchaseDate =
                                    new XPQuery<StockTransfers>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.TransferDate).SingleOrDefault();
                                break;
                            case "SADJ":
                                _PurchaseDate =
                                    new XPQuery<StockAdjustments>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.StockAdjustmentDate).SingleOrDefault();
                                break;
                            case "SAM":
                                _PurchaseDate =
                                    new XPQuery<StockAssembly>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.AssemblyDate).SingleOrDefault();
                                break;
                            case "DSAM":
                                _PurchaseDate =
                                    new XPQuery<StockDisassembly>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.DisassemblyDate).SingleOrDefault();
                                break;
                            case "CCN":
                                _PurchaseDate =
                                    new XPQuery<PurchaseReturns>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.PurchaseReturnDate).SingleOrDefault();
                                break;
                            // The journal type is fully qualified here, unlike the other entities,
                            // which come in through the using directives.
                            case "JV":
                                _PurchaseDate =
                                    new XPQuery<PelriNo.BO.GL.Journal>(base.Session)
                                    .Where(o => o.Id == this.DocId)
                                    .Select(o => o.DocDate).SingleOrDefault();
                                break;
                        }
                    }
                }
                else
                    _PurchaseDate = DateTime.MinValue;
                // Reading .Value throws if _PurchaseDate is still null at this point.
                return _PurchaseDate.Value;
            }
        }
        /// <summary>
        /// PersistentAlias lets XPO evaluate this property through the expression naming
        /// GetPurchaseDate.
        /// </summary>
        [PersistentAlias(nameof(GetPurchaseDate))]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public DateTime PurchaseDate
        {
            // EvaluateAlias returns object; the cast expects the alias result to be a non-null
            // DateTime.
            get { return (DateTime)EvaluateAlias(nameof(PurchaseDate)); }
        }
        #endregion

        /// <summary>
        /// XPO constructs persistent objects with the Session they belong to; the base class keeps
        /// it, and the date queries run against it.
        /// </summary>
        public StockOutSerialNo(Session session) : base(session) { }
        /// <summary>
        /// AfterConstruction, OnChanged and OnLoaded only call the base implementations.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
        }
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
    }
}
