/*
 * Defines a tax-inclusive AR receipt used as a GST deposit. Its calculated totals equal its Amount
 * with zero tax, and the local figures multiply by CurrencyRate. Creating one marks it as a
 * deposit and fails unless the GST settings preset an account for deposits. Choosing a debtor can
 * pick a default output tax code, and setting the tax code copies its rate into TaxRate, so the
 * two branches of OnChanged run one after the other. When the deposit carries tax, posting adds
 * its own GL items to the base receipt items. A delete rule blocks removal once a knock-off has
 * paid against it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.GST;
using DevExpress.ExpressApp.Utils;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.Exceptions;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using System.Linq;
using PelriNo.Helpers;

namespace PelriNo.BO.AR
{
    [SysaVelModule(ModuleValue.IZ)]
    [XafDisplayName("GST Deposits")]
    [ImageName("BO_Receipt")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DefaultClassOptions]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [Country("MY;BN")]
    [NavigationItem("AR")]
    [ModelDefault("IsCloneable", "True")]
    [Appearance("IsTaxInclusive_Disabled_For_Deposit", TargetItems = "IsTaxInclusive", Criteria = "IsDepositDoc = True", Enabled = false)]
    [PelriNo.Sys.CalculatedMember("TotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "Amount")]
    [PelriNo.Sys.CalculatedMember("TotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [PelriNo.Sys.CalculatedMember("TaxExclusiveTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "0")]
    [PelriNo.Sys.CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TaxExclusiveTotalAmount * CurrencyRate")]
    [PelriNo.Sys.CalculatedMember("SubtotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount")]
    [PelriNo.Sys.CalculatedMember("SubtotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [PelriNo.Sys.CalculatedMember("TaxTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * 0")]
    [PelriNo.Sys.CalculatedMember("TaxTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [PelriNo.Sys.CalculatedMember("NetTotalAmount", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount")]
    [PelriNo.Sys.CalculatedMember("NetTotalAmountLocal", typeof(PelriNo.Calculators.CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [OnlineVideo(typeof(Deposits))]
    public class Deposits : ARReceipt, IAccountDoc
    {
        #region Contructor Methods

        public Deposits(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            // Runs after base initialisation, so the deposit flags set below replace anything the
            // base assigned.
            base.AfterConstruction();
            this.IsDepositDoc = true;
            // The class-level appearance rule disables editing IsTaxInclusive whenever
            // IsDepositDoc is true, so this value stays fixed on.
            this.IsTaxInclusive = true;

            // This line is to check whether gl account for this kind of doc is defined or not in GST Seting
            GLAccount glAccount = GSTSetting.GetPresetAccount(this.Session, GSTPresetAccountType.GSTFromDeposit);
            // Throwing here stops the new object from being set up, so no deposit can be created
            // until the preset account exists.
            if (glAccount == null)
            {
                throw new GSTSettingsNotDefinedException(CaptionHelper.GetLocalizedText("Exceptions", "GSTFromDepositGLAccountNotDefined"));
            }
        }

        #endregion

        #region Persistent Properties

        // Limited to active output tax codes. ImmediatePostData sends changes back at once, so
        // OnChanged can refresh TaxRate while the user is still editing.
        private TaxCodes _TaxCode;
        [ImmediatePostData]
        [Persistent("TaxCodeId")]
        [SysaVelModule1Member(ModuleValue.CB)]
        [DataSourceCriteria("IsActive = True And IsOutputTax = True")]
        public TaxCodes TaxCode 
        {
            get { return _TaxCode; }
            set { SetPropertyValue<TaxCodes>("TaxCode", ref _TaxCode, value); }
        }

        // Read-only in the UI and kept in step with TaxCode by OnChanged. GetTakenAmountBeforeTax
        // on outstanding items divides by 1 plus this rate.
        private decimal _TaxRate;
        [ModelDefault("AllowEdit", "false")]
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get { return _TaxRate; }
            set { SetPropertyValue("TaxRate", ref _TaxRate, value); }
        }

        #endregion

        #region Non-Persistent Properties

        #endregion

        #region Event Handling Methods

        protected override void OnSaving()
        {
            base.OnSaving();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // A debtor change sets a default tax code only when the CB module is enabled. That
            // assignment re-enters this handler under TaxCode, which then updates TaxRate.
            if (propertyName == "Debtor")
            {
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.CB, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.Account))
                    TaxCode = GetDefaultOutputTaxCode();
            }
            else if (propertyName == "TaxCode")
            {
                if (TaxCode != null)
                {
                    // The rate comes from the tax code fetched by key in this session. A cleared
                    // tax code resets the rate to zero, which also stops CollectGLPostingItems
                    // from adding deposit items.
                    TaxCodes taxcode = this.Session.GetObjectByKey<TaxCodes>(TaxCode.Id);
                    TaxRate = taxcode.TaxRate;
                }
                else
                    TaxRate = decimal.Zero;
            }
        }
        #endregion

        #region Non Persistant Calculation Methods

        // Builds the order in which default tax sources are tried: enabled priority settings with
        // Id above 5, sorted by Priority and cast to DPSCode. If none are enabled, every DPSCode
        // value is used instead, and the last filter keeps only values above 5 in either case. The
        // query runs in its own UnitOfWork, which is disposed before the array is returned.
        private DPSCode[] GetTaxPriorityOptions()
        {
            List<DPSCode> prioritiesList;
            using (UnitOfWork iniSession = new UnitOfWork())
            {
                prioritiesList = new XPQuery<DefaultPrioritySettings>(iniSession).Where(o => o.IsEnabled && o.Id > 5).OrderBy(o => o.Priority).Select(o => (DPSCode)o.Id).ToList();
                if (prioritiesList.Count == 0)
                    prioritiesList = Enum.GetValues(typeof(DPSCode)).OfType<DPSCode>().ToList();

                prioritiesList = prioritiesList.Where(o => (int)o > 5).ToList();
            }
            DPSCode[] result = prioritiesList.ToArray();
            return result;
        }

        private TaxCodes GetDefaultOutputTaxCode()
        {
            TaxCodes taxCode = null;
            // check if gst seting effective date exists
            GSTSetting gstSetting = GSTSetting.GetInstance(this.Session);
            // No default applies outside the GST setting's active window, and a MinValue date
            // means that bound is not set. A setting that becomes effective after the document
            // date, or expires on or before it, gives null.
            if (gstSetting != null && gstSetting.EffectiveDate > DateTime.MinValue && gstSetting.EffectiveDate > this.DocDate)
            {
                return null;
            }
            // check if gst seting expiry date exists
            if (gstSetting != null && gstSetting.ExpiryDate > DateTime.MinValue && gstSetting.ExpiryDate <= this.DocDate)
            {
                return null;
            }
            // Tries each source in priority order and returns the first tax code found. A source
            // that yields nothing breaks out of the switch and the loop moves on to the next
            // source.
            DPSCode[] prioritiesList = GetTaxPriorityOptions();
            foreach (DPSCode item in prioritiesList)
            {
                Debtors debt;
                switch (item)
                {
                    case DPSCode.GSTOutputGSTSettings:
                        {
                            if (gstSetting != null && gstSetting.GSTDefaultTaxByPeriodCollection.Count > 0)
                            {
                                DateTime dtNow = this.DocDate.Date;
                                // Picks the period that covers the document date, where a MinValue
                                // start or end is open-ended; if periods overlap, the lowest Pos
                                // wins.
                                GSTDefaultTaxByPeriod gstDefault = gstSetting.GSTDefaultTaxByPeriodCollection
                                    .Where(o => ((o.EffectiveDateFrom > DateTime.MinValue && o.EffectiveDateFrom <= dtNow) || o.EffectiveDateFrom == DateTime.MinValue)
                                    && ((o.EffectiveDateTo > DateTime.MinValue && o.EffectiveDateTo >= dtNow) || o.EffectiveDateTo == DateTime.MinValue))
                                    .OrderBy(o => o.Pos).FirstOrDefault();
                                if (gstDefault != null && gstDefault.DefaultOutputTaxCode != null)
                                {
                                    taxCode = gstDefault.DefaultOutputTaxCode;
                                    return taxCode;
                                }
                            }
                            break;
                        }
                    case DPSCode.GSTOutputCustomer:
                        {
                            // Reads Debtor through the class metadata and returns the customer's
                            // default tax code when one is set.
                            if (this.ClassInfo.FindMember("Debtor") != null)
                            {
                                debt = this.GetMemberValue("Debtor") as Debtors;
                                if (debt != null && debt.DefaultTaxCode != null)
                                    return debt.DefaultTaxCode;
                            }
                            break;
                        }
                    case DPSCode.GSTOutputTaxCodeMaintenance:
                        {
                            // Returns the maintenance default directly, so sources listed after it
                            // are never tried, even when this call returns null.
                            return TaxCodes.GetDefault(true, this.Session);
                        }
                }
            }
            // Reached when the priority list is empty or when no source yielded a code.
            return null;
        }

        #endregion

        protected override void CollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            base.CollectGLPostingItems(args);
            List<IAccountDetailItem> postingItemList = args.PostingItems;

            // Deposit items are added after the base items, and only when a tax code, a positive
            // rate and a positive amount are all present. A bounced cheque adds the reversing
            // items as well.
            if (TaxCode != null && TaxRate > decimal.Zero && Amount > decimal.Zero)
            {
                postingItemList.AddRange(GLPostingHelper.GetDepositPostingItems(Session, this, this));

                if (IsBouncedCheque)
                    postingItemList.AddRange(GLPostingHelper.GetRevertDepositPostingItems(Session, this, this));
            }
        }

        // True when no knock-off item carries a positive payment. The Delete rule fails on false,
        // so a deposit already used in a knock-off cannot be deleted.
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(DefaultContexts.Delete, CustomMessageTemplate = "{DocCode} is already knocked-off")]
        public bool IsDepositInUse
        {
            get
            {
                var knockoffItem = ARMatch.KnockoffItems.Where(o => o.Payment > decimal.Zero).FirstOrDefault();
                return knockoffItem == null;
            }
        }
    }
}
