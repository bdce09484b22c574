/*
 * Defines a supplier group as a persisted lookup record with an integer key, a short unique code
 * and a description. It appears under AP navigation and is available to reports and Excel
 * templates.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Sys;

namespace PelriNo.BO.AP
{
    [ImageName("DocumentMap"), NavigationItem("AP"), System.ComponentModel.DisplayName("Supplier Group")]
    [DefaultClassOptions, FriendlyKeyProperty("GroupCode"), VisibleInReports]
    [SysaVelModuleV2(ModuleValue2.Payment)]
    public class CreditorGroup : XPBaseObject
    {
        private int fId;
        private string fGroupCode;
        private string fDescription;

        public CreditorGroup(Session session) : base(session)
        {
        }

        /// <summary>
        /// Key(true) lets the database generate the integer key, which is hidden from views and
        /// property grids.
        /// </summary>
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Browsable(false)]
        public int Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        /// <summary>
        /// Required, at most 20 characters, checked for uniqueness on save, and not carried over
        /// when a record is cloned.
        /// </summary>
        [Size(20)]
        [RuleRequiredField]
        [RuleUniqueValue(DefaultContexts.Save)]
        [NonCloneable]
        [ExcelTemplateMember]
        public string GroupCode
        {
            get => fGroupCode;
            set => SetPropertyValue(nameof(GroupCode), ref fGroupCode, value);
        }

        [ExcelTemplateMember]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }
    }
}
