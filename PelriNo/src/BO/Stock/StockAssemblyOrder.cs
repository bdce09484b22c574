/*
 * Persistent stock assembly order document built on the BOM document base, posted as stock in. It
 * holds header fields (code, date, closed flag, batch number, serial number text) and an
 * aggregated list of detail lines that LoadBOM rebuilds from a BOM. On save an empty code is
 * generated from the date and project. The same detail list is exposed through the negative-stock,
 * negative-batch, reorder-level, serial-number and master-object interfaces so that shared checks
 * can walk the lines without knowing this type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
	/// <summary>
	/// The save rule rejects a negative Qty; the delete rule returns a warning, not an error, when
	/// any detail line has Transferred above zero.
	/// </summary>
	[SysaVelModuleV3(ModuleValue3.Stock)]
	[SecurityType(typeof(StockAssemblyOrder))]
	[DefaultClassOptions, NavigationItem("Stocks"), VisibleInReports, System.ComponentModel.DisplayName("Stock Assembly Order")]
	[ImageName("Stocks")]
	[CopyAlias("StkDocHeader")]
	[FriendlyKeyProperty("AssemblyOrderCode")]
	[DefaultProperty("AssemblyOrderCode")]
	[ModelDefault("IsCloneable", "True")]
	[DocType("SAO")]
	[RuleCriteria("StockAssemblyOrder_NotAllowedNegativeQty", DefaultContexts.Save, "Qty >= 0", CustomMessageTemplate = "Negative Qty is not allow.")]
	[RuleCriteria(DefaultContexts.Delete, "StockAssemblyOrderDetails[Transferred > 0].Count() == 0", CustomMessageTemplate = "{AssemblyOrderCode} has been transferred.", 
		ResultType = ValidationResultType.Warning)]
	public class StockAssemblyOrder : BOMDocBase, IDocBase, IDocDate, IMasterObject, IMasterProject, IUniqueKey, IBatchNo, IMultiLocation, ISerialNumberDoc, INegativeStockControl, IStockReorderLevelControl, INegativeBatchNoControl, IBatchNoIn, ISupportUserDefaultSettingStock, ITransferToInfo
	{
		private string fAssemblyOrderCode;
		private DateTime fAssemblyOrderDate;
		private XPCollection<AttachmentLink> _Files;
		private XPCollection<DocumentInfo> _DocumentInfo;
		private bool fIsClosed;
		private StockBatchNumbers fStockBatchNumber;
		private bool _IsBatchNoRequired;
		/// <summary>
		/// Stays MinValue for new objects; on a loaded object it captures the date as loaded,
		/// before the first edit.
		/// </summary>
		[NonPersistent]
		[Browsable(false)]
		public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
		public StockAssemblyOrder(Session session) : base(session)
		{
		}

		/// <summary>
		/// Reloads DocumentInfo only if it has already been created, so PrintCount reads rows
		/// refreshed after the save; an untouched collection is left unbuilt.
		/// </summary>
		protected override void OnSaved()
		{
			if (_DocumentInfo != null)
				_DocumentInfo.Reload();
			base.OnSaved();
		}

		protected override void OnSaving()
		{
            // A code is generated only for a root object that is not being deleted, and only when
            // the code is empty, so a typed or already assigned code is kept.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                if (String.IsNullOrEmpty(AssemblyOrderCode))
                    AssemblyOrderCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, AssemblyOrderDate, Project);
            }
            base.OnSaving();
		}

		protected override void OnChanged(string propertyName, object oldValue, object newValue)
		{
			base.OnChanged(propertyName, oldValue, newValue);

			// The MinValue check lets only the first date change be recorded: loaded with D1, then
			// changed to D2 and then D3, DefaultTransactionDate keeps D1.
			if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "AssemblyOrderDate")
				DefaultTransactionDate = (DateTime)oldValue;
		}

		/// <summary>
		/// At most 30 characters and unique across orders; left empty, it is filled in OnSaving.
		/// </summary>
		[Size(30)]
		[RuleUniqueValue(CustomMessageTemplate = "Stock Assembly '{AssemblyOrderCode}' already exists.")]
		[AutoDocCode(DateField = "AssemblyOrderDate", ProjectField = "Project", TableName = "StockAssemblyOrder")]
		[EditorAlias("SysaVelAutoCodeEditor"), NonCloneable, DevExpress.Xpo.DisplayName("Assembly Order #")]
		[ImmediatePostData]
		[ExcelTemplateMember]
		public string AssemblyOrderCode
		{
			get => fAssemblyOrderCode;
			set => SetPropertyValue(nameof(AssemblyOrderCode), ref fAssemblyOrderCode, value);
		}

		/// <summary>
		/// The posting period check is skipped while IsTransferring is true; the cutoff date and
		/// required-field rules still apply.
		/// </summary>
		[RulePostingPeriod(TargetCriteria = "IsTransferring = False")]
		[RuleCutoffDate]
		[RuleRequiredField("Required_StockAssemblyOrder.AssemblyOrderDate", DefaultContexts.Save)]
		[NonCloneable, DevExpress.Xpo.DisplayName("Date")]
		[ExcelTemplateMember]
		public DateTime AssemblyOrderDate
		{
			get => fAssemblyOrderDate;
			set => SetPropertyValue(nameof(AssemblyOrderDate), ref fAssemblyOrderDate, value);
		}

		[Aggregated]
		public XPCollection<AttachmentLink> Files => _Files ?? (_Files = new AttachmentCollection(this));

		[Association("StockAssemblyOrder_StockAssemblyOrderDetails"), Aggregated]
		[ExcelTemplateMember]
		public XPCollection<StockAssemblyOrderDetail> StockAssemblyOrderDetails => GetCollection<StockAssemblyOrderDetail>(nameof(StockAssemblyOrderDetails));

		/// <summary>
		/// Only lines with a Stock count, so an order whose three lines all lack a Stock still
		/// fails this save rule.
		/// </summary>
		[RuleFromBoolProperty(TargetContextIDs = "Save",
		CustomMessageTemplate = "Stock Assembly Details cannot be empty.",
		ResultType = ValidationResultType.Error)]
		[NonPersistent, Browsable(false)]
		public bool IsDetailNotEmpty => StockAssemblyOrderDetails.Where(o => o.Stock != null).Count() > 0;

		[Aggregated]
		[CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[NonCloneable]
		public XPCollection<DocumentInfo> DocumentInfo => _DocumentInfo ?? (_DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id)));

		[NonPersistent]
		[VisibleInDetailView(false)]
		[VisibleInListView(false)]
		public int PrintCount => this.DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();

		[ModelDefault("AllowEdit", "False"), DevExpress.Xpo.DisplayName("Close"), NonCloneable]
		public bool IsClosed
		{
			get => fIsClosed;
			set => SetPropertyValue(nameof(IsClosed), ref fIsClosed, value);
		}

		[DevExpress.Xpo.DisplayName("Transfer To")]
		[EditorAlias("TransferToInfoPropertyEditor")]
		[VisibleInListView(false), NonCloneable]
		[ModelDefault("AllowEdit", "False")]
		[Size(3000)]
		public string TransferToInfo
		{
			get => GetPropertyValue<string>(nameof(TransferToInfo));
			set => SetPropertyValue(nameof(TransferToInfo), value);
		}

		/// <summary>
		/// Runs only for newly created objects, giving each a fresh Guid and the application's
		/// working date.
		/// </summary>
		public override void AfterConstruction()
		{
			base.AfterConstruction();
			Id = Guid.NewGuid();
			AssemblyOrderDate = AppData.WorkingDate;
		}

		/// <summary>
		/// Every existing detail is deleted first, so loading a BOM replaces the lines rather than
		/// appending; a null BOM leaves the order with no lines.
		/// </summary>
		protected override void LoadBOM(StockBOM bom)
		{
			Session.Delete(StockAssemblyOrderDetails);

			if (bom != null)
			{
				// Lines are created in the BOM's Pos order, and a change notification is raised
				// after each one is added.
				foreach (StockBOMDetail item in bom.BOMDetails.OrderBy(o => o.Pos))
				{
					StockAssemblyOrderDetail docItem = new StockAssemblyOrderDetail(Session, item, this);

					StockAssemblyOrderDetails.Add(docItem);
					RaisePropertyChangedEvent(nameof(StockAssemblyOrderDetails));
				}
			}
		}

		/// <summary>
		/// Returns an array copy, so later changes to the collection do not show in the returned
		/// list.
		/// </summary>
		protected override IList<BOMDetailBase> GetDetailItems()
			=> StockAssemblyOrderDetails.ToArray();

		string IDocBase.DocCode => AssemblyOrderCode;

		DateTime IDocDate.DocDate
		{
			get => AssemblyOrderDate;
			set => AssemblyOrderDate = value;
		}

		string IDocBase.Description => Description;

		/// <summary>
		/// Joins the applicable display texts with ", ", for example closed and transferred gives
		/// the Closed text, a comma, then the Transferred text; with no flags the result is an
		/// empty string.
		/// </summary>
		public override string GetObjectStatus()
		{
			string result = string.Empty;

			if (IsClosed)
				result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Closed);
			if (IsCancelled)
				result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
			if (StockAssemblyOrderDetails.Where(o => o.Transferred > 0).Count() > 0)
				result += (result == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Transferred);

			return result;
		}

		StockLocations IMultiLocation.StockLocation
		{
			get => StockLocation;
			set => StockLocation = value;
		}

		/// <summary>
		/// Each detail is converted with "as", so a line that does not implement ISerialNumber
		/// shows up as a null entry.
		/// </summary>
		public IList<ISerialNumber> SerialNumbers
		{
			get
			{
				if (StockAssemblyOrderDetails != null)
				{
					List<ISerialNumber> result = StockAssemblyOrderDetails.Select(o => o as ISerialNumber).ToList();
					return result;
				}
				return null;
			}
		}

		protected override StockPostingType PostingType => StockPostingType.StockIn;

		Guid INegativeStockControl.DocumentId => Id;

		/// <summary>
		/// Cast throws when iterated if a detail line does not implement the item interface; the
		/// two casts below behave the same way.
		/// </summary>
		IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems => StockAssemblyOrderDetails.Cast<INegativeStockControlItem>();


		IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems => StockAssemblyOrderDetails.Cast<INegativeBatchNoItem>();

		Guid IStockReorderLevelControl.DocumentId => Id;

		IEnumerable<IStockReorderLevelControlItem> IStockReorderLevelControl.StockReorderControlItems => StockAssemblyOrderDetails.Cast<IStockReorderLevelControlItem>();

		IList IMasterObject.DetailsCollection => StockAssemblyOrderDetails;

		[VisibleInDetailView(false), VisibleInListView(false)]
		IDocBase IBatchNo.Doc => this;

		/// <summary>
		/// Stored in the StockBatchNumberId column; the editor is disabled when Stock is null or
		/// does not use batch numbers, and the value is required on save only while
		/// IsBatchNoRequired is true.
		/// </summary>
		[Persistent("StockBatchNumberId")]
		[DataSourceCriteriaProperty("StockBatchNumberCriteria")]
		[ImmediatePostData, NonCloneable, DevExpress.Xpo.DisplayName("Batch No")]
		[SysaVelModule2Member(ModuleValue2.BatchNo)]
		[Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
		[EditorAlias("StockBatchNumberPropertyEditor")]
		[RuleRequiredField("StockAssemblyOrder_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = "IsBatchNoRequired")]
		public StockBatchNumbers StockBatchNumber
		{
			get => fStockBatchNumber;
			set => SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value);
		}
		[Browsable(false)]
		public CriteriaOperator StockBatchNumberCriteria => StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);
		/// <summary>
		/// Not persisted and false by default, which keeps the batch number requirement off until
		/// other code sets it; the setter raises no change notification.
		/// </summary>
		[NonPersistent]
		[Browsable(false)]
		[ImmediatePostData]
		public bool IsBatchNoRequired { get => _IsBatchNoRequired; set => _IsBatchNoRequired = value; }
		[VisibleInDetailView(false)]
		[VisibleInListView(false)]
		public IDocBase Doc { get => this; }

		#region SerialNumber
		private StockInOutSerialNoType _StockType;

		[VisibleInDetailView(false)]
		[VisibleInListView(false)]
		[Appearance("StockType", Enabled = false)]
		public StockInOutSerialNoType StockType
		{
			get => _StockType;
			set => SetPropertyValue(nameof(StockType), ref _StockType, value);
		}

		/// <summary>
		/// Delayed loading fetches the serial number text from the database only when it is first
		/// read.
		/// </summary>
		[VisibleInDetailView(false)]
		[VisibleInListView(false)]
		[Size(-1), Delayed(true)]
		[SysaVelModule1Member(ModuleValue.SerialNo)]
		[Appearance("SerialNumber", Enabled = false)]
		public string SerialNumber
		{
			get => GetDelayedPropertyValue<string>(nameof(SerialNumber));
			set => SetDelayedPropertyValue(nameof(SerialNumber), value);
		}

		[VisibleInDetailView(false)]
		[VisibleInListView(false)]
		[SysaVelModule1Member(ModuleValue.SerialNo)]
		[Size(-1)]
		[Appearance("SerialNumberRef1", Enabled = false)]
		public string SerialNumberRef1
		{
			get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef1));
			set => SetDelayedPropertyValue(nameof(SerialNumberRef1), value);
		}

		[VisibleInDetailView(false)]
		[VisibleInListView(false)]
		[SysaVelModule1Member(ModuleValue.SerialNo)]
		[Size(-1)]
		[Appearance("SerialNumberRef2", Enabled = false)]
		public string SerialNumberRef2
		{
			get => GetDelayedPropertyValue<string>(nameof(SerialNumberRef2));
			set => SetDelayedPropertyValue(nameof(SerialNumberRef2), value);
		}

		/// <summary>
		/// Expands the stored SerialNumber text through the helper into individual numbers joined
		/// by commas, and returns an empty string when nothing is stored.
		/// </summary>
		[NonPersistent]
		[VisibleInDetailView(false), VisibleInListView(false)]
		[SysaVelModule1Member(ModuleValue.SerialNo)]
		public string SerialNumberRange
		{
			get
			{
				if (!string.IsNullOrEmpty(SerialNumber))
				{
					List<string> result = SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber);
					return string.Join(",", result);
				}
				return "";
			}
		}

		/// <summary>
		/// The getter derives its value from SerialNumber alone, giving "Yes" when serial text
		/// exists and an empty string otherwise.
		/// </summary>
		[SysaVelModule1Member(ModuleValue.SerialNo)]
		[DevExpress.Xpo.DisplayName("Serial No")]
		[EditorAlias("SysaVelSerialNumberEditor")]
		[NonPersistent]
		[ImmediatePostData]
		public string SerialNoCol
		{
			get
			{
				if (!string.IsNullOrEmpty(SerialNumber))
					return "Yes";
				else
					return "";
			}
			set => SetPropertyValue(nameof(SerialNoCol), value);
		}
		#endregion

		string IUniqueKey.GetCurrentCode()
		{
			return AssemblyOrderCode;
		}

		/// <summary>
		/// Unlike OnSaving, this always replaces the current code with a newly generated one based
		/// on the date and project.
		/// </summary>
		void IUniqueKey.GetNextCode()
		{
			AssemblyOrderCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, AssemblyOrderDate, Project);
		}

		string IUniqueKey.TableName => nameof(StockAssemblyOrder);

		string IUniqueKey.DocCodeColumnName => nameof(AssemblyOrderCode);

		string IUniqueKey.DocCodePropertyName => nameof(AssemblyOrderCode);

		Project IMasterProject.Project => Project;

		/// <summary>
		/// Returns null, so callers get no per-line project details from this document.
		/// </summary>
		IList<IDetailProject> IMasterProject.Details => null;
	}
}
