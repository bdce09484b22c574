/*
 * Unsaved row representing one month's stock value under a StockAccountLink, shown in a list with
 * a readable month name and an editable value. PersistentId carries the id of a stored row and is
 * not editable. StockValue uses a named custom editor and posts each change immediately.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using PelriNo.Sys;

namespace PelriNo.BO.GL
{
    [NonPersistent]
    [DomainComponent]
    [XafDisplayName("Stock Value Maintenance")]
    [ImageName("BO_MonthlyStockValue")]
    [SysaVelModule(ModuleValue.BackOffice)]
    public class MonthlyStockValueDataItem
    {
        private StockAccountLink stockAccountLink;
        private int fPersistentId;
        private byte fStockMonth;
        private decimal fStockValue;

        public MonthlyStockValueDataItem(StockAccountLink stockAccountLink)
        {
            this.stockAccountLink = stockAccountLink;
        }
        /// <summary>
        /// Maps 1–11 to month names. Every other value, including 0 or anything above 12, falls to
        /// the default and reads as December.
        /// </summary>
        private string ConverMonth(byte fStockMonth)
        {
            switch (fStockMonth)
            {
                case 1: return "January";
                case 2: return "February";
                case 3: return "March";
                case 4: return "April";
                case 5: return "May";
                case 6: return "June";
                case 7: return "July";
                case 8: return "August";
                case 9: return "September";
                case 10: return "October";
                case 11: return "November";
                default: return "December";
            }
        }
        [System.ComponentModel.Browsable(false)]
        public StockAccountLink StockAccountLink { get { return stockAccountLink; } }

        /// <summary>
        /// Not editable and hidden, so it only carries the id of a stored row alongside the
        /// displayed values.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        [System.ComponentModel.Browsable(false)]
        public int PersistentId
        {
            get { return fPersistentId; }
            set { fPersistentId = value; }
        }

        /// <summary>
        /// The raw month number is hidden in both views; users see StockMonthName instead.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public byte StockMonth
        {
            get { return fStockMonth; }
            set { fStockMonth = value; }
        }

        [XafDisplayName("Month")]
        public string StockMonthName { get { return ConverMonth(StockMonth); } }

        /// <summary>
        /// ImmediatePostData sends each edit as soon as it is made instead of waiting for the
        /// editor to lose focus.
        /// </summary>
        [ImmediatePostData]
        [EditorAlias("MonthlyStockValuePropertyEditor")]
        public decimal StockValue
        {
            get { return fStockValue; }
            set { fStockValue = value; }
        }



    }
}
