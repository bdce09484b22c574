/*
 * Models a stock opening-balance document, made of a header with code, date, location, project and
 * cost centre, plus an aggregated list of detail lines. A new document gets a fresh Id and a date
 * one day before the application cutoff date, and validation rejects any date later than that. On
 * save it generates a document code if none was entered and then hands itself to
 * StockPostingHelper for posting. On delete it removes its postings, its in and out serial-number
 * rows and its document-info records, all matched by its Id. Many interfaces expose the header
 * fields and the detail lines to shared posting, project, cost-centre, location and serial-number
 * code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.Others;
using PelriNo.Interfaces;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Sys.Interfaces;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// The header declares the location property name used as the user default and enables cloning,
    /// while code and date are excluded from clones.
    /// </summary>
    [SysaVelStarterPackPlusModule("")]	
	[SysaVelModule(ModuleValue.Inventory2)]		
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [XafDisplayName("Stock Opening Balance")]
    [ImageName("StockOB")]
    [DefaultProperty("StockOBCode")]
    [FriendlyKeyProperty("StockOBCode")]    
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    [UserDefaultValue("StockLocation", "Location")]    
	[OnlineVideo(typeof(StockOB))]    
    public class StockOB : XPBaseObject, IReferenceSimple, IStockDocBase, ISupportStockPosting, IUserDefineField, IMultiLocation, ISupportProject, ISupportCostCentre, IMasterObject, 
        IMasterProject, IMasterCostCentre, ISerialNumberDoc, IMasterLocation, INotifyMessage, IDefaultStockListView, 
        IStockBundleMasterObject, IUniqueKey, ISupportProjectHeader, ISupportStockLastPrices, ISupportUserDefaultSettingStock
    {
        public StockOB(Session session) : base(session) { }
        /// <summary>
        /// Id is assigned here, before the first save, so the DocumentInfo lookup and the delete
        /// clean-up, which both key on Id, already have a non-empty value.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            Id = Guid.NewGuid();
            // The backing field is written directly, which skips change notification. With a
            // cutoff on the first of a month, both the date and the cached cutoff become the last
            // day of the previous month.
            _cutoffDate = fStockOBDate = AppData.GetCutoffDate(Session).AddDays(-1);
        }

        /// <summary>
        /// XPO also calls OnSaving for objects being deleted, which is why code generation checks
        /// IsDeleted. The code is assigned before PostDoc runs, so posting sees the document with
        /// its final code.
        /// </summary>
        protected override void OnSaving()
        {
            if (!IsDeleted && string.IsNullOrEmpty(StockOBCode))
                StockOBCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockOBDate, Project);
            
			StockPostingHelper.PostDoc(Session, this);
            base.OnSaving();
        }		
        /// <summary>
        /// Refreshes the cached document-info collection after saving; if it was never created,
        /// nothing is loaded.
        /// </summary>
        protected override void OnSaved()
        {
            _DocumentInfo?.Reload();
            base.OnSaved();
        }
        /// <summary>
        /// Postings are cleared by Id first; serial numbers in both directions and document-info
        /// rows are then deleted only when the Id is set.
        /// </summary>
        protected override void OnDeleting()
        {
            StockPostingHelper.CleanUpByDocId(Session, Id);
            if (Id != Guid.Empty)
            {
                var serialNumbers = new XPCollection<PelriNo.BO.SerialNumber.StockInSerialNo>(Session, CriteriaOperator.Parse("DocId=?", Id));
                Session.Delete(serialNumbers);

                var serialNumbersOut = new XPCollection<PelriNo.BO.SerialNumber.StockOutSerialNo>(Session, CriteriaOperator.Parse("DocId=?", Id));
                Session.Delete(serialNumbersOut);

                Session.Delete(DocumentInfo);
            }
            base.OnDeleting();
        }

        [NonPersistent]
        [Browsable(false)]
        public bool IsNew => Session.IsNewObject(this);

        [Key(true)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        /// <summary>
        /// A unique database index and a validation rule both enforce uniqueness; the custom
        /// message names the clashing code.
        /// </summary>
        [Indexed(Name = "UQ_StockOB_StockOBCode", Unique = true)]
        [Size(30)]
        [RuleUniqueValue(CustomMessageTemplate = "Stock OB '{StockOBCode}' already exists.")]
        [AutoDocCode(DateField = "StockOBDate", ProjectField = "Project", TableName = nameof(StockOB))]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [NonCloneable]
        [ImmediatePostData]
        [DevExpress.Xpo.DisplayName("OB #")]        
        [ExcelTemplateMember]
        public string StockOBCode
        {
            get => fStockOBCode;
            set => SetPropertyValue(nameof(StockOBCode), ref fStockOBCode, value);
        }

        [DevExpress.Xpo.DisplayName("Date")]
        [RulePostingPeriod]
        [NonCloneable]
        [ExcelTemplateMember]
        public DateTime StockOBDate
        {
            get => fStockOBDate;
            set => SetPropertyValue(nameof(StockOBDate), ref fStockOBDate, value);
        }

        /// <summary>
        /// For a document loaded from the database this stays DateTime.MinValue until IsOBDateValid
        /// fills it, because AfterConstruction does not run for loaded objects.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public DateTime CutoffDate => _cutoffDate;

        /// <summary>
        /// Backs the validation rule: the getter fetches the cutoff lazily when it is unset, then
        /// compares only the date part. If the cutoff minus one day is D, a date of D at 15:30
        /// truncates to D and passes, while D+1 fails.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(CustomMessageTemplate ="Stock Opening Date can not be later than {CutoffDate}.")]
        public bool IsOBDateValid
        {
            get
            {
                if (_cutoffDate == DateTime.MinValue)
                    _cutoffDate = AppData.GetCutoffDate(Session).AddDays(-1);
                return new DateTime(StockOBDate.Year, StockOBDate.Month, StockOBDate.Day) <= CutoffDate;
            }
        }

        [ExcelTemplateMember]
        [Size(250)]
        [ModelDefault("Width", "400")]
        [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }

        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("MemoPropertyEditor")]
        public string Notes
        {
            get => fNotes;
            set => SetPropertyValue(nameof(Notes), ref fNotes, value);
        }

        [DevExpress.Xpo.DisplayName("Ref #")]
        [ExcelTemplateMember]
        public string ReferenceNo
        {
            get => fReferenceNo;
            set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
        }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [RuleCompulsorySelectProject]
        [DataSourceCriteria("IsActive = True")]
        [Persistent("ProjectId")]
        public Project Project
        {
            get => fProject;
            set => SetPropertyValue(nameof(Project), ref fProject, value);
        }
        
        [RuleCompulsorySelectCostCentre]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [Persistent("CostCentreId")]
        public CostCentre CostCentre
        {
            get => fCostCentre;
            set => SetPropertyValue(nameof(CostCentre), ref fCostCentre, value);
        }

        /// <summary>
        /// The value comes from StockTotalAmountCalculator and cannot be edited in the UI.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [CalculatedValue(typeof(StockTotalAmountCalculator))]
        public decimal TotalAmount
        {
            get => fTotalAmount;
            set => SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value);
        }

        [RuleCompulsorySelectLocation]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [DevExpress.Xpo.DisplayName("Location")]
        [ExcelTemplateMember]
        [Persistent("StockLocationId")]
        public StockLocations StockLocation
        {
            get => fStockLocation;
            set => SetPropertyValue(nameof(StockLocation), ref fStockLocation, value);
        }

        /// <summary>
        /// At least one detail line is required. The lines are aggregated, so they are saved and
        /// deleted together with the header.
        /// </summary>
        [RuleRequiredField]
        [ExcelTemplateMember]
        [Aggregated, Association("StockOBDetailsReferencesStockOB", typeof(StockOBDetails))]
        public XPCollection<StockOBDetails> StockOBDetailsCollection => GetCollection<StockOBDetails>(nameof(StockOBDetailsCollection));

        #region custom
        string IDocBase.DocCode => StockOBCode;
        DateTime IDocDate.DocDate { get => StockOBDate; set => StockOBDate = value; }
        string IDocBase.Description => Description;

        /// <summary>
        /// Built on first access and cached in _Files afterwards.
        /// </summary>
        [Aggregated,]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                if (_Files is null)
                {
                    _Files = new AttachmentCollection(this);
                }

                return _Files;
            }
        }

        /// <summary>
        /// Loaded lazily with DocumentId = Id and cached, so the Id must be set before the first
        /// access; OnSaved reloads it.
        /// </summary>
        [CollectionOperationSet(AllowAdd = false, AllowRemove = false), VisibleInListView(false), VisibleInDetailView(false)]
        [Aggregated]
        [NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo => _DocumentInfo ?? (_DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id)));

        /// <summary>
        /// Takes the print count of the first document-info row, or 0 when there is none.
        /// </summary>
        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public int PrintCount => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();

        /// <summary>
        /// Detail lines are handed to posting as an array ordered by Pos.
        /// </summary>
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting() => StockOBDetailsCollection.OrderBy(o => o.Pos).ToArray();

        
        #region IMasterObject Members

        Project IMasterProject.Project => Project;

        /// <summary>
        /// Each interface view below returns a fresh array copy of the detail lines, so adding to
        /// it does not change the document.
        /// </summary>
        IList<IDetailProject> IMasterProject.Details => StockOBDetailsCollection.ToArray();

        CostCentre IMasterCostCentre.CostCentre => CostCentre;
        IList<IDetailCostCentre> IMasterCostCentre.Details => StockOBDetailsCollection.ToArray();


        StockLocations IMasterLocation.Location => StockLocation;
        IList<IDetailLocation> IMasterLocation.Details => StockOBDetailsCollection.ToArray();

        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

        /// <summary>
        /// Each detail line is cast to ISerialNumber; the cast throws for any line that does not
        /// implement it.
        /// </summary>
        IList<ISerialNumber> ISerialNumberDocBase.SerialNumbers => StockOBDetailsCollection?.Select(o => (ISerialNumber)o).ToList();
        #endregion

        /// <summary>
        /// Unlike the interface views above, this returns the live collection.
        /// </summary>
        System.Collections.IList IMasterObject.DetailsCollection => StockOBDetailsCollection;

        #region IUniqueKey Members
        string IUniqueKey.GetCurrentCode() => StockOBCode;

        /// <summary>
        /// Overwrites any existing code with the next generated one, using the same generator and
        /// inputs as OnSaving.
        /// </summary>
        void IUniqueKey.GetNextCode() => StockOBCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, StockOBDate, Project);
        string IUniqueKey.TableName => "StockOB";
        string IUniqueKey.DocCodeColumnName => nameof(StockOBCode);
        string IUniqueKey.DocCodePropertyName => nameof(StockOBCode);
        #endregion

        string IReferenceSimple.ReferenceNo => ReferenceNo;

        /// <summary>
        /// Covers both the header table and the detail table.
        /// </summary>
        public TableType[] TableTypes() => new[] { TableType.StockOB, TableType.StockOBDetails };
        #endregion
        
        /// <summary>
        /// Cached cutoff used by CutoffDate and IsOBDateValid; it is private and not a mapped
        /// property, so it is never stored.
        /// </summary>
        private DateTime _cutoffDate;

        private Guid fId;
        private string fStockOBCode;
        private DateTime fStockOBDate;
        private string fDescription;
        private string fNotes;
        private string fReferenceNo;
        private Project fProject;
        private CostCentre fCostCentre;
        private decimal fTotalAmount;
        private StockLocations fStockLocation;

        /// <summary>
        /// Lazily created caches behind Files and DocumentInfo.
        /// </summary>
        XPCollection<AttachmentLink> _Files;
        XPCollection<DocumentInfo> _DocumentInfo;
    }
}
