/*
 * Stores one persisted landing cost slot, identified by ApplyTo (for example "CostA"). Each slot
 * holds an enabled flag, a display name, a proportional mode and a foreign-currency flag. New
 * records default to Manual proportioning and no foreign currency. The matrix classes read and
 * write these fields, while the Guid key is generated automatically.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using System;
using PelriNo.Sys.Security;
using DevExpress.Persistent.Base;
using PelriNo.Sys;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using System.Drawing;

namespace PelriNo.BO.Purchase
{
    [SysaVelModuleV2(ModuleValue2.Commercial)]
    public class LandingCostSettings : XPBaseObject
    {
        public LandingCostSettings(Session session) : base(session) { }

        /// <summary>
        /// XPO calls this only for newly created objects, not for objects loaded from the database,
        /// so these defaults never overwrite stored values.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();

            this.Proportional = LandingCostProportional.Manual;
            this.IsInForeignCurrency = false;
        }
        protected override void OnSaved()
        {
            base.OnSaved();
        }

        private Guid _Id;
        /// <summary>
        /// Key(true) makes XPO generate the Guid key automatically instead of expecting callers to
        /// assign it.
        /// </summary>
        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref _Id, value);
            }
        }

        private string _ApplyTo;
        /// <summary>
        /// Shown as a bold label; the matrix classes look records up by this value and use the
        /// first match when names repeat.
        /// </summary>
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("ApplyTo", FontStyle = FontStyle.Bold)]
        public string ApplyTo
        {
            get
            {
                return _ApplyTo;
            }
            set
            {
                SetPropertyValue(nameof(ApplyTo), ref _ApplyTo, value);
            }
        }

        private bool _IsEnabled;
        [DisplayName("Enabled")]
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                SetPropertyValue(nameof(IsEnabled), ref _IsEnabled, value);
            }
        }

        private string _Description;
        /// <summary>
        /// Size(100) sets the column length, and the matrix item rejects longer names before
        /// assigning them.
        /// </summary>
        [Size(100)]
        [DisplayName("Display Name")]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                SetPropertyValue(nameof(Description), ref _Description, value);
            }
        }

        private LandingCostProportional _Proportional;
        public LandingCostProportional Proportional
        {
            get { return _Proportional; }
            set { SetPropertyValue<LandingCostProportional>(nameof(Proportional), ref _Proportional, value); }
        }

        private bool _IsInForeignCurrency;
        [XafDisplayName("In Foreign Currency")]
        public bool IsInForeignCurrency
        {
            get { return _IsInForeignCurrency; }
            set { SetPropertyValue(nameof(IsInForeignCurrency), ref _IsInForeignCurrency, value); }
        }
    }
}
