/*
 * Holds two non-persistent switches for document-level tax and discount rounding, shown without a
 * toolbar. Values come from and go back to system data through the base class: LoadData fills them
 * from rows named after each property, and each later change is written back in OnChanged. Neither
 * has a DefaultValue, so a missing or unreadable saved value leaves it unchanged.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.BO.Maint {

    #region Calculation Options

    [NonPersistent]
    [ModelDefault("HideToolBar", "True")]
    public class AdjustmentOptions : BaseSystemOptions {
        private bool _adjustTaxAmount;

        public AdjustmentOptions(Session session)
            : base(session) {
        }

        #region Properties

        [DevExpress.ExpressApp.DC.XafDisplayName("Calculate GST/VAT by Document Level")]
        [ToolTip("Adjust standard rated item GST/VAT by all items' subtotal")]
        [ImmediatePostData]
        public bool AdjustTaxAmount {
            get { return _adjustTaxAmount; }
            set { SetPropertyValue<bool>("AdjustTaxAmount", ref _adjustTaxAmount, value); }
        }

        [DevExpress.ExpressApp.DC.XafDisplayName("Round Up/Down Discount After Calculation")]
        [ToolTip("Adjust item discount amount after sub amount calculation")]
        [ImmediatePostData]
        public bool AdjustDiscountAmount {
            get => GetPropertyValue<bool>("AdjustDiscountAmount");
            set => SetPropertyValue<bool>("AdjustDiscountAmount", value);
        }

        #endregion Properties
    }
    #endregion
}
