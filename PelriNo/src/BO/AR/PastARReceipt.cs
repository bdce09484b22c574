/*
 * Records customer payments received before the system cutoff as opening balances. New records are
 * dated the day before the cutoff and carry no GL account. Saving clears the account again, then
 * hands the receipt to a posting helper chosen by whether any matched invoice carries service tax.
 * Amount is an alias of TotalAmount, and ARMatch builds the knock-off data from MatchedDetails on
 * first use; OnSaving reads it.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.Security;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.AR
{
    [SysaVelStarterPackModule("IL")]
    [SysaVelModule(ModuleValue.AR)]
    [VisibleInReports]
    [XafDisplayName("Past Receive Payments")]
    [ImageName("BO_Receipt")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [NavigationItem("AR")]
    [FriendlyKeyProperty("DocCode")]
    [RuleCriteria("PastARReceipt.Debtor_Required", "Save", "Not IsNull(Debtor)", CustomMessageTemplate = "Customer is required.")]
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
    [OnlineVideo(typeof(PastARReceipt))]
    public class PastARReceipt : Receipt, IOpeningBalance, IPayment, IKnockoffObject
    {
        
        #region Contructor Methods

        public PastARReceipt(Session session)
            : base(session)
        {
            // Marks the debtor as required; the class-level rule also rejects any save without
            // one.
            IsDebtorRequired = true;
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Dates the receipt one day before the cutoff so it falls in the opening period; for
            // example, a cutoff on the first of a month gives the last day of the previous month.
            this.DocDate = AppData.GetCutoffDate(this.Session).AddDays(-1);
            this.GLAccount = null;
        }

        #endregion
        #region Persistent Properties

        // Reads and writes TotalAmount, so TotalAmount and the calculated members derived from it
        // change together with Amount.
        [PersistentAlias("TotalAmount"), VisibleInListView(false)]
        public decimal Amount
        {
            get { return TotalAmount; }
            set
            {
                TotalAmount = value;
                RaisePropertyChangedEvent("Amount");
            }
        }

        protected override void OnSaving()
        {
            // to store account for debtor ar invoice so it will avoid aging
            this.GLAccount = null;
            // Only matched knock-off items that pay for a document reporting service tax count
            // here, and one such item is enough to switch to the service-tax posting path.
            bool isServiceTaxPastARReceipt = ARMatch.KnockoffItems.Where(o => o.Match && o.PayFor.Doc is IServiceTaxAccountDoc && ((IServiceTaxAccountDoc)o.PayFor.Doc).HasServiceTax()).FirstOrDefault() != null;
            if(isServiceTaxPastARReceipt)
                PelriNo.Helpers.InheritanceHelper.PostServiceTaxPastARReceiptToReceipt(this);
            else
                PelriNo.Helpers.InheritanceHelper.PostARReceiptToReceipt(this);

            // The base save runs last, after the posting helper has run on this receipt.
            base.OnSaving();
        }

        #endregion
        #region Non-Persistent Properties
        ARKnockoff _ARMatch;
        [XafDisplayName("Unmatched Amount")]
        [NonPersistent]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [Browsable(false)]
        public decimal UnmatchAmount
        {
            // Held only in memory and raises a change notification when set; nothing in this class
            // computes it.
            get { return _UnmatchAmount; }
            set
            {
                _UnmatchAmount = value;
                RaisePropertyChangedEvent("UnmatchAmount");
            }
        }
        decimal _UnmatchAmount;
        [EditorAlias("DetailProperty")]
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public ARKnockoff ARMatch
        {
            // Built and refreshed once, on first access; later reads reuse that same knock-off
            // object.
            get
            {
                if (_ARMatch == null)
                {
                    _ARMatch = new ARKnockoff(this, MatchedDetails);
                    _ARMatch.RefreshData();
                }
                return _ARMatch;
            }
        }

        #endregion

        #region IKnockoffObject Members

        Guid IKnockoffObject.KnockoffRefId { get { return Id; } }
        GLAccount IKnockoffObject.KnockoffAccount
        {
            get
            {
                // Null when no debtor is set.
                return Debtor == null ? null : Debtor.GLAccount;
            }
        }
        IAccountDoc IKnockoffObject.Doc { get { return this; } }
        // Net of withholding tax; for example, TotalAmount 1000 with WTaxTotalAmount 20 leaves 980
        // to knock off. The local amount is reduced the same way.
        decimal IKnockoffObject.Amount { get { return TotalAmount - WTaxTotalAmount; } }
        decimal IKnockoffObject.AmountLocal { get { return TotalAmountLocal - WTaxTotalAmountLocal; } }

        #endregion

        #region Event Handling Methods

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
