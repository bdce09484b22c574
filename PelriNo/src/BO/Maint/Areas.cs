/*
 * Areas is a persisted area record with a generated integer key, a unique code, a description, an
 * area type and active/default flags. The IsActive and IsDefault setters keep the two flags
 * consistent while the object is being edited: clearing Active also clears Default, and setting
 * Default also sets Active. New areas start out active. GetDefault looks up one default area in a
 * session, and the ISupportDefault member returns the existing defaults whose area type matches
 * this area's type.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using DevExpress.Xpo;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
    [NavigationItem("Maintenance")]
    [Appearance("InactiveItem", TargetItems = "*", FontColor = "Gray", Criteria = "IsActive = False")]
    [XafDisplayName("Areas")]
    [ImageName("BO_Country")]
    [FriendlyKeyProperty("AreaCode")]
    [VisibleInReports]
    [ModelDefault("IsCloneable", "True")]
    [RuleObjectNotInUse]
    //Secure object
    [SalesPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [ManagerPermissions("Navigate;Read")]
    public class Areas : XPBaseObject , Common.ISupportDefault, Common.IUserDefineField, INotifyMessage, PelriNo.Interfaces.ISupportGroupFooter
    {
        /// <summary>
        /// Backing field for the generated integer key (Key(true)), which is hidden from list and
        /// detail views.
        /// </summary>
        private int fId;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }
        string fAreaCode;
        /// <summary>
        /// The code must be present and unique, both through a unique database index and through a
        /// validation rule. NonCloneable leaves it empty on a cloned area, so a clone never starts
        /// out with a duplicate code.
        /// </summary>
        [Indexed(Name = "UQ__Areas__72299A2767E9567B", Unique = true)]
        [Size(20)]
        [RuleRequiredField]
        [RuleUniqueValue]
        [NonCloneable]
        [SerializationKey]
        public string AreaCode
        {
            get { return fAreaCode; }
            set { SetPropertyValue<string>("AreaCode", ref fAreaCode, value); }
        }
        string fDescription;
        /// <summary>
        /// A repeated description only produces a warning, so the save is not blocked.
        /// </summary>
        [RuleUniqueValue(ResultType = ValidationResultType.Warning, CustomMessageTemplate = "Provide an unique description for each area if possible")]
        [Size(SizeAttribute.DefaultStringMappingFieldSize)]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue<string>("Description", ref fDescription, value); }
        }
        AreaType fAreaType;
        public AreaType AreaType
        {
            get { return fAreaType; }
            set { SetPropertyValue<AreaType>("AreaType", ref fAreaType, value); }
        }
        bool fIsActive;
        [DisplayName("Active")]
        [ImmediatePostData]
        public bool IsActive
        {
            get { return fIsActive; }
            set
            {
                SetPropertyValue<bool>("IsActive", ref fIsActive, value);
                // The guard keeps the cross-update from running while XPO fills fields from the
                // database or commits, so stored flag pairs load as they were saved. For example,
                // setting Active to false on a default area sets IsDefault to false. IsDefault's
                // setter then sees false and does nothing, so the two setters never loop.
                if (!IsLoading && !IsSaving)
                {
                    if (!fIsActive)
                        IsDefault = false;
                }
            }
        }
        bool fIsDefault;
        [DisplayName("Default")]
        [ImmediatePostData]
        [NonCloneable]
        public bool IsDefault
        {
            get { return fIsDefault; }
            set
            {
                SetPropertyValue<bool>("IsDefault", ref fIsDefault, value);
                if (!IsLoading && !IsSaving)
                {
                    // Setting Default to true forces Active to true. IsActive's setter then sees
                    // true and leaves IsDefault alone, which ends the chain.
                    if (fIsDefault)
                        IsActive = true;
                }
            }
        }

        public Areas(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // This goes through the setter with a true value, so IsDefault stays false.
            this.IsActive = true;
        }

        public static Areas GetDefault(Session session)
        {
            // Returns the default area that FindObject finds, or null when there is none. The
            // criterion ignores AreaType, so when several defaults exist (say one AP and one AR)
            // it only names one of them.
            return session.FindObject<Areas>(new DevExpress.Data.Filtering.BinaryOperator(nameof(IsDefault), true));
        }

        IList<Common.ISupportDefault> Common.ISupportDefault.GetCurrentDefaultObjects()
        {
            // Picks defaults by this area's type: AP matches only AP defaults, AR only AR
            // defaults, and every other type, including Both, matches only Both defaults.
            switch (this.AreaType)
            {
                case AreaType.AP:
                    return this.Session.Query<Areas>().Where(area => AreaType.AP == area.AreaType && area.IsDefault == true).ToArray();
                case AreaType.AR:
                    return this.Session.Query<Areas>().Where(area => AreaType.AR == area.AreaType && area.IsDefault == true).ToArray();
                default:
                    return this.Session.Query<Areas>().Where(area => AreaType.Both == area.AreaType && area.IsDefault == true).ToArray();
            }
        }

        public Common.TableType[] TableTypes()
        {
            // The result is a single-element array that names only the Areas table type.
            return new Common.TableType[] { Common.TableType.Areas };
        }

        /// <summary>
        /// Holds notification text for INotifyMessage. It is not persisted, is hidden in views, and
        /// is shown in bold red through the label editor.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }
    }
}
