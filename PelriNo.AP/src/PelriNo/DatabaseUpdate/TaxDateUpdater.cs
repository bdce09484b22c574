using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;

namespace PelriNo.DatabaseUpdate
{
    /// <summary>
    /// Gives documents without a tax date their document date. Subclasses map each table to its
    /// document date column.
    /// </summary>
    public abstract class TaxDateUpdater : ModuleUpdater
    {
        protected TaxDateUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        protected abstract Dictionary<string, string> GetUpdateFields();

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();
            foreach (KeyValuePair<string, string> field in GetUpdateFields())
                ExecuteNonQueryCommand(string.Format("UPDATE {0} SET TaxDate = {1} WHERE TaxDate IS NULL", field.Key, field.Value), true);
        }
    }
}
