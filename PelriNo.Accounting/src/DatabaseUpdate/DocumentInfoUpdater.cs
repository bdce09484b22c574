/*
 * Before the schema update, databases at version 2015.1.3.9 or below have their DocumentInfo table
 * dropped if it exists. This lets the schema update build it again from the current persistent
 * class.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using System;

namespace PelriNo.Accounting.DatabaseUpdate
{
    public class DocumentInfoUpdater : ModuleUpdater
    {
        public DocumentInfoUpdater(IObjectSpace objectSpace, Version currentDBVersion) :
			base(objectSpace, currentDBVersion) {
		}
		
		public override void UpdateDatabaseBeforeUpdateSchema()
		{
            if (CurrentDBVersion <= new Version("2015.1.3.9"))
            {
                if (IsTableExists("DocumentInfo")) DropTable("DocumentInfo", false);
            }
            base.UpdateDatabaseBeforeUpdateSchema();
        }
    }
}
