/*
 * Holds a persistent document header for producing finished goods into stock, with an aggregated
 * collection of detail lines. Through its explicit interface members, the same detail lines serve
 * stock posting, serial numbers, negative stock control and header-level project, cost centre and
 * location defaults. When a root object that is not marked deleted is saved, it fills an empty
 * code from AutoCodeGenerator and then hands itself to StockPostingHelper.PostDoc. Deleting it
 * clears rows keyed by its Id: posting rows through the helper, plus StockInSerialNo and
 * DocumentInfo rows. On a loaded record, OnChanged records the date that was in place before the
 * first date edit.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.SerialNumber;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Helpers;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Permissions;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;
namespace PelriNo.BO.Stock
{
    [SysaVelModuleV3(ModuleValue3.StockTransactions)]
    [SecurityType(typeof(FinishedGoodsProduces))]
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [Xpand.Persistent.Base.General.Controllers.PessimisticLockingAttribute]
    [OptimisticLocking(false)]
    [System.ComponentModel.DisplayName("Finished Goods Produce")]
    [ImageName("BO_Product_Group")]
    [DefaultProperty("FinishedGoodsProduceCode")]
    [FriendlyKeyProperty("FinishedGoodsProduceCode")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("StockLocation", "Location")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    [UserDefaultValue("Project", "Project")]
    [Appearance("HighlightCancelledFGPObject", "IsCancelled = True", FontColor = "Red", TargetItems = "*")]
    [PelriNo.Sys.CopyAlias("StkDocHeader")]
    [DocType("FGP")]
    public class FinishedGoodsProduces : XPBaseObject, IStockDocBase, IDocBase, IBaseObject, IDocDate, ISupportStockPosting,
        IObjectStatus, IReferenceComplex, IReferenceSimple, IUserDefineField, IMultiLocation, ISupportProject,
        ISupportCostCentre, ICancellable, IMasterObject, IMasterProject, IMasterCostCentre, ISerialNumberDoc,
        ISerialNumberDocBase, ISerialNumberDocStockIn, IMasterLocation, ISupportDocBase, INotifyMessage, IDefaultStockListView,
        IUniqueKey, ISupportProjectHeader, ISupportNotDiscSubItems, IIsStockType, ISupportStockLastPrices, IStockPostingDoc, INegativeStockControl, ISupportUserDefaultSettingStock, ISupportUserDefaultSetting
    {
        // Not stored. It stays MinValue until OnChanged records the previous
        // FinishedGoodsProduceDate of an already saved record, and its private setter keeps all
        // writes inside this class.
        [NonPersistent]
        [Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        public FinishedGoodsProduces(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Setting the Guid at construction gives a new object a non-empty Id before its first
            // save, and the Id-keyed DocumentInfo lookup and the OnDeleting cleanup depend on it.
            Id = Guid.NewGuid();
            // Because the object is still new here, this assignment does not set
            // DefaultTransactionDate; OnChanged skips new objects.
            FinishedGoodsProduceDate = AppData.WorkingDate;
        }

        Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        string fFinishedGoodsProduceCode;
        // A unique index and a unique-value rule guard the code. OnSaving fills it only when it is
        // empty, and NonCloneable keeps a clone from carrying the source's code.
        [Indexed(Name = "UQ_FinishedGoodsProduces_FinishedGoodsProduceCode", Unique = true)]
        [Size(30)]
        [DbType("varchar(30)")]
        [RuleUniqueValue(CustomMessageTemplate = "Finished Goods Produce '{FinishedGoodsProduceCode}' already exists.")]
        [AutoDocCode(
            TableName = "FinishedGoodsProduces",
            DateField = "FinishedGoodsProduceDate",
            ProjectField = "Project")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [ImmediatePostData]
        [DisplayName("Finished Goods #")]
        [ExcelTemplateMember]
        public string FinishedGoodsProduceCode
        {
            get { return fFinishedGoodsProduceCode; }
            set { SetPropertyValue("FinishedGoodsProduceCode", ref fFinishedGoodsProduceCode, value); }
        }
        // AutoDocCode names this as its DateField, and the generator calls pass it in, so the date
        // can affect the generated code; edits to it on saved records feed DefaultTransactionDate.
        DateTime fFinishedGoodsProduceDate;
        [DisplayName("Date")]
        [RulePostingPeriod]
        [NonCloneable]
        [RuleCutoffDate]
        [ExcelTemplateMember]
        public DateTime FinishedGoodsProduceDate
        {
            get { return fFinishedGoodsProduceDate; }
            set { SetPropertyValue("FinishedGoodsProduceDate", ref fFinishedGoodsProduceDate, value); }
        }

        string fDescription;
        [Size(250)]
        [ModelDefault("Width", "400")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }
        string fReferenceNo;
        [DisplayName("Ref #")]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue("ReferenceNo", ref fReferenceNo, value); }
        }

        string fTitle;
        [VisibleInListView(false)]
        [Size(255)]
        [DisplayName("Title 1")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title
        {
            get { return fTitle; }
            set { SetPropertyValue("Title", ref fTitle, value); }
        }
        [VisibleInListView(false)]
        [Size(255)]
        [DisplayName("Title 2")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        [ExcelTemplateMember]
        public string Title2
        {
            // Unlike the neighbouring properties, this value has no backing field; XPO keeps it in
            // its own value store by name.
            get { return GetPropertyValue<string>("Title2"); }
            set { SetPropertyValue("Title2", value); }
        }
        
        string fRef1;
        [VisibleInListView(false)]
        [Size(50)]
        [ExcelTemplateMember]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue("Ref1", ref fRef1, value); }
        }

        string fRef2;
        [VisibleInListView(false)]
        [Size(50)]
        [ExcelTemplateMember]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue("Ref2", ref fRef2, value); }
        }

        string fRemark1;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark1
        {
            get { return fRemark1; }
            set { SetPropertyValue("Remark1", ref fRemark1, value); }
        }

        string fRemark2;
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Remark2
        {
            get { return fRemark2; }
            set { SetPropertyValue("Remark2", ref fRemark2, value); }
        }

        Project fProject;
        // The generator calls pass the project along with the date, and IMasterProject exposes it
        // to detail lines.
        [ImmediatePostData]
        [VisibleInListView(false)]
        [Persistent("ProjectId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        [SysaVelModule1Member(ModuleValue.Projects)]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue("Project", ref fProject, value); }
        }
        // Drives the red "HighlightCancelledFGPObject" appearance on every item and the Cancelled
        // text from GetObjectStatus.
        bool fIsCancelled;
        [ExcelTemplateMember]
        [DisplayName("Cancelled")]
        [VisibleInListView(false)]
        [NonCloneable]
        public bool IsCancelled
        {
            get { return fIsCancelled; }
            set { SetPropertyValue("IsCancelled", ref fIsCancelled, value); }
        }
        StockLocations fStockLocation;
        [DisplayName("Location")]
        [VisibleInListView(false)]
        [Persistent("StockLocationId")]
        [ExcelTemplateMember]
        [RuleCompulsorySelectLocation]
        public StockLocations StockLocation
        {
            get { return fStockLocation; }
            set { SetPropertyValue("StockLocation", ref fStockLocation, value); }
        }

        CostCentre fCostCentre;
        [VisibleInListView(false)]
        [Persistent("CostCentreId")]
        [RuleCompulsorySelectCostCentre]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue("CostCentre", ref fCostCentre, value); }
        }

        string fNotes;
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        public string Notes
        {
            get { return fNotes; }
            set { SetPropertyValue("Notes", ref fNotes, value); }
        }

        XPCollection<AttachmentLink> _Files;
        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            // Created on first access and then reused for the life of this instance.
            get
            {
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }
        }
        XPCollection<DocumentInfo> _DocumentInfo;
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Aggregated]
        [NonCloneable]
        [DevExpress.ExpressApp.CollectionOperationSet(AllowRemove = false, AllowAdd = false)]
        public XPCollection<DocumentInfo> DocumentInfo
        {
            // The lookup uses a plain criterion, not an association, so it captures Id when first
            // read. OnSaved reloads it, and OnDeleting deletes its rows explicitly.
            get
            {
                if (_DocumentInfo == null)
                    _DocumentInfo = new XPCollection<DocumentInfo>(Session,
                        new BinaryOperator("DocumentId", Id));

                return _DocumentInfo;
            }
        }

        [Association(@"FinishedGoodsProduceDetailsReferencesFinishedGoodsProduces", typeof(FinishedGoodsProduceDetails))]
        [Aggregated]
        [RuleRequiredField]
        [ExcelTemplateMember]
        public XPCollection<FinishedGoodsProduceDetails> FinishedGoodsProduceDetailsCollection
        {
            // RuleRequiredField on a collection requires at least one detail line for the document
            // to pass validation.
            get { return GetCollection<FinishedGoodsProduceDetails>("FinishedGoodsProduceDetailsCollection"); }
        }

        // Lists the two tables the document spans: the header and its detail lines.
        public TableType[] TableTypes()
        {
            return new[] {
                TableType.FinishedGoodsProduces,
                TableType.FinishedGoodsProduceDetails };
        }
        Project IMasterProject.Project => Project;
        // Each read copies the current detail lines into a new array, so later additions to the
        // collection do not appear in an array already returned.
        IList<IDetailProject> IMasterProject.Details => FinishedGoodsProduceDetailsCollection.ToArray();
        CostCentre IMasterCostCentre.CostCentre => CostCentre;
        IList<IDetailCostCentre> IMasterCostCentre.Details => FinishedGoodsProduceDetailsCollection.ToArray();
        StockLocations IMasterLocation.Location => StockLocation;
        IList<IDetailLocation> IMasterLocation.Details => FinishedGoodsProduceDetailsCollection.ToArray();
       
        // Returns every detail line as an ISerialNumber in a fresh list, or null when the details
        // collection is null.
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (FinishedGoodsProduceDetailsCollection != null)
                {
                    var l = FinishedGoodsProduceDetailsCollection.Select(o => o)
                        .ToList<ISerialNumber>();
                    return l;
                }
                else
                    return null;
            }
        }

        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public int PrintCount => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
        protected override void OnSaving()
        {
            // The guard limits this work to saves of the root object, and it skips objects being
            // deleted so a deletion does not generate a code or post stock.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
            {
                // The code is filled before PostDoc runs, so the posting call already sees a set
                // code on this object.
                if (string.IsNullOrEmpty(FinishedGoodsProduceCode))
                    FinishedGoodsProduceCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo,
                        FinishedGoodsProduceDate, Project);

                StockPostingHelper.PostDoc(Session, this);
            }

            // The base call comes last, after the code and the posting work have been applied to
            // the session.
            base.OnSaving();
        }
        IList IMasterObject.DetailsCollection => FinishedGoodsProduceDetailsCollection;
        protected override void OnSaved()
        {
            // The reload runs only if the collection was already read, so the save does not create
            // it just to refresh it, and PrintCount then reflects rows written during the save.
            if(_DocumentInfo != null)
                _DocumentInfo.Reload();
            base.OnSaved();
        }
        protected override void OnDeleting()
        {
            // The posting rows are cleared for this Id before the Id check. StockInSerialNo and
            // DocumentInfo rows are deleted only for a non-empty Id, so rows carrying an empty
            // DocId are never matched.
            StockPostingHelper.CleanUpByDocId(Session, Id);
            if (Id != Guid.Empty)
            {
                XPCollection<StockInSerialNo> stockInSerialNos = new XPCollection<StockInSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(stockInSerialNos);
                Session.Delete(DocumentInfo);
            }
            base.OnDeleting();
        }
        // Not stored. It is shown as a red bold label through the "WebNotifyMsg" appearance and is
        // hidden from list and detail views.
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        string IUniqueKey.GetCurrentCode()
        {
            return FinishedGoodsProduceCode;
        }
        // Unlike OnSaving, this overwrites the code even when one is already set, using the
        // current date and project.
        void IUniqueKey.GetNextCode()
        {
            FinishedGoodsProduceCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo,
                        FinishedGoodsProduceDate, Project);
        }

        // The table, column and property names tell IUniqueKey callers where the code is stored.
        string IUniqueKey.TableName => "FinishedGoodsProduces";

        string IUniqueKey.DocCodeColumnName => "FinishedGoodsProduceCode";
        string IUniqueKey.DocCodePropertyName => "FinishedGoodsProduceCode";
        // Negative stock checks identify this document by Id and cast every detail line to
        // INegativeStockControlItem.
        Guid INegativeStockControl.DocumentId => Id;
        IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems => FinishedGoodsProduceDetailsCollection.Cast<INegativeStockControlItem>();
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // The base call runs first so the change notification is raised before the previous
            // date is recorded.
            base.OnChanged(propertyName, oldValue, newValue);
            // Only the first date change on a saved record is kept. For example, changing date A
            // to B records A; a later change from B to C leaves it at A, because the value is no
            // longer MinValue.
            if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == nameof(FinishedGoodsProduceDate))
                DefaultTransactionDate = (DateTime)oldValue;
        }
        #region IDocDate 
        string IDocBase.DocCode => FinishedGoodsProduceCode;
        // The setter writes through the property, so interface writes also reach OnChanged.
        DateTime IDocDate.DocDate { get => FinishedGoodsProduceDate; set => FinishedGoodsProduceDate = value; }
        #endregion
        #region IStockPosting
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            // Lines with no Stock or a zero Qty are left out, while negative quantities are kept.
            // For example, three lines with Qty 5, 0 and 2 return two items.
            return FinishedGoodsProduceDetailsCollection
               .Where(o => o.Stock != null && o.Qty != 0)
               .ToList<IStockTransactionItem>();
        }
        // Returns an empty string unless the document is cancelled; it is virtual, so subclasses
        // can replace it.
        public virtual string GetObjectStatus()
        {
            var r = string.Empty;
            if (IsCancelled)
                r = CaptionHelper.GetDisplayText(PelriNo.Common.ObjectStatus.Cancelled);
            return r;
        }
        #endregion
        #region IDefaultStockListView
        [NonPersistent]
        [Browsable(false)]
        public bool IsNew { get => Session.IsNewObject(this); }
        #endregion
    }
}
