/*
 * Holds the single withholding-tax settings row, whose key is 1. Two non-persistent account
 * properties read and write WTaxPresetAccount rows keyed by preset type. Reads go through a
 * per-instance dictionary cache that remembers both found accounts and missing rows as null.
 * SetPresetAccount writes to the row and to the cache together. OnLoaded empties the cache so
 * values are read again after a load.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;

namespace PelriNo.BO.WTax {
    [SysaVelStarterPackModule("PH;MM;VN;TH;LA;KH;ID;US;LK")]
    [NavigationItem("WTax")]
    [ImageName("Properties")]
    [Country("PH;MM;VN;TH;LA;KH;ID;US")]
    [XafDisplayName("W/Tax Settings")]
    [SysaVelModuleV2(ModuleValue2.WTax)]
    [DefaultPermissions("Read")]
    public class WTaxSetting : XPBaseObject {
        private int _Id;
        private XPCollection<WTaxPresetAccount> _PresetAccounts;

        /// <summary>
        /// Per-instance cache keyed by preset type; a null entry means no matching row was found
        /// when it was filled.
        /// </summary>
        private readonly Dictionary<WTaxPresetAccountType, GLAccount> _PresetAccountDict =
            new Dictionary<WTaxPresetAccountType, GLAccount>();

        public WTaxSetting(Session session) : base(session) { }

        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Returns null when no WTaxSetting row with Id 1 exists in the session.
        /// </summary>
        public static WTaxSetting GetInstance(Session session) {
            var obj = session.Query<WTaxSetting>().Where(o => o.Id == 1).FirstOrDefault();
            return obj;
        }

        /// <summary>
        /// A found object is reloaded, so its values come from the database rather than from what
        /// the object space already held.
        /// </summary>
        public static WTaxSetting GetInstance(IObjectSpace objectSpace) {
            var obj = objectSpace.GetObjectByKey<WTaxSetting>(1);
            if (obj != null) objectSpace.ReloadObject(obj);
            return obj;
        }

        /// <summary>
        /// A static lookup that skips the instance cache; it returns null when there is no row for
        /// the type or when the row has no account.
        /// </summary>
        public static GLAccount GetPresetAccount(Session session, WTaxPresetAccountType presetType) {
            var obj = session.Query<WTaxPresetAccount>().Where(o => o.Id == (int) presetType).SingleOrDefault();
            return obj?.GLAccount;
        }

        [Key(false), VisibleInDetailView(false)]
        public int Id {
            get => _Id;
            set => SetPropertyValue("Id", ref _Id, value);
        }

        [DisplayName("W/Tax Creditable Adjustment Account")]
        [DataSourceCriteria(
            "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [NonPersistent]
        public GLAccount WTaxCreditable {
            // Reads through the cached lookup, so repeated reads do not search the collection
            // again.
            get => GetPresetAccount(WTaxPresetAccountType.WTaxCreditable);
            set {
                SetPresetAccount(WTaxPresetAccountType.WTaxCreditable, value);
                // The setter writes through SetPresetAccount instead of SetPropertyValue, so it
                // raises the change notification itself.
                RaisePropertyChangedEvent(nameof(WTaxCreditable));
            }
        }

        [DisplayName("W/Tax Payable Adjustment Account")]
        [DataSourceCriteria(
            "IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [NonPersistent]
        public GLAccount WTaxPayable {
            get => GetPresetAccount(WTaxPresetAccountType.WTaxPayable);
            set {
                SetPresetAccount(WTaxPresetAccountType.WTaxPayable, value);
                RaisePropertyChangedEvent(nameof(WTaxPayable));
            }
        }

        public override void AfterConstruction() {
            base.AfterConstruction();
            // Writes the backing field directly, giving every new setting the key 1 that both
            // GetInstance overloads look up.
            _Id = 1;
        }

        protected override void OnLoaded() {
            // Clears the cache so accounts cached before the load are looked up again.
            base.OnLoaded();
            _PresetAccountDict.Clear();
        }

        public void SetPresetAccount(WTaxPresetAccountType presetType, GLAccount value) {
            // Does nothing while XPO is loading or saving, so neither the rows nor the cache
            // change at those times.
            if (!IsLoading && !IsSaving) {
                // Creates _PresetAccounts here too, since a first call may come before any read.
                if (_PresetAccounts == null) _PresetAccounts = new XPCollection<WTaxPresetAccount>(Session);
                // When no row exists for the type, a new one is created with Id set to the enum
                // value and added to the collection.
                var presetAccount = _PresetAccounts.Where(o => o.Id == (int) presetType).SingleOrDefault();
                if (presetAccount == null) {
                    presetAccount = new WTaxPresetAccount(Session, presetType);
                    _PresetAccounts.Add(presetAccount);
                }

                presetAccount.GLAccount = value;
                // Updates the cache along with the row, so the getter returns the new value
                // without searching.
                _PresetAccountDict[presetType] = value;
            }
        }

        public GLAccount GetPresetAccount(WTaxPresetAccountType presetType) {
            // A collection over every WTaxPresetAccount in the session, created once per instance.
            if (_PresetAccounts == null) _PresetAccounts = new XPCollection<WTaxPresetAccount>(Session);
            // The first request for a type fills the cache with the row's account, or with null
            // when no row matches; later requests reuse that entry until OnLoaded or
            // SetPresetAccount changes it.
            if (!_PresetAccountDict.ContainsKey(presetType)) {
                var presetAccount = _PresetAccounts.Where(o => o.Id == (int) presetType).SingleOrDefault();
                if (presetAccount != null) _PresetAccountDict[presetType] = presetAccount.GLAccount;
                else _PresetAccountDict[presetType] = null;
            }

            return _PresetAccountDict[presetType];
        }
    }
}
