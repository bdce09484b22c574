/*
 * Stores a stock class record through XPO: a generated Guid key, a unique required code of up to
 * 20 characters, a description and an active flag that new records set to true. ClassCode and
 * Description serve as the IMergable code and name, and TableTypes tags the record with its single
 * table type. A non-persisted Message string holds notice text shown in red bold.
 */
using System;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys.Interfaces;
using System.ComponentModel;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using PelriNo.Attributes;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;


namespace PelriNo.BO.Stock
{
    [SysaVelStarterPackPlusModule]
    [SysaVelModule(ModuleValue.Plus, ModuleValue.Pro, ModuleValue.Ultimate)]
    [NavigationItem(@"Stocks")]
    [VisibleInReports(true)]
    [System.ComponentModel.DisplayName(@"Classes")]
    [ImageName(@"BO_Product_Group")]
    [DefaultProperty("ClassCode")]
    [FriendlyKeyProperty("ClassCode")]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    [RuleObjectNotInUse]
    [OnlineVideo(typeof(StockClasses))]
    public class StockClasses : XPBaseObject, IMergable, IUserDefineField, INotifyMessage
    {
        public StockClasses(Session session) : base(session)
        {
        }

        /// <summary>
        /// XPO runs this only for newly created objects, so new classes start active while rows
        /// loaded from the database keep their stored IsActive value.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsActive = true;
        }

        Guid fId;
        /// <summary>
        /// Key(true) lets XPO generate the Guid, so callers do not need to assign Id themselves.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        string fClassCode;

        /// <summary>
        /// NonCloneable leaves a cloned copy without a code, so the required and unique rules force
        /// a fresh code before the copy can be saved.
        /// </summary>
        [RuleUniqueValue]
        [RuleRequiredField]
        [Size(20)]
        [NonCloneable]
        [ExcelTemplateMember]
        public string ClassCode
        {
            get { return fClassCode; }
            set { SetPropertyValue("ClassCode", ref fClassCode, value); }
        }

        string fDescription;
        [ExcelTemplateMember]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue("Description", ref fDescription, value);
        }

        bool fIsActive;
        [DevExpress.Xpo.DisplayName("Active")]
        [ExcelTemplateMember]
        public bool IsActive
        {
            get => fIsActive;
            set => SetPropertyValue("IsActive", ref fIsActive, value);
        }

        string IMergable.Code => ClassCode;

        string IMergable.Name => Description;

        /// <summary>
        /// Builds a new one-element array on each call, naming only the StockClasses table.
        /// </summary>
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.StockClasses };
        }

        /// <summary>
        /// This is a plain auto-property, so it is never saved and setting it raises no change
        /// notification, unlike the SetPropertyValue setters above.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string Message { get; set; }
    }
}
