// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Updating): the base of the
// modules' database updaters, with the direct SQL steps they run through the object space's session.
using System;
using DevExpress.ExpressApp.Xpo;

namespace DevExpress.ExpressApp.Updating
{
    public class ModuleUpdater
    {
        public ModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion)
        {
            ObjectSpace = objectSpace;
            CurrentDBVersion = currentDBVersion;
        }

        public IObjectSpace ObjectSpace { get; }
        public Version CurrentDBVersion { get; }

        public virtual void UpdateDatabaseBeforeUpdateSchema() { }
        public virtual void UpdateDatabaseAfterUpdateSchema() { }

        /// <summary>Runs a statement on the store; with suppressExceptions a statement the store refuses is passed over.</summary>
        protected int ExecuteNonQueryCommand(string commandText, bool suppressExceptions)
        {
            try { return ((XPObjectSpace)ObjectSpace).Session.ExecuteNonQuery(commandText); }
            catch (Exception) when (suppressExceptions) { return 0; }
        }

        protected object ExecuteScalarCommand(string commandText, bool suppressExceptions)
        {
            try { return ((XPObjectSpace)ObjectSpace).Session.ExecuteScalar(commandText); }
            catch (Exception) when (suppressExceptions) { return null; }
        }

        protected void DropTable(string tableName, bool check) => ExecuteNonQueryCommand("DROP TABLE [" + tableName + "]", check);

        protected void DropColumn(string tableName, string columnName) =>
            ExecuteNonQueryCommand("ALTER TABLE [" + tableName + "] DROP COLUMN [" + columnName + "]", true);
    }
}
