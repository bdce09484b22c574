/*
 * Persistent XPO object for product brands, stored in the Brands table with a database-generated
 * integer key. BrandCode is both the friendly key and the default display property. The explicit
 * IMergable members expose BrandCode and BrandName as the generic code and name. Message holds
 * notification text that is never stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Stock
{
    [SysaVelStarterPackPlusModule("")][SysaVelModule(ModuleValue.Ultility, ModuleValue.Admin, ModuleValue.DataEntry)]
    [DefaultClassOptions]
    [ImageName("BO_Product_Group")]
    [System.ComponentModel.DisplayName("Brands")]
    [VisibleInReports]
    [Persistent("Brands")]
    [RuleObjectNotInUse]
    [FriendlyKeyProperty(nameof(BrandCode))]
    [DefaultProperty(nameof(BrandCode))]
    [ModelDefault("IsCloneable", "True")]
    [NavigationItem("Stocks")]
    public class Brand : XPBaseObject, IMergable, INotifyMessage
    {
        public Brand(Session session)
            : base(session)
        {
        }

        [Key(true), Browsable(false)]
        public Int32 Id
        {
            get { return GetPropertyValue<Int32>("Id"); }
            set { SetPropertyValue<Int32>("Id", value); }
        }

        /// <summary>
        /// The mapped column holds at most 20 characters, and this is the value shown wherever a
        /// Brand is referenced.
        /// </summary>
        [Size(20)]
        public String BrandCode
        {
            get { return GetPropertyValue<String>("BrandCode"); }
            set { SetPropertyValue<String>("BrandCode", value); }
        }
        [Size(100)]
        public String BrandName
        {
            get { return GetPropertyValue<String>("BrandName"); }
            set { SetPropertyValue<String>("BrandName", value); }
        }

        String IMergable.Code => BrandCode;
        String IMergable.Name => BrandName;

        /// <summary>
        /// Hidden in list and detail views by default and drawn by a label editor. Because it is
        /// never stored, its value is lost when the object is reloaded.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
    }

}
