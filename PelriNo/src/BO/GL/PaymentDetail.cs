/*
 * Represents one line of a payment document, persisted through XPO and linked to its parent
 * Payment. It holds a GL account with amounts in document and local currency, tax and
 * withholding-tax figures filled by calculator attributes, a project and cost centre, and payee
 * registration details. OnChanged reacts to user edits: choosing or clearing the account resets or
 * defaults other fields, and editing the company name or its numbers syncs with a
 * PaymentReceiptInfo record found by description. OnSaving creates or reuses that record when none
 * is linked, and OnDeleting removes withholding-tax match rows that point at this line.
 * CheckPostingPeriod rejects a payment whose DocDate lies outside the active posting periods, and
 * the many explicit interface members expose the parent Payment as the master object.
 */
namespace PelriNo.BO.GL {
    using System;
    using System.ComponentModel;
    using DevExpress.Xpo;
    using DevExpress.Xpo.DB;
    using DevExpress.Xpo.Metadata;
    using System.Data;
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.DC;
    using DevExpress.ExpressApp.Filtering;
    using DevExpress.ExpressApp.Security.Strategy;
    using DevExpress.Xpo.Metadata.Helpers;
    using PelriNo.Attributes;
    using PelriNo.Sys;
    using System.Linq;
    using PelriNo.BO.Others;
    using PelriNo.Sys.Attributes;
    using PelriNo.BO.WTax;
    using DevExpress.ExpressApp.Security;
    using DevExpress.Persistent.Base;
    using PelriNo.Interfaces;
    using PelriNo.Common;
    using PelriNo.BO.Maint;
    using PelriNo.BO.GST;
    using PelriNo.ValidationRules;
    using PelriNo.Calculators;

    /// <summary>
    /// The first Appearance rule shows the Delete action when the line comes from a K1GoodsRemoved
    /// record. The second disables every item when DisableIsK1PaymentDetail is true. The two
    /// UserDefaultValue entries give Project and CostCentre per-user defaults.
    /// </summary>
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [Persistent("PaymentDetails")]
    [XafDefaultProperty("GLAccount")]
    [ProcessCurrentObject(true)]
    [RuleGLAccountRequired]
    [Appearance("IsK1PaymentDetail", AppearanceItemType.Action, "K1GoodsRemoved != null", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show, TargetItems = "Delete")]
    [Appearance("IsK1PaymentDetail_DisabledAll_PaymentDetail", "DisableIsK1PaymentDetail = True", Enabled = false, TargetItems = "*")]

