/*
 * Represents a supplier deposit as a kind of AP payment in the Malaysian tax setup. Construction
 * marks the record as a non-tax-inclusive deposit and refuses to create it until a preset
 * SST-from-supplier-deposit GL account exists. The CalculatedMember attributes make every total
 * follow Amount and make every tax total zero. A change of Creditor picks a tax code; a change of
 * TaxCode then sets TaxRate. GL posting adds deposit tax lines only when a tax code, a positive
 * rate and a positive Amount are all present.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Calculators;
using PelriNo.Exceptions;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using SYSAVEL.ERP.Sys.Plugin.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Persistent.Validation;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// TotalAmount equals Amount and local figures multiply by CurrencyRate, so Amount 100 at rate
    /// 4.2 gives TotalAmountLocal 420 while TaxTotalAmount stays 0. The Appearance rule locks
    /// IsTaxInclusive whenever IsDepositDoc is true, which AfterConstruction always sets.
    /// </summary>
    [SysaVelModule(ModuleValue.AccountPayable)]
    [Country("MY")]
    [NavigationItem("AP")]
    [XafDisplayName("GST Supplier Deposits")]
    [ImageName("BO_PV")]
    [MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)]
    [DefaultClassOptions]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("IsTaxInclusive_Disabled_For_APDeposits", Enabled = false, TargetItems = "IsTaxInclusive", Criteria = "IsDepositDoc = True")]
    [CalculatedMember("TotalAmount", typeof(CurrencyCalculator), "Amount")]
    [CalculatedMember("TotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxExclusiveTotalAmount", typeof(CurrencyCalculator), "0")]
    [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(CurrencyCalculator), "TaxExclusiveTotalAmount * CurrencyRate")]
    [CalculatedMember("SubtotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("SubtotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [CalculatedMember("TaxTotalAmount", typeof(CurrencyCalculator), "TotalAmount * 0")]
    [CalculatedMember("TaxTotalAmountLocal", typeof(CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
    [CalculatedMember("NetTotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
    [CalculatedMember("NetTotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
    [ModelDefault("IsCloneable", "True")]
    public class APDeposits : APPayment, IAccountDoc
    {
        public APDeposits(Session session) : base(session)
        { }

        // Runs for new objects. The preset account lookup only guards creation: its result is not
        // kept, and a missing account throws, so no deposit can be created until GST settings
        // define it.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsDepositDoc = true;
            IsTaxInclusive = false;
            var apSSTForDepositGLAccount = GSTSetting.GetPresetAccount(Session, GSTPresetAccountType.SSTFromSupplierDeposit);
            if (apSSTForDepositGLAccount == null)
                throw new GSTSettingsNotDefinedException(CaptionHelper.GetLocalizedText("Exceptions", "SSTFromSupplierDepositGLAccountNotDefined"));
        }

        // Backing field for TaxCode, written only through SetPropertyValue so that OnChanged
        // fires.
        private TaxCodes _TaxCode;
        // The lookup offers only active, non-output codes described as IMSVT, the same criteria
        // OnChanged uses. ImmediatePostData posts each edit at once, so TaxRate refreshes in the
        // UI.
        [SysaVelModule1Member(ModuleValue.GSTModule)]
        [Persistent("TaxCodeId")]
        [DataSourceCriteria("IsActive = True And IsOutputTax = False And TaxDescription = 'IMSVT'")]
        [ImmediatePostData]
        public TaxCodes TaxCode
        {
            get
            {
                return _TaxCode;
            }
            set
            {
                SetPropertyValue(nameof(TaxCode), ref _TaxCode, value);
            }
        }

        // Shown as a read-only percentage; it is filled only by the TaxCode branch of OnChanged.
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [ModelDefault("AllowEdit", "false")]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get => GetPropertyValue<decimal>(nameof(TaxRate));
            set => SetPropertyValue(nameof(TaxRate), value);
        }                

        protected override void OnSaving()
        {
            base.OnSaving();
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // A new Creditor re-selects the first matching IMSVT code, or null if none exists. If
            // that differs from the current code, the assignment re-enters OnChanged under TaxCode
            // and updates TaxRate.
            if (propertyName == "Creditor")
            {
                if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.GSTModule, ModuleType.Financials))
                    TaxCode = Session.FindObject<TaxCodes>(CriteriaOperator.Parse("IsActive = True And IsOutputTax = False And TaxDescription = 'IMSVT'"));
            }
            else if (propertyName == nameof(TaxCode))
            {
                if (TaxCode != null)
                {
                    // Reloads the code by key in this object's Session, so the rates come from an
                    // object owned by that session.
                    var o = Session.GetObjectByKey<TaxCodes>(TaxCode.Id);
                    TaxRate = o.TaxRate;
                    // A positive self-recipient rate replaces the normal rate. With TaxRate 0.06
                    // and TaxRateSelfRecipient 0.08 the result is 0.08; a self-recipient rate of 0
                    // keeps 0.06.
                    if (o.TaxRateSelfRecipient > 0)
                        TaxRate = o.TaxRateSelfRecipient;
                }
                else
                    TaxRate = 0;
            }
        }

        // Builds the priority order from enabled DefaultPrioritySettings rows with Id up to 5,
        // sorted by Priority. Each Id is cast to DPSCode. It uses its own UnitOfWork, which is
        // disposed before returning, rather than the object's Session.
        private DPSCode[] GetTaxPriorityOptions()
        {
            List<DPSCode> resultStatus;
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                resultStatus = unitOfWork.Query<DefaultPrioritySettings>()
                    .Where(o => o.IsEnabled && o.Id <= 5)
                    .OrderBy(o => o.Priority)
                    .Select(o => (DPSCode)o.Id).ToList();

                //For users who has not updated the DPSCode table
                if (resultStatus.Count == 0)
                {
                    // Fallback when no rows qualify: all DPSCode values in ascending numeric
                    // order, cut to those up to 5 by the next filter.
                    resultStatus = Enum.GetValues(typeof(DPSCode))
                        .OfType<DPSCode>().ToList();
                }
                //Return only <=5, they are dedicated for GST Module
                resultStatus = resultStatus.Where(o => (int)o <= 5).ToList();
            }
            DPSCode[] settingStatusList = resultStatus.ToArray();
            return settingStatusList;
        }

        // Returns the first input tax code found by walking the priority list. It returns null
        // when DocDate lies outside the GST setting's effective window; a bound equal to
        // DateTime.MinValue counts as unset.
        private TaxCodes GetDefaultInputTaxCode()
        {
            var gstSetting = GSTSetting.GetInstance(Session);
            if (gstSetting?.EffectiveDate > DateTime.MinValue && gstSetting?.EffectiveDate > DocDate) return null;
            // Expiry is exclusive: a DocDate equal to ExpiryDate already returns null, whereas a
            // DocDate equal to EffectiveDate passes.
            if (gstSetting?.ExpiryDate > DateTime.MinValue && gstSetting?.ExpiryDate <= DocDate) return null;
            DPSCode[] settingStatusList = GetTaxPriorityOptions();
            foreach (DPSCode e in settingStatusList)
            {
                Creditors memberCreditor;
                switch (e)
                {
                    case DPSCode.GSTInputGSTSettings:
                        // Keeps period rows whose From and To bracket the document date, with
                        // MinValue meaning an open bound, and picks the lowest Pos. DocDate.Date
                        // drops the time part so the last day of a range still matches.
                        if (gstSetting != null && gstSetting.GSTDefaultTaxByPeriodCollection.Count > 0)
                        {
                            DateTime xDate = DocDate.Date;
                            GSTDefaultTaxByPeriod gSTDefaultTaxByPeriod = gstSetting?.GSTDefaultTaxByPeriodCollection.Where(o =>
                                ((o.EffectiveDateFrom > DateTime.MinValue && o.EffectiveDateFrom <= xDate) || o.EffectiveDateFrom == DateTime.MinValue) &&
                                ((o.EffectiveDateTo > DateTime.MinValue && o.EffectiveDateTo >= xDate) || o.EffectiveDateTo == DateTime.MinValue))
                                .OrderBy(o => o.Pos).FirstOrDefault();

                            if (gSTDefaultTaxByPeriod != null)
                                if (gSTDefaultTaxByPeriod?.DefaultInputTaxCode != null)
                                    return gSTDefaultTaxByPeriod?.DefaultInputTaxCode;
                        }
                        break;
                    case DPSCode.GSTInputSupplier:
                        // Reads Creditor by member name through ClassInfo rather than a typed
                        // property, and falls through to the next priority when there is no
                        // default.
                        if (ClassInfo.FindMember("Creditor") != null)
                        {
                            memberCreditor = GetMemberValue("Creditor") as Creditors;
                            if (memberCreditor != null)
                                if (memberCreditor.DefaultTaxCode != null)
                                    return memberCreditor.DefaultTaxCode;
                        }
                        break;
                    // Returns at once even if GetDefault yields null, so any priority listed after
                    // this one is never tried.
                    case DPSCode.GSTInputTaxCodeMaintenance:
                        return TaxCodes.GetDefault(true, Session);
                }
            }
            return null;
        }

        // Base posting lines come first. Deposit tax lines are added only when TaxCode is set and
        // TaxRate and Amount are both positive. A bounced cheque additionally gets the reversing
        // set, so both sets appear together.
        protected override void CollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            base.CollectGLPostingItems(args);
            List<IAccountDetailItem> acctDetailItems = args.PostingItems;
            if (TaxCode != null && TaxRate > 0 && Amount > 0)
            {
                acctDetailItems.AddRange(Helpers.GLPostingHelper.GetAPDepositPostingItems(Session, this, this));
                if (IsBouncedCheque)
                    acctDetailItems.AddRange(Helpers.GLPostingHelper.GetRevertAPDepositPostingItems(Session, this, this));
            }
        }

        // The Delete-context rule blocks deletion while this returns false. The getter returns
        // true only when APMatch has no knockoff item with a positive Payment, so a deposit that
        // has been knocked off cannot be deleted and shows the message.
        [NonPersistent]
        [Browsable(false)]
        [RuleFromBoolProperty(DefaultContexts.Delete, CustomMessageTemplate = "{DocCode} is already knocked-off")]
        public bool IsDepositInUse
        {
            get
            {
                KnockoffDetailItem knockoffItem = APMatch.KnockoffItems.Where(o => o.Payment > 0).FirstOrDefault();
                return knockoffItem == null;
            }
        }
    }
}
