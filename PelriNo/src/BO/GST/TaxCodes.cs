/*
 * Defines the persistent XPO record for a tax code: its input or output direction, rate, tax type,
 * class, per-country description choices, posting accounts and, for India, a split into SGST, CGST
 * and IGST parts. OnChanged derives dependent values when a description, a GST switch or a GST
 * percentage changes: TaxClass, Description and, in India, TaxRate. The typed class wrappers are
 * views over the single stored TaxClass. Each wrapper reads it back through its own mapping and
 * writes it by numeric cast. OnSaving and the static GetDefault work as a pair: saving a default
 * clears the other defaults of the same direction, so GetDefault can fetch one record by
 * direction. Appearance rules, both on the class and on members, hide, disable or strike through
 * fields based on description, type, direction and the system-data flag.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Enums;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GST
{
    /// <summary>
    /// These class-level rules lock the class and description fields of system-provided codes and
    /// strike through inactive codes in list views. They also disable each GST part's percentage
    /// and posting account while its Use switch is off. In India, OnChanged also resets those two
    /// values when a switch is turned off, so a disabled part holds zero and no account.
    /// </summary>
    [SysaVelStarterPackModule("")]
    [DefaultClassOptions]
    [NavigationItem("GST")]
    [XafDefaultProperty(nameof(TaxCode))]
    [DefaultPermissions("Read")]
    [SysaVelModule(ModuleValue.GST)]
    [SalesPermissions("Navigate;Read")]
    [FriendlyKeyProperty(nameof(TaxCode))]
    [Persistent("TaxCodes")]
    [ImageName("BO_TaxCode")]
    [ManagerPermissions("Navigate;Read")]
    [PurchasePermissions("Navigate;Read")]
    [Appearance("IsSystemTaxCode", Enabled = false, Criteria = "IsSystemData = True", TargetItems = "TaxDescription;TaxDescriptionSG;TaxDescriptionPH;TaxDescriptionLK;TaxClass;TaxType;IsOutputTax;TaxClassValue;ZRTaxClass;ISTaxClass;TXTaxClass;SRTaxClass;IMSTaxClass;IMTaxClass;InputTaxCode;OutputTaxCode")]
    [Appearance("InactiveTaxCode", FontStyle = System.Drawing.FontStyle.Strikeout, Criteria = "IsActive = False", TargetItems = "*", Context = "ListView")]
    [Appearance("EnableSGST", Enabled = false, Criteria = "UseSGST = False", TargetItems = "SGST,SgstPostingAccount")]
    [Appearance("EnableCGST", Enabled = false, Criteria = "UseCGST = False", TargetItems = "CGST,CgstPostingAccount")]
    [Appearance("EnableIGST", Enabled = false, Criteria = "UseIGST = False", TargetItems = "IGST,IgstPostingAccount")]
    public class TaxCodes : XPBaseObject, ITaxCodeIndia
    {
        #region Fields
        /// <summary>
        /// Criteria strings for lookups and filters. Each builds on ACTIVE_TAX, so inactive codes
        /// are always excluded. The 'Consolidated' and 'Standard-rated' tests compare against the
        /// TaxType.TaxType text, so renaming those type values changes what these filters select.
        /// </summary>
        public const string ACTIVE_TAX = "IsActive = True";
        /// <summary>
        /// For example, INPUT_TAX expands to "IsActive = True And IsOutputTax = False".
        /// </summary>
        public const string INPUT_TAX = ACTIVE_TAX + " And IsOutputTax = False";
        /// <summary>
        /// Narrows the input codes to the single description IMSVT.
        /// </summary>
        public const string INPUT_TAX_IMSVT = ACTIVE_TAX + " And IsOutputTax = False And TaxDescription = 'IMSVT'";
        /// <summary>
        /// The "Or TaxClass Is Null" part keeps codes with no class. Without it, the two inequality
        /// tests would be null for them and would drop them.
        /// </summary>
        public const string INPUT_TAX_NO_IS_IM = ACTIVE_TAX + " And IsOutputTax = False And ((TaxClass != 'ATSSchemePurchase' And TaxClass != 'ImportedGoods') Or TaxClass Is Null)";
        /// <summary>
        /// Mirror of INPUT_TAX for the output direction.
        /// </summary>
        public const string OUTPUT_TAX = ACTIVE_TAX + " And IsOutputTax = True";
        /// <summary>
        /// TaxType.TaxType follows the TaxType reference to the related TaxTypes record and
        /// compares that record's own TaxType text.
        /// </summary>
        public const string OUTPUT_TAX_EXC_CON = ACTIVE_TAX + " And IsOutputTax = True And TaxType.TaxType != 'Consolidated'";
        public const string INPUT_TAX_EXC_CON = ACTIVE_TAX + " And IsOutputTax = False And TaxType.TaxType != 'Consolidated'";
        /// <summary>
        /// Keeps both directions and drops only consolidated codes.
        /// </summary>
        public const string ACTIVE_TAX_EXC_CON = ACTIVE_TAX + " And TaxType.TaxType != 'Consolidated'";
        /// <summary>
        /// Selects active input codes whose type text is exactly 'Standard-rated'.
        /// ACTIVE_OUTPUT_SR_TAX below is the same test for output codes.
        /// </summary>
        public const string ACTIVE_INPUT_SR_TAX = ACTIVE_TAX + " And IsOutputTax = False And TaxType.TaxType = 'Standard-rated'";
        public const string ACTIVE_OUTPUT_SR_TAX = ACTIVE_TAX + " And IsOutputTax = True And TaxType.TaxType = 'Standard-rated'";

        /// <summary>
        /// Backing fields for the properties that call SetPropertyValue with a ref field.
        /// Properties that store values by name through GetPropertyValue, such as SGST or
        /// TaxDescriptionSG, have no field here.
        /// </summary>
        private TaxDescriptionPH _TaxDescriptionPH;
        private bool _PostGSTExpenseToSameAccount;
        /// <summary>
        /// The setters for _TaxClassValue, _MaximumPurchaseAmount and _MaximumTaxAmount assign the
        /// field directly and skip SetPropertyValue, so changing these values does not reach
        /// OnChanged.
        /// </summary>
        private string _TaxClassValue;
        private decimal _MaximumTaxAmount;
        private decimal _MaximumPurchaseAmount;
        private bool _IsOutputTax;
        private bool _IsDefault;
        private bool _IsSystemData;
        private TaxDescription _TaxDescription;
        private TaxTypes _TaxType;
        private GLAccount _GLAccount;
        private GLAccount _GSTGLAccount;
        private bool _IsInclusive;
        private decimal _TaxRate;
        private bool _IsActive;
        private string _Description;
        private string _TaxCode;
        private Guid _Id;
        private TaxDescriptionLK _TaxDescriptionLK;
        private TaxDescriptionKH _TaxDescriptionKH;
        private TaxClass _TaxClass;
        /// <summary>
        /// Both fields reference other records of this same class, which are linked through the
        /// InputTaxCode and OutputTaxCode properties.
        /// </summary>
        private TaxCodes _InputTaxCode;
        private TaxCodes _OutputTaxCode;
        #endregion
        #region Constructor
        /// <summary>
        /// Each instance belongs to the given Session. OnSaving queries through that session to
        /// clear other defaults, and GetDefault searches a session that the caller supplies.
        /// </summary>
        public TaxCodes(Session session) : base(session) { }
        #endregion
        #region Methods
        /// <summary>
        /// Before this code is saved as a default, clears IsDefault on every other code with the
        /// same IsOutputTax, so at most one input default and one output default remain. GetDefault
        /// relies on this, because FindObject returns a single match. Clearing a default never
        /// touches the other codes.
        /// </summary>
        protected override void OnSaving()
        {
            // Nothing is cleared when this code is saved with IsDefault false. Example: input code
            // A is the stored default and input code B is then saved as default. The query finds
            // A, and B as well if B is already stored. A is set to false and B keeps its flag.
            if (this.IsDefault)
            {
                // The XPQuery runs in this object's own Session, so the codes it un-defaults
                // change in the same unit of work and are committed together with this one.
                TaxCodes[] duplicatedTax = new XPQuery<TaxCodes>(this.Session).Where(o => o.IsOutputTax == this.IsOutputTax && o.IsDefault).ToArray();
                foreach (TaxCodes tax in duplicatedTax)
                {
                    // This code matches its own query once it is already stored as a default, so
                    // it is skipped here to keep its own flag set.
                    if (tax != this)
                        tax.IsDefault = false;
                }
            }
            // The base call comes after the clearing, so XPO's own saving steps still run for this
            // object once the other codes have been changed.
            base.OnSaving();
        }

        /// <summary>
        /// Keeps dependent fields in step when a description, a GST switch or a GST percentage
        /// changes. Only one branch runs per change. Setting a property inside a branch raises
        /// OnChanged again for that property.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // The base call runs before any dependent property is set below, so the notice for
            // propertyName is raised before the notices those nested sets trigger.
            base.OnChanged(propertyName, oldValue, newValue);
            // Description and TaxClass are both derived here. A user's own Description text is
            // therefore replaced whenever a different description is picked.
            if (propertyName == nameof(TaxDescription))
            {
                // Sets TaxClass through the typed wrapper that matches the chosen description.
                // Each wrapper casts its value straight to TaxClass, so the wrapper enums must
                // share numeric values with TaxClass. Any description not listed here resets
                // TaxClass to NonApplicable.
                switch (this.TaxDescription)
                {
                    // IS starts at ATSSchemePurchase. The ISTaxClass field, which is shown when
                    // the description is IS, lets the user switch it to ATMSSchemePurchase, and
                    // its getter reads either value back.
                    case TaxDescription.IS:
                        this.ISTaxClass = PelriNo.Common.ISTaxClass.ATSSchemePurchase;
                        break;
                    // IMS writes ImportedServices through IMSTaxClass. That wrapper is hidden in
                    // every view, so this branch is where the value is set.
                    case TaxDescription.IMS:
                        this.IMSTaxClass = PelriNo.Common.IMSTaxClass.ImportedServices;
                        break;
                    // TX writes NonApplicable. The TXTaxClass getter recognises
                    // CapitalGoodsPurchase, which the user can pick in the TXTaxClass field shown
                    // for TX.
                    case TaxDescription.TX:
                        this.TXTaxClass = PelriNo.Common.TXTaxClass.NonApplicable;
                        break;
                    case TaxDescription.SR:
                        this.SRTaxClass = PelriNo.Common.SRTaxClass.NonApplicable;
                        break;
                    // ZR and ZRL share the ZRTaxClass wrapper and differ only in the value:
                    // ExportSupply for ZR, LocalSupply for ZRL.
                    case TaxDescription.ZR:
                        this.ZRTaxClass = PelriNo.Common.ZRTaxClass.ExportSupply;
                        break;
                    case TaxDescription.ZRL:
                        this.ZRTaxClass = PelriNo.Common.ZRTaxClass.LocalSupply;
                        break;
                    // SR and SRMS share SRTaxClass. SRMS picks MarginScheme, while plain SR resets
                    // the class to NonApplicable.
                    case TaxDescription.SRMS:
                        this.SRTaxClass = PelriNo.Common.SRTaxClass.MarginScheme;
                        break;
                    // IMCG sets TaxClass directly instead of going through a wrapper. TXTaxClass
                    // reads this same CapitalGoodsPurchase value back as its own
                    // CapitalGoodsPurchase.
                    case TaxDescription.IMCG:
                        this.TaxClass = PelriNo.Common.TaxClass.CapitalGoodsPurchase;
                        break;
                    // IM is among the descriptions that land here. It starts at NonApplicable, and
                    // the user then chooses ImportedGoods in the IMTaxClass field, which is shown
                    // only for IM.
                    default:
                        this.TaxClass = PelriNo.Common.TaxClass.NonApplicable;
                        break;
                }
                // NONE leaves any existing Description as it is. Every other value replaces it
                // with the helper's default text, even if the user typed their own.
                if (this.TaxDescription != TaxDescription.NA)
                    this.Description = TaxCodeDescriptionHelper.GetDefaultDescription(this.TaxDescription);
            }
            else if (propertyName == nameof(TaxDescriptionPH))
            {
                // Unlike the TaxDescription branch, the PH, IN and LK branches leave TaxClass
                // alone and only replace Description. TaxDescriptionSG, TaxDescriptionKH and
                // TaxDescriptionMV have no branch at all, so picking them changes neither field.
                if (this.TaxDescriptionPH != TaxDescriptionPH.NA)
                    this.Description = TaxCodeDescriptionHelper.GetDefaultDescription(this.TaxDescriptionPH);
            }
            else if (propertyName == nameof(TaxDescriptionIN))
            {
                // Same rule as the PH branch: any value other than NA replaces Description with
                // the helper's default text for TaxDescriptionIN.
                if (this.TaxDescriptionIN != TaxDescriptionIN.NA)
                    this.Description = TaxCodeDescriptionHelper.GetDefaultDescription(this.TaxDescriptionIN);
            }
            else if (propertyName == nameof(TaxDescriptionLK))
            {
                // Same rule for the LK description.
                if (this.TaxDescriptionLK != TaxDescriptionLK.NA)
                    this.Description = TaxCodeDescriptionHelper.GetDefaultDescription(this.TaxDescriptionLK);
            }
            else if (propertyName == nameof(UseSGST))
            {
                // Each GST-part branch is gated on GlobalData.CountryCode being "IN". In any other
                // country, toggling a Use switch has no side effect here. Switching a part on
                // changes nothing either; it only re-enables its fields through the class-level
                // appearance rules.
                if (GlobalData.CountryCode == "IN")
                {
                    // Turning a component off resets its percentage and its posting account. The
                    // reset SGST also fires OnChanged, which recomputes TaxRate through the
                    // SGST/CGST/IGST branch below.
                    if (!this.UseSGST)
                    {
                        this.SGST = 0m;
                        this.SgstPostingAccount = null;
                    }
                }
            }
            else if (propertyName == nameof(UseCGST))
            {
                // Same reset as the SGST branch, for the central part. Zeroing CGST fires
                // OnChanged again and recomputes TaxRate.
                if (GlobalData.CountryCode == "IN")
                {
                    if (!this.UseCGST)
                    {
                        this.CGST = 0m;
                        this.CgstPostingAccount = null;
                    }
                }
            }
            else if (propertyName == nameof(UseIGST))
            {
                // Same reset for the IGST part and its posting account.
                if (GlobalData.CountryCode == "IN")
                {
                    // When IGST is cleared, IGST drops to 0, so the recomputed TaxRate falls back
                    // to SGST + CGST.
                    if (!this.UseIGST)
                    {
                        this.IGST = 0m;
                        this.IgstPostingAccount = null;
                    }
                }
            }
            else if (propertyName == nameof(SGST) || propertyName == nameof(CGST) || propertyName == nameof(IGST))
            {
                // India only. Any IGST above zero overrides the state/central pair, so TaxRate
                // becomes IGST alone; otherwise it is SGST + CGST. For example, SGST 0.09 with
                // CGST 0.09 gives 0.18, while IGST 0.18 with any SGST or CGST also gives 0.18.
                // With all three at zero the rate becomes 0.
                if (GlobalData.CountryCode == "IN")
                    this.TaxRate = this.IGST > 0 ? this.IGST : this.SGST + this.CGST;
            }
        }
        #endregion  
        #region Properties
        /// <summary>
        /// The Guid key is generated by XPO when the object is created.
        /// </summary>
        [Key(autoGenerate: true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }
        /// <summary>
        /// Required, unique and limited to 10 characters. The class attributes name it as both the
        /// default and the friendly-key property, and ToString returns it.
        /// </summary>
        [XafDisplayName("Tax #")]
        [RuleRequiredField()]
        [RuleUniqueValue()]
        [ExcelTemplateMember]
        [IncrementalSearchIndex(0)]
        [Size(10)]
        [SerializationKey]
        public string TaxCode
        {
            get { return _TaxCode; }
            set { SetPropertyValue(nameof(TaxCode), ref _TaxCode, value); }
        }
        /// <summary>
        /// The switch is disabled once the code has any child link with a TaxCode set. OnSaving
        /// groups defaults by this flag, so moving a default code to the other direction clears
        /// that direction's default on the next save.
        /// </summary>
        [DisplayName("Input/Output")]
        [ImmediatePostData()]
        [VisibleInLookupListView(false)]
        [CaptionsForBoolValues("Output Tax", "Input Tax")]
        [Appearance("IsOutputTax_Disabled", Enabled = false, Criteria = "TaxCodeChildLinksCollection[Not IsNull(TaxCode)].Count() > 0")]
        [ExcelTemplateMember]
        public bool IsOutputTax
        {
            get { return _IsOutputTax; }
            set { SetPropertyValue(nameof(IsOutputTax), ref _IsOutputTax, value); }
        }
        /// <summary>
        /// ImmediatePostData sends each pick back at once. The TaxDescription branch of OnChanged
        /// can then update TaxClass and Description in the open view before the record is saved.
        /// </summary>
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [RuleRequiredField()]
        [Country("MY;BN")]
        [DataSourceProperty(nameof(TaxDescriptionDataSource))]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        public TaxDescription TaxDescription
        {
            get { return _TaxDescription; }
            set { SetPropertyValue<TaxDescription>(nameof(TaxDescription), ref _TaxDescription, value); }
        }

        /// <summary>
        /// The lookup list is rebuilt by the helper on each read from this object's current state.
        /// The DataSourceProperty attribute on TaxDescription points its editor here.
        /// </summary>
        [Browsable(false)]
        public IList<TaxDescription> TaxDescriptionDataSource
        {
            get
            {
                return TaxDescriptionLookupSourceHelper.GetTaxDescription_Lookup(this);
            }
        }
        /// <summary>
        /// Stored by name through GetPropertyValue and has no backing field. OnChanged has no
        /// branch for it, so picking an SG description changes neither Description nor TaxClass.
        /// </summary>
        [ImmediatePostData()]
        [Country("SG")]
        [RuleRequiredField()]
        [XafDisplayName("Tax Description (SG)")]
        [DataSourceProperty(nameof(TaxDescriptionSGDataSource))]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        public TaxDescriptionSG TaxDescriptionSG
        {
            get { return GetPropertyValue<TaxDescriptionSG>(nameof(TaxDescriptionSG)); }
            set { SetPropertyValue<TaxDescriptionSG>(nameof(TaxDescriptionSG), value); }
        }

        /// <summary>
        /// Supplies the values offered by the TaxDescriptionSG editor, computed by the helper from
        /// this object.
        /// </summary>
        [Browsable(false)]
        public IList<TaxDescriptionSG> TaxDescriptionSGDataSource
        {
            get
            {
                return TaxDescriptionLookupSourceHelper.GetTaxDescriptionSG_Lookup(this);
            }
        }
        /// <summary>
        /// One VAT description enum covers every country listed in its Country attribute. A change
        /// replaces Description through the PH branch of OnChanged.
        /// </summary>
        [ImmediatePostData()]
        [RuleRequiredField()]
        [DataSourceProperty(nameof(TaxDescriptionPHDataSource))]
        [Country("PH;MM;VN;TH;LA;ID;US")]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("VAT Description")]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        public TaxDescriptionPH TaxDescriptionPH
        {
            get { return _TaxDescriptionPH; }
            set { SetPropertyValue<TaxDescriptionPH>(nameof(TaxDescriptionPH), ref _TaxDescriptionPH, value); }
        }

        /// <summary>
        /// Values offered for TaxDescriptionPH, rebuilt by the helper on each read.
        /// </summary>
        [Browsable(false)]
        public IList<TaxDescriptionPH> TaxDescriptionPHDataSource
        {
            get
            {
                return TaxDescriptionLookupSourceHelper.GetTaxDescriptionPH_Lookup(this);
            }
        }
        /// <summary>
        /// A change runs the LK branch of OnChanged and replaces Description unless the value is
        /// NA.
        /// </summary>
        [ImmediatePostData()]
        [RuleRequiredField()]
        [Country("LK")]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("VAT Description (LK)")]
        [DataSourceProperty(nameof(TaxDescriptionLKDataSource))]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        public TaxDescriptionLK TaxDescriptionLK
        {
            get { return _TaxDescriptionLK; }
            set { SetPropertyValue<TaxDescriptionLK>(nameof(TaxDescriptionLK), ref _TaxDescriptionLK, value); }
        }

        /// <summary>
        /// Values offered for TaxDescriptionLK, computed by the helper.
        /// </summary>
        [Browsable(false)]
        public IList<TaxDescriptionLK> TaxDescriptionLKDataSource
        {
            get
            {
                return TaxDescriptionLookupSourceHelper.GetTaxDescriptionLK_Lookup(this);
            }
        }
        /// <summary>
        /// No branch in OnChanged handles this property, so picking a KH description leaves
        /// Description and TaxClass unchanged.
        /// </summary>
        [ImmediatePostData()]
        [RuleRequiredField()]
        [Country("KH")]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("VAT Description (KH)")]
        [DataSourceProperty(nameof(TaxDescriptionKHDataSource))]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        public TaxDescriptionKH TaxDescriptionKH
        {
            get { return _TaxDescriptionKH; }
            set { SetPropertyValue<TaxDescriptionKH>(nameof(TaxDescriptionKH), ref _TaxDescriptionKH, value); }
        }

        /// <summary>
        /// Values offered for TaxDescriptionKH, computed by the helper.
        /// </summary>
        [Browsable(false)]
        public IList<TaxDescriptionKH> TaxDescriptionKHDataSource
        {
            get
            {
                return TaxDescriptionLookupSourceHelper.GetTaxDescriptionKH_Lookup(this);
            }
        }
        /// <summary>
        /// Stored by name without a field. Like SG and KH, it has no OnChanged branch.
        /// </summary>
        [ImmediatePostData()]
        [RuleRequiredField()]
        [Country("MV")]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("Tax Description (MV)")]
        [DataSourceProperty(nameof(TaxDescriptionMVDataSource))]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        public TaxDescriptionMV TaxDescriptionMV
        {
            get { return GetPropertyValue<TaxDescriptionMV>(nameof(TaxDescriptionMV)); }
            set { SetPropertyValue<TaxDescriptionMV>(nameof(TaxDescriptionMV), value); }
        }

        /// <summary>
        /// Values offered for TaxDescriptionMV, computed by the helper.
        /// </summary>
        [Browsable(false)]
        public IList<TaxDescriptionMV> TaxDescriptionMVDataSource
        {
            get => TaxDescriptionLookupSourceHelper.GetTaxDescriptionMV_Lookup(this);
        }

        /// <summary>
        /// The rate is stored as a fraction and shown with the percent formats "p" and "P", so 0.06
        /// displays as 6%. The appearance rule locks it for tax types other than the four named
        /// ones, unless the description is TXFRS. In India, OnChanged overwrites it whenever SGST,
        /// CGST or IGST changes.
        /// </summary>
        [ModelDefault("EditMask", "p")]
        [Country("MY;BN;SG;PH;MM;VN;TH;LA;KH;ID;US;LK;MV")]
        [VisibleInLookupListView(true)]
        [XafDisplayName("Rate")]
        [Appearance("TaxRate_Disabled", Enabled = false, Criteria = "TaxType.TaxType != 'Standard-rated' And TaxType.TaxType != 'Deemed' And TaxType.TaxType != 'Imports' And TaxType.TaxType != 'Disallowed-expenses' And TaxDescription != 'TXFRS'")]
        [ModelDefault("DisplayFormat", "P")]
        [ExcelTemplateMember]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get { return _TaxRate; }
            set { SetPropertyValue(nameof(TaxRate), ref _TaxRate, value); }
        }
        /// <summary>
        /// Stored in the TaxTypeId column. The criteria constants and many appearance rules read
        /// its TaxType text, so the same reference controls both filtering and which fields are
        /// shown.
        /// </summary>
        [ImmediatePostData()]
        [RuleRequiredField()]
        [VisibleInLookupListView(true)]
        [ExcelTemplateMember]
        [Persistent(@"TaxTypeId")]
        public TaxTypes TaxType
        {
            get { return _TaxType; }
            set { SetPropertyValue(nameof(TaxType), ref _TaxType, value); }
        }
        /// <summary>
        /// Hidden in every view; users change it only through the typed wrappers below, which all
        /// write this one stored value. The criteria "TaxClass = 0" and "TaxClass != 5" elsewhere
        /// compare its numeric value.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        public TaxClass TaxClass
        {
            get { return _TaxClass; }
            set { SetPropertyValue(nameof(TaxClass), ref _TaxClass, value); }
        }
        /// <summary>
        /// Shown only when the description is IM. The wrapper is NonPersistent, so only TaxClass
        /// holds its value.
        /// </summary>
        [NonPersistent]
        [Appearance("IMTaxClass", Criteria = "TaxDescription != 'IM'", Visibility = ViewItemVisibility.Hide)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public IMTaxClass IMTaxClass
        {
            // This is a view of TaxClass. It reads back as ImportedGoods only when TaxClass is
            // exactly ImportedGoods; every other class reads as NonApplicable.
            get
            {
                if (this.TaxClass == PelriNo.Common.TaxClass.ImportedGoods)
                    return PelriNo.Common.IMTaxClass.ImportedGoods;
                else
                    return PelriNo.Common.IMTaxClass.NonApplicable;
            }
            set
            {
                // The enum is cast by number into TaxClass, so this relies on IMTaxClass values
                // matching TaxClass values. A change notice is raised for the wrapper because the
                // setter stores nothing of its own.
                this.TaxClass = (PelriNo.Common.TaxClass)value;
                RaisePropertyChangedEvent(nameof(IMTaxClass));
            }
        }
        /// <summary>
        /// Hidden in all views; the IMS branch of OnChanged writes through it. Any class other than
        /// ImportedServices reads as NonApplicable.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        public IMSTaxClass IMSTaxClass
        {
            get
            {
                if (this.TaxClass == PelriNo.Common.TaxClass.ImportedServices)
                    return PelriNo.Common.IMSTaxClass.ImportedServices;
                else
                    return PelriNo.Common.IMSTaxClass.NonApplicable;
            }
            set
            {
                this.TaxClass = (PelriNo.Common.TaxClass)value;
                RaisePropertyChangedEvent(nameof(IMSTaxClass));
            }
        }
        /// <summary>
        /// Hidden in all views. The SR and SRMS branches of OnChanged write through it, and only
        /// MarginScheme reads back as a value other than NonApplicable.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        public SRTaxClass SRTaxClass
        {
            get
            {
                if (this.TaxClass == PelriNo.Common.TaxClass.MarginScheme)
                    return PelriNo.Common.SRTaxClass.MarginScheme;
                else
                    return PelriNo.Common.SRTaxClass.NonApplicable;
            }
            set
            {
                this.TaxClass = (PelriNo.Common.TaxClass)value;
                RaisePropertyChangedEvent(nameof(SRTaxClass));
            }
        }
        /// <summary>
        /// Shown only when the description is TX. It reads CapitalGoodsPurchase back, the same
        /// stored class that the IMCG branch sets directly.
        /// </summary>
        [NonPersistent]
        [Appearance("TXTaxClass", Criteria = "TaxDescription != 'TX'", Visibility = ViewItemVisibility.Hide)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public TXTaxClass TXTaxClass
        {
            get
            {
                if (this.TaxClass == PelriNo.Common.TaxClass.CapitalGoodsPurchase)
                    return PelriNo.Common.TXTaxClass.CapitalGoodsPurchase;
                else
                    return PelriNo.Common.TXTaxClass.NonApplicable;
            }
            set
            {
                this.TaxClass = (PelriNo.Common.TaxClass)value;
                RaisePropertyChangedEvent(nameof(TXTaxClass));
            }
        }
        /// <summary>
        /// Shown only when the description is IS, so the user can move between the two scheme
        /// classes that its getter recognises.
        /// </summary>
        [NonPersistent]
        [Appearance("ISTaxClass", Criteria = "TaxDescription != 'IS'", Visibility = ViewItemVisibility.Hide)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public ISTaxClass ISTaxClass
        {
            // Two TaxClass values map back to this wrapper; any other class reads as
            // NonApplicable.
            get
            {
                if (this.TaxClass == PelriNo.Common.TaxClass.ATMSSchemePurchase)
                    return PelriNo.Common.ISTaxClass.ATMSSchemePurchase;
                else if (this.TaxClass == PelriNo.Common.TaxClass.ATSSchemePurchase)
                    return PelriNo.Common.ISTaxClass.ATSSchemePurchase;
                else
                    return PelriNo.Common.ISTaxClass.NonApplicable;
            }
            set
            {
                this.TaxClass = (PelriNo.Common.TaxClass)value;
                RaisePropertyChangedEvent(nameof(ISTaxClass));
            }
        }
        /// <summary>
        /// Hidden in all views, so its value comes from the ZR and ZRL branches of OnChanged.
        /// </summary>
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        public ZRTaxClass ZRTaxClass
        {
            // ExportSupply and LocalSupply are the only classes that read back here. Both ZR and
            // ZRL descriptions write through this wrapper.
            get
            {
                if (this.TaxClass == PelriNo.Common.TaxClass.ExportSupply)
                    return PelriNo.Common.ZRTaxClass.ExportSupply;
                else if (this.TaxClass == PelriNo.Common.TaxClass.LocalSupply)
                    return PelriNo.Common.ZRTaxClass.LocalSupply;
                else
                    return PelriNo.Common.ZRTaxClass.NonApplicable;
            }
            set
            {
                this.TaxClass = (PelriNo.Common.TaxClass)value;
                RaisePropertyChangedEvent(nameof(ZRTaxClass));
            }
        }
        /// <summary>
        /// Criteria "TaxClass = 0" compares against the enum's numeric value.
        /// </summary>
        [Appearance("TaxClassValue", Criteria = "TaxClass = 0", Visibility = ViewItemVisibility.Hide)]
        [VisibleInListView(false)]
        [Size(100)]
        [VisibleInLookupListView(false)]
        [Appearance("SystemTaxCode_TaxClassValue", Enabled = false, Criteria = "IsSystemData")]
        public string TaxClassValue
        {
            get { return _TaxClassValue; }
            set { _TaxClassValue = value; }
        }
        /// <summary>
        /// AfterConstruction sets new codes to active. Inactive codes are struck through in list
        /// views and are excluded by every criteria constant above.
        /// </summary>
        [XafDisplayName("Active")]
        [VisibleInListView(false)]
        [ExcelTemplateMember]
        [VisibleInLookupListView(false)]
        public bool IsActive
        {
            get { return _IsActive; }
            set { SetPropertyValue(nameof(IsActive), ref _IsActive, value); }
        }
        /// <summary>
        /// At most one code per direction keeps this flag after a save, because OnSaving clears the
        /// others. GetDefault looks up the code by this flag.
        /// </summary>
        [XafDisplayName("Default")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public bool IsDefault
        {
            get { return _IsDefault; }
            set { SetPropertyValue(nameof(IsDefault), ref _IsDefault, value); }
        }
        /// <summary>
        /// Up to 1500 characters and searchable in incremental search. Picking a description other
        /// than NA through TaxDescription, TaxDescriptionPH, TaxDescriptionIN or TaxDescriptionLK
        /// overwrites it.
        /// </summary>
        [VisibleInLookupListView(true)]
        [Size(1500)]
        [IncrementalSearchIndex(1)]
        public string Description
        {
            get { return _Description; }
            set { SetPropertyValue(nameof(Description), ref _Description, value); }
        }
        /// <summary>
        /// Stored in the IsTaxInclusive column and hidden in every view.
        /// </summary>
        [XafDisplayName("Tax Inclusive")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("IsTaxInclusive")]
        public bool IsInclusive
        {
            get { return _IsInclusive; }
            set { SetPropertyValue(nameof(IsInclusive), ref _IsInclusive, value); }
        }
        /// <summary>
        /// Shown only for the six descriptions named in its rule. When it is on, it locks GLAccount
        /// for five of them and GSTGLAccount for STI, so the expense posts to one account.
        /// </summary>
        [XafDisplayName("Post Tax Expense To Same Account")]
        [ImmediatePostData()]
        [Appearance("PostGSTExpenseToSameAccount", Criteria = "TaxDescription != 'TXN43' And TaxDescription != 'BL' And TaxDescription != 'STI' And TaxDescription != 'PT' And TaxDescription != 'ESVT' And TaxDescription != 'IMSVT'", Visibility = ViewItemVisibility.Hide)]
        [ToolTip("Group non-claimable Tax amount to the same posting account.")]
        public bool PostGSTExpenseToSameAccount
        {
            get { return _PostGSTExpenseToSameAccount; }
            set { SetPropertyValue(nameof(PostGSTExpenseToSameAccount), ref _PostGSTExpenseToSameAccount, value); }
        }
        /// <summary>
        /// Lookups offer only active accounts that are not sub-accounts and that have either no
        /// special account or one whose id is in the listed set. A second rule locks the account
        /// when PostGSTExpenseToSameAccount is on for the matching descriptions.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [DisplayName("Posting Account")]
        [VisibleInListView(false)]
        [Country("MY;BN;SG;PH;MM;VN;TH;LA;KH;ID;US;LK;MV")]
        [Appearance("GLAccount_Disabled", Enabled = false, Criteria = "TaxDescription == 'IMS' Or (TaxDescription == 'IS' And TaxClass == 5) Or TaxDescription == 'TXJS' Or TaxType.TaxType == 'Consolidated'")]
        [Appearance("GLAccount_PostGSTExpenseToSameAccount", Enabled = false, Criteria = "PostGSTExpenseToSameAccount = True And (TaxDescription = 'TXN43' Or TaxDescription = 'BL' Or TaxDescription = 'ESVT' Or TaxDescription = 'PT' Or TaxDescription = 'IMSVT')")]
        [VisibleInLookupListView(false)]
        [ExcelTemplateMember]
        [Persistent("GLAccountId")]
        public GLAccount GLAccount
        {
            get { return _GLAccount; }
            set { SetPropertyValue<GLAccount>(nameof(GLAccount), ref _GLAccount, value); }
        }
        /// <summary>
        /// Stored in its own column and shown only when the tax type text is 'Standard-rated'.
        /// </summary>
        [DisplayName("Deferred VAT Posting Account")]
        [Country("PH")]
        [Appearance("GLAccountDeferredVat_Disabled", Criteria = "TaxType.TaxType != 'Standard-rated'", Visibility = ViewItemVisibility.Hide)]
        [ExcelTemplateMember]
        [Persistent("GLAccountDeferredVatId")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public GLAccount GLAccountDeferredVat
        {
            get => GetPropertyValue<GLAccount>(nameof(GLAccountDeferredVat));
            set => SetPropertyValue<GLAccount>(nameof(GLAccountDeferredVat), value);
        }
        /// <summary>
        /// Shown only for the SVTD description. It uses the same account filter as GLAccount.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [DisplayName("Posting A/C Service (Payment)")]
        [Appearance("GLAccountServicePayment_Disabled", Enabled = false, Criteria = "TaxDescription != 'SVTD'", Visibility = ViewItemVisibility.Hide)]
        [Country("MY")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [ExcelTemplateMember]
        [Persistent("GLAccountServicePaymentId")]
        public GLAccount GLAccountServicePayment
        {
            get => GetPropertyValue<GLAccount>(nameof(GLAccountServicePayment));
            set => SetPropertyValue<GLAccount>(nameof(GLAccountServicePayment), value);
        }
        /// <summary>
        /// Shown only for IMSVT, together with TaxRateSelfRecipient below.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [DisplayName("Posting A/C Self-Billed")]
        [Appearance("GLAccountSelfRecipient_Disabled", Enabled = false, Criteria = "TaxDescription != 'IMSVT'", Visibility = ViewItemVisibility.Hide)]
        [Country("MY")]
        [ExcelTemplateMember]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [Persistent("GLAccountSelfRecipientId")]
        public GLAccount GLAccountSelfRecipient
        {
            get => GetPropertyValue<GLAccount>(nameof(GLAccountSelfRecipient));
            set => SetPropertyValue<GLAccount>(nameof(GLAccountSelfRecipient), value);
        }
        /// <summary>
        /// A second percentage stored as a fraction, like TaxRate, and shown only for IMSVT. Unlike
        /// TaxRate, nothing in OnChanged recomputes it.
        /// </summary>
        [XafDisplayName("Rate(Self-Billed)")]
        [ModelDefault("EditMask", "p")]
        [Country("MY")]
        [ModelDefault("DisplayFormat", "P")]
        [Appearance("TaxRateSelfRecipient_Disabled", Visibility = ViewItemVisibility.Hide, Enabled = false, Criteria = "TaxDescription != 'IMSVT'")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(true)]
        [ExcelTemplateMember]
        [EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRateSelfRecipient
        {
            get => GetPropertyValue<decimal>(nameof(TaxRateSelfRecipient));
            set => SetPropertyValue<decimal>(nameof(TaxRateSelfRecipient), value);
        }
        /// <summary>
        /// Not editable through the model. When true, the class-level IsSystemTaxCode rule disables
        /// the description and class fields.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        public bool IsSystemData
        {
            get { return _IsSystemData; }
            set { SetPropertyValue(nameof(IsSystemData), ref _IsSystemData, value); }
        }
        /// <summary>
        /// Only input codes can be picked here, and only output codes for OutputTaxCode. This keeps
        /// a link pointing at the opposite direction.
        /// </summary>
        [DataSourceCriteria("IsOutputTax = false")]
        [Appearance("InputTaxCode_Disabled", Visibility = ViewItemVisibility.Hide, Criteria = "TaxDescription != 'IMS' And (TaxDescription != 'IS' And TaxClass != 5) And TaxDescription != 'TXJS'")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [ExcelTemplateMember]
        [Persistent("InputTaxCodeId")]
        public TaxCodes InputTaxCode
        {
            get { return _InputTaxCode; }
            set { SetPropertyValue(nameof(InputTaxCode), ref _InputTaxCode, value); }
        }
        /// <summary>
        /// Mirror of InputTaxCode; it shows and hides under the same description rule.
        /// </summary>
        [DataSourceCriteria("IsOutputTax = true")]
        [Appearance("OutputTaxCode_Disabled", Visibility = ViewItemVisibility.Hide, Criteria = "TaxDescription != 'IMS' And (TaxDescription != 'IS' And TaxClass != 5) And TaxDescription != 'TXJS'")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [ExcelTemplateMember]
        [Persistent("OutputTaxCodeId")]
        public TaxCodes OutputTaxCode
        {
            get { return _OutputTaxCode; }
            set { SetPropertyValue(nameof(OutputTaxCode), ref _OutputTaxCode, value); }
        }
        /// <summary>
        /// Shown only for STI, and locked when PostGSTExpenseToSameAccount is on.
        /// </summary>
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [DisplayName("GST Expenses")]
        [Appearance("GSTGLAccount_Disabled", Visibility = ViewItemVisibility.Hide, Criteria = "TaxDescription != 'STI'")]
        [Appearance("GSTGLAccount_PostGSTExpenseToSameAccount", Enabled = false, Criteria = "TaxDescription = 'STI' And PostGSTExpenseToSameAccount = True")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(true)]
        [Persistent("GSTGLAccountId")]
        public GLAccount GSTGLAccount
        {
            get { return _GSTGLAccount; }
            set { SetPropertyValue<GLAccount>(nameof(GSTGLAccount), ref _GSTGLAccount, value); }
        }
        /// <summary>
        /// Shown only for STI. The setter writes the field directly.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [Appearance("MaximumPurchaseAmount_Disabled", Criteria = "TaxDescription != 'STI'", Visibility = ViewItemVisibility.Hide)]
        public decimal MaximumPurchaseAmount
        {
            get { return _MaximumPurchaseAmount; }
            set { _MaximumPurchaseAmount = value; }
        }
        /// <summary>
        /// Shown only for STI, alongside MaximumPurchaseAmount.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [Appearance("MaximumTaxAmount_Disabled", Criteria = "TaxDescription != 'STI'", Visibility = ViewItemVisibility.Hide)]
        public decimal MaximumTaxAmount
        {
            get { return _MaximumTaxAmount; }
            set { _MaximumTaxAmount = value; }
        }
        /// <summary>
        /// Aggregated: child links belong to this code and are deleted with it.
        /// </summary>
        [ExcelTemplateMember]
        [Appearance("TaxCodeChildLinksCollection_Disabled", Visibility = ViewItemVisibility.Hide, Criteria = "TaxType.TaxType != 'Consolidated'")]
        [Aggregated]
        [Association(@"TaxCodeChildLinksReferencesTaxCodes", typeof(TaxCodeChildLinks))]
        [Country("LK")]
        public XPCollection<TaxCodeChildLinks> TaxCodeChildLinksCollection
        {
            get { return GetCollection<TaxCodeChildLinks>(nameof(TaxCodeChildLinksCollection)); }
        }
        #endregion  
        #region Overrides
        /// <summary>
        /// New codes start active, so they pass the ACTIVE_TAX filters straight away.
        /// </summary>
        public override void AfterConstruction()
        {
            // AfterConstruction runs only for newly created objects, not for records loaded from
            // the database, so stored codes keep their saved IsActive value.
            base.AfterConstruction();
            this.IsActive = true;
        }
        public override string ToString()
        {
            // Returns the stored code, which may be null on a new unsaved object.
            return this._TaxCode;
        }
        #endregion
        #region Function
        /// <summary>
        /// Returns the one default for the given direction, or null when none is set. OnSaving
        /// keeps duplicates from arising through normal saves.
        /// </summary>
        public static TaxCodes GetDefault(bool isOutputTax, Session session)
        {
            // Builds "IsDefault = true And IsOutputTax = isOutputTax". For example,
            // GetDefault(false, s) finds the input default. IsActive is not tested, so an inactive
            // default is still returned.
            return session.FindObject<TaxCodes>(CriteriaOperator.And(new BinaryOperator("IsDefault", true), new BinaryOperator("IsOutputTax", isOutputTax)));
        }
        #endregion

        #region GST India
        /// <summary>
        /// A change runs the IN branch of OnChanged, which replaces Description unless the value is
        /// NA.
        /// </summary>
        [DataSourceProperty(nameof(TaxDescriptionIN_DataSource))]
        [ImmediatePostData()]
        [RuleRequiredField()]
        [Country("IN")]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("GST Description")]
        [EditorAlias("EnumLookupEditPropertyEditor")]
        public TaxDescriptionIN TaxDescriptionIN
        {
            get { return GetPropertyValue<TaxDescriptionIN>(nameof(TaxDescriptionIN)); }
            set { SetPropertyValue<TaxDescriptionIN>(nameof(TaxDescriptionIN), value); }
        }

        /// <summary>
        /// Values offered for TaxDescriptionIN, rebuilt by the helper on each read.
        /// </summary>
        [Browsable(false)]
        public IList<TaxDescriptionIN> TaxDescriptionIN_DataSource
        {
            get
            {
                return TaxDescriptionLookupSourceHelper.GetTaxDescriptionIN_Lookup(this);
            }
        }
        #endregion

        #region GST India

        /// <summary>
        /// Turning this off in India zeroes SGST and clears SgstPostingAccount. Turning it on only
        /// re-enables both fields.
        /// </summary>
        [Country("IN")]
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        public bool UseSGST
        {
            get { return GetPropertyValue<bool>(nameof(UseSGST)); }
            set { SetPropertyValue<bool>(nameof(UseSGST), value); }
        }

        /// <summary>
        /// Turning this off in India zeroes CGST and clears CgstPostingAccount.
        /// </summary>
        [Country("IN")]
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        public bool UseCGST
        {
            get { return GetPropertyValue<bool>(nameof(UseCGST)); }
            set { SetPropertyValue<bool>(nameof(UseCGST), value); }
        }

        /// <summary>
        /// Turning this off in India zeroes IGST and clears IgstPostingAccount, so TaxRate falls
        /// back to the SGST and CGST sum.
        /// </summary>
        [Country("IN")]
        [ImmediatePostData()]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        public bool UseIGST
        {
            get { return GetPropertyValue<bool>(nameof(UseIGST)); }
            set { SetPropertyValue<bool>(nameof(UseIGST), value); }
        }

        /// <summary>
        /// Each change recomputes TaxRate in India. For example, SGST 0.06 with CGST 0.06 and no
        /// IGST gives 0.12.
        /// </summary>
        [Country("IN")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("SGST")]
        [ModelDefault("EditMask", "p")]
        [ModelDefault("DisplayFormat", "P")]
        public decimal SGST
        {
            get { return GetPropertyValue<decimal>(nameof(SGST)); }
            set { SetPropertyValue<decimal>(nameof(SGST), value); }
        }

        /// <summary>
        /// The central part. In India, TaxRate adds it to SGST unless IGST is above zero.
        /// </summary>
        [Country("IN")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("CGST")]
        [ModelDefault("EditMask", "p")]
        [ModelDefault("DisplayFormat", "P")]
        public decimal CGST
        {
            get { return GetPropertyValue<decimal>(nameof(CGST)); }
            set { SetPropertyValue<decimal>(nameof(CGST), value); }
        }

        /// <summary>
        /// Any value above zero becomes TaxRate on its own in India, whatever SGST and CGST hold.
        /// </summary>
        [Country("IN")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("IGST")]
        [ModelDefault("EditMask", "p")]
        [ModelDefault("DisplayFormat", "P")]
        public decimal IGST
        {
            get { return GetPropertyValue<decimal>(nameof(IGST)); }
            set { SetPropertyValue<decimal>(nameof(IGST), value); }
        }

        /// <summary>
        /// Cleared by OnChanged when UseSGST is switched off in India.
        /// </summary>
        [Country("IN")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("SGST Posting Account")]
        public GLAccount SgstPostingAccount
        {
            get { return GetPropertyValue<GLAccount>(nameof(SgstPostingAccount)); }
            set { SetPropertyValue<GLAccount>(nameof(SgstPostingAccount), value); }
        }

        /// <summary>
        /// Cleared by OnChanged when UseCGST is switched off in India.
        /// </summary>
        [Country("IN")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("CGST Posting Account")]
        public GLAccount CgstPostingAccount
        {
            get { return GetPropertyValue<GLAccount>(nameof(CgstPostingAccount)); }
            set { SetPropertyValue<GLAccount>(nameof(CgstPostingAccount), value); }
        }

        /// <summary>
        /// Cleared by OnChanged when UseIGST is switched off in India.
        /// </summary>
        [Country("IN")]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [XafDisplayName("IGST Posting Account")]
        public GLAccount IgstPostingAccount
        {
            get { return GetPropertyValue<GLAccount>(nameof(IgstPostingAccount)); }
            set { SetPropertyValue<GLAccount>(nameof(IgstPostingAccount), value); }
        }
        #endregion
    }
}
