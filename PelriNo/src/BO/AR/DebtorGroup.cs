/*
 * Stores customer groups with a generated integer key hidden from views, a required unique code
 * shown as the friendly key, and a description; both text fields are offered to Excel templates.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using PelriNo.BO.Base;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AR {
    [DisplayName("Customer Group")]
    [FriendlyKeyProperty("GroupCode")]
    [DefaultClassOptions]
    [ImageName("DocumentMap")]
    [VisibleInReports]
    [NavigationItem("AR"), SysaVelModuleV2(ModuleValue2.Business)]
    public class DebtorGroup : XPBaseObject {

        public DebtorGroup(Session session)
            : base(session) {
        }   

        private Int32 fId;
        /// <summary>
        /// Key(true) lets the database generate Id on save.
        /// </summary>
        [Key(true), Browsable(false), VisibleInDetailView(false), VisibleInListView(false)]
        public Int32 Id {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        private String fGroupCode;
        /// <summary>
        /// Size(20) limits the column, and the rules block empty codes and saving a second group
        /// with an existing code; NonCloneable leaves the code empty on copies so they don't
        /// collide.
        /// </summary>
        [Size(20), RuleRequiredField, RuleUniqueValue(DefaultContexts.Save), NonCloneable]
        [ExcelTemplateMember]
        public String GroupCode {
            get { return fGroupCode; }
            set {
                SetPropertyValue("GroupCode", ref fGroupCode, value);
            }
        }

        private String fDescription;
        /// <summary>
        /// No Size, so XPO's default string length applies.
        /// </summary>
        [ExcelTemplateMember]
        public String Description {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }
    }
}
