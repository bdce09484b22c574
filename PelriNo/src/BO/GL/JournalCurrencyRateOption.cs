/*
 * Holds one journal currency-rate choice as a RateType, kept in memory and not mapped to a
 * database table, and edited as a radio-group option.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace PelriNo.BO.GL {
    [NonPersistent]
    [DomainComponent]    
    public class JournalCurrencyRateOption : PersistentBase {
        public JournalCurrencyRateOption(Session session) : base(session) { }
        /// <summary>
        /// ImmediatePostData sends each change back as soon as the user picks an option, rather
        /// than waiting for focus to leave the editor.
        /// </summary>
        [ImmediatePostData]
        [EditorAlias("JournalCurrencyRateOptionRadioGroupPropertyEditor"),XafDisplayName("Option")]
        public RateType RateType
        {
            get => GetPropertyValue<RateType>(nameof(RateType));
            set => SetPropertyValue(nameof(RateType), value);
        }
    }
}
