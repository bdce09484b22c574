/*
 * Builds a picking list, a summary of stock quantities to pick, from delivery orders and sales
 * invoices that a user selects in the picking-list form. The DO_ and SINV_ range fields feed two
 * criteria properties, which filter the lookups used to fill DOCollection and SINVCollection.
 * DOStockDetails and SINVStockDetails gather the chosen documents' stock-controlled detail lines
 * and sum the quantity per stock, UOM and document location, sorted by SortingItem. The MultiUOM
 * properties start from those sums, convert them to base units and split each stock's total across
 * its active UOMs, from the largest rate down. Each getter clears and refills its own backing
 * list, so every read reflects the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Sys;
using csStockDetails = PelriNo.BO.Sales.PickingListStockDetails;

namespace PelriNo.BO.Sales
{
    /// <summary>
    /// The object is non-persistent and serves as a parameter and result holder for the form and
    /// its reports. UserDefaultValue links the listed range properties to the "Project" and
    /// "SalesPerson" user defaults.
    /// </summary>
    [NavigationItem("Sales")]
    [SysaVelModule(ModuleValue.Sales)]
    [XafDisplayName("Picking List")]
    [ImageName("BO_Product_Group")]
    [DomainComponent]
    [NonPersistent]
    [VisibleInReports(true)]
    [UserDefaultValue("DO_ProjectFrom;DO_ProjectTo;SINV_ProjectFrom;SINV_ProjectTo", "Project")]
    [UserDefaultValue("DO_AgentFrom;DO_AgentTo;DO_DocAgentFrom;DO_DocAgentTo;SINV_AgentFrom;SINV_AgentTo;SINV_DocAgentFrom;SINV_DocAgentTo", "SalesPerson")]
    public class PickingLists : XPBaseObject
    {
        /// <summary>
        /// Parsed into minDate, which replaces an unset From date in the criteria properties.
        /// </summary>
        const string minDateString = "1900/01/01";

        string fTransportNo;
        string fTransporter;
        string fRef1;
        string fRef2;
        string fRef3;
        string fRef4;
        string fRef5;
        string fRef6;
        string fRef7;
        string fRef8;
        string fRef9;
        string fRef10;
        string fRemarks;

        /// <summary>
        /// Backing lists for the document selections; the collection properties expose only
        /// getters, so the UI adds and removes items in these same list instances.
        /// </summary>
        List<DeliveryOrders> fDOCollection = new List<DeliveryOrders>();
        List<SalesInvoices> fSINVCollection = new List<SalesInvoices>();

        /// <summary>
        /// Lower date bound used when DO_DateFrom or SINV_DateFrom still holds DateTime.MinValue.
        /// </summary>
        DateTime minDate = DateTime.Parse(minDateString);
        /// <summary>
        /// Copied once, when the object is created; DateTime is a value type, so this field keeps
        /// the value read at that moment.
        /// </summary>
        DateTime workingDate = AppData.WorkingDate;

        /// <summary>
        /// Reused result lists, cleared and refilled on each read of the matching property.
        /// </summary>
        List<csStockDetails> fDOStockDetails = new List<csStockDetails>();
        List<csStockDetails> fDOStockDetailsMultiUOM = new List<csStockDetails>();

        List<csStockDetails> fSINVStockDetails = new List<csStockDetails>();
        List<csStockDetails> fSINVStockDetailsMultiUOM = new List<csStockDetails>();

        /// <summary>
        /// Stock code ordering is the default until the user picks another option.
        /// </summary>
        PickingListSortingItem fSortingItem = PickingListSortingItem.StockCode;

        /// <summary>
        /// Field initializers run before this body, so workingDate is already set here. Both date
        /// ranges default to the first day of the working month through the working date; a working
        /// date on the 17th gives the 1st to the 17th.
        /// </summary>
        public PickingLists(Session session) : base(session)
        {
            DateTime firstOfMonth = new DateTime(workingDate.Year, workingDate.Month, 1);
            SINV_DateFrom = firstOfMonth;
            DO_DateFrom = firstOfMonth;
            SINV_DateTo = workingDate;
            DO_DateTo = workingDate;
        }

        #region Fields

        public string TransportNo { get { return fTransportNo; } set { SetPropertyValue(nameof(TransportNo), ref fTransportNo, value); } }
        public string Transporter { get { return fTransporter; } set { SetPropertyValue(nameof(Transporter), ref fTransporter, value); } }

        [Size(50)]
        public string Ref1 { get { return fRef1; } set { SetPropertyValue(nameof(Ref1), ref fRef1, value); } }
        [Size(50)]
        public string Ref2 { get { return fRef2; } set { SetPropertyValue(nameof(Ref2), ref fRef2, value); } }
        [Size(50)]
        public string Ref3 { get { return fRef3; } set { SetPropertyValue(nameof(Ref3), ref fRef3, value); } }
        [Size(50)]
        public string Ref4 { get { return fRef4; } set { SetPropertyValue(nameof(Ref4), ref fRef4, value); } }
        [Size(50)]
        public string Ref5 { get { return fRef5; } set { SetPropertyValue(nameof(Ref5), ref fRef5, value); } }
        [Size(50)]
        public string Ref6 { get { return fRef6; } set { SetPropertyValue(nameof(Ref6), ref fRef6, value); } }
        [Size(50)]
        public string Ref7 { get { return fRef7; } set { SetPropertyValue(nameof(Ref7), ref fRef7, value); } }
        [Size(50)]
        public string Ref8 { get { return fRef8; } set { SetPropertyValue(nameof(Ref8), ref fRef8, value); } }
        [Size(50)]
        public string Ref9 { get { return fRef9; } set { SetPropertyValue(nameof(Ref9), ref fRef9, value); } }
        [Size(50)]
        public string Ref10 { get { return fRef10; } set { SetPropertyValue(nameof(Ref10), ref fRef10, value); } }
        public string Remarks { get { return fRemarks; } set { SetPropertyValue(nameof(Remarks), ref fRemarks, value); } }

        /// <summary>
        /// The lookup for this collection is filtered by DeliveryOrderCriteria, named in the
        /// attribute.
        /// </summary>
        [XafDisplayName("Delivery Order No.")]
        [DataSourceCriteriaProperty("DeliveryOrderCriteria")]
        public List<DeliveryOrders> DOCollection
        {
            get { return fDOCollection; }
        }
        /// <summary>
        /// Builds an AND of conditions for the delivery order lookup. The two date bounds are
        /// always present, so the list never holds fewer than two entries. Each other bound is
        /// added only when its field is set, and every bound is inclusive. From and To are
        /// independent, so setting only DO_DebtorFrom gives an open-ended range.
        /// </summary>
        private CriteriaOperator DeliveryOrderCriteria
        {
            get
            {
                List<CriteriaOperator> lstCriteria = new List<CriteriaOperator>();

                // Reading the criteria writes back into the date properties: an unset DO_DateFrom
                // becomes minDate and an unset DO_DateTo becomes the working date, so the form
                // shows the bounds actually applied.
                if (DO_DateFrom == DateTime.MinValue)
                    DO_DateFrom = minDate;
                if (DO_DateTo == DateTime.MinValue)
                    DO_DateTo = workingDate;

                lstCriteria.Add(new BinaryOperator("DeliveryOrderDate", DO_DateFrom, BinaryOperatorType.GreaterOrEqual));
                lstCriteria.Add(new BinaryOperator("DeliveryOrderDate", DO_DateTo, BinaryOperatorType.LessOrEqual));

                // Document, debtor, area, category, account and project bounds compare the code
                // values, not the selected objects themselves.
                if (DO_DocFrom != null) lstCriteria.Add(CriteriaOperator.Parse("DeliveryOrderCode >= ?", DO_DocFrom.DeliveryOrderCode));
                if (DO_DocTo != null) lstCriteria.Add(CriteriaOperator.Parse("DeliveryOrderCode <= ?", DO_DocTo.DeliveryOrderCode));
                if (DO_DebtorFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.CompanyCode >= ?", DO_DebtorFrom.CompanyCode));
                if (DO_DebtorTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.CompanyCode <= ?", DO_DebtorTo.CompanyCode));
                // Agent bounds test the debtor's own salesperson, while the DocAgent bounds below
                // test the salesperson recorded on the document.
                if (DO_AgentFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode >= ?", DO_AgentFrom.StaffCode));
                if (DO_AgentTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode <= ?", DO_AgentTo.StaffCode));
                if (DO_DocAgentFrom != null) lstCriteria.Add(CriteriaOperator.Parse("SalesPerson.StaffCode >= ?", DO_DocAgentFrom.StaffCode));
                if (DO_DocAgentTo != null) lstCriteria.Add(CriteriaOperator.Parse("SalesPerson.StaffCode <= ?", DO_DocAgentTo.StaffCode));

                if (DO_AreaFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode >= ?", DO_AreaFrom.AreaCode));
                if (DO_AreaTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode <= ?", DO_AreaTo.AreaCode));
                if (DO_CategoryFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode >= ?", DO_CategoryFrom.CategoryCode));
                if (DO_CategoryTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode <= ?", DO_CategoryTo.CategoryCode));
                if (DO_ControlAccountFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode >= ?", DO_ControlAccountFrom.GLAccountCode));
                if (DO_ControlAccountTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode <= ?", DO_ControlAccountTo.GLAccountCode));

                if (DO_ProjectFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Project.ProjectCode >= ?", DO_ProjectFrom.ProjectCode));
                if (DO_ProjectTo != null) lstCriteria.Add(CriteriaOperator.Parse("Project.ProjectCode <= ?", DO_ProjectTo.ProjectCode));                

                // Every collected condition must hold for an order to be listed.
                return CriteriaOperator.And(lstCriteria);
            }
        }

        /// <summary>
        /// The lookup for this collection is filtered by SalesInvoiceCriteria.
        /// </summary>
        [XafDisplayName("Sales Invoice No.")]
        [DataSourceCriteriaProperty("SalesInvoiceCriteria")]
        public List<SalesInvoices> SINVCollection
        {
            get { return fSINVCollection; }
        }
        /// <summary>
        /// Works like DeliveryOrderCriteria, using the SINV_ fields and the invoice date and code.
        /// It also writes the default date bounds back into SINV_DateFrom and SINV_DateTo when
        /// those are unset.
        /// </summary>
        private CriteriaOperator SalesInvoiceCriteria
        {
            get
            {
                List<CriteriaOperator> lstCriteria = new List<CriteriaOperator>();

                if (SINV_DateFrom == DateTime.MinValue)
                    SINV_DateFrom = minDate;
                if (SINV_DateTo == DateTime.MinValue)
                    SINV_DateTo = workingDate;

                lstCriteria.Add(new BinaryOperator("SalesInvoiceDate", SINV_DateFrom, BinaryOperatorType.GreaterOrEqual));
                lstCriteria.Add(new BinaryOperator("SalesInvoiceDate", SINV_DateTo, BinaryOperatorType.LessOrEqual));

                if (SINV_DocFrom != null) lstCriteria.Add(CriteriaOperator.Parse("SalesInvoiceCode >= ?", SINV_DocFrom.SalesInvoiceCode));
                if (SINV_DocTo != null) lstCriteria.Add(CriteriaOperator.Parse("SalesInvoiceCode <= ?", SINV_DocTo.SalesInvoiceCode));
                if (SINV_DebtorFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.CompanyCode >= ?", SINV_DebtorFrom.CompanyCode));
                if (SINV_DebtorTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.CompanyCode <= ?", SINV_DebtorTo.CompanyCode));
                if (SINV_AgentFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode >= ?", SINV_AgentFrom.StaffCode));
                if (SINV_AgentTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.SalesPerson.StaffCode <= ?", SINV_AgentTo.StaffCode));
                if (SINV_DocAgentFrom != null) lstCriteria.Add(CriteriaOperator.Parse("SalesPerson.StaffCode >= ?", SINV_DocAgentFrom.StaffCode));
                if (SINV_DocAgentTo != null) lstCriteria.Add(CriteriaOperator.Parse("SalesPerson.StaffCode <= ?", SINV_DocAgentTo.StaffCode));

                if (SINV_AreaFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode >= ?", SINV_AreaFrom.AreaCode));
                if (SINV_AreaTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Area.AreaCode <= ?", SINV_AreaTo.AreaCode));
                if (SINV_CategoryFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode >= ?", SINV_CategoryFrom.CategoryCode));
                if (SINV_CategoryTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.Category.CategoryCode <= ?", SINV_CategoryTo.CategoryCode));
                if (SINV_ControlAccountFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode >= ?", SINV_ControlAccountFrom.GLAccountCode));
                if (SINV_ControlAccountTo != null) lstCriteria.Add(CriteriaOperator.Parse("Debtor.ControlAccount.GLAccountCode <= ?", SINV_ControlAccountTo.GLAccountCode));

                if (SINV_ProjectFrom != null) lstCriteria.Add(CriteriaOperator.Parse("Project.ProjectCode >= ?", SINV_ProjectFrom.ProjectCode));
                if (SINV_ProjectTo != null) lstCriteria.Add(CriteriaOperator.Parse("Project.ProjectCode <= ?", SINV_ProjectTo.ProjectCode));        

                return CriteriaOperator.And(lstCriteria);
            }
        }

        /// <summary>
        /// Hidden helper, for example for reports: it joins the selected order codes in collection
        /// order, so orders A and B give "A, B". It returns an empty string when nothing is
        /// selected.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string ListOfDeliveryOrders
        {
            get
            {
                if (DOCollection.Count == 0)
                    return "";

                return string.Join(", ", DOCollection.Select(o => o.DeliveryOrderCode));
            }
        }

        /// <summary>
        /// Same join for the selected sales invoice codes.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string ListOfSalesInvoices
        {
            get
            {
                if (SINVCollection.Count == 0)
                    return "";

                return string.Join(", ", SINVCollection.Select(o => o.SalesInvoiceCode));
            }
        }

        /// <summary>
        /// Rebuilt from DOCollection on every read. The same list instance is returned each time,
        /// so a caller holding an earlier result sees it refilled by the next read.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<csStockDetails> DOStockDetails
        {
            get
            {
                // initialize
                fDOStockDetails.Clear();

                if (DOCollection.Count > 0)
                {
                    List<DeliveryOrderDetails> lstDtl = new List<DeliveryOrderDetails>();
                    foreach (DeliveryOrders o in DOCollection)
                    {
                        if (o.DeliveryOrderDetailsCollection.Count > 0)
                        {
                            // Lines with item type "D" or "T", lines without a stock, lines with a
                            // quantity of zero or less, and stock that is not stock-controlled are
                            // all excluded.
                            lstDtl.AddRange(o.DeliveryOrderDetailsCollection.Where(dtl => dtl.ItemTypeCode != "D" && dtl.ItemTypeCode != "T" && dtl.Stock != null && dtl.Qty > 0 && dtl.Stock.StockControl));
                        }
                    }

                    if (lstDtl.Count > 0)
                    {
                        // The key includes the order's stock location, so the same stock in the
                        // same UOM from two locations gives two rows. A missing location gives a
                        // null location code.
                        IEnumerable<csStockDetails> lstGrp = lstDtl
                            .GroupBy(dtl => new { dtl.Stock, dtl.UOM, dtl.DeliveryOrder.StockLocation })
                            .Select(g => new csStockDetails(Session)
                            {
                                Stock = g.Key.Stock,
                                StockLocationCode = g.Key.StockLocation?.LocationCode,
                                UOM = g.Key.UOM,
                                Qty = g.Sum(s => s.Qty)
                            });

                        // Any SortingItem other than StockCode sorts by stock name. The grouping
                        // runs here, when AddRange enumerates it, so new detail objects are
                        // created on each read.
                        fDOStockDetails.AddRange(lstGrp.OrderBy(o => SortingItem == PickingListSortingItem.StockCode ? o.Stock.StockCode : o.Stock.StockName));
                    }
                }

                return fDOStockDetails;
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public List<csStockDetails> DOStockDetailsMultiUOM
        {
            // Reading DOStockDetails in the Count check below refreshes fDOStockDetails before it
            // is grouped. Grouping fDOStockDetails without that read would use stale rows from an
            // earlier read.
            get
            {
                fDOStockDetailsMultiUOM.Clear();
                if (DOStockDetails.Count > 0)
                {
                    // Regrouping by stock and UOM only merges the per-location rows, and each
                    // merged row keeps the location code of its first member. GroupBy keeps
                    // first-appearance order, so the chosen sort carries through.
                    IEnumerable<csStockDetails> groupByStockUOM = fDOStockDetails
                        .GroupBy(dtl => new { dtl.Stock, dtl.UOM })
                        .Select(gdtl => new csStockDetails(Session)
                        {
                            Stock = gdtl.Key.Stock,
                            Qty = gdtl.Sum(g => g.Qty),
                            UOM = gdtl.Key.UOM,
                            StockLocationCode = gdtl.FirstOrDefault().StockLocationCode
                        });

                    // Converts each row to the stock's base UOM. For example, 3 of a UOM with rate
                    // 12 becomes 36 base units.
                    IEnumerable<csStockDetails> baseQty = groupByStockUOM
                        .Select(dtl => new csStockDetails(Session) { Stock = dtl.Stock, Qty = dtl.Qty * dtl.UOM.Rate, UOM = dtl.Stock.BaseUOM, StockLocationCode = dtl.StockLocationCode });

                    // One row per stock with its total in base units, still in the sorted order.
                    IEnumerable<csStockDetails> GroupByStock = baseQty
                        .GroupBy(dtl => new { dtl.Stock })
                        .Select(grp => new csStockDetails(Session) { Stock = grp.Key.Stock, Qty = grp.Sum(g => g.Qty), UOM = grp.FirstOrDefault().UOM, StockLocationCode = grp.FirstOrDefault().StockLocationCode });

                    foreach (csStockDetails o in GroupByStock)
                    {
                        // The count includes inactive UOMs, but only active ones are used for the
                        // split below.
                        if (o.Stock.UOMsCollection.Count > 1)
                        {
                            // Largest rate first, so the biggest units are filled before smaller
                            // ones.
                            List<PelriNo.BO.Stock.UOMs> miItems = o.Stock.UOMsCollection.Where(uom => uom.IsActive == true)
                                .OrderByDescending(uom => uom.Rate)
                                .ToList();

                            // The smallest active rate. If no UOM is active, the list is empty,
                            // the loop does not run, and that stock adds no row.
                            PelriNo.BO.Stock.UOMs lastUOM = miItems.LastOrDefault();
                            decimal qty = o.Qty;

                            foreach (PelriNo.BO.Stock.UOMs muom in miItems)
                            {
                                // For example, 40 base units with active rates 12, 6 and 1: rate
                                // 12 gives floor(40/12) = 3 and leaves 4, rate 6 gives 0 and is
                                // skipped, and rate 1 takes the remaining 4.
                                decimal stockDetailQty = Math.Floor(qty / muom.Rate);

                                // The last, smallest-rate active unit takes the whole remainder,
                                // counted in that unit. Nothing left over is dropped.
                                if (muom == lastUOM)
                                {
                                    // Not floored, so a smallest rate above 1 can give a
                                    // fractional quantity; a remainder of 5 with a last rate of 2
                                    // gives 2.5.
                                    stockDetailQty = qty / muom.Rate;
                                }

                                // A zero quantity adds no row, but the subtraction below still
                                // runs, taking away nothing.
                                if (stockDetailQty != 0)
                                {
                                    fDOStockDetailsMultiUOM.Add(new PickingListStockDetails(Session)
                                    {
                                        Stock = o.Stock,
                                        Qty = stockDetailQty,
                                        UOM = muom,
                                        StockLocationCode = o.StockLocationCode
                                    });
                                }

                                // Removes the base units already assigned, so the next, smaller
                                // unit works on what remains.
                                qty -= (stockDetailQty * muom.Rate);
                            }
                        }
                        else
                        {
                            // A stock with at most one UOM is added as the grouped row itself, in
                            // the base UOM, without a split.
                            fDOStockDetailsMultiUOM.Add(o);
                        }
                    }
                }
                // The same list instance is returned on every read and refilled each time.
                return fDOStockDetailsMultiUOM;
            }
        }

        /// <summary>
        /// Same as DOStockDetails, but built from the detail lines of the selected sales invoices,
        /// grouped by the invoice's stock location.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public List<csStockDetails> SINVStockDetails
        {
            get
            {
                // initialize
                fSINVStockDetails.Clear();

                if (SINVCollection.Count > 0)
                {
                    List<SalesInvoiceDetails> lstDtl = new List<SalesInvoiceDetails>();
                    foreach (SalesInvoices o in SINVCollection)
                    {
                        if (o.SalesInvoiceDetailsCollection.Count > 0)
                        {
                            // The same exclusions as for delivery order lines: types "D" and "T",
                            // no stock, non-positive quantity, or stock without StockControl.
                            lstDtl.AddRange(o.SalesInvoiceDetailsCollection.Where(dtl => dtl.ItemTypeCode != "D" && dtl.ItemTypeCode != "T" && dtl.Stock != null && dtl.Qty > 0 && dtl.Stock.StockControl));
                        }
                    }

                    if (lstDtl.Count > 0)
                    {
                        // Grouping by location keeps rows from different invoice locations apart
                        // until the MultiUOM step merges them.
                        IEnumerable<csStockDetails> lstGrp = lstDtl
                            .GroupBy(dtl => new { dtl.Stock, dtl.UOM, dtl.SalesInvoice.StockLocation })
                            .Select(g => new csStockDetails(Session)
                            {
                                Stock = g.Key.Stock,
                                StockLocationCode = g.Key.StockLocation?.LocationCode,
                                UOM = g.Key.UOM,
                                Qty = g.Sum(s => s.Qty)
                            });

                        // Sorted by stock code, or by stock name for any other SortingItem.
                        fSINVStockDetails.AddRange(lstGrp.OrderBy(o => SortingItem == PickingListSortingItem.StockCode ? o.Stock.StockCode : o.Stock.StockName));
                    }
                }
                return fSINVStockDetails;
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [NonPersistent]
        public List<csStockDetails> SINVStockDetailsMultiUOM
        {
            // Same steps as DOStockDetailsMultiUOM; the SINVStockDetails read in the Count check
            // refreshes fSINVStockDetails before it is grouped.
            get
            {
                fSINVStockDetailsMultiUOM.Clear();
                if (SINVStockDetails.Count > 0)
                {
                    IEnumerable<csStockDetails> groupByStockUOM = fSINVStockDetails
                        .GroupBy(dtl => new { dtl.Stock, dtl.UOM })
                        .Select(gdtl => new csStockDetails(Session)
                        {
                            Stock = gdtl.Key.Stock,
                            Qty = gdtl.Sum(g => g.Qty),
                            UOM = gdtl.Key.UOM,
                            StockLocationCode = gdtl.FirstOrDefault().StockLocationCode
                        });

                    // Converts each row to base units, using quantity times UOM rate.
                    IEnumerable<csStockDetails> baseQty = groupByStockUOM
                        .Select(dtl => new csStockDetails(Session) { Stock = dtl.Stock, Qty = dtl.Qty * dtl.UOM.Rate, UOM = dtl.Stock.BaseUOM, StockLocationCode = dtl.StockLocationCode });

                    IEnumerable<csStockDetails> GroupByStock = baseQty
                        .GroupBy(dtl => new { dtl.Stock })
                        .Select(grp => new csStockDetails(Session) { Stock = grp.Key.Stock, Qty = grp.Sum(g => g.Qty), UOM = grp.FirstOrDefault().UOM, StockLocationCode = grp.FirstOrDefault().StockLocationCode });

                    foreach (csStockDetails o in GroupByStock)
                    {
                        if (o.Stock.UOMsCollection.Count > 1)
                        {
                            // Only active UOMs, largest rate first.
                            List<PelriNo.BO.Stock.UOMs> miItems = o.Stock.UOMsCollection.Where(uom => uom.IsActive == true)
                                .OrderByDescending(uom => uom.Rate)
                                .ToList();

                            PelriNo.BO.Stock.UOMs lastUOM = miItems.LastOrDefault();
                            decimal qty = o.Qty;

                            foreach (PelriNo.BO.Stock.UOMs muom in miItems)
                            {
                                // Same split as for delivery orders: floor for each unit, with the
                                // full remainder going to the smallest active unit.
                                decimal stockDetailQty = Math.Floor(qty / muom.Rate);

                                // The last, smallest-rate active unit takes the whole remainder,
                                // counted in that unit. Nothing left over is dropped.
                                if (muom == lastUOM)
                                {
                                    stockDetailQty = qty / muom.Rate;
                                }

                                if (stockDetailQty != 0)
                                {
                                    fSINVStockDetailsMultiUOM.Add(new PickingListStockDetails(Session)
                                    {
                                        Stock = o.Stock,
                                        Qty = stockDetailQty,
                                        UOM = muom,
                                        StockLocationCode = o.StockLocationCode
                                    });
                                }

                                // The remaining base units pass on to the next, smaller unit.
                                qty -= (stockDetailQty * muom.Rate);
                            }
                        }
                        else
                        {
                            // A stock with at most one UOM keeps its single base-unit row.
                            fSINVStockDetailsMultiUOM.Add(o);
                        }
                    }
                }
                return fSINVStockDetailsMultiUOM;
            }
        }
        #endregion

        #region UI Fields

        /// <summary>
        /// These range fields are read by DeliveryOrderCriteria. A null reference field leaves that
        /// bound out, and a MinValue date is replaced when the criteria are read.
        /// </summary>
        public DateTime DO_DateFrom { get; set; }
        public DateTime DO_DateTo { get; set; }
        public DeliveryOrders DO_DocFrom { get; set; }
        public DeliveryOrders DO_DocTo { get; set; }
        public Debtors DO_DebtorFrom { get; set; }
        public Debtors DO_DebtorTo { get; set; }
        public SalesPersons DO_AgentFrom { get; set; }
        public SalesPersons DO_AgentTo { get; set; }
        public SalesPersons DO_DocAgentFrom { get; set; }
        public SalesPersons DO_DocAgentTo { get; set; }
        public Areas DO_AreaFrom { get; set; }
        public Areas DO_AreaTo { get; set; }
        public DebtorCategory DO_CategoryFrom { get; set; }
        public DebtorCategory DO_CategoryTo { get; set; }
        /// <summary>
        /// The account lookup lists only accounts matching this filter, shows all of them at once,
        /// and displays their Description.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [ModelDefault("LookupProperty", "Description")]
        public GLAccount DO_ControlAccountFrom { get; set; }
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [ModelDefault("LookupProperty", "Description")]
        public GLAccount DO_ControlAccountTo { get; set; }
        public Project DO_ProjectFrom { get; set; }
        public Project DO_ProjectTo { get; set; }

        /// <summary>
        /// These range fields are read by SalesInvoiceCriteria in the same way as the DO_ fields.
        /// </summary>
        public DateTime SINV_DateFrom { get; set; }
        public DateTime SINV_DateTo { get; set; }
        public SalesInvoices SINV_DocFrom { get; set; }
        public SalesInvoices SINV_DocTo { get; set; }
        public Debtors SINV_DebtorFrom { get; set; }
        public Debtors SINV_DebtorTo { get; set; }
        public SalesPersons SINV_AgentFrom { get; set; }
        public SalesPersons SINV_AgentTo { get; set; }
        public SalesPersons SINV_DocAgentFrom { get; set; }
        public SalesPersons SINV_DocAgentTo { get; set; }
        public Areas SINV_AreaFrom { get; set; }
        public Areas SINV_AreaTo { get; set; }
        public DebtorCategory SINV_CategoryFrom { get; set; }
        public DebtorCategory SINV_CategoryTo { get; set; }
        /// <summary>
        /// Same lookup filter and display as the delivery order control account bounds.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [ModelDefault("LookupProperty", "Description")]
        public GLAccount SINV_ControlAccountFrom { get; set; }
        [DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [ModelDefault("LookupProperty", "Description")]
        public GLAccount SINV_ControlAccountTo { get; set; }
        public Project SINV_ProjectFrom { get; set; }
        public Project SINV_ProjectTo { get; set; }


        /// <summary>
        /// Shown as a radio group. A change takes effect the next time any stock detail list is
        /// read, because those lists are sorted on every read.
        /// </summary>
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public PickingListSortingItem SortingItem
        {
            get { return fSortingItem; }
            set { SetPropertyValue(nameof(SortingItem), ref fSortingItem, value); }
        }
        #endregion        
    }
}
