/*
 * Defines a persistent sales agent record keyed by a unique staff code, holding profile, statutory
 * and commission settings. Each agent owns its commission rate, sales target commission rate and
 * budget rows through aggregated associations. The active and default flags are coupled in their
 * setters: marking an agent default activates it, and deactivating it clears default. The coupling
 * applies only to edits made outside loading and saving. Through the interfaces it implements, the
 * agent also serves as a merge source, a zoom target and display text.
 */
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo.DB;
using Xpand.Persistent.Base.General;

namespace PelriNo.BO.AR
{
  // Explorer Module(Standard, StarterPak, Free) - Type Of Modules, Priority to follow Explorer -> Ace Module
  [SysaVelStarterPackModule()]
  [SysaVelFreeModule()]
  [SysaVelModule(new ModuleValue[] { ModuleValue.Explorer, ModuleValue.Ace })]
  [NavigationItem("AR")]
  [VisibleInReports]
  [DefaultClassOptions, ModelDefault("IsCloneable", "True")]
  [System.ComponentModel.DisplayName("Agents")]
  [ImageName("BO_Person")]
  [FriendlyKeyProperty(nameof(StaffCode))]
  [RuleObjectNotInUse]
  [XafDefaultProperty(nameof(StaffCode))]
  [SalesPermissions, ManagerPermissions("Navigate;Read")]
  [OnlineVideo(typeof(SalesPersons))]
  public class SalesPersons : XPBaseObject, ISupportDefault, IMergable, IMergableValidation, IUserDefineField, IEntityName, INotifyMessage, ISupportZoomInMaster, ISupportGroupFooter
  {
    public SalesPersons(Session session) : base(session) { }
    public override void AfterConstruction()
    {
      // New agents start active; because the value is true, the IsActive setter leaves IsDefault
      // unchanged.
      base.AfterConstruction();
      IsActive = true;
    }

    CommissionType fCommissionType;
    [VisibleInListView(false), VisibleInLookupListView(false)]
    public CommissionType CommissionType {
      get { return fCommissionType; }
      set { SetPropertyValue(nameof(CommissionType), ref fCommissionType, value); }
    }

    CommissionByDate fCommissionByDate;
    [VisibleInListView(false), VisibleInLookupListView(false)]
    public CommissionByDate CommissionByDate {
      get { return fCommissionByDate; }
      set { SetPropertyValue(nameof(CommissionByDate), ref fCommissionByDate, value); }
    }

    int fId;
    // Generated by the database on first save, so a new agent has Id 0 until then.
    [Key(true), VisibleInDetailView(false)]
    public int Id {
      get => fId;
      set => SetPropertyValue(nameof(Id), ref fId, value);
    }

    string fStaffCode;
    // Unique at both the database index and the save rule; NonCloneable stops a copied agent from
    // reusing the code.
    [Indexed(Name = "UQ__SalesPer__D83AD81212D3B480", Unique = true)]
    [Size(20)]
    [RuleRequiredField, RuleUniqueValue(DefaultContexts.Save)]
    [NonCloneable]
    public string StaffCode {
      get => fStaffCode;
      set => SetPropertyValue(nameof(StaffCode), ref fStaffCode, value);
    }

    string fName;
    public string Name {
      get => fName;
      set => SetPropertyValue(nameof(Name), ref fName, value);
    }
    string fIDNo;
    [Size(20), DevExpress.Xpo.DisplayName("IC No")]
    [VisibleInListView(false)]
    public string IDNo {
      get => fIDNo;
      set => SetPropertyValue(nameof(IDNo), ref fIDNo, value);
    }

    Gender fGender;
    [ValueConverter(typeof(EnumNameConverter<Gender>))]
    public Gender Gender {
      get => fGender;
      set => SetPropertyValue(nameof(Gender), ref fGender, value);
    }

    bool fIsActive;
    // ImmediatePostData posts the change at once, so the Default checkbox reflects the coupling
    // below without waiting for the record to be saved.
    [ImmediatePostData]
    [DevExpress.Xpo.DisplayName("Active")]
    public bool IsActive {
      get => fIsActive;
      set
      {
        SetPropertyValue(nameof(IsActive), ref fIsActive, value);
        // Skipping the coupling while loading or saving keeps stored values exactly as read, so a
        // row fetched from the database is not altered just by being loaded.
        if (!IsLoading && !IsSaving)
        {
          // Example: clearing Active on the default agent sets IsDefault to false; that setter
          // then sees false and does not touch IsActive, so the two setters do not call each other
          // endlessly.
          if (!fIsActive) IsDefault = false;
        }
      }
    }

    bool fIsManager;
    [VisibleInListView(false)]
    public bool IsManager {
      get => fIsManager;
      set
      {
        SetPropertyValue(nameof(IsManager), ref fIsManager, value);
      }
    }

    bool fIsDefault;
    [ImmediatePostData]
    [DevExpress.Xpo.DisplayName("Default")]
    [NonCloneable]
    public bool IsDefault {
      get => fIsDefault;
      set
      {
        SetPropertyValue(nameof(IsDefault), ref fIsDefault, value);
        if (!IsLoading && !IsSaving)
        {
          // Example: ticking Default on an inactive agent sets IsActive to true; that setter then
          // sees true and leaves IsDefault alone.
          if (fIsDefault) IsActive = true;
        }
      }
    }

    //Profile
    DateTime? fDateJoined;
    [VisibleInListView(false)]
    public DateTime? DateJoined {
      get => fDateJoined;
      set => SetPropertyValue(nameof(DateJoined), ref fDateJoined, value);
    }
    DateTime? fDateLeft;
    [VisibleInListView(false)]
    public DateTime? DateLeft {
      get => fDateLeft;
      set => SetPropertyValue(nameof(DateLeft), ref fDateLeft, value);
    }

