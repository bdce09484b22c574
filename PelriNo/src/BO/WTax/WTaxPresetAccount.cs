/*
 * Stores one GL account per WTaxPresetAccountType, using the enum's integer value as the
 * non-generated key, so each type maps to at most one row.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Sys;
using PelriNo.Sys.Security;

namespace PelriNo.BO.WTax {
    [SysaVelModule(ModuleValue.WTax)]
    [DefaultPermissions("Read")]
    public class WTaxPresetAccount : XPBaseObject {
        private GLAccount _GLAccount;
        private int _Id;

        /// <summary>
        /// XPO uses this constructor when loading rows; code creates rows through the typed
        /// constructor.
        /// </summary>
        protected WTaxPresetAccount(Session session)
            : base(session) {
        }

        /// <summary>
        /// Casting the enum sets the key, so WTaxPresetAccountType values map directly to row Ids.
        /// </summary>
        public WTaxPresetAccount(Session session, WTaxPresetAccountType presetAccountType)
            : base(session) {
            Id = (int) presetAccountType;
        }

        [Key(false), VisibleInDetailView(false)]
        public int Id {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }

        /// <summary>
        /// Stored in the GLAccountId column.
        /// </summary>
        [Persistent("GLAccountId")]
        public GLAccount GLAccount {
            get => _GLAccount;
            set => SetPropertyValue(nameof(GLAccount), ref _GLAccount, value);
        }
    }
}
