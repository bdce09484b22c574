/*
 * Holds the negative-stock settings as three enum choices and one string of document type names.
 * Each value sits in its own backing field and is assigned through SetPropertyValue, so every
 * change goes through the object's change reporting. The class is marked non-persistent, and
 * nothing in it loads or saves values itself.
 */
using System.ComponentModel;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Common;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Settings page for what happens when a document would take stock below zero.
    /// </summary>
    [NonPersistent]
    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
    public class NegativeStockControlOptions : BaseSystemOptions
    {
        /// <summary>
        /// Passes the session straight to the base and sets nothing, so every backing field keeps
        /// its C# default until a setter runs.
        /// </summary>
        public NegativeStockControlOptions(Session session) : base(session) { }

        /// <summary>
        /// Chooses what happens when the check fails. The field has no initialiser, so it begins at
        /// the enum's zero member, whichever member that is.
        /// </summary>
        NegativeStockControlStrategy _NegativeStockControlStrategy;
        [Category("Stocks")]
        [DefaultValue(NegativeStockControlStrategy.Terminate)]
        [DisplayName("Negative Stock Control Strategy")]
        public NegativeStockControlStrategy NegativeStockControlStrategy
        {
            get { return _NegativeStockControlStrategy; }
            set
            {
                // SetPropertyValue compares the old and new values and reports a change only when
                // they differ, so assigning the current value again has no visible effect.
                SetPropertyValue(nameof(NegativeStockControlStrategy), ref _NegativeStockControlStrategy, value);
            }
        }

        /// <summary>
        /// EnteredQuantity is only the declared default; as with the strategy above, the field
        /// itself starts at the enum's zero member.
        /// </summary>
        NegativeStockControlQuantity _NegativeStockControlQuantity;
        [Category("Stocks")]
        [DefaultValue(NegativeStockControlQuantity.EnteredQuantity)]
        [DisplayName("Negative Stock Control Quantity")]
        public NegativeStockControlQuantity NegativeStockControlQuantity
        {
            get { return _NegativeStockControlQuantity; }
            set
            {
                SetPropertyValue(nameof(NegativeStockControlQuantity), ref _NegativeStockControlQuantity, value);
            }
        }

        /// <summary>
        /// Declared default is Hide; the field starts at the enum's zero value, which matches only
        /// if Hide is zero.
        /// </summary>
        NegativeStockControl _NegativeStockControl;
        [Category("Stocks")]
        [DefaultValue(NegativeStockControl.Hide)]
        [DisplayName("Negative Stock Control")]
        public NegativeStockControl NegativeStockControl
        {
            get { return _NegativeStockControl; }
            set
            {
                SetPropertyValue(nameof(NegativeStockControl), ref _NegativeStockControl, value);
            }
        }

        /// <summary>
        /// Holds the chosen document types as one comma-separated string of type names, as the
        /// default shows.
        /// </summary>
        string _NegativeStockControlChecking;
        /// <summary>
        /// The editor offers 23 document types from the sales, purchase and stock areas. The
        /// default ticks only the seven sales-side types from Quotations to POSCashSales, so
        /// SalesCN and every purchase and stock type stay unticked until chosen.
        /// </summary>
        [Category("Stocks")]
        [DisplayName("Negative Stock Control Checking")]
        [DefaultValue("Quotations, SalesOrders, DeliveryOrders, SalesInvoices, SalesDN, CashSales, POSCashSales")]
        [CheckedComboBoxEditor(
            typeof(Quotations),
            typeof(SalesOrders),
            typeof(DeliveryOrders),
            typeof(SalesInvoices),
            typeof(SalesDN),
            typeof(CashSales),
            typeof(BS.BO.POS.POSCashSales),
            typeof(PurchaseReturns),
            typeof(StockAdjustments),
            typeof(StockTakeAdjustment),
            typeof(StockAssembly),
            typeof(StockDisassembly),
            typeof(StockOuts),
            typeof(StockTransfers),
            typeof(PurchaseOrders),
            typeof(GoodsReceivedNotes),
            typeof(PurchaseInvoices),
            typeof(CashPurchases),
            typeof(PurchaseDN),
            typeof(PurchaseRequisitions),
            typeof(SalesCN),
            typeof(StockIns),
            typeof(FinishedGoodsProduces)
        )]
        public string NegativeStockControlChecking
        {
            // The entries are short type names without a namespace; for example, the default holds
            // POSCashSales for BS.BO.POS.POSCashSales.
            get { return _NegativeStockControlChecking; }
            set
            {
                SetPropertyValue(nameof(NegativeStockControlChecking), ref _NegativeStockControlChecking, value);
            }
        }
    }
}