    [UserDefaultValue("Project", "Project")]
    [UserDefaultValue("CostCentre", "CostCentre")]
    public class PaymentDetail : XPBaseObject, PelriNo.Sys.Interfaces.IPosition,
                                         ITaxableAccountDetailItem,
                                         IAccountDetailItem,
                                         IMasterDetailObject,
                                         IPostDatedCheque,
                                         IGroupPosting,
                                         ITaxInclusive,
                                            PelriNo.Interfaces.IDetailProject,
                                            PelriNo.Interfaces.IDetailCostCentre,
                                            ISupportPaymentReceiptInfo,
                                            IDetailPaymentReceiptInfo,
                                            IWTax,
                                            IGLPostingDetailDescription,
                                            IGLPostingDescription,
                                            IAmountLocalAdjustment,
                                            PelriNo.Interfaces.ISupportCountryTaxMY,
                                            PelriNo.Interfaces.ISupportCountryTax,
                                            IAuditDataItemCreated,
                                            ITaxExclusiveDtlAmtDiscrepancy {


        // The key is not assigned here but in AfterConstruction, so objects loaded from the
        // database keep their stored Id.
        public PaymentDetail(Session session) : base(session) { }
        // The base call runs first so the change notification is raised before any dependent
        // fields are rewritten. The IsLoading guard skips every reaction while XPO fills the
        // object from storage. Without it, loading a saved line would overwrite its stored
        // Description, TariffCode and payee fields.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (!IsLoading)
            {
                if (propertyName == "GLAccount")
                {
                    // Drops the BIR classification on any account change, so a classification
                    // picked for the previous account does not stay attached.
                    _GLBIRClsInfo = null;
                    // Clearing the account wipes the line's values, and both amounts return to
                    // zero. These assignments re-enter OnChanged under their own property names,
                    // which no branch handles, so the wipe does not cascade.
                    if (GLAccount == null)
                    {
                        ReferenceNo = string.Empty;
                        Description = string.Empty;
                        Amount = 0;
                        AmountLocal = 0;
                        TariffCode = null;
                    }
                    else
                    {
                        // The tariff code always follows the newly selected account and is
                        // overwritten even if the user had set one.
                        TariffCode = GLAccount.TariffCode;

                        if (Payment != null)
                        {
                            if (Payment.GLAccount != null)
                            {
                                // The default description comes from the "PVDetailDesc" system
                                // setting. A null value, meaning nothing is stored, is treated the
                                // same as PaymentByAndHeaderDesc. Any unrecognised value leaves
                                // Description as it was.
                                string systemValue = PelriNo.BO.Maint.SystemData.GetSystemData<string>(Session, "PVDetailDesc", null);

                                if (systemValue == null ||                                    
                                    systemValue == PVDetailDescription.PaymentByAndHeaderDesc.ToString())
                                {
                                    // Joins the header account's description and the header
                                    // description. For example, an account described "Cash" and a
                                    // header described "Office rent" give "Cash, Office rent".
                                    Description = string.Format("{0}, {1}", Payment.GLAccount.Description, Payment.Description);
                                }                               
                                else if (systemValue == PVDetailDescription.PayTo.ToString())
                                    Description = Payment.PayTo;
                                else if (systemValue == PVDetailDescription.PVHeaderDesc.ToString())
                                    Description = Payment.Description;
                            }
                            else
                                Description = Payment.CreditorName;
                        }
                    }
                }
                else if (propertyName == "CompanyName")
                {
                    // The raw field is read instead of the CompanyName getter, because the getter
                    // would refill an empty name from the currently linked record. The lookup
                    // takes the first PaymentReceiptInfo whose Description equals the typed name
                    // exactly. A match links that record and copies its numbers. No match, or an
                    // empty name, unlinks the record and blanks both numbers.
                    if (!string.IsNullOrEmpty(fCompanyName))
                    {
                        var aItem = Session.Query<PaymentReceiptInfo>().Where(o => o.Description == fCompanyName).FirstOrDefault();
                        if (aItem != null)
                        {
                            PaymentReceiptInfo = aItem;
                            // Setting these numbers re-enters OnChanged through the
                            // RegistrationNo/GSTRegNo branch below, which finds the same record
                            // again and writes back the value it just supplied. This re-entry
                            // happens only when the value actually differs from the current one.
                            GSTRegNo = aItem.GSTRegNo;
                            RegistrationNo = aItem.RegistrationNo;
                        }
                        else
                        {
                            PaymentReceiptInfo = null;
                            // The chained assignment blanks RegistrationNo first and then
                            // GSTRegNo. In the re-entered branch below, the unchanged name finds
                            // no record, so nothing further is written.
                            GSTRegNo = RegistrationNo = string.Empty;
                        }
                    }
                    else
                    {
                        PaymentReceiptInfo = null;

                        GSTRegNo = RegistrationNo = string.Empty;
                    }
                }
                else if (propertyName == "RegistrationNo" || propertyName == "GSTRegNo")
                {
                    // Editing either number writes it straight onto the record matched by the
                    // current company name, not only onto this line. If the name matches no
                    // record, the edit stays local until OnSaving builds one.
                    if (!string.IsNullOrEmpty(fCompanyName))
                    {
                        var aItem = Session.Query<PaymentReceiptInfo>().Where(o => o.Description == fCompanyName).FirstOrDefault();
                        if (aItem != null)
                        {
                            if (propertyName == "RegistrationNo")
                                aItem.RegistrationNo = RegistrationNo;
                            if (propertyName == "GSTRegNo")
                                aItem.GSTRegNo = GSTRegNo;
                        }
                    }
                }
            }
        }

