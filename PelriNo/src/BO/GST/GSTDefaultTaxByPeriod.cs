/*
 * Stores the default tax codes for one GST setting that apply between an effective start date and
 * end date, one row per period. Rows belong to their setting through a required association and
 * carry a hidden position. Each tax code reference is delayed, so it is fetched only when first
 * read. Each picker is narrowed to active codes: non-output codes for input tax and bank charges,
 * and output codes for output tax, free gifts and exempt supplies.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.Sys.Interfaces;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.GST
{
    public class GSTDefaultTaxByPeriod : XPBaseObject,IPosition
    {
        public GSTDefaultTaxByPeriod(Session session) : base(session) { }

        #region Properties
        /// <summary>
        /// Integer key that XPO generates on save. It is hidden from both list and detail views.
        /// </summary>
        [Key(true),VisibleInListView(false),VisibleInDetailView(false)]
        public int Id
        {
            get => GetPropertyValue<int>(nameof(Id));
            set => SetPropertyValue(nameof(Id),value);
        }

        /// <summary>
        /// Hidden position value exposed through IPosition.
        /// </summary>
        [VisibleInListView(false),VisibleInDetailView(false)]
        public int Pos
        {
            get => GetPropertyValue<int>(nameof(Pos));
            set => SetPropertyValue(nameof(Pos), value);
        }

        /// <summary>
        /// Stored in the GSTSettingId column. The required-field rule rejects a row that has no
        /// setting.
        /// </summary>
        [DevExpress.Xpo.Association("GSTDefaultTaxByPeriodReferencesGSTSetting"), Persistent("GSTSettingId")]
        [RuleRequiredField, VisibleInListView(false), VisibleInDetailView(false)]
        public GSTSetting GSTSetting
        {
            get => GetPropertyValue<GSTSetting>(nameof(GSTSetting));
            set => SetPropertyValue(nameof(GSTSetting),value);
        }

        /// <summary>
        /// Mapped to a date-only column, so any time part is not kept in the database.
        /// </summary>
        [DbType("Date"), XafDisplayName("Effective Date From")]
        public System.DateTime EffectiveDateFrom
        {
            get => GetPropertyValue<System.DateTime>(nameof(EffectiveDateFrom));
            set => SetPropertyValue(nameof(EffectiveDateFrom), value);
        }

        [DbType("Date"), XafDisplayName("Effective Date To")]
        public System.DateTime EffectiveDateTo
        {
            get => GetPropertyValue<System.DateTime>(nameof(EffectiveDateTo));
            set => SetPropertyValue(nameof(EffectiveDateTo), value);
        }

        /// <summary>
        /// Delayed loading keeps the TaxCodes object out of the row's initial fetch until this
        /// property is read.
        /// </summary>
        [Persistent("DefaultInputTaxCodeId"), Delayed(true), DataSourceCriteria("IsActive = True And IsOutputTax = False")]
        [XafDisplayName("Input Tax")]
        public TaxCodes DefaultInputTaxCode
        {
            get => GetDelayedPropertyValue<TaxCodes>(nameof(DefaultInputTaxCode));
            set => SetDelayedPropertyValue(nameof(DefaultInputTaxCode), value);
        }

        [Persistent("DefaultOutputTaxCodeId"), Delayed(true), DataSourceCriteria("IsActive = True And IsOutputTax = True")]
        [XafDisplayName("Output Tax")]
        public TaxCodes DefaultOutputTaxCode
        {
            get => GetDelayedPropertyValue<TaxCodes>(nameof(DefaultOutputTaxCode));
            set => SetDelayedPropertyValue(nameof(DefaultOutputTaxCode),value);
        }

        /// <summary>
        /// The free gift default is picked from active output codes, like the output tax default.
        /// </summary>
        [Persistent("DefaultFreeGiftTaxCodeId"), Delayed(true), DataSourceCriteria("IsActive = True And IsOutputTax = True"), XafDisplayName("Free Gift")]
        [Country("MY;BN")]
        public TaxCodes DefaultFreeGiftTaxCode
        {
            get => GetDelayedPropertyValue<TaxCodes>(nameof(DefaultFreeGiftTaxCode));
            set => SetDelayedPropertyValue(nameof(DefaultFreeGiftTaxCode), value);
        }

        /// <summary>
        /// The bank charges default is picked from active non-output codes, like the input tax
        /// default.
        /// </summary>
        [Persistent("DefaultBankChargesTaxCodeId"), Delayed(true), DataSourceCriteria("IsActive = True And IsOutputTax = False"), XafDisplayName("Bank Charges")]
        [Country("MY;BN")]
        public TaxCodes DefaultBankChargesTaxCode
        {
            get => GetDelayedPropertyValue<TaxCodes>(nameof(DefaultBankChargesTaxCode));
            set => SetDelayedPropertyValue(nameof(DefaultBankChargesTaxCode), value);
        }

        /// <summary>
        /// The exempt supplies default is picked from active output codes.
        /// </summary>
        [Persistent("DefaultExemptSuppliesTaxCodeId"), Delayed(true), DataSourceCriteria("IsActive = True And IsOutputTax = True"), XafDisplayName("Exempt Supplies")]
        [Country("MY;BN")]
        public TaxCodes DefaultExemptSuppliesTaxCode
        {
            get => GetDelayedPropertyValue<TaxCodes>(nameof(DefaultExemptSuppliesTaxCode));
            set => SetDelayedPropertyValue(nameof(DefaultExemptSuppliesTaxCode), value);
        }
        #endregion
    }
}
