/*
 * Persists a supplier category (code, description and default flag) through XPO and shows it under
 * the AP navigation group. Interface members map its fields onto merge, default and notification
 * roles. GetDefault returns a single category flagged as default. The ISupportDefault member
 * returns every flagged category, because this class does not stop more than one being flagged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.AP
{
    [SysaVelStarterPackModule("")]
    [SysaVelFreeModule]
    [SysaVelModule(ModuleValue.Cloud, ModuleValue.AP)]

    [NavigationItem("AP")]
    [VisibleInReports]
    [FriendlyKeyProperty("CategoryCode")]
    [System.ComponentModel.DisplayName("Supplier Categories")]
    [ImageName("DocumentMap")]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [RuleObjectNotInUse]
    [OnlineVideo(typeof(CreditorCategory))]
    public class CreditorCategory : XPBaseObject, ISupportDefault, IMergable, IUserDefineField, INotifyMessage
    {
        /// <summary>
        /// Backing fields are changed only through SetPropertyValue in the setters, so XPO records
        /// each change for saving.
        /// </summary>
        private int fId;
        private string fCategoryCode;
        private string fDescription;
        private bool fIsDefault;

        public CreditorCategory(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        public static CreditorCategory GetDefault(Session session)
        {
            // FindObject returns null when no category is flagged, so callers must handle a
            // missing default.
            return session.FindObject<CreditorCategory>(new BinaryOperator("IsDefault", true));
        }

        IList<ISupportDefault> ISupportDefault.GetCurrentDefaultObjects()
        {
            // Collects all flagged categories as an array, which serves as the IList, so a caller
            // can see whether more than one is flagged.
            var defaults = Session.Query<CreditorCategory>().Where(o => o.IsDefault).ToArray();
            return defaults;
        }

        public override string ToString()
        {
            // Code "LOC" with description "Local" gives "LOC: Local". A null or empty description
            // gives just "LOC".
            if (!string.IsNullOrEmpty(Description)) return string.Format("{0}: {1}", CategoryCode, Description);
            return CategoryCode;
        }

        /// <summary>
        /// Merge logic identifies a category by its code and labels it by its description.
        /// </summary>
        string IMergable.Code => CategoryCode;

        string IMergable.Name => Description;

        public TableType[] TableTypes()
        {
            return new[] { TableType.CreditorCategory };
        }

        #region USER NOTIFICATION TO OTHER USERS MESSAGES
        /// <summary>
        /// NonPersistent, so the message is never stored. It lives only on the in-memory object and
        /// is drawn in red bold.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
        #endregion

        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public int Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue(nameof(Id), ref fId, value);
            }
        }

        /// <summary>
        /// Required, at most 20 characters, and unique both by validation rule and by a unique
        /// database index.
        /// </summary>
        [SizeAttribute(20), RuleRequiredField, RuleUniqueValue]
        [ExcelTemplateMember]
        [Indexed(Name = "UQ__Creditor__371BA9556DA22FD1", Unique = true)]
        public string CategoryCode
        {
            get => fCategoryCode;
            set => SetPropertyValue(nameof(CategoryCode), ref fCategoryCode, value);
        }

        [ExcelTemplateMember]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }

        [DevExpress.Xpo.DisplayName("Default")]
        public bool IsDefault
        {
            get => fIsDefault;
            set => SetPropertyValue(nameof(IsDefault), ref fIsDefault, value);
        }
    }
}
