/*
 * Four switches that make HSN/SAC entry compulsory in stock item maintenance, stocks, sales and
 * purchases. They have no backing fields: values sit in XPO's property store and load from and
 * save to system data through the base class under their property names.
 */
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.BO.Maint {
    #region Stock HSN Control Options

    [NonPersistent]
    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
    public class StockHsnControlOptions : BaseSystemOptions {

        public StockHsnControlOptions(DevExpress.Xpo.Session session) : base(session) { }

        /// <summary>
        /// All four default to true, but only through LoadData when no usable saved value exists. A
        /// saved false overrides the default, and a value that fails to convert falls back to true.
        /// </summary>
        [DefaultValue(true)]
        [ToolTip("Compulsory enter HSN/SAC in Stock Item Maintenance")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Compulsory HSN/SAC in Stock Item Maintenance")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool CompulsoryHsnInStockItem {
            // The name in GetPropertyValue and SetPropertyValue must match the property name,
            // since it is both the store key and the system data code.
            get { return GetPropertyValue<bool>("CompulsoryHsnInStockItem"); }
            set { SetPropertyValue<bool>("CompulsoryHsnInStockItem", value); }
        }

        [DefaultValue(true)]
        [ToolTip("Compulsory enter HSN/SAC in Stocks Module")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Compulsory HSN/SAC in Stocks")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool CompulsoryHsnInStocks {
            get { return GetPropertyValue<bool>("CompulsoryHsnInStocks"); }
            set { SetPropertyValue<bool>("CompulsoryHsnInStocks", value); }
        }

        [DefaultValue(true)]
        [ToolTip("Compulsory enter HSN/SAC in Sales Module")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Compulsory HSN/SAC in Sales")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool CompulsoryHsnInSales {
            get { return GetPropertyValue<bool>("CompulsoryHsnInSales"); }
            set { SetPropertyValue<bool>("CompulsoryHsnInSales", value); }
        }

        [DefaultValue(true)]
        [ToolTip("Compulsory enter HSN/SAC in Purchases Module")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Compulsory HSN/SAC in Purchases")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool CompulsoryHsnInPurchases {
            get { return GetPropertyValue<bool>("CompulsoryHsnInPurchases"); }
            set { SetPropertyValue<bool>("CompulsoryHsnInPurchases", value); }
        }
    }

    #endregion

}
