/*
 * Holds one account line of a receipt as a persistent XPO object. The header Receipt owns many
 * lines through an association. Each line carries a GL account, an amount in document and local
 * currency, and the tax, withholding tax and withholding VAT figures that the attribute-registered
 * calculators fill in. Choosing an account in OnChanged resets or defaults the dependent fields,
 * while the company name fields look up, update or link a shared PaymentReceiptInfo record.
 * OnSaving creates that record when a typed company name has none, OnDeleting removes the matching
 * records that point at the line, and the explicit interface members expose the header Receipt as
 * master object to shared project, cost centre, posting and tax logic.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;

using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Data.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Model.DomainLogics;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Localization;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo.DB;
using DevExpress.XtraReports.UI;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.BO.GST;
using PelriNo.BO.AR;
using DevExpress.Persistent.AuditTrail;
using PelriNo.BO.Others;
using PelriNo.BO.WTax;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using DevExpress.Xpo.DB.Exceptions;
using PelriNo.Sys;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Calculators;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.GL
{
    [ProcessCurrentObject(true)]
    [UserDefaultValue("Project", nameof(Project))]
    [UserDefaultValue("CostCentre", nameof(CostCentre))]
    [PelriNo.ValidationRules.RuleGLAccountRequired]
    [Persistent("ReceiptDetails")]
    public class ReceiptDetail : XPBaseObject, IPosition, ITaxableAccountDetailItem, IAccountDetailItem, IMasterDetailObject, IPostDatedCheque, IGroupPosting, ITaxInclusive, IDetailProject, IDetailCostCentre, ISupportPaymentReceiptInfo, IDetailPaymentReceiptInfo, IWTax, IAmountLocalAdjustment, IGLPostingDescription, IGLPostingDetailDescription, IServiceTaxPaymentItem, IAuditDataItemCreated, ISupportCountryTaxMY, ISupportCountryTax, IWVat, ITaxExclusiveDtlAmtDiscrepancy
    {
        public ReceiptDetail(Session session) : base(session) { }

        /// <summary>
        /// Set to a fresh Guid in AfterConstruction, so a new line has its key before it is first
        /// saved.
        /// </summary>
        [Browsable(false)]
        [Key(true)]
        public Guid Id { get { return fId; } set { SetPropertyValue(nameof(Id), ref fId, value); } }
        /// <summary>
        /// Other end of the header's detail collection; assigning it also sets the master through
        /// IMasterDetailObject.MasterObject, which casts and yields null for a master that is not a
        /// Receipt.
        /// </summary>
        [Association("ReceiptDetailsReferencesReceipts")]
        [Persistent("ReceiptId")]
        public Receipt Receipt { get { return fReceipt; } set { SetPropertyValue(nameof(Receipt), ref fReceipt, value); } }
        /// <summary>
        /// Ordering position of the line within its receipt, hidden from both views.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        public int Pos { get { return fPos; } set { SetPropertyValue(nameof(Pos), ref fPos, value); } }
        /// <summary>
        /// Posts back immediately so the GLAccount case in OnChanged can fill tariff code, ATC code
        /// and description while the user edits; the lookup only offers active, non-sub accounts
        /// whose special account is empty or one of the listed ids.
        /// </summary>
        [ImmediatePostData]
        [ExcelTemplateMember]
        [Persistent("GLAccountId")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [ModelDefault("LookupProperty", "GLAccountCode")]
        [DevExpress.Xpo.DisplayName("Account")]
        public GLAccount GLAccount { get { return fGLAccount; } set { SetPropertyValue(nameof(GLAccount), ref fGLAccount, value); } }
        /// <summary>
        /// Same text as AccountName, kept as a separate hidden member for the Excel alias template;
        /// both give an empty string when no account is chosen.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        [ExcelAliasTemplateMember]
        public String GLAccountName => GLAccount == null ? String.Empty : GLAccount.Description;
        [NonPersistent]
        [Appearance("ReadOnlyAccountName", FontColor = "Gray")]
        public String AccountName => GLAccount == null ? String.Empty : GLAccount.Description;
        [ExcelTemplateMember]
        [Size(250)]
        public String Description { get { return fDescription; } set { SetPropertyValue(nameof(Description), ref fDescription, value); } }
        /// <summary>
        /// Greyed out and disabled whenever the header carries its own project, as read through
        /// MasterProject; the compulsory project rule only applies once an account is set.
        /// </summary>
        [VisibleInDetailView(false)]
        [Persistent("ProjectId")]
        [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [PelriNo.ValidationRules.RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(GLAccount)")]
        public Project Project { get { return fProject; } set { SetPropertyValue(nameof(Project), ref fProject, value); } }
        /// <summary>
        /// Follows the header Receipt and is null when the line is detached, which keeps the
        /// Appearance criteria on Project from failing.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public Project MasterProject => Receipt == null ? null : Receipt.Project;
        [ExcelTemplateMember]
        [Persistent("DepartmentId")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        [Browsable(false)]
        public Department Department { get { return fDepartment; } set { base.SetPropertyValue<Department>(nameof(Department), ref fDepartment, value); } }
        /// <summary>
        /// Disabled in the same way as Project when the header Receipt has a cost centre of its
        /// own.
        /// </summary>
        [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)")]
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre { get { return fCostCentre; } set { SetPropertyValue(nameof(CostCentre), ref fCostCentre, value); } }

        [NonPersistent, Browsable(false)]
        public CostCentre MasterCostCentre => Receipt == null ? null : Receipt.CostCentre;
        [ExcelTemplateMember]
        [Size(50)]
        public string ReferenceNo { get { return fReferenceNo; } set { SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value); } }
        /// <summary>
        /// Amount, AmountLocal, TaxCode, TariffCode, WTaxCode and WVatCode are all disabled until a
        /// GL account is picked; clearing the account later also zeroes Amount and AmountLocal in
        /// OnChanged.
        /// </summary>
        [Appearance("Amount", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [ExcelTemplateMember]
        public decimal Amount { get { return fAmount; } set { SetPropertyValue(nameof(Amount), ref fAmount, value); } }
        /// <summary>
        /// Filled by AmountLocalCalculator through the CalculatedValue attribute rather than by
        /// code in this class.
        /// </summary>
        [Appearance("AmountLocal", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(AmountLocalCalculator))]
        [XafDisplayName("AmtL")]
        [ToolTip("Amount Local")]
        public decimal AmountLocal { get { return fAmountLocal; } set { SetPropertyValue(nameof(AmountLocal), ref fAmountLocal, value); } }
        /// <summary>
        /// Only active output tax codes can be picked; posting back at once lets the dependent tax
        /// figures be recalculated while editing.
        /// </summary>
        [ImmediatePostData()]
        [Appearance("TaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [ExcelTemplateMember]
        [Persistent("TaxCodeId")]
        [DataSourceCriteria("IsActive = True And IsOutputTax = True")]
        public TaxCodes TaxCode { get { return this._TaxCode; } set { this.SetPropertyValue(nameof(this.TaxCode), ref this._TaxCode, value); } }
        /// <summary>
        /// Defaulted from the chosen GL account's own tariff code, and cleared when the account is
        /// cleared.
        /// </summary>
        [ImmediatePostData()]
        [Appearance("TariffCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [ExcelTemplateMember]
        [Persistent("TariffCodeId")]
        [Country("MY")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        public TariffCodes TariffCode { get { return _TariffCode; } set { SetPropertyValue(nameof(TariffCode), ref _TariffCode, value); } }
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        public TaxClass TaxClass { get { return _TaxClass; } set { SetPropertyValue(nameof(TaxClass), ref _TaxClass, value); } }
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        public String TaxClassValue { get { return _TaxClassValue; } set { SetPropertyValue(nameof(TaxClassValue), ref _TaxClassValue, value); } }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        public String TaxClassValueRef { get { return _TaxClassValueRef; } set { SetPropertyValue(nameof(TaxClassValueRef), ref _TaxClassValueRef, value); } }
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        [ExcelTemplateMember]
        [Appearance("IsTaxInclusive_Disabled", Enabled = false)]
        [ImmediatePostData()]
        [XafDisplayName("Tax Inclusive")]
        [ToolTip("Is Tax Inclusive")]
        public Boolean IsTaxInclusive { get { return _IsTaxInclusive; } set { SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value); } }
        /// <summary>
        /// Read-only percentage shown with the P format, so a stored 0.06 displays as 6%.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        [ExcelTemplateMember(NumberFormat = "0.00%")]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate { get { return _TaxRate; } set { SetPropertyValue(nameof(TaxRate), ref _TaxRate, value); } }
        /// <summary>
        /// CurrencyCalculator is given "Amount" as its argument.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(CurrencyCalculator), "Amount")]
        [XafDisplayName("Sub")]
        [ToolTip("Sub Amount")]
        public decimal SubAmount { get { return _SubAmount; } set { SetPropertyValue(nameof(SubAmount), ref _SubAmount, value); } }
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(SubAmountLocalCalculator))]
        [XafDisplayName("SubL")]
        [ToolTip("Sub Amount Local")]
        public decimal SubAmountLocal { get { return _SubAmountLocal; } set { SetPropertyValue(nameof(SubAmountLocal), ref _SubAmountLocal, value); } }
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        [Appearance("TaxAmount", Enabled = false, Criteria = "IsNull(TaxCode)")]
        [CalculatedValue(typeof(TaxAmountCalculator))]
        [XafDisplayName("Tax")]
        [ToolTip("Tax Amount")]
        public decimal TaxAmount { get { return _TaxAmount; } set { SetPropertyValue(nameof(TaxAmount), ref _TaxAmount, value); } }
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.Investment)]
        [CalculatedValue(typeof(TaxAmountLocalCalculator))]
        [XafDisplayName("TaxL")]
        [ToolTip("Tax Amount Local")]
        public decimal TaxAmountLocal { get { return _TaxAmountLocal; } set { SetPropertyValue(nameof(TaxAmountLocal), ref _TaxAmountLocal, value); } }
        /// <summary>
        /// Backed by _TaxableAmount; the field name differs from the property name, which matters
        /// when searching for its uses.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(TaxExclusiveAmountCalculator))]
        [XafDisplayName("Tax Excl.")]
        [ToolTip("Tax Exclusive Amount")]
        public decimal TaxExclusiveAmount { get { return _TaxableAmount; } set { SetPropertyValue(nameof(TaxExclusiveAmount), ref _TaxableAmount, value); } }
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(TaxExclusiveAmountLocalCalculator))]
        [XafDisplayName("Tax Excl.L")]
        [ToolTip("Tax Exclusive Amount Local")]
        public decimal TaxExclusiveAmountLocal { get { return _TaxableAmountLocal; } set { SetPropertyValue(nameof(TaxExclusiveAmountLocal), ref _TaxableAmountLocal, value); } }
        /// <summary>
        /// Only withholding tax codes that are active, have a creditable account and are not
        /// withholding VAT codes can be chosen; WVatCode uses the opposite IsWVat filter, so the
        /// two lookups never offer the same code.
        /// </summary>
        [ExcelTemplateMember]
        [Appearance("WTaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [DataSourceCriteria("IsActive = True And Not IsNull(CreditableAccount) And IsWVat = False")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        public WTaxCodes WTaxCode { get { return fWTaxCode; } set { SetPropertyValue(nameof(WTaxCode), ref fWTaxCode, value); } }
        /// <summary>
        /// Copied from the selected code by expression: with no WTaxCode the rate is 0, otherwise
        /// it is WTaxCode.Rate.
        /// </summary>
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [ExcelTemplateMember]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WTaxCode), 0m, WTaxCode.Rate)")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        public decimal WTaxRate { get { return fWTaxRate; } set { SetPropertyValue(nameof(WTaxRate), ref fWTaxRate, value); } }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(WTaxAmountCalculator))]
        [XafDisplayName("WTax")]
        [ToolTip("WTax Amount")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        public decimal WTaxAmount { get { return fWTaxAmount; } set { SetPropertyValue(nameof(WTaxAmount), ref fWTaxAmount, value); } }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(WTaxAmountLocalCalculator))]
        [XafDisplayName("WTaxL")]
        [ToolTip("WTax Amount Local")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        public decimal WTaxAmountLocal { get { return fWTaxAmountLocal; } set { SetPropertyValue(nameof(WTaxAmountLocal), ref fWTaxAmountLocal, value); } }
        [ExcelTemplateMember]
        [Appearance("WVatCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [DataSourceCriteria("IsActive = True And IsWVat = True And Not IsNull(CreditableAccount)")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [Country("PH")]
        public WTaxCodes WVatCode { get { return fWVatCode; } set { SetPropertyValue(nameof(WVatCode), ref fWVatCode, value); } }
        /// <summary>
        /// Same rule as WTaxRate, applied to WVatCode.
        /// </summary>
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [ExcelTemplateMember]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WVatCode), 0m, WVatCode.Rate)")]
        [Country("PH")]
        public decimal WVatRate { get { return fWVatRate; } set { SetPropertyValue(nameof(WVatRate), ref fWVatRate, value); } }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(WVatAmountCalculator))]
        [XafDisplayName("WVat")]
        [ToolTip("WVat Amount")]
        [Country("PH")]
        public decimal WVatAmount { get { return fWVatAmount; } set { SetPropertyValue(nameof(WVatAmount), ref fWVatAmount, value); } }
        [VisibleInListView(false), VisibleInDetailView(false)]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(WVatAmountLocalCalculator))]
        [XafDisplayName("WVatL")]
        [ToolTip("WVat Amount Local")]
        [Country("PH")]
        public decimal WVatAmountLocal { get { return fWVatAmountLocal; } set { SetPropertyValue(nameof(WVatAmountLocal), ref fWVatAmountLocal, value); } }
        /// <summary>
        /// Net and net local values are produced by their calculators from the other amounts on the
        /// line.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(NetAmountCalculator))]
        [XafDisplayName("Net")]
        [ToolTip("Net Amount")]
        public decimal NetAmount { get { return _NetAmount; } set { SetPropertyValue(nameof(NetAmount), ref _NetAmount, value); } }
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(NetAmountLocalCalculator))]
        [XafDisplayName("NetL")]
        [ToolTip("Net Amount Local")]
        public decimal NetAmountLocal { get { return _NetAmountLocal; } set { SetPropertyValue(nameof(NetAmountLocal), ref _NetAmountLocal, value); } }
        /// <summary>
        /// Plain non-persistent auto-property: assignments raise no change notification and the
        /// value is lost once the object is reloaded.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public decimal LocalOneCentsDiff { get; set; }
        [VisibleInListView(false)]
        [Size(-1)]
        public String Note { get { return fNote; } set { SetPropertyValue(nameof(Note), ref fNote, value); } }
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(20)]
        public string ItemTypeCode { get { return fItemTypeCode; } set { SetPropertyValue(nameof(ItemTypeCode), ref fItemTypeCode, value); } }
        /// <summary>
        /// Link to the shared payer record that the CompanyName, RegistrationNo and GSTRegNo
        /// members read from and write back to.
        /// </summary>
        [XafDisplayName("Receive From Info")]
        [ImmediatePostData()]
        [Persistent("PaymentReceiptInfoId")]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public PaymentReceiptInfo PaymentReceiptInfo { get => fPaymentReceiptInfo; set => SetPropertyValue(nameof(PaymentReceiptInfo), ref fPaymentReceiptInfo, value); }
        /// <summary>
        /// Typed company name, not stored on this line; it lives in the linked PaymentReceiptInfo.
        /// </summary>
        [NonPersistentAttribute]
        [Size(250)]
        [Country("MY;BN")]
        public string CompanyName
        {
            get
            {
                // Lazily fills the field from the linked record when it is empty; the field is
                // written directly, so no change notification or OnChanged lookup fires here.
                if (string.IsNullOrEmpty(fCompanyName) && PaymentReceiptInfo != null)
                    fCompanyName = PaymentReceiptInfo.Description;

                return fCompanyName;
            }
            set => SetPropertyValue(nameof(CompanyName), ref fCompanyName, value);
        }
        /// <summary>
        /// Lazily filled from the linked PaymentReceiptInfo in the same way as CompanyName.
        /// </summary>
        [NonPersistentAttribute]
        [Size(20)]
        [Country("MY;BN")]
        public string RegistrationNo { get { if (string.IsNullOrEmpty(fRegistrationNo) && PaymentReceiptInfo != null) fRegistrationNo = PaymentReceiptInfo.RegistrationNo; return fRegistrationNo; }
            set => SetPropertyValue(nameof(RegistrationNo), ref fRegistrationNo, value); 
        }

        /// <summary>
        /// Lazily filled from the linked PaymentReceiptInfo in the same way as CompanyName.
        /// </summary>
        [DevExpress.Xpo.DisplayName("GST Reg. No")]
        [NonPersistentAttribute]
        [Size(20)]
        [Country("MY;BN")]
        public string GSTRegNo { get { if (string.IsNullOrEmpty(fGSTRegNo) && PaymentReceiptInfo != null) fGSTRegNo = PaymentReceiptInfo.GSTRegNo; return fGSTRegNo; }
            set => SetPropertyValue(nameof(GSTRegNo), ref fGSTRegNo, value);
        }

        /// <summary>
        /// Semicolon-separated property names given to the country tax support, here
        /// "GSTRegNo;RegistrationNo;CompanyName".
        /// </summary>
        string ISupportCountryTax.TaxProperties => $"{nameof(GSTRegNo)};{nameof(RegistrationNo)};{nameof(this.CompanyName)}";

        [Browsable(false)]
        [NonPersistentAttribute]
        public PaymentReceiptInfo MasterPaymentReceiptInfo => Receipt == null ? null : Receipt.PaymentReceiptInfo;

        /// <summary>
        /// Runs only for newly created objects, not for lines loaded from the database, so existing
        /// keys are never overwritten.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();

            base.AfterConstruction();
        }
        /// <summary>
        /// Runs after the base notification for every property change; only the account and the
        /// three payer fields need extra work here.
        /// </summary>
        protected override void OnChanged(String propertyName, Object oldValue, Object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            switch (propertyName)
            {
                case nameof(GLAccount):
                    {
                        // The field is written directly, so the BIR classification is dropped
                        // without its own change notification whenever the account changes.
                        _GLBIRClsInfo = null;

                        // Clearing the account resets the values that depend on it, so a line
                        // without an account keeps no amount, description or tariff.
                        if (fGLAccount == null)
                        {
                            ReferenceNo = String.Empty;
                            Description = String.Empty;
                            Amount = 0;
                            AmountLocal = 0;
                            TariffCode = null;
                        }
                        else
                        {
                            // Defaults both the ATC code and the tariff code from the newly chosen
                            // account, overwriting any value the user entered before.
                            ATCCode = GLAccount == null ? null : GLAccount.ATCCode;
                            TariffCode = GLAccount.TariffCode;

                            if (fReceipt != null)
                            {
                                if (fReceipt.GLAccount != null)
                                {
                                    // The description style comes from the system setting
                                    // "RVDetailDesc"; a null setting falls into the first branch.
                                    string s = SystemData.GetSystemData<string>(Session, "RVDetailDesc");

                                    // For example, a header account "Bank A" with header
                                    // description "Sales" gives "Bank A, Sales". A setting that
                                    // matches none of the three names leaves Description
                                    // unchanged.
                                    if (s == null || s == RVDetailDescription.DepositToAndHeaderDesc.ToString())
                                    {
                                        Description = string.Format("{0}, {1}", fReceipt.GLAccount.Description, fReceipt.Description);
                                    }
                                    else if (s == RVDetailDescription.ReceiveFrom.ToString())
                                        Description = fReceipt.ReceivedFrom;
                                    else if (s == RVDetailDescription.RVHeaderDesc.ToString())
                                        Description = fReceipt.Description;
                                }
                                else
                                    Description = fReceipt.DebtorName;
                            }
                        }
                    }
                    break;
                // Resolving a company name: finds the first PaymentReceiptInfo with that exact
                // description, links it and copies its registration numbers. When nothing matches,
                // or the name is empty, the link and both numbers are cleared.
                case nameof(CompanyName):
                    
                        if (!string.IsNullOrEmpty(fCompanyName))
                        {
                            var dt = new XPQuery<PaymentReceiptInfo>(Session).Where(o => o.Description == fCompanyName).FirstOrDefault();
                            if (dt != null)
                            {
                                PaymentReceiptInfo = dt;
                                // Each of these assignments can re-enter OnChanged through the
                                // RegistrationNo and GSTRegNo case, which writes the same value
                                // back into the record just found.
                                this.GSTRegNo = dt.GSTRegNo;
                                this.RegistrationNo = dt.RegistrationNo;
                            }
                            else
                            {
                                PaymentReceiptInfo = null;
                                this.RegistrationNo = this.GSTRegNo = string.Empty;
                            }
                        }
                        else
                        {
                            this.PaymentReceiptInfo = null;
                            this.RegistrationNo = this.GSTRegNo = string.Empty;
                        }
                    break;
                // Editing either number while a company name is present writes the new value into
                // the first PaymentReceiptInfo whose description matches, so every line linked to
                // that record sees it; with no match, nothing is written.
                case nameof(RegistrationNo):
                case nameof(GSTRegNo):
                    if (!string.IsNullOrEmpty(fCompanyName))
                    {
                        var dt = new XPQuery<PaymentReceiptInfo>(Session).Where(o => o.Description == fCompanyName).FirstOrDefault();
                        if (dt != null)
                        {
                            if (propertyName == nameof(RegistrationNo))
                                dt.RegistrationNo = this.RegistrationNo;
                            if (propertyName == nameof(GSTRegNo))
                                dt.GSTRegNo = this.GSTRegNo;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates the payer record for a company name that matched nothing in OnChanged, before
        /// the base save runs, so the new record is saved in the same pass.
        /// </summary>
        protected override void OnSaving()
        {
            if (PaymentReceiptInfo == null && !string.IsNullOrEmpty(CompanyName))
            {
                // Searches only the objects already pending in this session, skipping deleted
                // ones, so several lines saved together with the same new name share one record
                // instead of creating duplicates.
                PaymentReceiptInfo paymentReceipt = Session.GetObjectsToSave().OfType<PaymentReceiptInfo>().Where(o => o.Description == fCompanyName && !o.IsDeleted).FirstOrDefault();
                if (paymentReceipt == null) paymentReceipt = new PaymentReceiptInfo(Session);
                // The name and both numbers are copied onto the record, overwriting those of a
                // reused pending record.
                paymentReceipt.Description = this.CompanyName;
                paymentReceipt.RegistrationNo = this.RegistrationNo;
                paymentReceipt.GSTRegNo = this.GSTRegNo;
                this.PaymentReceiptInfo = paymentReceipt;
            }
            base.OnSaving();
        }
        /// <summary>
        /// Removes the SST, withholding tax and withholding VAT matching records that reference
        /// this line before the line itself is marked deleted; each query loads all matches into a
        /// list that Session.Delete then handles.
        /// </summary>
        protected override void OnDeleting()
        {
            List<SSTMatched> oVATMatchedLst = new XPQuery<SSTMatched>(Session).Where(o => o.ReceiptDetail == this)
                .ToList();
            Session.Delete(oVATMatchedLst);

            List<ARMatchedDataByWTax> oWHTMatchedLst = new XPQuery<ARMatchedDataByWTax>(Session).Where(o => o.ReceiptDetail == this)
                .ToList();
            Session.Delete(oWHTMatchedLst);

            List<ARMatchedDataByWVat> oWVATMatchedLst = new XPQuery<ARMatchedDataByWVat>(Session).Where(o => o.ReceiptDetail == this)
                .ToList();
            Session.Delete(oWVATMatchedLst);

            base.OnDeleting();
        }
        /// <summary>
        /// Audit filter: entries are cancelled for every line of an ARReceipt, and for other
        /// receipts every entry except an object deletion is cancelled, so only line deletions are
        /// audited.
        /// </summary>
        void IAuditDataItemCreated.OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e)
        {
            if (this.Receipt is ARReceipt)
                e.Cancel = true;
            else if (e.Item.OperationType != AuditOperationType.ObjectDeleted)
                e.Cancel = true;
        }
        IDocBase IAccountDetailItem.Doc => Receipt;
        /// <summary>
        /// Reads straight through Receipt, so the line must be attached to a receipt before this is
        /// used.
        /// </summary>
        bool IPostDatedCheque.IsPostDatedCheque => Receipt.IsPostDatedCheque;
        IMasterObject IMasterDetailObject.MasterObject { get => Receipt; set => Receipt = value as Receipt; }
        /// <summary>
        /// Always false for these lines.
        /// </summary>
        bool IGroupPosting.GroupPosting => false;

        /// <summary>
        /// Reset to null in OnChanged each time the GL account changes; IsBIRGovernment reads it.
        /// </summary>
        [XafDisplayName("BIR Classification")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        public GLBIRClsInfo GLBIRClsInfo { get { return _GLBIRClsInfo; } set { SetPropertyValue(nameof(GLBIRClsInfo), ref _GLBIRClsInfo, value); } }

        Project IDetailProject.Project { get => Project; set => Project = value; }
        IMasterProject IDetailProject.MasterObject { get => Receipt; }
        CostCentre IDetailCostCentre.CostCentre { get => CostCentre; set => CostCentre = value; }
        IMasterCostCentre IDetailCostCentre.MasterObject { get => Receipt; }

        /// <summary>
        /// Exactly one of StandardRatedAmount, ExemptedAmount and ZeroRatedAmount returns
        /// TaxExclusiveAmount, chosen by an exact match on the tax code's type name; the other two
        /// return 0, and all three return 0 when TaxCode is null.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public decimal StandardRatedAmount
        {
            // Assumes every tax code has a TaxType, since it is dereferenced without a null check.
            get => TaxCode != null && TaxCode.TaxType.TaxType == "Standard-rated" ? TaxExclusiveAmount : 0;
        }
        [NonPersistent]
        [Browsable(false)]
        public decimal ExemptedAmount
        {
            get => TaxCode != null && TaxCode.TaxType.TaxType == "Exempt" ? TaxExclusiveAmount : 0;
        }
        [NonPersistent]
        [Browsable(false)]
        public decimal ZeroRatedAmount
        {
            get => TaxCode != null && TaxCode.TaxType.TaxType == "Zero-rated" ? TaxExclusiveAmount : 0;
        }
        PaymentReceiptInfo IDetailPaymentReceiptInfo.PaymentReceiptInfo { get => PaymentReceiptInfo; set => PaymentReceiptInfo = value; }

        IMasterPaymentReceiptInfo IDetailPaymentReceiptInfo.MasterObject => Receipt;
        
        /// <summary>
        /// The posting description is the header's debtor name, so Receipt must be set.
        /// </summary>
        String IGLPostingDescription.Description => this.Receipt.DebtorName;
        /// <summary>
        /// The detail posting description comes from DetailDescriptionHolder, a non-persistent
        /// value that other code fills in.
        /// </summary>
        String IGLPostingDetailDescription.DetailDescription => DetailDescriptionHolder;

        [NonPersistent]
        [Browsable(false)]
        public string DetailDescriptionHolder { get => fDetailDescriptionHolder; set => SetPropertyValue(nameof(DetailDescriptionHolder), ref fDetailDescriptionHolder, value); }

        /// <summary>
        /// Has no backing field here; XPO keeps the value in its own property store.
        /// </summary>
        [ModelDefault("AllowEdit", "false")]
        [Browsable(false)]
        public DateTime ServicePostingDate { get => GetPropertyValue<DateTime>(nameof(ServicePostingDate)); set => SetPropertyValue(nameof(ServicePostingDate), value); }

        /// <summary>
        /// Defaulted from the GL account whenever the account changes; the lookup lists all items
        /// rather than filtering as the user types.
        /// </summary>
        [Persistent("ATCCodeId")]
        [XafDisplayName("VAT ATC")]
        [LookupEditorModeAttribute(LookupEditorMode.AllItems)]
        [Country("PH")]
        [ModelDefault("LookupProperty", "ATCCode")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public ATCCodes ATCCode { get => GetPropertyValue<ATCCodes>(); set => SetPropertyValue(value); }

        /// <summary>
        /// True exactly when a withholding VAT code is selected; it gates the IsBIRGovernment save
        /// rule.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public bool HasWVat { get => WVatCode != null; }

        /// <summary>
        /// Save-time warning, not an error, raised only when a withholding VAT code is present and
        /// this property is false.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        [RuleFromBoolProperty(TargetContextIDs = "Save"
            , ResultType = ValidationResultType.Warning
            , TargetCriteria = "HasWVat = True"
            , CustomMessageTemplate = "Witbholding VAT Amount is reflected but Customer BIR Classification is not categorized as 'Government'.")]
        public bool IsBIRGovernment
        {
            get
            {
                // False when no BIR classification is set, so a line with WVat but no
                // classification also triggers the warning.
                if (GLBIRClsInfo != null)
                    return GLBIRClsInfo.WACate == GLBIRClsInfo.WithholdingAgentCategory.Government;
                else
                    return false;
            }
        }
        /// <summary>
        /// Non-persistent and hidden.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public decimal TaxExclusiveAmtDiscrepancy { get => _TaxExclusiveAmtDiscrepancy; set => SetPropertyValue(nameof(TaxExclusiveAmtDiscrepancy), ref _TaxExclusiveAmtDiscrepancy, value); }

        #region FieldMembers

        /// <summary>
        /// Backing fields for the properties above; only SetPropertyValue should assign them
        /// outside the lazy getters and OnChanged, or change notifications and the OnChanged
        /// cascade are skipped.
        /// </summary>
        Guid fId;
        Receipt fReceipt;
        Int32 fPos;
        GLAccount fGLAccount;
        string fDescription;
        Project fProject;
        Department fDepartment;
        CostCentre fCostCentre;
        string fReferenceNo;
        Decimal fAmount, fAmountLocal;
        WTaxCodes fWTaxCode;
        Decimal fWTaxRate, fWTaxAmount, fWTaxAmountLocal;
        WTaxCodes fWVatCode;
        Decimal fWVatRate, fWVatAmount, fWVatAmountLocal;
        string fNote;
        string fItemTypeCode;
        PaymentReceiptInfo fPaymentReceiptInfo;
        string fCompanyName;
        string fRegistrationNo, fGSTRegNo;
        string _TaxClassValue, _TaxClassValueRef;
        TaxClass _TaxClass;
        decimal _NetAmountLocal, _NetAmount;
        decimal _TaxAmountLocal, _TaxAmount;
        /// <summary>
        /// Back TaxExclusiveAmountLocal and TaxExclusiveAmount despite the Taxable prefix.
        /// </summary>
        decimal _TaxableAmountLocal, _TaxableAmount;
        decimal _SubAmountLocal, _SubAmount;
        decimal _TaxRate;
        TaxCodes _TaxCode;
        TariffCodes _TariffCode;
        bool _IsTaxInclusive;
        GLBIRClsInfo _GLBIRClsInfo;
        string fDetailDescriptionHolder;
        decimal _TaxExclusiveAmtDiscrepancy;
        #endregion //FieldMembers
    }
}
