/*
 * Persistent XPO document that takes one header stock item out of stock and breaks it into detail
 * rows copied from a bill of materials; the header's item, Qty, project and location come from
 * BOMDocBase. When a root object is saved, a missing DisassemblyCode is generated from the date
 * and project, and then StockPostingHelper posts the document. The posting list holds every detail
 * plus the header itself, and the header reports StockOut as its posting type. Id is set once in
 * AfterConstruction and keys the DocumentInfo rows, the serial number rows and the posting cleanup
 * done in OnDeleting. Many explicit interface members map this document's own properties onto
 * shared stock, serial number, batch number, project, location and unique-code contracts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using PelriNo.Attributes;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SerialNumber;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

#pragma warning disable 1591

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Stock Disassembly
    /// </summary>
    [SysaVelModule(ModuleValue.Stock)]
    [SecurityType(typeof(StockDisassembly))]
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Stock Disassembly")]
    [ImageName("Stocks")]
    [DefaultProperty("DisassemblyCode")]
    [DocType("DSAM")]
    [DefaultClassOptions]
    [FriendlyKeyProperty("DisassemblyCode")]
    [ModelDefault("IsCloneable", "True")]
    public class StockDisassembly : BOMDocBase, IStockDocBase, IDocBase, IBaseObject, IDocDate, ISupportStockPosting, IStockTransactionItem, IStockItemBase, IDetailBase, IMultiLocation, IStockItemDescription, IStockDetailWithUOM, IUserDefineField, ICancellable, ISerialNumberDoc, ISerialNumberDocBase, ISerialNumberDocStockIn, INegativeStockControl, ISupportDocBase, IStockReorderLevelControl, IStockReorderLevelControlItem, IMasterObject, IBatchNoOut, IBatchNo, IUniqueKey, ISerialNumber, ISerialNumberStockOut, ISupportProjectHeader, IMasterProject, IMasterLocation, IIsStockType, ISupportStockLastPrices, IStockPostingDoc, ISupportUserDefaultSettingStock, ISupportUserDefaultSetting, IReferenceSimple, INegativeBatchNoControl, INegativeBatchNoItem
    {
        public StockDisassembly(Session session) : base(session) { }

        /// <summary>
        /// Runs for newly created objects, not for loaded ones. It gives the document a fresh Guid,
        /// which every Id-based lookup below depends on, and defaults the date to the application
        /// working date.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            DisassemblyDate = AppData.WorkingDate;
        }

        /// <summary>
        /// Backing fields for the document code and date.
        /// </summary>
        private string fStockDisassemblyCode;
        private DateTime fDisassemblyDate;
        /// <summary>
        /// An empty code is allowed while editing because OnSaving fills it in. The unique index
        /// and RuleUniqueValue reject duplicates. NonCloneable keeps a clone from copying this
        /// document's code.
        /// </summary>
        [Indexed(Name = "UQ_StockDisassembly_DisassemblyCode", Unique = true), Size(30)]
        [AutoDocCode(CodeField = "DisassemblyCode", TableName = "StockDisassembly", DateField = "DisassemblyDate", ProjectField = "Project")]
        [RuleUniqueValue(CustomMessageTemplate = "Stock Disassembly '{DisassemblyCode}' already exists.")]
        [EditorAlias("SysaVelAutoCodeEditor"), NonCloneable, ImmediatePostData]
        [DisplayName("Disassembly #")]
        [ExcelTemplateMember()]
        public string DisassemblyCode
        {
            get { return fStockDisassemblyCode; }
            set { SetPropertyValue(nameof(DisassemblyCode), ref fStockDisassemblyCode, value); }
        }

        /// <summary>
        /// This date is passed to AutoCodeGenerator along with Project when the code is generated.
        /// It is not copied when the document is cloned.
        /// </summary>
        [RuleRequiredField("Required_StockDisassembly.DisassemblyDate", DefaultContexts.Save)]
        [NonCloneable, RuleCutoffDate]
        [DisplayName("Date")]
        [ExcelTemplateMember()]
        public DateTime DisassemblyDate
        {
            get { return fDisassemblyDate; }
            set { SetPropertyValue(nameof(DisassemblyDate), ref fDisassemblyDate, value); }
        }

        /// <summary>
        /// Created on first access and cached for the object's lifetime.
        /// </summary>
        XPCollection<AttachmentLink> _Files;
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }
        }

        /// <summary>
        /// Aggregated, so the header owns its details and XPO deletes them with it.
        /// </summary>
        [Association("StockDisassembly-Details", typeof(StockDisassemblyDetail))]
        [Aggregated]
        [ExcelTemplateMember()]
        public XPCollection<StockDisassemblyDetail> StockDisassemblyDetails
        {
            get { return GetCollection<StockDisassemblyDetail>(nameof(StockDisassemblyDetails)); }
        }

        /// <summary>
        /// Save fails unless at least one detail has a Stock. A document whose rows are all blank
        /// (Stock null) is rejected, just like one with no rows.
        /// </summary>
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "Stock Disassembly Details cannot be empty.", ResultType = ValidationResultType.Error)]
        [NonPersistent, Browsable(false)]
        public bool IsDetailNotEmpty => StockDisassemblyDetails.Where(o => o.Stock != null).Count() > 0;

        /// <summary>
        /// This is not an association. Rows are matched by DocumentId equal to Id. The collection
        /// is built on first read and cached, and OnSaved reloads it.
        /// </summary>
        [Aggregated]
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo
        {
            get
            {
                if (_DocumentInfo == null)
                    _DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id));
                return _DocumentInfo;
            }
        }

        XPCollection<DocumentInfo> _DocumentInfo;

        /// <summary>
        /// Takes the PrintCount of the first matching DocumentInfo row, or 0 when there are none.
        /// </summary>
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public int PrintCount
        {
            get { return DocumentInfo.Select(o => o.PrintCount).FirstOrDefault(); }
        }

        /// <summary>
        /// When true, GetTotalCost uses StandardUnitCost instead of the base calculation. OnChanged
        /// then raises TotalCost so bound views refresh.
        /// </summary>
        private bool fUseStandardUnitCost = false;
        [ImmediatePostData]
        public bool UseStandardUnitCost
        {
            get { return fUseStandardUnitCost; }
            set { SetPropertyValue(nameof(UseStandardUnitCost), ref fUseStandardUnitCost, value); }
        }

        /// <summary>
        /// Editable only while UseStandardUnitCost is true. OnChanged refills it when Stock
        /// changes.
        /// </summary>
        private decimal fStandardUnitCost;
        [UnitCostMember]
        [Appearance("DisableStandardUnitCost", Enabled = false, Criteria = "UseStandardUnitCost = False")]
        public decimal StandardUnitCost
        {
            get { return fStandardUnitCost; }
            set { SetPropertyValue(nameof(StandardUnitCost), ref fStandardUnitCost, value); }
        }

        /// <summary>
        /// For example, with UseStandardUnitCost true, StandardUnitCost 12.50 and Qty 4, the result
        /// is 50.00. Otherwise the base class computes the total.
        /// </summary>
        protected override decimal GetTotalCost()
        {
            return UseStandardUnitCost ? StandardUnitCost * Qty : base.GetTotalCost();
        }

        /// <summary>
        /// Replaces the details entirely. Existing rows are deleted first, then one detail is built
        /// per BOM line in Pos order. Passing a null BOM just clears the details.
        /// </summary>
        protected override void LoadBOM(StockBOM bom)
        {
            Session.Delete(StockDisassemblyDetails);
            if (bom != null)
            {
                foreach (StockBOMDetail boM in bom.BOMDetails.OrderBy(o => o.Pos))
                {
                    var detail = new StockDisassemblyDetail(Session, boM, this);
                    StockDisassemblyDetails.Add(detail);
                    RaisePropertyChangedEvent(nameof(StockDisassemblyDetails));
                  }

            }
        }

        /// <summary>
        /// Returns a snapshot array to the base class. Rows added to the collection afterwards are
        /// not reflected in it.
        /// </summary>
        protected override IList<BOMDetailBase> GetDetailItems()
        {
            return StockDisassemblyDetails.ToArray();
        }

        /// <summary>
        /// Runs only when ObjectSpaceHelper.IsRoot reports this object as root and the object is
        /// not marked for deletion. The code is generated before PostDoc runs, so the document
        /// already has its code when it is posted. base.OnSaving runs last.
        /// </summary>
        protected override void OnSaving()
        {
            if (ObjectSpaceHelper.IsRoot(this))
            {
                if (!Session.IsObjectMarkedDeleted(this))
                {
                    if (string.IsNullOrEmpty(this.DisassemblyCode))
                        this.DisassemblyCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DisassemblyDate, Project);
                    StockPostingHelper.PostDoc(Session, this);
                }
            }
            base.OnSaving();

        }

        /// <summary>
        /// Reloads the cached DocumentInfo collection, if it was loaded, so PrintCount and the
        /// created and modified values read rows written during the save.
        /// </summary>
        protected override void OnSaved()
        {
            if (_DocumentInfo != null)
                _DocumentInfo.Reload();

            base.OnSaved();
        }

        /// <summary>
        /// Posting cleanup runs for any Id. Serial number and DocumentInfo cleanup is skipped when
        /// Id is Guid.Empty, because those rows are matched by DocId or DocumentId.
        /// </summary>
        protected override void OnDeleting()
        {
            StockPostingHelper.CleanUpByDocId(Session, Id);
            if (Id != Guid.Empty)
            {
                // Deletes the stock-out and stock-in serial number rows tied to this document.
                var soSNs = new XPCollection<StockOutSerialNo>(Session, new BinaryOperator(nameof(StockOutSerialNo.DocId), Id));
                Session.Delete(soSNs);

                var siSNs = new XPCollection<StockInSerialNo>(Session, new BinaryOperator(nameof(StockInSerialNo.DocId), Id));
                Session.Delete(siSNs);

                // Deletes DocumentInfo rows through a fresh query, then deletes the cached
                // collection as well.
                var documentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id));
                Session.Delete(documentInfo);

                Session.Delete(_DocumentInfo);
            }
            base.OnDeleting();

        }
        /// <summary>
        /// base.OnChanged runs first. Toggling UseStandardUnitCost refreshes TotalCost because
        /// GetTotalCost switches formula.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(UseStandardUnitCost))
            {
                RaisePropertyChangedEvent(nameof(TotalCost));
            }
            else
            if (propertyName == nameof(Stock))
            {
                // When a Stock is chosen, its cost is looked up and copied into StandardUnitCost;
                // if no price is found, the previous value stays. Clearing Stock resets the cost
                // to 0.
                if (Stock != null)
                {
                    ItemPrice price = StockEntriesPriceHistory.GetStockCost(Session, this, this);
                    if (price != null)
                        StandardUnitCost = price.Price;
                }
                else
                    StandardUnitCost = 0;

            }
        }

        /// <summary>
        /// Explicit mappings that expose the code and date under the shared document interfaces.
        /// </summary>
        string IDocBase.DocCode => this.DisassemblyCode;
        DateTime IDocDate.DocDate
        {
            get { return DisassemblyDate; }
            set { DisassemblyDate = value; }
        }
        string IDocBase.Description => this.Description;
        /// <summary>
        /// The header item is posted as a stock-out.
        /// </summary>
        protected override StockPostingType PostingType => StockPostingType.StockOut;
        /// <summary>
        /// Lists each detail that implements IStockTransactionItem, followed by the header. For
        /// example, three details yield four posting items.
        /// </summary>
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            var l = this.StockDisassemblyDetails.OfType<IStockTransactionItem>().ToList();
            l.Add(this);
            return l.ToArray();
        }
        #region ISupportDocBase

        /// <summary>
        /// Names both tables that make up this document, header and details.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new[] { TableType.StockDisassembly, TableType.StockDisassemblyDetails };
        }

        #endregion ISupportDocBase
        #region ISerialNumberExcel
        /// <summary>
        /// Returns every detail as an ISerialNumber in a new list on each read.
        /// </summary>
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
               if (StockDisassemblyDetails!=null)
                {
                    var serialNumber = StockDisassemblyDetails.Select(o => o).ToList<ISerialNumber>();
                    return serialNumber;
                }
               return null;
            }
        }


        [VisibleInDetailView(false), VisibleInListView(false)]
        public IDocBase Doc => this;

        /// <summary>
        /// Read-only in the UI and hidden from views.
        /// </summary>
        private StockInOutSerialNoType _StockType;
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("StockType", Enabled = false)]
        public StockInOutSerialNoType StockType
        {
            get { return _StockType; }
            set { SetPropertyValue(nameof(StockType), ref _StockType, value); }
        }

        /// <summary>
        /// Delayed, so the value is loaded from the database only when first read. Unlimited size.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited), SysaVelModule1Member(ModuleValue.UsSN), Delayed(true)]
        [Appearance("SerialNumber", Enabled = false)]
        public string SerialNumber
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumber)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumber), value); }
        }

        /// <summary>
        /// Hidden, read-only in the UI, and unlimited in size.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited), SysaVelModule1Member(ModuleValue.UsSN)]
        [Appearance("SerialNumberRef1", Enabled = false)]
        public string SerialNumberRef1
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef1)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef1), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited), SysaVelModule1Member(ModuleValue.UsSN)]
        [Appearance("SerialNumberRef2", Enabled = false)]
        public string SerialNumberRef2
        {
            get { return GetDelayedPropertyValue<string>(nameof(SerialNumberRef2)); }
            set { SetDelayedPropertyValue<string>(nameof(SerialNumberRef2), value); }
        }

        /// <summary>
        /// Expands SerialNumber through SerialNumberStringHelper and joins the result with commas.
        /// It is empty when there is no serial number.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [SysaVelModule1Member(ModuleValue.UsSN)]
        public string SerialNumberRange => string.IsNullOrEmpty(SerialNumber) ? "" : string.Join(",", SerialNumberStringHelper.GetSerialNumbersRange(SerialNumber));


        /// <summary>
        /// The getter shows "Yes" when SerialNumber has a value and an empty string otherwise. The
        /// setter's value only triggers change notification; the getter never reads it back.
        /// </summary>
        [NonPersistent]
        [ImmediatePostData]
        [SysaVelModule1Member(ModuleValue.UsSN)]
        [EditorAlias("SysaVelSerialNumberEditor")]
        [DisplayName("Serial No")]
        public string SerialNoCol
        {
            get => string.IsNullOrEmpty(SerialNumber) ? "" : "Yes";
            set => SetPropertyValue(nameof(SerialNoCol), value);
        }
        #endregion ISerialNumberExcel

        #region INegativeStockControl
        /// <summary>
        /// Negative stock and batch number checks use this document's Id and its detail rows.
        /// </summary>
        Guid INegativeStockControl.DocumentId => this.Id;

        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems => StockDisassemblyDetails.Cast<INegativeStockControlItem>();

        IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems => StockDisassemblyDetails.Cast<INegativeBatchNoItem>();

        #endregion INegativeStockControl

        #region IStockReorderLevelControl
        /// <summary>
        /// For reorder level checks the header Qty is the stock-out quantity, and the document
        /// itself is the only item checked.
        /// </summary>
        decimal IStockReorderLevelControlItem.StockOutQty => Qty;

        Guid IStockReorderLevelControl.DocumentId => Id;

        IEnumerable<IStockReorderLevelControlItem> IStockReorderLevelControl.StockReorderControlItems => new[] { this };
        #endregion

        /// <summary>
        /// UnitCost is exposed as UnitPrice to the UOM interface.
        /// </summary>
        decimal IStockDetailWithUOM.UnitPrice => UnitCost;

        #region IMasterObject
        IList IMasterObject.DetailsCollection => StockDisassemblyDetails;
        #endregion

        #region IStockBatchNo
        [VisibleInDetailView(false), VisibleInListView(false)]
        IDocBase IBatchNo.Doc => this;

        /// <summary>
        /// Stored in the StockBatchNumberId column. It is disabled when there is no Stock or the
        /// Stock does not use batch numbers, and its choices are filtered by
        /// StockBatchNumberCriteria.
        /// </summary>
        private StockBatchNumbers fStockBatchNumber;
        [Persistent("StockBatchNumberId")]
        [DataSourceCriteriaProperty(nameof(StockBatchNumberCriteria))]
        [Appearance("StockBatchNumber", Enabled = false, Criteria = "IsNull(Stock) Or Stock.UseBatchNo = False")]
        [ImmediatePostData]
        [NonCloneable]
        [DisplayName("Batch No")]
        [SysaVelModule2Member(ModuleValue2.UseBatchNo)]
        [RuleRequiredField("StockDisassembly_StockBatchNumber_Required", DefaultContexts.Save, TargetCriteria = nameof(IsBatchNoRequired))]
        [EditorAlias("StockBatchNumberPropertyEditor")]
        public StockBatchNumbers StockBatchNumber
        {
            get { return fStockBatchNumber; }
            set { SetPropertyValue(nameof(StockBatchNumber), ref fStockBatchNumber, value); }
        }

        /// <summary>
        /// Rebuilt from the current Stock on every read, so the choices follow Stock changes.
        /// </summary>
        [Browsable(false)]
        public CriteriaOperator StockBatchNumberCriteria => StockBatchNumberHelper.GetStockBatchNumberCriteria(Session, Stock);

        /// <summary>
        /// A plain field with no persistence and no change notification. The required rule on
        /// StockBatchNumber applies only while this is true.
        /// </summary>
        private bool _IsBatchNoRequired;
        [NonPersistent]
        [ImmediatePostData]
        [Browsable(false)]
        public bool IsBatchNoRequired
        {
            get { return _IsBatchNoRequired; }
            set { _IsBatchNoRequired = value; }
        }

        #endregion IStockBatchNo

        #region IUniqueKey

        /// <summary>
        /// Returns the current code as stored, even if it is empty.
        /// </summary>
        string IUniqueKey.GetCurrentCode()
        {
            return DisassemblyCode;
        }

        /// <summary>
        /// Always overwrites the current code, whereas OnSaving only fills an empty one.
        /// </summary>
        void IUniqueKey.GetNextCode()
        {
            DisassemblyCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DisassemblyDate, Project);
        }

        string IUniqueKey.TableName => "StockDisassembly";

        string IUniqueKey.DocCodeColumnName => nameof(StockDisassembly.DisassemblyCode);

        string IUniqueKey.DocCodePropertyName => nameof(StockDisassembly.DisassemblyCode);
        #endregion IUniqueKey

        #region IMasterProject

        /// <summary>
        /// Supplies the header project; Details is null, so no per-detail projects are exposed.
        /// </summary>
        Project IMasterProject.Project => Project;

        IList<IDetailProject> IMasterProject.Details => null;

        #endregion IMasterProject

        #region IMasterLocation

        /// <summary>
        /// The header location is StockLocation, and each detail row serves as a location detail.
        /// </summary>
        StockLocations IMasterLocation.Location => StockLocation;

        IList<IDetailLocation> IMasterLocation.Details => StockDisassemblyDetails.ToArray();


        #endregion IMasterLocation

        #region IDocumentInfo
        /// <summary>
        /// Each of these values comes from the first DocumentInfo row and is null when there is
        /// none.
        /// </summary>
        public string FirstCreatedUser => DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault()?.UserName;

        public DateTime? FirstCreatedDate => DocumentInfo.Select(o => (DateTime?)o.FirstCreatedDate).FirstOrDefault();

        public string LastModifiedUser => DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault()?.UserName;

        public DateTime? LastModifiedDate => DocumentInfo.Select(o => (DateTime?)o.LastModifiedDate).FirstOrDefault();

        public int DocInfoPrintCount => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
        #endregion IDocumentInfo

        /// <summary>
        /// Exposes ReferenceNo under IReferenceSimple.
        /// </summary>
        string IReferenceSimple.ReferenceNo => ReferenceNo;
    }
}
