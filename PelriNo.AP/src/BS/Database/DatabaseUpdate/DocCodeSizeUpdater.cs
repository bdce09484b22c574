/*
 * Collects table and column pairs that subclasses register from their constructors, then after XAF
 * updates the schema issues one ALTER COLUMN per pair, making that column NVARCHAR(30) NULL;
 * registration has to happen before that method runs.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;

namespace BS.Database.DatabaseUpdate
{
    /// <summary>
    /// Widens the document code columns that subclasses name to the code size of 30 characters.
    /// </summary>
    public class DocCodeSizeUpdater : ModuleUpdater
    {
        private readonly List<KeyValuePair<string, string>> _CodeFields = new List<KeyValuePair<string, string>>();

        public DocCodeSizeUpdater(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        protected void AddCodeField(string tableName, string fieldName)
        {
            _CodeFields.Add(new KeyValuePair<string, string>(tableName, fieldName));
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();
            // Pairs run in the order added, and true is XAF's silent flag, so one failing column
            // does not stop the rest.
            foreach (KeyValuePair<string, string> field in _CodeFields)
                ExecuteNonQueryCommand(string.Format("ALTER TABLE {0} ALTER COLUMN {1} NVARCHAR(30) NULL", field.Key, field.Value), true);
        }
    }
}
