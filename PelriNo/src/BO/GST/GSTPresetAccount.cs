/*
 * Maps each preset account type to a general ledger account. The public constructor turns the enum
 * value into the key, so a row's identity is its type. Because of Key(false), the key is not
 * generated and must be set before saving.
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
    public class GSTPresetAccount : XPBaseObject {
        private GLAccount _GLAccount;
        private int _Id;
        /// <summary>
        /// Leaves Id at zero; only the public constructor assigns a key from the type.
        /// </summary>
        protected GSTPresetAccount(Session session) : base(session)  {

        }
        public GSTPresetAccount(Session session,GSTPresetAccountType presetAccountType) : base(session)  {
            Id = (int)presetAccountType;
        }
        [Key(false)]
        [VisibleInDetailView(false)]
        public int Id {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }
        /// <summary>
        /// The reference is stored in a column named GLAccountId, not one named after the property.
        /// </summary>
        [Persistent("GLAccountId")]
        public GLAccount GLAccount {
            get => _GLAccount;
            set => SetPropertyValue(nameof(GLAccount), ref _GLAccount, value);
        }
    }
}
