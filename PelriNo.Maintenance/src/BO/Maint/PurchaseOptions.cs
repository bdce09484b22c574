/*
 * Holds the purchase settings as a non-persistent XPO object based on BaseSystemOptions, shown
 * with its toolbar hidden. It covers quantity and price precision, requisition approval, GRN unit
 * cost updating, the discount method, per-unit discounts, the packing UOM summary and last
 * purchase price updating. Some properties keep private fields passed by ref to SetPropertyValue,
 * and the others use XPO's named property store; both routes raise change notifications. Only the
 * two precision setters check their input.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Common;
namespace PelriNo.BO.Maint
{
	[DevExpress.Xpo.NonPersistent]
	[DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
	public class PurchaseOptions : BaseSystemOptions
	{
        public PurchaseOptions(Session session) : base(session) { } 

        /// <summary>
        /// Backing fields for the field-based properties. Their names need not match the property
        /// names, as _PurchaseUpdateGRNUnitCost shows for UpdateGRNUnitCost.
        /// </summary>
        private bool _PurchaseRequisitionApproval;
        private int _PurchaseQtyPrecision;
        private int _PurchasePricePrecision;
        private bool _PurchaseUpdateGRNUnitCost;
        private bool _UpdateLastPurchasePrice;

		[System.ComponentModel.Category("Purchases")]
		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.DisplayName("Qty Precision")]
		public int PurchaseQtyPrecision
		{
			get { return _PurchaseQtyPrecision; }
			set
			{
				// Values outside 0 to 8 are dropped silently: setting 9 or -1 leaves the previous
				// precision in place and raises no change notification.
				if (value >= 0 && value <= 8)
				{
					SetPropertyValue("PurchaseQtyPrecision", ref _PurchaseQtyPrecision, value);
				}
			}
		}

		[System.ComponentModel.Category("Purchases")]
		[System.ComponentModel.DefaultValue(2)]
		[System.ComponentModel.DisplayName("Price Precision")]
		public int PurchasePricePrecision
		{
			get { return _PurchasePricePrecision; }
			set
			{
				// Same 0 to 8 range as quantity precision. Values outside it are ignored rather
				// than clamped, so 10 does not become 8.
				if (value >= 0 && value <= 8) SetPropertyValue("PurchasePricePrecision", ref _PurchasePricePrecision, value);
			}
		}

		[System.ComponentModel.Category("Purchases")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.DisplayName("Allow only Approved Purchase Requisition To Be Transferred")]
		[ImmediatePostData]
		public bool PurchaseRequisitionApproval
		{
			get { return _PurchaseRequisitionApproval; }
			set
			{
				SetPropertyValue("PurchaseRequisitionApproval", ref _PurchaseRequisitionApproval, value);
			}
		}

		/// <summary>
		/// Unlike its neighbours, this property declares no DefaultValue. Its name is passed to
		/// SetPropertyValue as a literal string, so renaming the property means updating that
		/// literal too.
		/// </summary>
		[System.ComponentModel.Category("Purchase")]
		[System.ComponentModel.DisplayName("Automatically Update Unit Cost In Goods Received Note")]
		[ImmediatePostData]
		public bool UpdateGRNUnitCost
		{
			get { return _PurchaseUpdateGRNUnitCost; }
			set
			{
				SetPropertyValue("UpdateGRNUnitCost", ref _PurchaseUpdateGRNUnitCost, value);
			}
		}

		[System.ComponentModel.Category("Purchase")]
		[System.ComponentModel.DisplayName("Discount Method")]
		[System.ComponentModel.DefaultValue(DiscountMethod.Subtractive)]
		public DiscountMethod PurchaseDiscountMethod
        {
			// Kept in XPO's named property store rather than a field, and nameof keeps the key in
			// step with the property name.
			get { return GetPropertyValue<DiscountMethod>(nameof(PurchaseDiscountMethod)); }
			set { SetPropertyValue(nameof (PurchaseDiscountMethod), value); }
		}

        [System.ComponentModel.Category("Purchase")]
        [System.ComponentModel.DisplayName("Allow use Discount per unit")]
        [System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(false)]
		[ToolTip("If this option is enabled, system will allow you update the Discount per quantity of unit price.")]
		[ImmediatePostData]
		public bool AllowPurchaseDiscountPerUnitPrice
        {
            get { return GetPropertyValue<bool>(nameof(AllowPurchaseDiscountPerUnitPrice)); }
            set { SetPropertyValue(nameof(AllowPurchaseDiscountPerUnitPrice), value); }
        }

        [System.ComponentModel.Category("Purchase")]
		[SysaVelModule3Member(ModuleValue3.OtherVersion)]
        [System.ComponentModel.DisplayName("Packing UOM Summary")]
        [System.ComponentModel.DefaultValue(false)]
        [ImmediatePostData]
        public bool PurchasePackingUOMSummary
		{
			get { return GetPropertyValue<bool>(nameof(PurchasePackingUOMSummary)); }
			set { SetPropertyValue(nameof(PurchasePackingUOMSummary), value); }
		}

		[System.ComponentModel.Category("Purchase")]
        [System.ComponentModel.DisplayName("Update Last Purchase Price when search Stock item in transaction")]
        [System.ComponentModel.DefaultValue(false)]
        [ImmediatePostData]
		public bool UpdateLastPurchasePrice
		{
			// Field-backed like the precision settings, with the property name given to
			// SetPropertyValue as a string literal.
			get { return _UpdateLastPurchasePrice; }
			set { SetPropertyValue("UpdateLastPurchasePrice", ref _UpdateLastPurchasePrice, value); }
		}
	}
}
