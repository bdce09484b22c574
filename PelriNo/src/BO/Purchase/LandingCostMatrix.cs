/*
 * Holds an in-memory grid for editing landing cost settings, with one row for each
 * LandingCostMatrixItemType value. Its four columns, CostA to CostD, each map to a
 * LandingCostSettings record whose ApplyTo holds that column's name. The constructor builds the
 * rows with default values. ReadValues loads every setting visible to the session and fills the
 * rows from them. WriteValues copies the row values back into settings objects, creating any that
 * are missing, and commits nothing itself.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using System.Collections.Generic;
using System;
using DevExpress.ExpressApp.DC;
using System.Linq;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.Data.Linq;
using DevExpress.Xpo.Metadata;

namespace PelriNo.BO.Purchase
{
    [NonPersistent]
    [DomainComponent]
    public class LandingCostMatrix : PersistentBase
    {
        public LandingCostMatrix(Session session) : base(session) 
        {
            // Rows exist as soon as the object is built, so ReadValues and WriteValues always have
            // rows to iterate.
            PopulateMatrixItems();
        }

        private IList<LandingCostSettings> _LandingCostSettings;
        [Browsable(false)]
        public IList<LandingCostSettings> LandingCostSettings
        {
            get { return _LandingCostSettings; }
        }

        private IList<LandingCostMatrixItem> _LandingCostMatrixItems;
        public IList<LandingCostMatrixItem> MatrixItems
        {
            get { return _LandingCostMatrixItems; }
        }

        // Updates _LandingCostMatrixItems.
        // Applies LandingCostSettings.
        public void ReadValues()
        {
            // QueryInTransaction also returns objects created in this session but not yet
            // committed. The resulting list replaces any list kept from an earlier read or write.
            _LandingCostSettings = XPQueryExtensions.QueryInTransaction<LandingCostSettings>(Session).Select(o => o).ToList();

            foreach (LandingCostMatrixItem landingCostMatrixItem in _LandingCostMatrixItems)
            {
                if (_LandingCostSettings == null)
                    landingCostMatrixItem.ResetValues();
                else
                    landingCostMatrixItem.ReadValues(_LandingCostSettings);
            }
        }

        // Update _LandingCostMatrix
        // Not from DB!
        public void PopulateMatrixItems() 
        {
            _LandingCostMatrixItems = new BindingList<LandingCostMatrixItem>();
            // Enum.GetValues returns the values sorted by their numeric value, so the row order
            // follows the enum's numbers.
            foreach (LandingCostMatrixItemType itemType in Enum.GetValues(typeof(LandingCostMatrixItemType)))
            {
                LandingCostMatrixItem item = new LandingCostMatrixItem(Session, itemType);
                _LandingCostMatrixItems.Add(item);
            }
        }

        // Gets data from Matrix items and writes the data into _LandingCostSettings.
        // Not to database
        public void WriteValues()
        {
            // Builds the settings list only when ReadValues has not already set one, so values
            // read earlier are written back into the same objects.
            PopulateLandingCosts();

            foreach (LandingCostMatrixItem matrixItem in this.MatrixItems)
            {
                matrixItem.WriteValues(_LandingCostSettings);
            }
        }

        private void PopulateLandingCosts()
        {
            if (_LandingCostSettings == null)
            {
                _LandingCostSettings = new BindingList<LandingCostSettings>();

                // These strings must equal the CostA to CostD property names on
                // LandingCostMatrixItem, because ReadValueCore looks members up by ApplyTo.
                string[] costABCDs = new string[] { "CostA", "CostB", "CostC", "CostD" };
                foreach (string type in costABCDs)
                {
                    // Reuses the first stored record with this ApplyTo if there is one; otherwise
                    // it creates a new record in the session for that column.
                    LandingCostSettings costSetting = XPQueryExtensions.QueryInTransaction<LandingCostSettings>(this.Session).Where(o => o.ApplyTo == type).FirstOrDefault();
                    if (costSetting == null)
                        costSetting = new LandingCostSettings(this.Session) { ApplyTo = type };

                    _LandingCostSettings.Add(costSetting);
                }
            }
        }
    }
}
