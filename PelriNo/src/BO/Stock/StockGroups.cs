/*
 * Stores a stock group record through XPO in the same shape as a stock class: a generated Guid
 * key, a unique required group code of up to 20 characters, a description and an active flag that
 * new records set to true. GroupCode and Description serve as the IMergable code and name, and a
 * non-persisted Message string holds red bold notice text. Unlike the class record, IsActive
 * carries no ExcelTemplateMember attribute.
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
using DevExpress.ExpressApp;
using PelriNo.Attributes;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;

namespace PelriNo.BO.Stock
{
    [SysaVelStarterPackPlusModule]
    [SysaVelModule(ModuleValue.Plus, ModuleValue.Pro, ModuleValue.Ultimate)]
    [NavigationItem(@"Stocks")]
    [VisibleInReports(true)]
    [System.ComponentModel.DisplayName(@"Groups")]
    [ImageName("BO_Product_Group")]
    [DefaultProperty("GroupCode")]
    [FriendlyKeyProperty("GroupCode")]
    [DefaultClassOptions]
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    [ModelDefault("IsCloneable", "True")]
    [RuleObjectNotInUse]
    [OnlineVideo(typeof(StockGroups))]
    public class StockGroups : XPBaseObject, IMergable, INotifyMessage
    {
        public StockGroups(Session session) : base(session)
        {
        }

        /// <summary>
        /// This runs only for new objects, so groups loaded from the database keep their stored
        /// IsActive value.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsActive = true;
        }

        Guid fId;
        /// <summary>
        /// Key(true) has XPO generate the Guid key, so Id needs no manual assignment.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        string fGroupCode;

        /// <summary>
        /// Because the code is skipped when cloning, a cloned group has no code, and the required
        /// and unique rules make the user supply a new one.
        /// </summary>
        [RuleUniqueValue]
        [RuleRequiredField]
        [Size(20)]
        [NonCloneable]
        [ExcelTemplateMember]
        public string GroupCode
        {
            get { return fGroupCode; }
            set { SetPropertyValue("GroupCode", ref fGroupCode, value); }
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
        public bool IsActive
        {
            get => fIsActive;
            set => SetPropertyValue("IsActive", ref fIsActive, value);
        }


        string IMergable.Code => GroupCode;

        string IMergable.Name => Description;


        /// <summary>
        /// This value is not stored and is set without change notification, so it lives only on
        /// this in-memory instance.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = System.Drawing.FontStyle.Bold)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string Message { get; set; }
    }
}
