/*
 * A single switch allowing the quantity of a transferred Stock Out document to be edited. It is
 * loaded from and saved to system data through the base class under its property name, and
 * defaults to false when no usable value is saved.
 */
using System.ComponentModel;

namespace PelriNo.BO.Maint {
    #region Stock Transfered Document Options
    [DevExpress.Xpo.NonPersistent]
    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
    public class StockTransferredDocumentOptions : BaseSystemOptions {
        private bool _AllowModifyStockOutTransferQty;

        public StockTransferredDocumentOptions(DevExpress.Xpo.Session session)
            : base(session) {
        }

        [Category("Transfered Document - Stock")]
        [DefaultValue(false)]
        [DisplayName("Allow to edit quantity for transferred document - Stock Out")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowModifyStockOutTransferQty {
            get { return _AllowModifyStockOutTransferQty; }
            set { SetPropertyValue<bool>("AllowModifyStockOutTransferQty", ref _AllowModifyStockOutTransferQty, value); }
        }
    }
    #endregion
}