    string fMobileNo;
    [Size(20)]
    public string MobileNo {
      get => fMobileNo;
      set => SetPropertyValue(nameof(MobileNo), ref fMobileNo, value);
    }

    string fEmail;
    public string Email {
      get => fEmail;
      set => SetPropertyValue(nameof(Email), ref fEmail, value);
    }

    decimal fSalary;
    [VisibleInListView(false)]
    public decimal Salary {
      get => fSalary;
      set => SetPropertyValue(nameof(Salary), ref fSalary, value);
    }

    string fSOCSO;
    [Size(20)]
    [VisibleInListView(false)]
    public string SOCSO {
      get => fSOCSO;
      set => SetPropertyValue(nameof(SOCSO), ref fSOCSO, value);
    }

    string fEPF;
    [Size(20)]
    [VisibleInListView(false)]
    public string EPF {
      get => fEPF;
      set => SetPropertyValue(nameof(EPF), ref fEPF, value);
    }

    string fTaxFile;
    [Size(20)]
    [VisibleInListView(false)]
    public string TaxFile {
      get => fTaxFile;
      set => SetPropertyValue(nameof(TaxFile), ref fTaxFile, value);
    }

    string fRemarks;
    [Size(SizeAttribute.Unlimited)]
    [VisibleInListView(false)]
    public string Remarks {
      get => fRemarks;
      set => SetPropertyValue(nameof(Remarks), ref fRemarks, value);
    }
    string fDefaultTeam;
    [Size(20)]
    [VisibleInListView(false)]
    public string DefaultTeam {
      get => fDefaultTeam;
      set => SetPropertyValue(nameof(DefaultTeam), ref fDefaultTeam, value);
    }

    #region H/R

    // Aggregated, so the rate rows belong to this agent and are deleted with it; the association
    // name must match the one on CommissionRate.SalesPerson.
    [Association("CommissionRateReferencesSalesPersons", typeof(CommissionRate)), Aggregated]
    public XPCollection<CommissionRate> CommissionRates {
      get { return GetCollection<CommissionRate>(nameof(CommissionRates)); }
    }

    [Association("SalesTargetCommissionRateReferencesSalesPersons", typeof(SalesTargetCommissionRate)), Aggregated]
    public XPCollection<SalesTargetCommissionRate> SalesTargetCommissionRates {
      get { return GetCollection<SalesTargetCommissionRate>(nameof(SalesTargetCommissionRates)); }
    }
    #endregion

    #region Bugdet

    // Stored as nvarchar(100), and the value is picked through a predefined-values editor.
    [DbType("nvarchar(100)")]
  [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
  [SysaVelModule3Member(ModuleValue3.CommissionOnFixed)]
  public string FixedCommissionDescription {
    get { return GetPropertyValue<string>(nameof(FixedCommissionDescription)); }
    set { SetPropertyValue(nameof(FixedCommissionDescription), value); }
  }

  [DbType("decimal(28,8)")]
  [SysaVelModule3Member(ModuleValue3.CommissionOnFixed)]
  public decimal FixedCommissionRate {
    get { return GetPropertyValue<decimal>(nameof(FixedCommissionRate)); }
    set { SetPropertyValue(nameof(FixedCommissionRate), value); }
  }

  [NonPersistent]
  [Browsable(false)]
  public bool IsFixedCommissionEnabled
  {
    // Both parts are required: a description with a rate of 0, or a non-zero rate with an empty
    // description, yields false.
    get { return !string.IsNullOrEmpty(FixedCommissionDescription) && FixedCommissionRate != 0; }
  }

    // The UI's add and remove operations are turned off for this list, but the rows are still
    // aggregated and deleted together with the agent.
    [Association("AgentBudgetReferencesSalesPersons", typeof(AgentBudget)), CollectionOperationSet(AllowRemove = false, AllowAdd = false), Aggregated]
    public XPCollection<AgentBudget> AgentBudgets {
      get { return GetCollection<AgentBudget>(nameof(AgentBudgets)); }
    }
    #endregion
     
    // Returns one agent flagged as default, or null when none is flagged.
    public static SalesPersons GetDefault(Session session) => session.FindObject<SalesPersons>(new BinaryOperator(nameof(IsDefault), true));
     
    IList<ISupportDefault> ISupportDefault.GetCurrentDefaultObjects()
    {
      // Returns every flagged agent, unlike GetDefault, which returns only one.
      var array = Session.Query<SalesPersons>().Where(o => o.IsDefault).ToArray();
      return array;
    }
    string IMergable.Code => StaffCode;
    string IMergable.Name => Name;
    void IMergableValidation.ValidateMerge(IMergable targetObject)
    {
      var ao = (SalesPersons) targetObject;
      // Rejects a merge target whose code is null or equals this agent's own staff code, raising a
      // message shown to the user.
      if (targetObject.Code==null || targetObject.Code==StaffCode) throw new UserFriendlyException("Merge item must not be null or same");
    }

    // Reports the single table type this class maps to.
    public TableType[] TableTypes()
    {
      return new[]{
        TableType.SalesPersons
      };
    }

    /// <summary>
    /// INotifyMessage
    /// </summary>
    [NonPersistent]
    [VisibleInDetailView(false), VisibleInListView(false)]
    [EditorAlias("SysaVelLabelPropertyEditor")]
    [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
    public string Message { get; set; }

    [Browsable(false)]
    public object ZoomInObject {
      // Returns the agent itself, so zooming in opens this same record.
      get { return this; }

    }

    public override string ToString()
    {
      // Shows only the staff code, so this returns null for an agent whose code is not yet set.
      return StaffCode;
    }
  }
}
