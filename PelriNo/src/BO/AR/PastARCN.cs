/*
 * A past customer credit note entered as an opening balance: it holds a single amount, is dated
 * just before the system cutoff and carries no tax. The calculated members fix the tax total at
 * TotalAmount * 0. They make the subtotal, tax-exclusive and net totals all equal TotalAmount.
 * Each Local variant is that figure multiplied by CurrencyRate. Amount is the editable face of
 * TotalAmount and reads and writes it directly.
 */
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;

using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Sys.Interfaces;
using PelriNo.Calculators;
using PelriNo.Attributes;

namespace PelriNo.BO.AR
{
    [DefaultClassOptions, FriendlyKeyProperty("DocCode")]
    [ManagerPermissions("Navigate;Read"), SalesPermissions]
    [NavigationItem("AR"), ImageName("BO_Note"), VisibleInReports]
    [CalculatedMember("TotalAmount", typeof(CurrencyCalculator), "Amount")]
    [CalculatedMember("TotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxExclusiveTotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("SubtotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("SubtotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxTotalAmount", typeof(CurrencyCalculator), "TotalAmount * 0")]
    [CalculatedMember("TaxTotalAmountLocal", typeof(CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [CalculatedMember("NetTotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("NetTotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [ModelDefault("IsCloneable", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [System.ComponentModel.DisplayName("Past Customer Credit Notes")]
    [SysaVelStarterPackModule]
    [OnlineVideo(typeof(PastARCN))]
    [SysaVelModule(ModuleValue.FinancialAccounting)]
    public class PastARCN : ARCN, IOpeningBalance
    {
        public PastARCN(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Subtracting one day from the cutoff date places the note just before the cutoff, so
            // a cutoff on the first of a month dates the note on the last day of the previous
            // month.
            this.DocDate = AppData.GetCutoffDate(this.Session).AddDays(-1);
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
        }

        [PersistentAlias("TotalAmount"), VisibleInListView(false)]
        public decimal Amount
        {
            get { return this.TotalAmount; }
            // Writes go straight to TotalAmount; the extra Amount notification is raised so views
            // bound to Amount refresh as well as those bound to TotalAmount.
            set
            {
                this.TotalAmount = value;
                base.RaisePropertyChangedEvent("Amount");
            }
        }
    }
}
