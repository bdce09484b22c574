/*
 * A persistent record of a customer points redemption document. It holds a debtor, a date, a
 * currency and aggregated detail lines, and derives the points being redeemed from the stock on
 * those lines. RecalculateRedemptionPoint sums the line points into the non-persistent
 * RedemptionPoints, and OnLoaded runs it for saved documents. PointsAfterRedemption subtracts that
 * sum from either the debtor's total points or available points, chosen by the PointSetting row
 * with Id 1. The class-level save rule rejects the document when the result is negative. Changing
 * the debtor resets the currency, and the Currency setter then reloads the default rates except
 * while loading or saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Utils.Extensions;
using DevExpress.Xpo;
using DevExpress.XtraReports.UI;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.PointManagement
{
    /// <summary>
    /// The two Appearance rules show only one of TotalPoints and TotalAvailablePoints, matching the
    /// figure PointsAfterRedemption subtracts from, so the user sees the balance the save rule
    /// checks.
    /// </summary>
    [NavigationItem("PointManagement")]
    [SysaVelModule(ModuleValue.PointManagement)]
    [DefaultPermissions("Read")]
    [DocType("PMR")]
    [ImageName("BO_Document")]
    
    [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
    [Appearance("Classification_TotalPoints", TargetItems = nameof(TotalPoints), Visibility = ViewItemVisibility.Hide, Criteria = "IsComputedByTotalAvailablePoints = true")]
    [Appearance("Classification_TotalAvailablePoints", TargetItems = nameof(TotalAvailablePoints), Visibility = ViewItemVisibility.Hide, Criteria = "IsComputedByTotalAvailablePoints = false")]
    [RuleCriteria(DefaultContexts.Save, "PointsAfterRedemption >= 0", CustomMessageTemplate = "Points to redeem should be less than or equal to Total Available Points")]
    public class PointRedemption : XPBaseObject, IStockDocBase, ISupportStockPosting, IMasterObject, IMultiCurrency {

        public PointRedemption(Session session)
            : base(session) {
        }
        /// <summary>
        /// A debtor change sets the currency to the debtor's own, or to the local currency when the
        /// debtor is cleared. A reverse rate change keeps CurrencyRate as its reciprocal.
        /// </summary>
        protected override void OnChanged(string propertyName, Object oldValue, Object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(Debtor)) {
                Currency = (Debtor == null) ? Currencies.GetLocalCurrency(Session) : Debtor.Currency;
            }
            else if (propertyName == nameof(ReverseRate)) {
                // For example, a reverse rate of 50 gives a CurrencyRate of 0.02. The zero check
                // prevents a division by zero.
                if (ReverseRate != decimal.Zero) CurrencyRate = decimal.One / ReverseRate;
            }
        }

        /// <summary>
        /// Runs only for newly created objects, so loaded documents keep their stored date.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
            DocDate = System.DateTime.Now;
        }

        /// <summary>
        /// RedemptionPoints is not persisted, so it is rebuilt from the detail lines each time a
        /// saved document loads. Without this, PointsAfterRedemption would subtract zero. Both
        /// steps run before base.OnLoaded.
        /// </summary>
        protected override void OnLoaded() {
            if (!IsNew) {
                RaisePropertyChangedEvent(nameof(Debtor));
                RecalculateRedemptionPoint();
            }
            base.OnLoaded();
        }

        #region Properties
        private Guid fId;
        [Browsable(false), VisibleInListView(false), VisibleInDetailView(false)]
        [Key(true)]
        public Guid Id {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        private string fDocCode;
        /// <summary>
        /// The code is built from DocDate and must be unique through both the index and the rule.
        /// It is required only once the object is no longer new, so a new document may be saved
        /// with it empty.
        /// </summary>
        [AutoDocCode(DateField = "DocDate", TableName = "PointRedemption", CodeField = "DocCode")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [XafDisplayName("Point Redemption #")]
        [Indexed(Name = "UQ__PointRedemption__9C167142076201D4", Unique = true)]
        [ImmediatePostData]
        [Size(30), NonCloneable]
        [ModelDefault("SortOrder", "Descending")]
        [ModelDefault("Width", "50")]
        [RuleUniqueValue(CustomMessageTemplate = "Point Redemption '{DocCode}' already exists.")]
        [RuleRequiredField(TargetCriteria = "IsNew = False")]
        [ExcelTemplateMember()]
        public string DocCode {
            get { return fDocCode; }
            set {
                SetPropertyValue<string>("DocCode", ref fDocCode, value);
            }
        }

        private DateTime fDocDate;
        /// <summary>
        /// The date is checked against the posting-period and cutoff-date rules on validation.
        /// </summary>
        [RulePostingPeriod]
        [RuleCutoffDate]
        [EditorAlias("DocDatePropertyEditor")]
        [XafDisplayName("Date")]
        [RuleRequiredField]
        [ModelDefault("Width", "50")]
        [NonCloneable, ImmediatePostData]
        [ExcelTemplateMember()]
        public DateTime DocDate {
            get { return fDocDate; }
            set { SetPropertyValue(nameof(DocDate), ref fDocDate, value); }
        }

        private Debtors fDebtor;
        /// <summary>
        /// Stored in the DebtorId column. The lookup offers only active or suspended debtors that
        /// are not group companies.
        /// </summary>
        [Persistent("DebtorId")]
        [DevExpress.Xpo.DisplayName("Customer")]
        [RuleRequiredField()]
        [DataSourceCriteria("([StatusValue] = 'ACTIVE' or [StatusValue] = 'SUSPENDED') And ISNULL(IsGroupCompany, false) = false")]
        [ImmediatePostData, LookupEditorMode(LookupEditorMode.Search), ModelDefault("LookupProperty", "CompanyCode")]
        [ExcelTemplateMember()]
        public Debtors Debtor {
            get { return fDebtor; }
            set {
                SetPropertyValue(nameof(Debtor), ref fDebtor, value);
            }
        }

        string fDescription;
        public string Description {
            get { return fDescription; }
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }

        private string fReferenceNo;
        [Size(50)]
        [ExcelTemplateMember()]
        public string ReferenceNo {
            get { return fReferenceNo; }
            set { SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value); }
        }

        private string fMemberNo;
        [Size(50)]
        [ExcelTemplateMember()]
        public string MemberNo {
            get { return fMemberNo; }
            set { SetPropertyValue(nameof(MemberNo), ref fMemberNo, value); }
        }

        private decimal fOutstandingAmount;
        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        public decimal OutstandingAmount {
            get {
                return fOutstandingAmount;
            }
            set {
                SetPropertyValue<decimal>("OutstandingAmount", ref fOutstandingAmount, value);
            }
        }

        [NonPersistent]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        public bool IsComputedByTotalAvailablePoints {
            get {
                // The setting row is queried on every read. If there is no row with Id 1, the
                // result is false and the TotalPoints basis is used.
                var pointSetting = Session.FindObject<PointSetting>(CriteriaOperator.Parse("Id = ?", 1));
                if (pointSetting != null && pointSetting.PointsCalculate == PointsCalculationBy.TotalAvailablePoints)
                    return true;
                else
                    return false;
            }
        }

        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        public decimal TotalPoints {
            get {
                // For a saved document the redemption's own points are added back. For example, a
                // debtor total of 100 with a saved redemption of 30 gives 130, so
                // PointsAfterRedemption shows 100 rather than 70. A new document adds nothing.
                decimal res = Debtor != null ? Debtor.TotalPoints : 0;
                if (!IsNew)
                    res += RedemptionPoints;

                return res;
            }
        }

        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        public decimal TotalAvailablePoints {
            get {
                // Same add-back as TotalPoints, but based on the debtor's available points.
                decimal res = Debtor != null ? Debtor.TotalAvailablePoints : 0;
                if (!IsNew)
                    res += RedemptionPoints;

                return res;
            }
        }

        decimal fRedemptionPoints;
        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        public decimal RedemptionPoints {
            get {
                return fRedemptionPoints;
            }
            set {
                SetPropertyValue(nameof(RedemptionPoints), ref fRedemptionPoints, value);
            }
        }

        [NonPersistent]
        [ModelDefault("AllowEdit", "false")]
        public decimal PointsAfterRedemption {
            get {
                // For example, a new document with 100 available points redeeming 30 gives 70.
                // Redeeming 130 gives -30, which fails the save rule.
                if (IsComputedByTotalAvailablePoints)
                    return TotalAvailablePoints - RedemptionPoints;
                else
                    return TotalPoints - RedemptionPoints;
            }
        }

        Currencies fCurrency;
        [ImmediatePostData]
        [Appearance("PMCurrency", Priority = 0, Enabled = false)]
        [RuleRequiredField()]
        public Currencies Currency {
            get { return fCurrency; }
            set {
                // A null currency is replaced by the local currency, so the required-field rule is
                // met even when the value is cleared.
                if (value == null) value = Currencies.GetLocalCurrency(Session);
                SetPropertyValue<Currencies>(nameof(Currency), ref fCurrency, value);
                // Defaults are copied only for edits, not during load or save, so stored rates are
                // not overwritten when a document is read or written.
                if (!IsLoading && !IsSaving && fCurrency != null) {
                    CurrencyRate = fCurrency.DefaultSalesRate;
                    // This assignment comes after CurrencyRate, so a positive default reverse rate
                    // ends up overriding CurrencyRate through OnChanged with its reciprocal. A
                    // non-positive default is ignored by the setter.
                    ReverseRate = fCurrency.DefaultSalesReverseRate;
                }
            }
        }

        decimal fCurrencyRate;
        [ExcelTemplateMember(NumberFormat = "N8")]
        [Appearance("CurrencyRate", Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True", Enabled = false)]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        [VisibleInListView(false)]
        [SysaVelModule1Member(ModuleValue.ForeignCurrency)]
        [RuleRequiredField()]
        public decimal CurrencyRate {
            get { return fCurrencyRate; }
            set {
                // Zero and negative rates are silently ignored and the previous value stays. A new
                // object keeps the field's initial zero until a positive rate arrives.
                if (value <= 0) return;
                SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value);
            }
        }

        decimal fReverseRate;
        [ExcelTemplateMember(NumberFormat = "N8")]
        [ImmediatePostData]
        [Appearance("ReverseRate", Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)", Visibility = ViewItemVisibility.Hide)]
        [ModelDefault("DisplayFormat", "N8")]
        [ModelDefault("EditMask", "N8")]
        [VisibleInListView(false)]
        [SysaVelModule1Member(ModuleValue.ForeignCurrency)]
        public decimal ReverseRate {
            get { return fReverseRate; }
            set {
                // Like CurrencyRate, non-positive input is dropped, which also keeps the
                // reciprocal calculation in OnChanged from dividing by zero.
                if (value <= 0) return;
                SetPropertyValue(nameof(ReverseRate), ref fReverseRate, value);
            }
        }

        [Association("PointRedemptionDetailsReferencesPointRedemption", typeof(PointRedemptionDetail)), Aggregated]
        [ExcelTemplateMember()]
        public XPCollection<PointRedemptionDetail> PointRedemptionDetailsCollection {
            get { return GetCollection<PointRedemptionDetail>(nameof(PointRedemptionDetailsCollection)); }
        }
        #endregion

        #region IStockDocBase
        /// <summary>
        /// Only lines with a stock item and a non-zero quantity are handed over for stock posting.
        /// Lines with no stock or zero quantity produce no stock movement.
        /// </summary>
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting() {
            return PointRedemptionDetailsCollection.Where(o => o.Stock != null && o.Qty != 0).ToArray();
        }
        #endregion IStockDocBase

        #region IMasterObject
        IList IMasterObject.DetailsCollection {
            get {
                return PointRedemptionDetailsCollection;
            }
        }
        #endregion

        [Browsable(false), NonPersistent]
        public Boolean IsNew {
            // True until the session has saved the object. TotalPoints and TotalAvailablePoints
            // use it to decide whether to add back this document's points.
            get { return Session.IsNewObject(this); }
        }
        /// <summary>
        /// Each line contributes PointMgtPointsPerQty / PointMgtQty * Qty. For example, 10 points
        /// per 5 units with a quantity of 3 gives 6. Lines with no stock or with a PointMgtQty of
        /// zero or less contribute 0, which also avoids dividing by zero. Within this class it is
        /// only called from OnLoaded, so new documents depend on other callers to refresh the total
        /// after their lines change.
        /// </summary>
        public void RecalculateRedemptionPoint() {
            decimal totalPoints = 0;
            PointRedemptionDetailsCollection.ForEach(a => {
                totalPoints += a.Stock != null && a.Stock.PointMgtQty > 0 ? a.Stock.PointMgtPointsPerQty / a.Stock.PointMgtQty * a.Qty : 0;
            });
            RedemptionPoints = totalPoints;
        }
    }
}
