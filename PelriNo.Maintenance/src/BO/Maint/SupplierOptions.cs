/*
 * Holds the supplier settings on an XPO object. Each property is backed by a private field and
 * written through SetPropertyValue, so change notice is raised on every edit. Knock-off control
 * starts at Allow and the bill receipt default at No from their field initializers, while the code
 * format field starts null.
 */
using System.Linq;
using System.ComponentModel;

using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Model;

using PelriNo.Sys.Attributes;
using PelriNo.Common;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Settings page for supplier code format, bill receipt default and knock-off control.
    /// </summary>
    [NonPersistent()]
    [ModelDefault("HideToolBar", "True")]
    public class SupplierOptions : BaseSystemOptions
    {
        public SupplierOptions(Session session) : base(session) { }

        /// <summary>
        /// Null for a fresh instance; the AAA-B000 DefaultValue on the property does not assign it.
        /// </summary>
        private string _AutoGenerateCreditorCodeFormat;
        private Enums.AllowBlockWarningControl _SupplierPaymentNotFullyKnockOff = Enums.AllowBlockWarningControl.Allow;
        private MarkAsReceivedStrategy _MarkAsReceived = MarkAsReceivedStrategy.No;


        /// <summary>
        /// The setter stores any text as given, including empty; no pattern check happens here.
        /// </summary>
        [DisplayName("Supplier Code Format"), Category("Suppliers")]
        [Browsable(true), Casing(Sys.Common.CharacterCasing.Upper)]
        [DefaultValue("AAA-B000")]
        [ToolTip("A: an alphanumeric character in the position, will be copied from its control account.\r\nB: an character in the position, will be copied from its company name.\r\n0...0: auto generated running number.")]
        public string AutoGenerateCreditorCodeFormat
        {
            get { return _AutoGenerateCreditorCodeFormat; }
            set { SetPropertyValue(nameof(AutoGenerateCreditorCodeFormat), ref _AutoGenerateCreditorCodeFormat, value); }
        }

        /// <summary>
        /// The field starts at No, so a new instance shows No until a value is loaded or chosen.
        /// </summary>
        [DisplayName("Bill - Mark As Received"), ToolTip("Default Mark As Received Option in Bill"), Category("Suppliers")]
        public MarkAsReceivedStrategy MarkAsReceived { get => _MarkAsReceived; set => SetPropertyValue(nameof(MarkAsReceived), ref _MarkAsReceived, value); }

        /// <summary>
        /// Allow saves quietly, Warning asks first, and Error blocks the save.
        /// </summary>
        [DisplayName("Payment Not Fully Knock Off"), Category("Suppliers")]
        [ToolTip("Allow: Allow to save when payment not fully knock off.\r\nWarning: Prompt warning message and allow to save when payment not fully knock off.\r\nError: Prompt error message and do not allow to save when payment not fully knock off.")]
        public Enums.AllowBlockWarningControl SupplierPaymentNotFullyKnockOff { get => _SupplierPaymentNotFullyKnockOff; set => SetPropertyValue(nameof(SupplierPaymentNotFullyKnockOff), ref _SupplierPaymentNotFullyKnockOff, value); }

    }
}