        // Handles a payee name typed without a matching record. It first looks among objects
        // pending save in this session, so several lines given the same new name in one save share
        // one new record instead of each creating its own.
        protected override void OnSaving()
        {
            if (PaymentReceiptInfo == null && !string.IsNullOrEmpty(CompanyName))
            {
                PaymentReceiptInfo aInfo =
                            (from info in Session.GetObjectsToSave().OfType<PaymentReceiptInfo>()
                             where info.Description == fCompanyName && !info.IsDeleted
                             select info).FirstOrDefault();

                // With no pending match, a new record is created in this line's session.
                if (aInfo == null)
                    aInfo = new PaymentReceiptInfo(Session);

                // The values are copied even onto a reused pending record, so when several lines
                // share it, the numbers from the last line saved remain. The link is made before
                // base.OnSaving so it is saved together with this line.
                aInfo.Description = CompanyName;
                aInfo.RegistrationNo = RegistrationNo;
                aInfo.GSTRegNo = GSTRegNo;

                PaymentReceiptInfo = aInfo;
            }

            base.OnSaving();
        }

        protected override void OnDeleting()
        {
            // Removes every withholding-tax match row referencing this line before the line itself
            // is deleted, so no match row keeps pointing at a deleted detail.
            var aMatchedDatas = Session.Query<PelriNo.BO.AP.APMatchedDataByWTax>().Where(o => o.PaymentDetail == this).ToList();
            Session.Delete(aMatchedDatas);

            base.OnDeleting();
        }

        [NonPersistent, Browsable(false)]
        public bool DisableIsK1PaymentDetail
        {
            get
            {
                // True only when the line is tied to a K1GoodsRemoved record and the country code
                // is not "SG". For example, with a K1 link and country "MY" the result is true and
                // every item is disabled; with "SG" the line stays editable.
                var aResult = K1GoodsRemoved != null && GlobalData.CountryCode != "SG";

                return aResult;
            }
        }

        #region IAuditDataItemCreated

