/*
 * Holds tax precision settings, two salesman action switches and a runtime audit-trail flag on one
 * non-persistent options object derived from BaseSystemOptions. Each property keeps its own
 * backing field and writes it through SetPropertyValue, so every change raises the property-change
 * notification the options screen relies on.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// Rounding settings for sales and withholding tax; NonPersistent like the other option
    /// screens.
    /// </summary>
    [NonPersistent]
    [ModelDefault("HideToolBar", "True")]
    public class VATOptions : BaseSystemOptions
    {
        public VATOptions(Session session) : base(session) { }

        /// <summary>
        /// The field starts at 0. DefaultValue(2) is attribute metadata and does not assign the
        /// field by itself.
        /// </summary>
        private int _vatPrecision;
        [SysaVelModule1Member(ModuleValue.Inventory)]
        [DefaultValue(2)]
        [DisplayName("VAT Precision")]
        [RuleRange(0, 8)]
        public int VATPrecision
        {
            get => _vatPrecision;
            set
            {
                SetPropertyValue(nameof(VATPrecision), ref _vatPrecision, value);
            }
        }

        private int _wtaxPrecision;
        [SysaVelModule2Member(ModuleValue2.Accounting)]
        [DefaultValue(2)]
        [DisplayName("WTax Precision")]
        [RuleRange(0, 8)]
        public int WTaxPrecision
		{
			get => _wtaxPrecision;
			set
			{
				SetPropertyValue(nameof(WTaxPrecision), ref _wtaxPrecision, value);
			}
		}

		/// <summary>
		/// Uses the same 0 to 8 range and default of 2 as the other two precision settings.
		/// </summary>
		private int _wvatPrecision;
		[SysaVelModule2Member(ModuleValue2.Accounting)]
        [Country("PH")]
        [DefaultValue(2)]
		[DisplayName("WVAT Precision")]
		[RuleRange(0, 8)]
		public int WVATPrecision
		{
			get => _wvatPrecision;
			set
			{
				SetPropertyValue(nameof(WVATPrecision), ref _wvatPrecision, value);
			}
		}

		/// <summary>
		/// ImmediatePostData posts a toggle to the object as soon as it is clicked, so the screen
		/// can react before the options are saved.
		/// </summary>
		private bool _AllowDeleteAction;
        [SysaVelModule3Member(ModuleValue3.SalesMan)]
        [ImmediatePostData]
        public bool AllowDeleteAction
		{
			get => _AllowDeleteAction;
			set
			{
				SetPropertyValue(nameof(AllowDeleteAction), ref _AllowDeleteAction, value);
			}
		}
		
		/// <summary>
		/// Posted immediately on change, like AllowDeleteAction.
		/// </summary>
		private bool _AllowWriteAction;
        [SysaVelModule3Member(ModuleValue3.SalesMan)]
        [ImmediatePostData]
        public bool AllowWriteAction
		{
			get => _AllowWriteAction;
			set
			{
				SetPropertyValue(nameof(AllowWriteAction), ref _AllowWriteAction, value);
			}
		}

		private bool _HasAuditTrailFeatureAccess;
        /// <summary>
        /// Runtime-only and hidden from the screen; it is set from code and is not saved with the
        /// options.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [ImmediatePostData]
        public bool HasAuditTrailFeatureAccess
		{
			get => _HasAuditTrailFeatureAccess;
            set
            {
                SetPropertyValue(nameof(HasAuditTrailFeatureAccess), ref _HasAuditTrailFeatureAccess, value);
            }
        }

    }
}
