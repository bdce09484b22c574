/*
 * Report row kept only in memory, pairing a debtor and document code with a stock item, quantity,
 * unit of measure and stock location, plus two decimal packing figures and a text label for the
 * highest unit.
 */
using DevExpress.Data.Filtering;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.ConditionalAppearance;
using System.ComponentModel.DataAnnotations.Schema;
using PelriNo.BO.Stock;
using PelriNo.BO.AR;

namespace PelriNo.BO.Sales
{
    [NonPersistent]
    [VisibleInReports(true)]
    public class PackingListStockDetails
    {





        public PelriNo.BO.AR.Debtors Debtor { get; set; }


        public string DocCode { get; set; }

        public Stocks Stock { get; set; }

        public decimal Qty { get; set; }

        public UOMs UOM { get; set; }

        public StockLocations StockLocation { get; set; }
        /// <summary>
        /// Plain auto-properties with no checks, so any decimal, including zero or negative, is
        /// accepted and reported as given.
        /// </summary>
        public decimal PackingUOM1
        {
            get;
            set;
        }

        public decimal PackingUOM2
        {
            get; set;
        }


        public string HighestUOM { get; set; }
    }
}
