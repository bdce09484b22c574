/*
 * Holds a past supplier credit note that carries only a single amount and no tax. Construction
 * dates the note to the day before the cutoff date. Amount reads and writes the inherited
 * TotalAmount. The class-level calculated members derive every other total from that one figure:
 * tax is fixed at zero, and each local-currency total is the document figure times CurrencyRate.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GST;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AP
{
    // With Amount 100 and CurrencyRate 1.5, TotalAmount, subtotal, net and tax-exclusive totals
    // are all 100, their local versions are 150, and TaxTotalAmount is 100 * 0 = 0.
    [SysaVelStarterPackModule("")]
    [SysaVelModule(ModuleValue.ERP)]
    [NavigationItem("AP")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Past Supplier Credit Notes")]
    [ImageName("BO_Note")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [FriendlyKeyProperty("DocCode")]
    [CalculatedMember("TotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "Amount")]
    [CalculatedMember("TotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxExclusiveTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("SubtotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("SubtotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * 0")]
    [CalculatedMember("TaxTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [CalculatedMember("NetTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("NetTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [OnlineVideo(typeof(PastAPCN))]
    public class PastAPCN : APCN, IOpeningBalance
    {
        public PastAPCN(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Both dates get the same value, one day before the cutoff returned by
            // AppData.GetCutoffDate, which places the note ahead of the cutoff.
            DocDate = PostingDate = AppData.GetCutoffDate(Session).AddDays(-1);
        }
        // Adds nothing to the base handling and only forwards the change.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
        }

        // The alias lets queries and criteria on Amount resolve to the stored TotalAmount.
        [PersistentAlias("TotalAmount")]
        [VisibleInListView(false)]
        public decimal Amount
        {
            get { return TotalAmount; }
            // Writes through to TotalAmount, then raises a change for Amount as well, so views
            // bound to Amount also refresh.
            set { TotalAmount = value; RaisePropertyChangedEvent("Amount"); }
        }
    }
}
