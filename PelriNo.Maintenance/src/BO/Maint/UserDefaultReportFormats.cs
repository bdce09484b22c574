/*
 * Stores per-document-type report format assignments in XPO. UserDefaultReportFormats pairs one
 * ReportForm (a document type picked by display name) with one SysaVelReportData. It owns
 * aggregated UserDefaultReportFormatDetails rows that carry allow, hide and default flags for each
 * user. When a ReportForm is loaded or chosen, its DisplayName is mapped to a filter type name
 * kept in the unstored ParameterObjectTypeNameKeyword. The Report lookup's criteria compare
 * against that name, so only reports built for the matching filter are offered.
 * ReportFormTypeLookup supplies the ReportForm choices and creates new ones in the session when
 * the table is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.BO.Report;
using PelriNo.Security.BO;

namespace PelriNo.BO.Maint
{
	[DefaultClassOptions]
	[NavigationItem("Default")]
	[ModelDefault("IsCloneable", "True")]
	[XafDisplayName("User Default Form Formats")]
	public class UserDefaultReportFormats : XPBaseObject
	{
		public UserDefaultReportFormats(Session session) : base(session) { }

		/// <summary>
		/// Assigns the Guid key as soon as the object is created, so it has an identity before its
		/// first save.
		/// </summary>
		public override void AfterConstruction()
		{
			base.AfterConstruction();
			Id = Guid.NewGuid();
		}

		[Key(true)]
		[VisibleInListView(false)]
		[VisibleInDetailView(false)]
		public Guid Id
		{
			get => GetPropertyValue<Guid>(nameof(Id));
			set => SetPropertyValue<Guid>(nameof(Id), value);
		}


		/// <summary>
		/// Backing field for the document type, mapped to the ReportFormId column.
		/// </summary>
		private ReportForm fReportFormList;
		/// <summary>
		/// AllItems mode, combined with DataSourceProperty, lists every object from
		/// ReportFormTypeLookup in the dropdown instead of querying ReportForm directly.
		/// </summary>
		[LookupEditorMode(LookupEditorMode.AllItems)]
		[RuleRequiredField]
		[DataSourceProperty("ReportFormTypeLookup")]
		[XafDisplayName("Forms Type")]
		[Persistent("ReportFormId")]
		public ReportForm ReportFormList
		{
			get => fReportFormList;
			set
			{
				SetPropertyValue(nameof(ReportFormList), ref fReportFormList, value);
			}
		}

		/// <summary>
		/// Query helpers and a per-instance cache for ReportFormTypeLookup. Once the cache is
		/// filled it is not rebuilt for this object.
		/// </summary>
		private DevExpress.Xpo.Metadata.XPClassInfo _type;
		private SortingCollection _sortProps;
		private readonly ICollection<ReportForm> _reportFormTypeLookup = new List<ReportForm>();

		[Browsable(false)]
		[NonPersistent]
		public ICollection<ReportForm> ReportFormTypeLookup
		{
			get
			{
				// Serves the cached list after the first call. Both branches below always add at
				// least one item, so the list is built only once.
				if (_reportFormTypeLookup.Count > 0)
					return _reportFormTypeLookup;
				else
				{
					// Loads every ReportForm sorted by Id ascending. The arguments mean: no
					// criteria, no row limit (0), deleted objects excluded (false), and force true
					// to reload from the data store.
					_type = Session.GetClassInfo<ReportForm>();
					_sortProps = new SortingCollection(null);
					_sortProps.Add(new SortProperty("Id", SortingDirection.Ascending));
					var cReportForms = Session.GetObjects(_type, null, _sortProps, 0, false, true);

					// These 25 names must match the case labels in OnLoaded and OnChanged. A name
					// spelled differently here gets the default keyword there.
					string[] reportFormLookups = { "Cash Sales", "Delivery Order", "Good Received Notes", "Journal Voucher", "Payment Vouchers", "Point Of Sales", "Purchase Invoice", "Purchase Order", "Purchase Requisition", "Purchase Return", "Quotation", "Receipt Vouchers", "Sales Credit Notes", "Sales Debit Notes", "Sales Invoice", "Sales Order", "Stock Adjustment", "Stock Assembly", "Stock Disassembly", "Stock Opening Balance", "Stock Transfer", "Stock Take", "Stock Take Adjustment", "Stock In", "Stock Out" };

					// With an empty ReportForm table, one new ReportForm is created in this
					// Session for each name; none of them is read from the store.
					if (cReportForms.Count == 0)
					{
						foreach (string strDisplayName in reportFormLookups)
						{
							ReportForm oReports = new ReportForm(Session)
							{
								DisplayName = strDisplayName
							};
							_reportFormTypeLookup.Add(oReports);
						}
						return _reportFormTypeLookup;
					}
					else
					{
						// Offers the stored forms as they are, then checks that a Point Of Sales
						// entry exists.
						foreach (ReportForm oReportForm in cReportForms)
							_reportFormTypeLookup.Add(oReportForm);
						bool blnPOS = false;
						foreach (ReportForm oPOS in cReportForms)
						{
							if (oPOS.DisplayName == "Point Of Sales")
							{
								blnPOS = true;
								break;
							}
							else
								blnPOS = false;
						}

						// When no stored row is named "Point Of Sales", an unsaved one is added.
						// For example, 24 stored rows without it give a 25-item list.
						if ((!blnPOS))
						{
							ReportForm oReports = new ReportForm(Session)
							{
								DisplayName = "Point Of Sales"
							};
							_reportFormTypeLookup.Add(oReports);
						}
						return _reportFormTypeLookup;

					}

				}
			}
		}

		/// <summary>
		/// The unique index and RuleUniqueValue together let a given report format be linked from
		/// only one row. ImmediatePostData posts a change to this field at once.
		/// </summary>
		[ImmediatePostData]
		[RuleRequiredField]
		[RuleUniqueValue]
		[Indexed(Unique = true)]
		[DataSourceCriteria(" ParametersObjectTypeName = '@This.ParameterObjectTypeNameKeyword'")]
		[XafDisplayName("Format")]
		[Persistent("ReportId")]
		public SysaVelReportData Report
		{
			get => GetPropertyValue<SysaVelReportData>(nameof(Report));
			set => SetPropertyValue<SysaVelReportData>(nameof(Report), value);
		}

		/// <summary>
		/// Aggregated: the detail rows belong to this object and are edited and deleted with it.
		/// </summary>
		[Aggregated]
		[Association("UserDefaultReportFormatDetailsReferencesUserDefaultReportFormats", typeof(UserDefaultReportFormatDetails))]
		[RuleRequiredField]
		public XPCollection<UserDefaultReportFormatDetails> UserDefaultReportFormatDetailsCollection => GetCollection<UserDefaultReportFormatDetails>(nameof(UserDefaultReportFormatDetailsCollection));

		/// <summary>
		/// Not stored, so OnLoaded has to rebuild it after each load. It exists only to feed the
		/// Report criteria.
		/// </summary>
		[NonPersistent]
		[Browsable(false)]
		public string ParameterObjectTypeNameKeyword
		{
			get => GetPropertyValue<string>(nameof(ParameterObjectTypeNameKeyword));
			set => SetPropertyValue(nameof(ParameterObjectTypeNameKeyword), value);
		}

		/// <summary>
		/// Rebuilds the unstored keyword from the saved document type. If ReportFormList is null
		/// the keyword is left unset.
		/// </summary>
		protected override void OnLoaded()
		{
			base.OnLoaded();
			if (ReportFormList != null)
			{
				// Keep this mapping identical to the one in OnChanged. Any display name not listed
				// here gets "%%".
				switch (ReportFormList.DisplayName)
				{
					case "Cash Sales":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.CashSalesBatchReportFilter";
						break;
					case "Delivery Order":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.DeliveryOrderBatchReportFilter";
						break;
					case "Good Received Notes":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.GoodsReceivedNoteBatchReportFilter";
						break;
					case "Journal Voucher":
						ParameterObjectTypeNameKeyword = "PelriNo.GL.Filters.JournalVoucherFilter";
						break;
					case "Payment Vouchers":
						ParameterObjectTypeNameKeyword = "PelriNo.GL.Filters.PaymentVoucherFilter";
						break;
					case "Point Of Sales":
						ParameterObjectTypeNameKeyword = "BS.POS.Reports.Filter.POSReceiptFilter";
						break;
					case "Purchase Invoice":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseInvoiceBatchReportFilter";
						break;
					case "Purchase Order":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseOrderBatchReportFilter";
						break;
					case "Purchase Requisition":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseRequisitionBatchReportFilter";
						break;
					case "Purchase Return":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseReturnBatchReportFilter";
						break;
					case "Quotation":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.QuotationBatchReportFilter";
						break;
					case "Receipt Vouchers":
						ParameterObjectTypeNameKeyword = "PelriNo.GL.Filters.ReceiptVoucherFilter";
						break;
					case "Sales Credit Notes":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesCreditNoteBatchReportFilter";
						break;
					case "Sales Debit Notes":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesDebitNoteBatchReportFilter";
						break;
					case "Sales Invoice":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesInvoiceBatchReportFilter";
						break;
					case "Sales Order":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesOrderBatchReportFilter";
						break;
					case "Stock Adjustment":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockAdjustmentBatchReportFilter";
						break;
					case "Stock Assembly":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockAssemblyBatchReportFilter";
						break;
					case "Stock Disassembly":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockDisassemblyBatchReportFilter";
						break;
					case "Stock Opening Balance":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockOBBatchReportFilter";
						break;
					case "Stock Transfer":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockTransferBatchReportFilter";
						break;
					case "Stock Take":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockTakeBatchReportFilter";
						break;
					case "Stock Take Adjustment":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockTakeAdjustmentBatchReportFilter";
						break;
					case "Stock In":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockInBatchReportFilter";
						break;
					case "Stock Out":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockOutBatchReportFilter";
						break; 
					default:
						ParameterObjectTypeNameKeyword = "%%";
						break;
				}
			}
		}

		/// <summary>
		/// When the document type changes, the keyword is recalculated from the new value and the
		/// Report lookup is notified. Other property changes only pass through to the base class.
		/// </summary>
		protected override void OnChanged(string propertyName, object oldValue, object newValue)
		{
			base.OnChanged(propertyName, oldValue, newValue);

			if (propertyName.Equals("ReportFormList"))
			{
				var reportForm = (ReportForm)newValue;
				// Clearing the document type returns early, so the previous keyword stays in
				// place.
				if (reportForm == null) return;

				switch (reportForm.DisplayName)
				{
					case "Cash Sales":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.CashSalesBatchReportFilter";
						break; 
					case "Delivery Order":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.DeliveryOrderBatchReportFilter";
						break;
					case "Good Received Notes":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.GoodsReceivedNoteBatchReportFilter";
						break;
					case "Journal Voucher":
						ParameterObjectTypeNameKeyword = "PelriNo.GL.Filters.JournalVoucherFilter";
						break;
					case "Payment Vouchers":
						ParameterObjectTypeNameKeyword = "PelriNo.GL.Filters.PaymentVoucherFilter";
						break;
					case "Point Of Sales":
						ParameterObjectTypeNameKeyword = "BS.POS.Reports.Filter.POSReceiptFilter";
						break;
					case "Purchase Invoice":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseInvoiceBatchReportFilter";
						break;
					case "Purchase Order":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseOrderBatchReportFilter";
						break;
					case "Purchase Requisition":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseRequisitionBatchReportFilter";
						break;
					case "Purchase Return":
						ParameterObjectTypeNameKeyword = "PelriNo.Purchase.Filters.PurchaseReturnBatchReportFilter";
						break;
					case "Quotation":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.QuotationBatchReportFilter";
						break;
					case "Receipt Vouchers":
						ParameterObjectTypeNameKeyword = "PelriNo.GL.Filters.ReceiptVoucherFilter";
						break;
					case "Sales Credit Notes":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesCreditNoteBatchReportFilter";
						break;
					case "Sales Debit Notes":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesDebitNoteBatchReportFilter";
						break;
					case "Sales Invoice":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesInvoiceBatchReportFilter";
						break;
					case "Sales Order":
						ParameterObjectTypeNameKeyword = "PelriNo.Sales.Filters.SalesOrderBatchReportFilter";
						break;
					case "Stock Adjustment":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockAdjustmentBatchReportFilter";
						break;
					case "Stock Assembly":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockAssemblyBatchReportFilter";
						break;
					case "Stock Disassembly":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockDisassemblyBatchReportFilter";
						break;
					case "Stock Opening Balance":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockOBBatchReportFilter";
						break;
					case "Stock Transfer":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockTransferBatchReportFilter";
						break;
					case "Stock Take":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockTakeBatchReportFilter";
						break;
					case "Stock Take Adjustment":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockTakeAdjustmentBatchReportFilter";
						break;
					case "Stock In":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockInBatchReportFilter";
						break;
					case "Stock Out":
						ParameterObjectTypeNameKeyword = "PelriNo.Stock.Filters.StockOutBatchReportFilter";
						break; 
					default:
						ParameterObjectTypeNameKeyword = "%%";
						break;
				}
				// Raises a change on Report so the UI re-evaluates its DataSourceCriteria against
				// the new keyword.
				RaisePropertyChangedEvent(nameof(Report));
			}
		}

	}

	[ProcessCurrentObject(false)]
	public class ReportForm : XPBaseObject
	{
		public ReportForm(Session session) : base(session) { }


		[Key(true)]
		[VisibleInListView(false)]
		[VisibleInDetailView(false)]
		public int Id
		{
			get => GetPropertyValue<int>(nameof(Id));
			set => SetPropertyValue<int>(nameof(Id), value);
		}

		private string fDisplayName;
		public string DisplayName
		{
			get => fDisplayName;
			set
			{
				SetPropertyValue<string>(nameof(DisplayName), ref fDisplayName, value);
			}
		}

		/// <summary>
		/// The lookup shows the display name; a form with no name yields null.
		/// </summary>
		public override string ToString()
		{
			return fDisplayName;
		}
	}

	/// <summary>
	/// The save rule allows only one detail row per combination of User and
	/// UserDefaultReportFormat, so each user appears once under a given format.
	/// </summary>
	[ProcessCurrentObject(false)]
    [PelriNo.Attributes.MasterMember("UserDefaultReportFormat")]
    [RuleCombinationOfPropertiesIsUnique("RuleSystemUserUniqueWithId", DefaultContexts.Save, "User, UserDefaultReportFormat", "Each report format users must be unique.")]
    public class UserDefaultReportFormatDetails : XPBaseObject, PelriNo.Sys.Interfaces.IPosition
	{
		public UserDefaultReportFormatDetails(Session session) : base(session) { }
		public override void AfterConstruction()
		{
			base.AfterConstruction();
			// Same reason as the parent: the Guid key exists before the first save.
			Id = Guid.NewGuid();
		}

		[Key(true)]
		[VisibleInListView(false)]
		[VisibleInDetailView(false)]
		public Guid Id
		{
			get => GetPropertyValue<Guid>(nameof(Id));
			set => SetPropertyValue<Guid>(nameof(Id), value);
		}


		/// <summary>
		/// Back reference of the aggregated association, stored as UserDefaultReportFormatId.
		/// </summary>
		[Persistent("UserDefaultReportFormatId")]
		[Association("UserDefaultReportFormatDetailsReferencesUserDefaultReportFormats")]
		public UserDefaultReportFormats UserDefaultReportFormat
		{
			get => GetPropertyValue<UserDefaultReportFormats>(nameof(UserDefaultReportFormat));
			set => SetPropertyValue<UserDefaultReportFormats>(nameof(UserDefaultReportFormat), value);
		}

		private SysaVelUser fUser;
		[RuleRequiredField]
		[Persistent("UserId")]
		public SysaVelUser User
		{
			get => fUser;
			set
			{
				SetPropertyValue(nameof(User), ref fUser, value);
			}
		}
		
		[XafDisplayName("Allow")]
		public bool IsAllow
		{
			get => GetPropertyValue<bool>(nameof(IsAllow));
			set => SetPropertyValue<bool>(nameof(IsAllow), value);
		}

		[XafDisplayName("Hide")]
		public bool IsHidden
		{
			get => GetPropertyValue<bool>(nameof(IsHidden));
			set => SetPropertyValue<bool>(nameof(IsHidden), value);
		}

        [XafDisplayName("Default")]
        public bool IsDefault
        {
            get => GetPropertyValue<bool>(nameof(IsDefault));
            set => SetPropertyValue(nameof(IsDefault), value);
        }

        /// <summary>
        /// An ordinary auto-property that is never persisted, so its value is lost when the object
        /// is reloaded.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public int Pos { get; set; }
    }
}
