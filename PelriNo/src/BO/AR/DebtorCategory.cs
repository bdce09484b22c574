/*
 * Defines a persistent customer category identified by a unique category code, with an optional
 * description and a default flag. GetDefault fetches one category flagged as default, while the
 * ISupportDefault implementation returns every flagged category. The code and description also
 * serve as the merge code and merge name, and as the text shown for the object.
 */
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;


namespace PelriNo.BO.AR
{
  // Explorer Module(Standard, StarterPak, Free) - Type Of Modules, Priority to follow Explorer -> Ace Module
  [SysaVelStarterPackModule()]
  [SysaVelFreeModule()]
  [SysaVelModule(new ModuleValue[] { ModuleValue.Explorer, ModuleValue.Ace })]
  [NavigationItem("AR")]
  [VisibleInReports]
  [DefaultClassOptions, ModelDefault("IsCloneable", "True")]
  [System.ComponentModel.DisplayName("Customer Categories")]
  [FriendlyKeyProperty(nameof(CategoryCode))]
  [RuleObjectNotInUse]
  [ImageName("DocumentMap")]
  [SalesPermissions, ManagerPermissions("Navigate;Read")]
  [OnlineVideo(typeof(DebtorCategory))]
  public class DebtorCategory : XPBaseObject, ISupportDefault, IMergable, IUserDefineField, INotifyMessage, ISupportGroupFooter
  {
    // Not stored in the database, so the text lives only on this in-memory instance.
    [NonPersistent]
    [VisibleInDetailView(false), VisibleInListView(false)]
    [EditorAlias("SysaVelLabelPropertyEditor")]
    [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
    public string Message { get; set; }

    int fId;
    [Key(true)]
    public int Id {
      get => fId;
      set => SetPropertyValue(nameof(Id), ref fId, value);
    }

    string fCategoryCode;
    // Uniqueness is enforced twice: the unique index rejects duplicates in the database, and the
    // save rule reports them before the write. NonCloneable keeps a cloned category from copying a
    // code that would then collide.
    [Indexed(Name = "UQ__DebtorCa__371BA955763775D2", Unique = true)]
    [Size(20)]
    [RuleRequiredField, RuleUniqueValue(DefaultContexts.Save)]
    [NonCloneable]
    [ExcelTemplateMember]
    public string CategoryCode {
      get => fCategoryCode;
      set => SetPropertyValue(nameof(CategoryCode), ref fCategoryCode, value);
    }

    string fDescription;
    [ExcelTemplateMember]
    public string Description {
      get => fDescription;
      set => SetPropertyValue(nameof(Description), ref fDescription, value);
    }

    bool fIsDefault;
    [DevExpress.Xpo.DisplayName("Default")]
    public bool IsDefault {
      get => fIsDefault;
      set => SetPropertyValue(nameof(IsDefault), ref fIsDefault, value);
    }
    public DebtorCategory(Session session) : base(session) { }
    public override void AfterConstruction() { base.AfterConstruction(); }

    // Returns a single matching category, or null when none is flagged; if several are flagged, it
    // still returns only one of them.
    public static DebtorCategory GetDefault(Session session) => session.FindObject<DebtorCategory>(new BinaryOperator(nameof(IsDefault), true));

    IList<ISupportDefault> ISupportDefault.GetCurrentDefaultObjects()
    {
      // Unlike GetDefault, this collects every category flagged as default.
      var array = Session.Query<DebtorCategory>().Where(o => o.IsDefault).ToArray();
      return array;
    }

    string IMergable.Code => CategoryCode;
    string IMergable.Name => Description;

    public override string ToString()
    {
      // For example, code RET with description Retail gives "RET: Retail"; with a null or empty
      // description it gives just RET.
      return string.IsNullOrEmpty(Description) ? CategoryCode : $"{CategoryCode}: {Description}";
    }

    // Reports the one table type this class maps to.
    public TableType[] TableTypes()
    {
      return new[]{
        TableType.DebtorCategory
      };
    }
  }
}
