/*
 * Stores tax-inclusive settings keyed by an object type name held as a string. Each row holds a
 * TaxInclusiveType setting and a flag recording whether the last save was tax inclusive. The key
 * comes from BaseObject rather than being declared here. Nothing in this class keeps type names
 * unique.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Filtering;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
namespace PelriNo.BO.GST {
    [SysaVelModule(ModuleValue.Core),DefaultPermissions("Read")]
    public class GSTTaxInclusiveSettings : BaseObject {
        private string _ObjectTypeName;
        private TaxInclusiveType _TaxInclusiveSetting;
        private bool _IsLastSavingTaxInclusive;
        public GSTTaxInclusiveSettings(Session session) : base(session) {

        }
        public string ObjectTypeName {
            get => _ObjectTypeName;
            set => SetPropertyValue(nameof(ObjectTypeName), ref _ObjectTypeName, value);
        }
        public TaxInclusiveType TaxInclusiveSetting {
            get => _TaxInclusiveSetting;
            set => SetPropertyValue(nameof(TaxInclusiveSetting), ref _TaxInclusiveSetting, value);
        }
        /// <summary>
        /// Stored independently of TaxInclusiveSetting; this class does not link or check the two
        /// values.
        /// </summary>
        public bool IsLastSavingTaxInclusive {
            get => _IsLastSavingTaxInclusive;
            set => SetPropertyValue(nameof(IsLastSavingTaxInclusive), ref _IsLastSavingTaxInclusive, value);
        }
    }
}
