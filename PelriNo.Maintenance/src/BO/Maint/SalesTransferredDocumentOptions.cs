/*
 * Switches controlling transfers between sales documents, from quotation through sales order and
 * delivery order to sales invoice. They cover a compulsory customer choice, editable and
 * over-outstanding quantities, must-transfer-from chains, changing the customer on a transferred
 * invoice, and barcode transfers without a referenced sales order. Values load from and save to
 * system data through the base class, keyed by property name. Two options default to true and the
 * rest to false.
 */
using System.ComponentModel;

namespace PelriNo.BO.Maint {
    #region Sales Transfered Document Options
    [DevExpress.Xpo.NonPersistent]

    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
    public class SalesTransferredDocumentOptions : BaseSystemOptions {
        /// <summary>
        /// Eleven backing fields serve eleven of the twelve properties.
        /// AllowChangeCustomerForSalesInvoice keeps its value in XPO's property store instead,
        /// which the base class loads and saves the same way.
        /// </summary>
        private bool _AllowTransferSalesInvoiceGreaterThanOutstandingQty;
        private bool _AllowTransferDeliveryOrderGreaterThanOutstandingQty;
        private bool _AllowTransferSalesOrderGreaterThanOutstandingQty;
        private bool _AllowModifyDeliveryOrderTransferQty;
        private bool _AllowModifySalesOrderTransferQty;
        private bool _AllowModifyQuotationTransferQty;
        private bool _CompulsorySelectCustomerToTransfer;
        private bool _SalesOrderMustTransferFromQuotation;
        private bool _DeliveryOrderMustTransferFromSalesOrder;
        private bool _SalesInvoiceMustTransferFromDeliveryOrder;
        private bool _TransferBarcodeNoRef;

        public SalesTransferredDocumentOptions(DevExpress.Xpo.Session session)
            : base(session) {
        }

        /// <summary>
        /// Defaults to true only through LoadData: the field is false until loading finds no usable
        /// saved value and applies the DefaultValue.
        /// </summary>
        [DefaultValue(true)]
        [DisplayName("Compulsory select customer to transfer document (Advisable to enable to have a better performance)")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool CompulsorySelectCustomerToTransfer {
            get { return _CompulsorySelectCustomerToTransfer; }
            set { SetPropertyValue<bool>("CompulsorySelectCustomerToTransfer", ref _CompulsorySelectCustomerToTransfer, value); }
        }

        /// <summary>
        /// The edit-quantity flags for quotation, sales order and delivery order are independent,
        /// and enabling one does not change the others.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Allow to edit quantity for transferred document - Quotation")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowModifyQuotationTransferQty {
            get { return _AllowModifyQuotationTransferQty; }
            set { SetPropertyValue<bool>("AllowModifyQuotationTransferQty", ref _AllowModifyQuotationTransferQty, value); }
        }

        [DefaultValue(false)]
        [DisplayName("Allow to edit quantity for transferred document - Sales Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowModifySalesOrderTransferQty {
            get { return _AllowModifySalesOrderTransferQty; }
            set { SetPropertyValue<bool>("AllowModifySalesOrderTransferQty", ref _AllowModifySalesOrderTransferQty, value); }
        }

        [DefaultValue(false)]
        [DisplayName("Allow to edit quantity for transferred document - Delivery Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowModifyDeliveryOrderTransferQty {
            get { return _AllowModifyDeliveryOrderTransferQty; }
            set { SetPropertyValue<bool>("AllowModifyDeliveryOrderTransferQty", ref _AllowModifyDeliveryOrderTransferQty, value); }
        }

        /// <summary>
        /// Saved text is converted to bool with Convert.ChangeType, so "True" or "False" load. Text
        /// that fails to convert falls back to the DefaultValue of false.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Allow to transfer greater than outstanding quantity - Sales Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowTransferSalesOrderGreaterThanOutstandingQty {
            get { return _AllowTransferSalesOrderGreaterThanOutstandingQty; }
            set { SetPropertyValue<bool>("AllowTransferSalesOrderGreaterThanOutstandingQty", ref _AllowTransferSalesOrderGreaterThanOutstandingQty, value); }
        }

        [DefaultValue(false)]
        [DisplayName("Allow to transfer greater than outstanding quantity - Delivery Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowTransferDeliveryOrderGreaterThanOutstandingQty {
            get { return _AllowTransferDeliveryOrderGreaterThanOutstandingQty; }
            set { SetPropertyValue<bool>("AllowTransferDeliveryOrderGreaterThanOutstandingQty", ref _AllowTransferDeliveryOrderGreaterThanOutstandingQty, value); }
        }

        /// <summary>
        /// Each greater-than-outstanding flag applies to its own document type, and all three start
        /// false.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Allow to transfer greater than outstanding quantity - Sales Invoice")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowTransferSalesInvoiceGreaterThanOutstandingQty {
            get { return _AllowTransferSalesInvoiceGreaterThanOutstandingQty; }
            set { SetPropertyValue<bool>("AllowTransferSalesInvoiceGreaterThanOutstandingQty", ref _AllowTransferSalesInvoiceGreaterThanOutstandingQty, value); }
        }

        /// <summary>
        /// The three must-transfer-from rules each link one document type to its predecessor, and
        /// setting one does not set the others.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Sales Order must Transfer from Quotation")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool SalesOrderMustTransferFromQuotation {
            get { return _SalesOrderMustTransferFromQuotation; }
            set { SetPropertyValue<bool>("SalesOrderMustTransferFromQuotation", ref _SalesOrderMustTransferFromQuotation, value); }
        }

        [DefaultValue(false)]
        [DisplayName("Delivery Order must Transfer from Sales Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool DeliveryOrderMustTransferFromSalesOrder {
            get { return _DeliveryOrderMustTransferFromSalesOrder; }
            set { SetPropertyValue<bool>("DeliveryOrderMustTransferFromSalesOrder", ref _DeliveryOrderMustTransferFromSalesOrder, value); }
        }

        /// <summary>
        /// Unlike the purchase and stock options, none of these properties sets a Category
        /// attribute.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Sales Invoice must Transfer from Delivery Order")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool SalesInvoiceMustTransferFromDeliveryOrder {
            get { return _SalesInvoiceMustTransferFromDeliveryOrder; }
            set { SetPropertyValue<bool>("SalesInvoiceMustTransferFromDeliveryOrder", ref _SalesInvoiceMustTransferFromDeliveryOrder, value); }
        }

        /// <summary>
        /// Goes through GetPropertyValue and SetPropertyValue without a field. The name string must
        /// equal the property name; otherwise OnChanged finds no member and the change is not
        /// saved.
        /// </summary>
        [DefaultValue(false)]
        [DisplayName("Allow to edit customer code for transferred document - Sales Invoice")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool AllowChangeCustomerForSalesInvoice {
            get => GetPropertyValue<bool>("AllowChangeCustomerForSalesInvoice");
            set => SetPropertyValue<bool>("AllowChangeCustomerForSalesInvoice", value);
        }

        /// <summary>
        /// Like CompulsorySelectCustomerToTransfer, this defaults to true after LoadData while the
        /// field starts false.
        /// </summary>
        [DisplayName("Allow to transfer items with no refence SO - Delivery Order (Transfer by Barcode)")]
        [DefaultValue(true)]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool TransferBarcodeNoRef {
            get { return _TransferBarcodeNoRef; }
            set { SetPropertyValue<bool>("TransferBarcodeNoRef", ref _TransferBarcodeNoRef, value); }
        }
    }
    #endregion
}
