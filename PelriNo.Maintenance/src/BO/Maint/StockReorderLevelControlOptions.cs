/*
 * Holds the stock reorder level settings as a non-persistent XPO object based on
 * BaseSystemOptions, shown with its toolbar hidden. Two enum properties select the control mode,
 * declared default None, and the strategy, declared default EnteredQuantity. A string property
 * records which document types the control is checked on. All three keep private backing fields
 * passed by ref to SetPropertyValue, which raises a change notification when the value differs.
 */
using System.ComponentModel;
using DevExpress.Xpo;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Enums;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Common;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    [DevExpress.Xpo.NonPersistent]
    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
    public class StockReorderLevelControlOptions : BaseSystemOptions
    {
        public StockReorderLevelControlOptions(Session session) : base(session) { }

        StockReorderLevelControl _StockReorderLevelControl;
        /// <summary>
        /// DisplayName here resolves to the XPO attribute through the alias at the top of the file,
        /// not the System.ComponentModel one.
        /// </summary>
        [Category("Stocks")]
        [DefaultValue(StockReorderLevelControl.None)]
        [DisplayName("Stock Reorder Level Control")]
        public StockReorderLevelControl StockReorderLevelControl
        {
            get { return _StockReorderLevelControl; }
            set
            {
                SetPropertyValue(nameof(StockReorderLevelControl), ref _StockReorderLevelControl, value);
            }
        }

        StockReorderLevelStrategy _StockReorderLevelStrategy;
        [Category("Stocks")]
        [DefaultValue(StockReorderLevelStrategy.EnteredQuantity)]
        [DisplayName("Stock Reorder Level Strategy")]
        public StockReorderLevelStrategy StockReorderLevelStrategy
        {
            get { return _StockReorderLevelStrategy; }
            set
            {
                SetPropertyValue(nameof(StockReorderLevelStrategy), ref _StockReorderLevelStrategy, value);
            }
        }

        string _StockReorderLevelControlChecking;
        /// <summary>
        /// The editor offers eleven document types, both sales and stock. The default
        /// comma-separated string selects only the six sales types and leaves out the five stock
        /// types.
        /// </summary>
        [Category("Stocks")]
        [DisplayName("Stock Reorder Level Control Checking")]
        [DefaultValue("Quotations, SalesOrders, DeliveryOrders, SalesInvoices, SalesDN, CashSales")]
        [CheckedComboBoxEditor(
            typeof(Quotations),
            typeof(SalesOrders),
            typeof(DeliveryOrders),
            typeof(SalesInvoices),
            typeof(SalesDN),
            typeof(CashSales),
            typeof(StockAdjustments),
            typeof(StockAssembly),
            typeof(StockDisassembly),
            typeof(StockOuts),
            typeof(StockAssemblyOrder)
        )]
        public string StockReorderLevelControlChecking
        {
            get { return _StockReorderLevelControlChecking; }
            set
            {
                SetPropertyValue(nameof(StockReorderLevelControlChecking), ref _StockReorderLevelControlChecking, value);
            }
        }
    }
}
