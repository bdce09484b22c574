/*
 * Stores one commission rate row owned by a sales agent: a payment-within value paired with a
 * rate. It is linked back to the agent through the association that the agent exposes as its
 * aggregated CommissionRates collection. The agent, payment-within value and rate together must be
 * unique. Imports match rows on the agent's staff code plus the other two values.
 */
using Newtonsoft.Json;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using Xpand.Persistent.Base.General;


namespace PelriNo.BO.AR
{
  [ImportCompoundKey(nameof(SalesPerson) + "." + nameof(SalesPersons.StaffCode) + "," + nameof(PaymentWithin) + "," + nameof(Rate))]
  [MasterMember(nameof(SalesPerson))]
  [SalesPermissions]
  [ManagerPermissions("Navigate;Read")]
  [RuleCombinationOfPropertiesIsUnique(nameof(SalesPerson) + ";" + nameof(PaymentWithin) + ";" + nameof(Rate))]
  public class CommissionRate : XPLiteObject, IPosition
  {
    int fId;
    int fPos;

    public CommissionRate(Session session) : base(session) { }
    public override void AfterConstruction() { base.AfterConstruction(); }

    /// <summary>
    /// Pairs with SalesPersons.CommissionRates by association name, so renaming either side breaks
    /// the link; the value is stored in column SalesPersonId.
    /// </summary>
    [Persistent("SalesPersonId"), Association("CommissionRateReferencesSalesPersons")]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    public SalesPersons SalesPerson {
      get {
        return GetPropertyValue<SalesPersons>(nameof(SalesPerson));
      }
      set {
        SetPropertyValue(nameof(SalesPerson), value);
      }
    }

    [Persistent(nameof(PaymentWithin))]
    [VisibleInDetailView(false)]
    public int PaymentWithin {
      get {
        return GetPropertyValue<int>(nameof(PaymentWithin));
      }
      set {
        SetPropertyValue(nameof(PaymentWithin), value);
      }
    }

    /// <summary>
    /// The database column is named CommissionRate rather than Rate, so the persisted name differs
    /// from the property name.
    /// </summary>
    [Persistent("CommissionRate")]
    [VisibleInDetailView(false)]
    [EditorAlias("AgentCommissionRatePropertyEditor")]
    public decimal Rate {
      get {
        return GetPropertyValue<decimal>(nameof(Rate));
      }
      set {
        SetPropertyValue(nameof(Rate), value);
      }
    }

    /// <summary>
    /// Key(true) lets the database generate the value on first save, so a new row holds 0 until
    /// then.
    /// </summary>
    [Key(true)]
    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    public int Id {
      get { return fId; }
      set { SetPropertyValue(nameof(Id), ref fId, value); }
    }

    [VisibleInListView(false)]
    [VisibleInDetailView(false)]
    public int Pos {
      get { return fPos; }
      set { SetPropertyValue(nameof(Pos), ref fPos, value); }
    }
  }
}