        // For an APPayment header, every audit entry for this line is cancelled. For any other
        // header, only object-deleted entries are kept and all other operations are cancelled.
        void IAuditDataItemCreated.OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e)
        {

            if (Payment is BO.AP.APPayment)
            {
                e.Cancel = true;
                return;
            }
            else
            {
                if (e.Item.OperationType != DevExpress.Persistent.AuditTrail.AuditOperationType.ObjectDeleted)
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion IAuditDataItemCreated

        IDocBase IAccountDetailItem.Doc { get { return Payment; } }

        // Posting uses the creditor name as the description, which requires Payment to be set.
        string IGLPostingDescription.Description => Payment.CreditorName;

        #region IGLPostingDetailDescription interface

        // This value is non-persistent and is returned through
        // IGLPostingDetailDescription.DetailDescription. It holds only what other code assigns
        // during the session and is empty again after a reload.
        private string fDetailDescriptionHolder;

        [Browsable(false), NonPersistent]
        public string DetailDescriptionHolder
        {
            get
            {
                return fDetailDescriptionHolder;
            }
            set
            {
                SetPropertyValue<string>("DetailDescriptionHolder", ref fDetailDescriptionHolder, value);
            }
        }

        string IGLPostingDetailDescription.DetailDescription => DetailDescriptionHolder;

        #endregion
        // Throws when the payment's DocDate falls outside the allowed posting period, and does
        // nothing without a payment. ExecuteScalar returns null when no row matches, so the two
        // probes tell whether any active first-level row exists and whether any active
        // user-specific row exists. If neither kind exists, no check is made.
        internal void CheckPostingPeriod()
        {                      
            if (Payment == null)
                return;

            // The current user is resolved in this session by key. A null result sends the
            // first-level case to the default-period branch.
            var currentUser = Session.GetObjectByKey<SecuritySystemUser>(Session.GetKeyValue(SecuritySystem.CurrentUser));

            object firstLevelUsed=Session.ExecuteScalar("Select * from ValidPostingPeriods where IsFirstLevel = 1 and IsActive = 1");
            object hasUserRef = Session.ExecuteScalar("Select * from ValidPostingPeriods where UserId is not null and IsActive = 1");

            if (firstLevelUsed != null)
            {
                // Only the current user's active rows count. If the user has none, the date is not
                // checked at all.
                if (currentUser != null && hasUserRef != null)
                {
                    var data = Session.Query<ValidPostingPeriods>()
                               .Where(o => o.UserId == Session.GetKeyValue(currentUser).ToString() && o.IsActive == true)
                               .Select(o => new
                               {
                                   o.ValidDateFrom,
                                   o.ValidDateTo
                               })
                               .ToArray();

                    if (data.Length > 0)
                    {
                        // && binds tighter than ||, so an unset DocDate of DateTime.MinValue
                        // passes whatever the ranges are. Both bounds are inclusive. For example,
                        // a row covering one quarter rejects a DocDate one day after its last day,
                        // unless another row covers that date.
                        var result = data
                                .Where(o => Payment.DocDate >= o.ValidDateFrom && Payment.DocDate <= o.ValidDateTo || Payment.DocDate == DateTime.MinValue)
                                .FirstOrDefault();

                        if (result == null)
                            throw new Exception("Payment Doc Date is not in Valid Posting Period");
                    }

                }
                else
                {
                    // Falls back to the row whose UserName is '~ DEFAULT POSTING PERIOD'. The cast
                    // requires that an active row of that name exists. Unlike the per-user test,
                    // this test has no DateTime.MinValue exemption.
                    DateTime defaultDateFrom = (DateTime)Session.ExecuteScalar("Select ValidDateFrom from ValidPostingPeriods where IsActive = 1 and UserName = '~ DEFAULT POSTING PERIOD' ");
                    DateTime defaultDateTo = (DateTime)Session.ExecuteScalar("Select ValidDateTo from ValidPostingPeriods where IsActive = 1 and UserName = '~ DEFAULT POSTING PERIOD' ");
                    if (Payment.DocDate < defaultDateFrom || Payment.DocDate > defaultDateTo)
                        throw new Exception("Payment Doc Date is not in Valid Posting Period");
                }

            }
            else if (hasUserRef !=null)
            {
                if (currentUser != null)
                {                    
                    var data = Session.Query<ValidPostingPeriods>()
                               .Where(o => o.UserId == Session.GetKeyValue(currentUser).ToString() && o.IsActive == true)
                               .Select(o => new
                               {
                                   o.ValidDateFrom,
                                   o.ValidDateTo
                               })
                               .ToArray();

                    if (data.Length > 0)
                    {
                        var result = data
                                 .Where(o => Payment.DocDate >= o.ValidDateFrom && Payment.DocDate <= o.ValidDateTo || Payment.DocDate == DateTime.MinValue)
                                 .FirstOrDefault();

                        if (result == null)
                            throw new Exception("Payment Doc Date is not in Valid Posting Period");
                    }
                }
            }
        }

        // Each newly created line gets a fresh Guid key. This runs only for new objects, not for
        // those loaded from storage.
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        private Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<Guid>("Id", ref fId, value); }
        }

        // Many details belong to one Payment. The explicit interface members below return this
        // same object as the master for projects, cost centres and payee info.
        private Payment fPayment;
        [Association("PaymentDetailsReferencesPayments")]
        [Persistent("PaymentId")]
        public Payment Payment
        {
            get { return fPayment; }
            set { SetPropertyValue<Payment>("Payment", ref fPayment, value); }
        }

        private int fPos;
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public int Pos
        {
            get { return fPos; }
            set { SetPropertyValue<int>("Pos", ref fPos, value); }
        }

        // The lookup offers only active accounts that are not sub-accounts and whose special
        // account is either absent or has one of the listed Ids. ImmediatePostData makes the
        // defaults set in OnChanged appear as soon as an account is picked.
        private GLAccount fGLAccount;
        [Persistent("GLAccountId")]
        [DevExpress.Xpo.DisplayName("Account")]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [ModelDefault("LookupProperty", "GLAccountCode")]
        [ImmediatePostData]
        [ExcelTemplateMember]
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue<GLAccount>("GLAccount", ref fGLAccount, value); }
        }

        // Same value as AccountName below, and empty when no account is chosen. This copy is
        // hidden and serves only the Excel alias template.
        [NonPersistent, Browsable(false)]
        [ExcelAliasTemplateMember]
        public string GLAccountName
        {
            get { return GLAccount == null ? string.Empty : GLAccount.Description; }
        }

        [NonPersistent]
        [Appearance("ReadOnlyAccountName", FontColor = "Gray")]
        public string AccountName
        {
            get { return GLAccount == null ? string.Empty : GLAccount.Description; }
        }

        private string fDescription;
        [ExcelTemplateMember]
        [Size(250)]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue<string>("Description", ref fDescription, value); }
        }

        // Greyed and locked whenever the header carries a project. The compulsory-project rule
        // applies only once an account is chosen.
        private PelriNo.BO.Others.Project fProject;
        [Persistent("ProjectId")]
        [Appearance("UseMasterProject", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterProject)")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        [RuleCompulsorySelectDetailProject(TargetCriteria = "Not IsNull(GLAccount)")]
        public PelriNo.BO.Others.Project Project
        {
            get { return fProject; }
            set { SetPropertyValue<PelriNo.BO.Others.Project>("Project", ref fProject, value); }
        }

        [NonPersistent, Browsable(false)]
        public PelriNo.BO.Others.Project MasterProject
        {
            // Null when the line has no payment, which leaves the Project field editable.
            get { return Payment == null ? null : Payment.Project; }
        }

        private Department fDepartment;
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [Persistent("DepartmentId")]
        [Browsable(false)]
        public Department Department
        {
            get { return fDepartment; }
            set { SetPropertyValue<Department>("Department", ref fDepartment, value); }
        }

        private CostCentre fCostCentre;
        // Follows the same pattern as Project: the field is locked while the header has a cost
        // centre.
        [Appearance("UseMasterCostCentre", FontColor = "Gray", Enabled = false, Criteria = "Not IsNull(MasterCostCentre)")]
        [Persistent("CostCentreId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue<CostCentre>("CostCentre", ref fCostCentre, value); }
        }

        [NonPersistent, Browsable(false)]
        public CostCentre MasterCostCentre
        {
            get { return Payment == null ? null : Payment.CostCentre; }
        }

        private string fReferenceNo;
        [Size(50)]
        [ExcelTemplateMember]
        [DevExpress.Xpo.DisplayName("Reference/ Tax Inv #")]
        public string ReferenceNo
        {
            get { return fReferenceNo; }
            set { SetPropertyValue<string>("ReferenceNo", ref fReferenceNo, value); }
        }

        private decimal fAmount;
        // Disabled until an account is chosen, and reset to zero when the account is cleared.
        [ExcelTemplateMember]
        [Appearance("Amount", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [XafDisplayName("Amount")]
        [ToolTip("Amount")]
        public decimal Amount
        {
            get { return fAmount; }
            set { SetPropertyValue<decimal>("Amount", ref fAmount, value); }
        }

        private decimal fAmountLocal;
        // Filled by AmountLocalCalculator, disabled without an account, and zeroed with Amount
        // when the account is cleared.
        [Appearance("AmountLocal", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.AmountLocalCalculator))]
        [XafDisplayName("AmtL")]
        [ToolTip("Amount Local")]
        public decimal AmountLocal
        {
            get { return fAmountLocal; }
            set { SetPropertyValue<decimal>("AmountLocal", ref fAmountLocal, value); }
        }

        private TaxCodes _TaxCode;
        // Only active input-tax codes are offered, because IsOutputTax must be false.
        [ImmediatePostData]
        [Persistent("TaxCodeId")]
        [ExcelTemplateMember]
        [DataSourceCriteria("IsActive = True And IsOutputTax = False")]
        [Appearance("TaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        public TaxCodes TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue<TaxCodes>("TaxCode", ref _TaxCode, value); }
        }

        private TariffCodes _TariffCode;
        // Shown only for country MY with the GST or SST module. Its default is copied from the
        // account in OnChanged.
        [Persistent("TariffCodeId")]
        [ExcelTemplateMember]
        [Appearance("TariffCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        [Country("MY")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ImmediatePostData]
        public TariffCodes TariffCode
        {
            get { return _TariffCode; }
            set { SetPropertyValue<TariffCodes>("TariffCode", ref _TariffCode, value); }
        }

        private decimal _TaxRate;
        // A read-only percentage shown with the "P" format.
        [ModelDefault("AllowEdit", "false")]
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [EditorAlias("PercentagePropertyEditor")]
        [ExcelTemplateMember]
        public decimal TaxRate
        {
            get { return _TaxRate; }
            set { SetPropertyValue("TaxRate", ref _TaxRate, value); }
        }

        private bool _IsTaxInclusive;
        // The Appearance rule has no criteria, so this box is always disabled in the UI.
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [ImmediatePostData]
        [ExcelTemplateMember]
        [Appearance("IsTaxInclusive_Disabled", Enabled = false)]
        [XafDisplayName("Tax Inclusive")]
        [ToolTip("Is Tax Inclusive")]
        public bool IsTaxInclusive
        {
            get { return _IsTaxInclusive; }
            set { SetPropertyValue("IsTaxInclusive", ref _IsTaxInclusive, value); }
        }

        private decimal _SubAmount;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(CurrencyCalculator), "Amount")]
        [XafDisplayName("Sub")]
        [ToolTip("Sub Amount")]
        public decimal SubAmount
        {
            get { return _SubAmount; }
            set { SetPropertyValue("SubAmount", ref _SubAmount, value); }
        }

        private decimal _SubAmountLocal;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.SubAmountLocalCalculator))]
        [XafDisplayName("SubL")]
        [ToolTip("Sub Amount Local")]
        public decimal SubAmountLocal
        {
            get { return _SubAmountLocal; }
            set { SetPropertyValue("SubAmountLocal", ref _SubAmountLocal, value); }
        }

        private decimal _TaxAmount;
        // Computed by its calculator and editable only while a tax code is set.
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.TaxAmountCalculator))]
        [Appearance("TaxAmount", Enabled = false, Criteria = "IsNull(TaxCode)")]
        [XafDisplayName("Tax")]
        [ToolTip("Tax Amount")]
        public decimal TaxAmount
        {
            get { return _TaxAmount; }
            set { SetPropertyValue("TaxAmount", ref _TaxAmount, value); }
        }

        private decimal _TaxAmountLocal;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.TaxAmountLocalCalculator))]
        [XafDisplayName("TaxL")]
        [ToolTip("Tax Amount Local")]
        public decimal TaxAmountLocal
        {
            get { return _TaxAmountLocal; }
            set { SetPropertyValue("TaxAmountLocal", ref _TaxAmountLocal, value); }
        }

        private decimal _TaxableAmount;
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.TaxExclusiveAmountCalculator))]
        [XafDisplayName("Tax Excl.")]
        [ToolTip("Tax Exclusive Amount")]
        public decimal TaxExclusiveAmount
        {
            get { return _TaxableAmount; }
            set { SetPropertyValue("TaxExclusiveAmount", ref _TaxableAmount, value); }
        }

        private decimal _TaxableAmountLocal;
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "false")]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.TaxExclusiveAmountLocalCalculator))]
        [XafDisplayName("Tax Excl.L")]
        [ToolTip("Tax Exclusive Amount Local")]
        public decimal TaxExclusiveAmountLocal
        {
            get { return _TaxableAmountLocal; }
            set { SetPropertyValue("TaxExclusiveAmountLocal", ref _TaxableAmountLocal, value); }
        }

        private WTaxCodes fWTaxCode;
        // Offers active withholding-tax codes that have a payable account and are not WVat. The
        // field is shown only for the listed countries with the WTax module, and is hidden in both
        // standard views.
        [DataSourceCriteria("IsActive = True And Not IsNull(PayableAccount) And IsWVat = False")]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        [ExcelTemplateMember]
        [Appearance("WTaxCode", Enabled = false, Criteria = "IsNull(GLAccount)")]
        public WTaxCodes WTaxCode
        {
            get { return fWTaxCode; }
            set { SetPropertyValue<WTaxCodes>("WTaxCode", ref fWTaxCode, value); }
        }

        private decimal fWTaxRate;
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WTaxCode), 0m, WTaxCode.Rate)")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        [ExcelTemplateMember]
        public decimal WTaxRate
        {
            get { return fWTaxRate; }
            set { SetPropertyValue<decimal>("WTaxRate", ref fWTaxRate, value); }
        }

        private decimal fWTaxAmount;
        [CalculatedValue(typeof(Calculators.DetailCalculators.WTaxAmountCalculator))]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        [XafDisplayName("WTax")]
        [ToolTip("WTax Amount")]
        public decimal WTaxAmount
        {
            get { return fWTaxAmount; }
            set { SetPropertyValue<decimal>("WTaxAmount", ref fWTaxAmount, value); }
        }

        private decimal fWTaxAmountLocal;
        [CalculatedValue(typeof(Calculators.DetailCalculators.WTaxAmountLocalCalculator))]
        [SysaVelModule2Member(ModuleValue2.WTax)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH;MM;VN;TH;LA;KH;ID;US")]
        [XafDisplayName("WTaxL")]
        [ToolTip("WTax Amount Local")]
        public decimal WTaxAmountLocal
        {
            get { return fWTaxAmountLocal; }
            set { SetPropertyValue<decimal>("WTaxAmountLocal", ref fWTaxAmountLocal, value); }
        }

        private decimal _NetAmount;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.NetAmountCalculator))]
        [XafDisplayName("Net")]
        [ToolTip("Net Amount")]
        public decimal NetAmount
        {
            get { return _NetAmount; }
            set { SetPropertyValue("NetAmount", ref _NetAmount, value); }
        }

        private decimal _NetAmountLocal;
        [ModelDefault("AllowEdit", "false")]
        [VisibleInListView(false)]
        [CalculatedValue(typeof(Calculators.DetailCalculators.NetAmountLocalCalculator))]
        [XafDisplayName("Net.L")]
        [ToolTip("Net Amount Local")]
        public decimal NetAmountLocal
        {
            get { return _NetAmountLocal; }
            set { SetPropertyValue("NetAmountLocal", ref _NetAmountLocal, value); }
        }

        // A plain auto-property without change notification, so assigning it does not reach
        // OnChanged.
        [NonPersistent, Browsable(false)]
        public decimal LocalOneCentsDiff { get; set; }

        private TaxClass _TaxClass;
        [VisibleInListView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        public TaxClass TaxClass
        {
            get { return _TaxClass; }
            set { SetPropertyValue<TaxClass>("TaxClass", ref _TaxClass, value); }
        }

        private string _TaxClassValue;
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        [VisibleInListView(false)]
        public string TaxClassValue
        {
            get { return _TaxClassValue; }
            set { SetPropertyValue("TaxClassValue", ref _TaxClassValue, value); }
        }

        private string _TaxClassValueRef;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [SysaVelMultipleModuleMember(ModuleValue.GST, ModuleValue2.SST)]
        public string TaxClassValueRef
        {
            get { return _TaxClassValueRef; }
            set { SetPropertyValue("TaxClassValueRef", ref _TaxClassValueRef, value); }
        }

        [VisibleInListView(false)]
        private string fNote;
        [Size(-1)]
        [VisibleInListView(false)]
        public string Note
        {
            get { return fNote; }
            set { SetPropertyValue<string>("Note", ref fNote, value); }
        }

        private string fItemTypeCode;
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Size(20)]
        public string ItemTypeCode
        {
            get { return fItemTypeCode; }
            set { SetPropertyValue<string>("ItemTypeCode", ref fItemTypeCode, value); }
        }

        // Hidden from views and maintained through CompanyName edits in OnChanged and through
        // OnSaving.
        private PaymentReceiptInfo fPaymentReceiptInfo;
        [Persistent("PaymentReceiptInfoId")]
        [XafDisplayName("Pay To Info")]
        [ImmediatePostData]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public PaymentReceiptInfo PaymentReceiptInfo
        {
            get { return fPaymentReceiptInfo; }
            set { SetPropertyValue<PaymentReceiptInfo>("PaymentReceiptInfo", ref fPaymentReceiptInfo, value); }
        }

        // Non-persistent, so after a reload the getter refills an empty name from the linked
        // record. That refill writes the field directly and raises no change event.
        private string fCompanyName;
        [NonPersistent]
        [Size(250)]
        [Country("MY;BN")]
        public string CompanyName
        {
            get
            {
                if (string.IsNullOrEmpty(fCompanyName) && PaymentReceiptInfo != null)
                    fCompanyName = PaymentReceiptInfo.Description;
                return fCompanyName;
            }
            set { SetPropertyValue<string>("CompanyName", ref fCompanyName, value); }
        }

        private string fRegistrationNo;
        [NonPersistent]
        [Size(20)]
        [Country("MY;BN")]
        public string RegistrationNo
        {
            get
            {
                // Lazily filled from the linked record in the same way as CompanyName.
                if (string.IsNullOrEmpty(fRegistrationNo) && PaymentReceiptInfo != null)
                    fRegistrationNo = PaymentReceiptInfo.RegistrationNo;
                return fRegistrationNo;
            }
            set { SetPropertyValue<string>("RegistrationNo", ref fRegistrationNo, value); }
        }

        private string fGSTRegNo;
        [NonPersistent]
        [Size(20)]
        [DevExpress.Xpo.DisplayName("GST Reg. No")]
        [Country("MY;BN")]
        public string GSTRegNo
        {
            get
            {
                // Lazily filled from the linked record in the same way as CompanyName.
                if (string.IsNullOrEmpty(fGSTRegNo) && PaymentReceiptInfo != null)
                    fGSTRegNo = PaymentReceiptInfo.GSTRegNo;
                return fGSTRegNo;
            }
            set { SetPropertyValue("GSTRegNo", ref fGSTRegNo, value); }
        }

        // Names the three payee properties as one semicolon-separated string.
        string PelriNo.Interfaces.ISupportCountryTax.TaxProperties => "GSTRegNo;RegistrationNo;CompanyName";

        // Reset to null on every account change in OnChanged.
        private GLBIRClsInfo _GLBIRClsInfo;
        [XafDisplayName("BIR Classification")]
        [Country("PH;MM;VN;TH;LA;KH;ID;US;LK")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public GLBIRClsInfo GLBIRClsInfo
        {
            get { return _GLBIRClsInfo; }
            set { SetPropertyValue<GLBIRClsInfo>("GLBIRClsInfo", ref _GLBIRClsInfo, value); }
        }

        // NonCloneable keeps copied lines from inheriting the link. The link drives both
        // class-level Appearance rules.
        private K1GoodsRemoved _K1GoodsRemoved;
        [Browsable(false)]
        [Persistent("K1GoodsRemovedId")]
        [NonCloneable]
        public K1GoodsRemoved K1GoodsRemoved
        {
            get { return _K1GoodsRemoved; }
            set { SetPropertyValue<K1GoodsRemoved>("K1GoodsRemoved", ref _K1GoodsRemoved, value); }
        }

        private bool _FromReliefImportation = false;
        [Browsable(false)]
        public bool FromReliefImportation
        {
            get { return _FromReliefImportation; }
            set { SetPropertyValue("FromReliefImportation", ref _FromReliefImportation, value); }
        }

        IMasterObject IMasterDetailObject.MasterObject
        {
            get { return Payment; }
            // A master that is not a Payment becomes null through the as cast and clears the link.
            set { Payment = value as Payment; }
        }

        bool IPostDatedCheque.IsPostDatedCheque
        {
            // Reads the header flag, so Payment must be set.
            get { return Payment.IsPostDatedCheque; }
        }

        bool IGroupPosting.GroupPosting
        {
            // A payment line is never posted as a group.
            get { return false; }
        }

        PelriNo.BO.Others.Project PelriNo.Interfaces.IDetailProject.Project
        {
            get { return Project; }
            set { Project = value; }
        }

        PelriNo.Interfaces.IMasterProject PelriNo.Interfaces.IDetailProject.MasterObject
        {
            get { return Payment; }
        }

        CostCentre PelriNo.Interfaces.IDetailCostCentre.CostCentre
        {
            get { return CostCentre; }
            set { CostCentre = value; }
        }

        PelriNo.Interfaces.IMasterCostCentre PelriNo.Interfaces.IDetailCostCentre.MasterObject
        {
            get { return Payment; }
        }

        PaymentReceiptInfo IDetailPaymentReceiptInfo.PaymentReceiptInfo
        {
            get { return PaymentReceiptInfo; }
            set { PaymentReceiptInfo = value; }
        }

        PelriNo.Interfaces.IMasterPaymentReceiptInfo IDetailPaymentReceiptInfo.MasterObject
        {
            get { return Payment; }
        }

        // Non-persistent, but changes still raise notifications through SetPropertyValue.
        private decimal _TaxExclusiveAmtDiscrepancy;
        [NonPersistent, Browsable(false)]
        public decimal TaxExclusiveAmtDiscrepancy
        {
            get { return _TaxExclusiveAmtDiscrepancy; }
            set { SetPropertyValue("TaxExclusiveAmtDiscrepancy", ref _TaxExclusiveAmtDiscrepancy, value); }
        }
    }
}
