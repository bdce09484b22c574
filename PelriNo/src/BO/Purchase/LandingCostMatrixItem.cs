/*
 * Represents one row of the landing cost matrix. The row's ItemType decides which
 * LandingCostSettings field its four CostA to CostD cells stand for: IsEnabled, Description,
 * Proportional or IsInForeignCurrency. ReadValues copies that field from each setting into the
 * cell named by the setting's ApplyTo. WriteValues does the reverse, finding or creating one
 * setting per cell in the list it is given. Because that list is kept, any records created here
 * are added to the caller's list.
 */
using DevExpress.Xpo;
using System.Collections.Generic;
using PelriNo.Sys;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using System.Linq;
using System.ComponentModel;

namespace PelriNo.BO.Purchase
{
    [NonPersistent]
    [DomainComponent]
    public class LandingCostMatrixItem : PersistentBase
    {
        /// <summary>
        /// Raised after each written cell with a null property name, which tells binding clients
        /// that every property may have changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the list passed to ReadValues or WriteValues, so records added here also appear in
        /// the owning matrix's list.
        /// </summary>
        private IList<LandingCostSettings> _LandingCostSettings;
        public LandingCostMatrixItem(Session session, LandingCostMatrixItemType itemType) : base(session)
        {
            // Set before ResetValues runs, because ResetValues reads ItemType to choose the
            // defaults.
            _ItemType = itemType;
            this.ResetValues();
        }

        private readonly LandingCostMatrixItemType _ItemType;
        public LandingCostMatrixItemType ItemType
        {
            get { return _ItemType; }
        }

        private object _CostA;
        /// <summary>
        /// Holds a bool, a string or a LandingCostProportional depending on ItemType;
        /// WriteValueCore casts it back, so a value of another type makes that cast fail.
        /// </summary>
        public object CostA
        {
            get { return _CostA; }
            set { SetPropertyValue(nameof(CostA), ref _CostA, value); }
        }

        private object _CostB;
        public object CostB
        {
            get { return _CostB; }
            set { SetPropertyValue(nameof(CostB), ref _CostB, value); }
        }

        private object _CostC;
        public object CostC
        {
            get { return _CostC; }
            set { SetPropertyValue(nameof(CostC), ref _CostC, value); }
        }

        private object _CostD;
        public object CostD
        {
            get { return _CostD; }
            set { SetPropertyValue(nameof(CostD), ref _CostD, value); }
        }

        // Populate the item properties (_CostA, ...) with existing records from the datasource.

        // Update matrix row
        #region Misc
        public void ReadValues(IList<LandingCostSettings> landingCostSettings)
        {
            _LandingCostSettings = landingCostSettings;
            // A null list resets the cells to their defaults instead of keeping earlier values.
            if (_LandingCostSettings != null)
            {
                foreach (LandingCostSettings landingCostSetting in _LandingCostSettings)
                {
                    // ReadValueCore skips any setting whose ApplyTo names no member of this class.
                    ReadValueCore(landingCostSetting);
                }
            }
            else
                this.ResetValues();
        }

        public void ResetValues()
        {
            // Assigns the backing fields directly, bypassing SetPropertyValue, so no change
            // notification is raised. DisplayName has no case here, so its cells keep their
            // current values, which are null on a new row.
            object defaultValue = null;
            switch (this.ItemType)
            {
                case LandingCostMatrixItemType.EnableCost:
                    _CostD = _CostC = _CostB = _CostA = defaultValue = false;
                    break;
                case LandingCostMatrixItemType.Proportional:
                    _CostD = _CostC = _CostB = _CostA = defaultValue = LandingCostProportional.NonApplicable;
                    break;
                case LandingCostMatrixItemType.InForeignCurrency:
                    _CostD = _CostC = _CostB = _CostA = defaultValue = false;
                    break;
            }
        }
        #endregion

        // Update _LandingCostMatrixItems
        // Updates _LandingCostSettings
        // Not to database
        #region Misc
        public void WriteValues(IList<LandingCostSettings> landingCostSettings)
        {
            _LandingCostSettings = landingCostSettings;

            // The names must match the ApplyTo strings the matrix uses, so that an existing record
            // is found rather than a second one created.
            this.WriteValue("CostA", this.CostA);
            this.WriteValue("CostB", this.CostB);
            this.WriteValue("CostC", this.CostC);
            this.WriteValue("CostD", this.CostD);
        }

        private void WriteValue(string applyTo, object value)
        {
            LandingCostSettings dataItem = this.EnsureDataObjectExists(applyTo);
            this.WriteValueCore(dataItem, value);
        }

        private LandingCostSettings EnsureDataObjectExists(string applyTo)
        {
            // Takes the first match; if none exists, a new record is created in the session and
            // appended to the shared list.
            LandingCostSettings dataItem = _LandingCostSettings.Where(o => o.ApplyTo == applyTo).FirstOrDefault();
            if (dataItem == null)
            {
                dataItem = new LandingCostSettings(this.Session) { ApplyTo = applyTo };
                _LandingCostSettings.Add(dataItem);
            }

            return dataItem;
        }

        // Not to database
        private void WriteValueCore(LandingCostSettings dataItem, object value)
        {
            switch (this.ItemType)
            {
                case LandingCostMatrixItemType.EnableCost:
                    // The cast throws if the cell holds null or any value that is not a bool.
                    dataItem.IsEnabled = (bool)value;
                    break;
                case LandingCostMatrixItemType.DisplayName:
                    // The limit matches Size(100) on Description: a 100-character name passes and
                    // a 101-character name throws.
                    if (value is string && (value as string).Length > 100)
                        throw new UserFriendlyException("Display Name cannot exceeds 100 characters.");

                    // Any value that is not a string, including null, stores null as the
                    // description.
                    dataItem.Description = value as string;
                    break;
                case LandingCostMatrixItemType.Proportional:
                    dataItem.Proportional = (LandingCostProportional)value;
                    break;
                case LandingCostMatrixItemType.InForeignCurrency:
                    dataItem.IsInForeignCurrency = (bool)value;
                    break;
            }

            // Have to call manually because [DomainComponent] and [NonPersistent]
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(null));
            }
        }

        private void ReadValueCore(LandingCostSettings dataItem)
        {
            // ApplyTo is used as a member name; for example, "CostB" resolves to this class's
            // CostB property.
            DevExpress.Xpo.Metadata.XPMemberInfo member = this.ClassInfo.FindMember(dataItem.ApplyTo);
            if (member == null)
                return;

            // A DisplayName row receives the Description string, and each other row type receives
            // its matching typed field.
            switch (this.ItemType)
            {
                case LandingCostMatrixItemType.EnableCost:
                        member.SetValue(this, dataItem.IsEnabled);
                    break;
                case LandingCostMatrixItemType.DisplayName:
                        member.SetValue(this, dataItem.Description);
                    break;
                case LandingCostMatrixItemType.Proportional:
                        member.SetValue(this, dataItem.Proportional);
                    break;
                case LandingCostMatrixItemType.InForeignCurrency:
                        member.SetValue(this, dataItem.IsInForeignCurrency);
                    break;
            }
        }

        #endregion
    }
}
