/*
 * Ten boolean switches for moving quantities between purchase documents: whether a supplier must
 * be chosen first, whether transferred quantities may be edited or exceed the outstanding
 * quantity, and whether each document must come from its predecessor. Every setter names its
 * property in SetPropertyValue. The base class uses that name both to find the member and as the
 * system data code, so values load and save under the property names exactly as spelled.
 */
using System.ComponentModel;

namespace PelriNo.BO.Maint {
    #region Purchase Transfered Document Options

    [DevExpress.Xpo.NonPersistent]
    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
    public class PurchaseTransferredDocumentOptions : BaseSystemOptions {
        /// <summary>
        /// The fields start false. The DefaultValue attributes only take effect when LoadData finds
        /// no usable saved value, so a value read before loading may differ from the shown default.
        /// </summary>
        private bool _AllowTransferPurchaseInvoiceGreaterThanOutstandingQty;
        private bool _AllowTransferGoodsReceievedNoteGreaterThanOutstandingQty;
        private bool _AllowTransferPurchaseOrderGreaterThanOutstandingQty;
        private bool _AllowModifyGoodsReceievedNoteTransferQty;
        private bool _AllowModifyPurchaseOrderTransferQty;
        private bool _AllowModifyPurchaseRequisitionTransferQty;
        private bool _CompulsorySelectSupplierToTransfer;
        private bool _PurchaseOrderMustTransferFromPurchaseRequisition;
        private bool _GoodsReceivedNoteMustTransferFromPurchaseOrder;
        private bool _PurchaseInvoiceMustTransferFromGoodsReceivedNote;

        /// <summary>
        /// The session passed here is the one the base class later uses for its system data reads
        /// and writes in OnChanged.
        /// </summary>
        public PurchaseTransferredDocumentOptions(DevExpress.Xpo.Session session)
            : base(session) {
        }

        /// <summary>
        /// When no row is saved, the field is false on construction and LoadData then applies
        /// DefaultValue(true). Once a user clears the box, the change is saved, and later loads
        /// read it instead of the default.
        /// </summary>
        [Category("Transfered Document - Purchase")]
        [DefaultValue(true)]
        [DisplayName("Compulsory select supplier to transfer document (Advisable to enable to have a better performance)")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool CompulsorySelectSupplierToTransfer {
            get { return _CompulsorySelectSupplierToTransfer; }
            set { SetPropertyValue<bool>("CompulsorySelectSupplierToTransfer", ref _CompulsorySelectSupplierToTransfer, value); }
        }

        /// <summary>
        /// The string given to SetPropertyValue must match the property name; otherwise OnChanged
        /// finds no member and the change is not saved.
        /// </summary>
        [Category("Transfered Document - Purchase")]
        [DefaultValue(false)]
        [DisplayName("Allow to edit quantity for transferred document - Purchase Requisition")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowModifyPurchaseRequisitionTransferQty {
            get { return _AllowModifyPurchaseRequisitionTransferQty; }
            set { SetPropertyValue<bool>("AllowModifyPurchaseRequisitionTransferQty", ref _AllowModifyPurchaseRequisitionTransferQty, value); }
        }

        [Category("Transfered Document - Purchase")]
        [DefaultValue(false)]
        [DisplayName("Allow to edit quantity for transferred document - Purchase Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowModifyPurchaseOrderTransferQty {
            get { return _AllowModifyPurchaseOrderTransferQty; }
            set { SetPropertyValue<bool>("AllowModifyPurchaseOrderTransferQty", ref _AllowModifyPurchaseOrderTransferQty, value); }
        }

        /// <summary>
        /// The spelling "Receieved" in this name is also the system data code. Renaming the
        /// property would stop earlier saved values from being found, and the default would apply
        /// instead.
        /// </summary>
        [Category("Transfered Document - Purchase")]
        [DefaultValue(false)]
        [DisplayName("Allow to edit quantity for transferred document - Goods Received Note")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowModifyGoodsReceievedNoteTransferQty {
            get { return _AllowModifyGoodsReceievedNoteTransferQty; }
            set { SetPropertyValue<bool>("AllowModifyGoodsReceievedNoteTransferQty", ref _AllowModifyGoodsReceievedNoteTransferQty, value); }
        }

        /// <summary>
        /// The three greater-than-outstanding flags default to false. A saved value that fails to
        /// convert to bool also ends at false through the DefaultValue path.
        /// </summary>
        [Category("Transfered Document - Purchase")]
        [DefaultValue(false)]
        [DisplayName("Allow to transfer greater than outstanding quantity - Purchase Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowTransferPurchaseOrderGreaterThanOutstandingQty {
            get { return _AllowTransferPurchaseOrderGreaterThanOutstandingQty; }
            set { SetPropertyValue<bool>("AllowTransferPurchaseOrderGreaterThanOutstandingQty", ref _AllowTransferPurchaseOrderGreaterThanOutstandingQty, value); }
        }

        [Category("Transfered Document - Purchase")]
        [DefaultValue(false)]
        [DisplayName("Allow to transfer greater than outstanding quantity - Goods Received Note")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowTransferGoodsReceievedNoteGreaterThanOutstandingQty {
            get { return _AllowTransferGoodsReceievedNoteGreaterThanOutstandingQty; }
            set { SetPropertyValue<bool>("AllowTransferGoodsReceievedNoteGreaterThanOutstandingQty", ref _AllowTransferGoodsReceievedNoteGreaterThanOutstandingQty, value); }
        }

        [Category("Transfered Document - Purchase")]
        [DefaultValue(false)]
        [DisplayName("Allow to transfer greater than outstanding quantity - Purchase Invoice")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowTransferPurchaseInvoiceGreaterThanOutstandingQty {
            get { return _AllowTransferPurchaseInvoiceGreaterThanOutstandingQty; }
            set { SetPropertyValue<bool>("AllowTransferPurchaseInvoiceGreaterThanOutstandingQty", ref _AllowTransferPurchaseInvoiceGreaterThanOutstandingQty, value); }
        }

        /// <summary>
        /// The three must-transfer-from rules chain document types: requisition to order, order to
        /// goods received note, and note to invoice. Each is a separate switch, and enabling one
        /// does not set the others.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Purchase Order must Transfer from Purchase Requisition")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool PurchaseOrderMustTransferFromPurchaseRequisition {
            get { return _PurchaseOrderMustTransferFromPurchaseRequisition; }
            set { SetPropertyValue<bool>("PurchaseOrderMustTransferFromPurchaseRequisition", ref _PurchaseOrderMustTransferFromPurchaseRequisition, value); }
        }

        [DefaultValue(false)]
        [DisplayName("Goods Received Note must Transfer from Purchase Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool GoodsReceivedNoteMustTransferFromPurchaseOrder {
            get { return _GoodsReceivedNoteMustTransferFromPurchaseOrder; }
            set { SetPropertyValue<bool>("GoodsReceivedNoteMustTransferFromPurchaseOrder", ref _GoodsReceivedNoteMustTransferFromPurchaseOrder, value); }
        }

        [DefaultValue(false)]
        [DisplayName("Purchase Invoice must Transfer from Goods Received Note")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool PurchaseInvoiceMustTransferFromGoodsReceivedNote {
            get { return _PurchaseInvoiceMustTransferFromGoodsReceivedNote; }
            set { SetPropertyValue<bool>("PurchaseInvoiceMustTransferFromGoodsReceivedNote", ref _PurchaseInvoiceMustTransferFromGoodsReceivedNote, value); }
        }
    }
    #endregion
}
