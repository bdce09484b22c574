/*
 * A non-persistent holder, visible to reports, for one picking-list stock line: the stock item,
 * its stock location code, the unit of measure and the quantity.
 */
using System.Data.SqlClient;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using PelriNo.BO.AR;
using PelriNo.BO.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.MultiPayment;
using PelriNo.BO.Stock;
using PelriNo.Sys;
using PelriNo.Sys.Security;

namespace PelriNo.BO.Sales
{
    #region Storage

    [VisibleInReports(true)]
    [NonPersistent]
    public class PickingListStockDetails : XPLiteObject
    {
        #region CTORs

        public PickingListStockDetails(Session session) : base(session)
        {
        }

        #endregion CTORs

        #region Properties

        /// <summary>
        /// Plain auto-properties bypass SetPropertyValue, so changing them raises no XPO change
        /// notifications, and their values live only in memory because the class is never stored.
        /// </summary>
        public Stocks Stock { get; set; }

        public string StockLocationCode { get; set; }

        public UOMs UOM { get; set; }

        public decimal Qty { get; set; }

        #endregion Properties
    }

    #endregion Storage
}
