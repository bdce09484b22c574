/*
 * Describes one stock batch as a non-persistent row: stock name and code, batch number, batch id
 * and batch description. All of these are hidden from list views, and every one except the batch
 * number is read-only. The batch id, as text, serves as the zoom-in key.
 */
using System;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using System.ComponentModel;
using PelriNo.Interfaces;
using PelriNo.Report;

namespace PelriNo.BO.BatchNumber
{
    [DomainComponent,NonPersistent, VWName("VW_BatchNo")]
    public class BatchNumberSettingDetails : XPLiteObject, ISupportZoomIn
    {
        public BatchNumberSettingDetails(Session session) : base(session) { }

        [VisibleInListView(false), ModelDefault("AllowEdit", "false")]
        public string StockName { get; set; }

        [VisibleInListView(false), ModelDefault("AllowEdit", "false")]
        public string StockCode { get; set; }

        [VisibleInListView(false)]
        public string StockBatchNo { get; set; }

        [VisibleInListView(false), ModelDefault("AllowEdit", "false")]
        public Guid StockBatchId { get; set; }

        [VisibleInListView(false), ModelDefault("AllowEdit", "false")]
        public string StockBatchDescription { get; set; }
        
        /// <summary>
        /// Hidden from the UI. The value is the batch Guid in its default string format, so a
        /// zoom-in looks up the batch by its id and not by its batch number.
        /// </summary>
        [Browsable(false)]
        public string ZoomInObjectKey
        {
            get
            {
                return this.StockBatchId.ToString();
            }
        }
    }
}
