/*
 * Module updater that the framework runs for the GL Windows module when the database is updated.
 * It adds no data of its own. Both its constructor and its override only hand off to the base
 * ModuleUpdater. GLWinModule.GetModuleUpdaters creates one instance per update run, passing the
 * object space and the version read from the database.
 */
using System;
using DevExpress.ExpressApp;
using PelriNo.GL;
using DevExpress.ExpressApp.Updating;
using PelriNo.Sys;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using SYSAVEL.ERP.BusinessObjects;
using DevExpress.ExpressApp.TreeListEditors;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.DB;
using DevExpress.Persistent.BaseImpl;
using PelriNo.Interfaces;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Layout;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors;
using DevExpress.ExpressApp.Win.Layout;
using PelriNo.Sys.Helpers;
using SYSAVEL.ERP.Reports.GL.Files.Master;

namespace PelriNo.GL.Win.DatabaseUpdate
{
    /// <summary>
    /// Updates system database
    /// </summary>
    public class Updater : DevExpress.ExpressApp.Updating.ModuleUpdater
    {
        #region Constructor

        /// <summary>
        /// The object space and the database version pass straight to the base class, which uses
        /// them during the update.
        /// </summary>
        public Updater(IObjectSpace objectSpace, Version currentDBVersion) :
            base(objectSpace, currentDBVersion)
        {
        }

        #endregion Constructor

        #region UpdateDatabaseAfterUpdateSchema
        /// <summary>
        /// No module-specific data changes happen after the schema update, so the result is
        /// whatever the base class does.
        /// </summary>
        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();
        }
        #endregion
    }
}
