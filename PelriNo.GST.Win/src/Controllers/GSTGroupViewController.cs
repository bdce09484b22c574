/*
 * Adds four single-selection actions to views of GSTGroupProfile: a GST return, a GST details
 * report, a refresh of the stored database versions of the group's companies, and GAF generation.
 * The two report actions first refresh the versions and commit them through UpdateDbVersions, then
 * call CheckDbVersion. That check compares every company's stored version with the version of the
 * database behind the group's session. A mismatch throws a UserFriendlyException before any report
 * or return view opens.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.GST;
using PelriNo.GST.BO;
using PelriNo.GST.Win.Reports;
using PelriNo.Report;
using PelriNo.Report.Helpers;
using PelriNo.Sys.Helpers;
using PelriNo.Xpo;
using System;
using System.Linq;

namespace PelriNo.GST.Win.Controllers {
    public class GSTGroupViewController : ViewController {

        private SimpleAction _ActionGSTReturn;
        private SimpleAction _ACtionGSTDetails;
        private SimpleAction _ActionUpdateDbVersions;
        private SimpleAction _ActionGenerateGAF;
        public GSTGroupViewController() {

            // Restricts the controller to views whose objects are GSTGroupProfile, which every
            // handler casts View.CurrentObject to.
            this.TargetObjectType = typeof(GSTGroupProfile);

            this._ActionGSTReturn = new SimpleAction(this, "GST_Group_GST_Return", DevExpress.Persistent.Base.PredefinedCategory.Reports) {
                ImageName = "BO_Report",
                Caption = "GST Return",
                SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireSingleObject
            };
            this._ActionGSTReturn.Execute += _ActionGSTReturn_Execute;

            this._ACtionGSTDetails = new SimpleAction(this, "GST_Group_GST_Details", DevExpress.Persistent.Base.PredefinedCategory.Reports) {
                ImageName = "BO_Report",
                Caption = "GST Details",
                SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireSingleObject
            };
            this._ACtionGSTDetails.Execute += _ACtionGSTDetails_Execute;


            // The confirmation text warns about connection strings because the refresh writes a
            // database version onto each company of the group.
            this._ActionUpdateDbVersions = new SimpleAction(this, "Refresh Databases Version", DevExpress.Persistent.Base.PredefinedCategory.Search) {
                ConfirmationMessage = "Please make sure all the connection string you specified is correct.\r\nDo you want to continue?",
                ImageName = "Action_Search",
                SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireSingleObject,
                ToolTip = "Refresh database version of all companies"
            };
            this._ActionUpdateDbVersions.Execute += _ActionUpdateDbVersions_Execute;


            this._ActionGenerateGAF = new SimpleAction(this, "Generate GAF", DevExpress.Persistent.Base.PredefinedCategory.Reports) {
                ImageName = "ExportToXML",
                SelectionDependencyType = SelectionDependencyType.RequireSingleObject
            };
            this._ActionGenerateGAF.Execute += _ActionGenerateGAF_Execute;
        }

        /// <summary>
        /// The GAF object is built from the group's Id alone and shown as a root detail view in a
        /// new object space, so it is not tied to this view's object space.
        /// </summary>
        private void _ActionGenerateGAF_Execute(Object sender, SimpleActionExecuteEventArgs e) {
            var group = View.CurrentObject as GSTGroupProfile;

            var session = ((DevExpress.ExpressApp.Xpo.XPObjectSpace)this.ObjectSpace).Session;
            var os = (DevExpress.ExpressApp.IObjectSpace)Application.CreateObjectSpace();

            var generateGAF = new GenerateGAF(group.Id);

            e.ShowViewParameters.CreatedView = Application.CreateDetailView((DevExpress.ExpressApp.IObjectSpace)os, generateGAF, isRoot: true);
        }

        private void _ActionUpdateDbVersions_Execute(Object sender, SimpleActionExecuteEventArgs e) {
            UpdateDbVersions();
        }

        /// <summary>
        /// The group's UpdateDbVersions changes the companies, and SetModified plus CommitChanges
        /// store those changes through this view's object space.
        /// </summary>
        private void UpdateDbVersions() {
            var item = View.CurrentObject as GSTGroupProfile;

            item.UpdateDbVersions();

            ObjectSpace.SetModified(item.Companies);
            ObjectSpace.CommitChanges();
        }

        /// <summary>
        /// Refreshing versions before CheckDbVersion makes the check compare the current values
        /// rather than earlier stored ones; a mismatch stops here and the report filter form never
        /// opens.
        /// </summary>
        private void _ACtionGSTDetails_Execute(Object sender, SimpleActionExecuteEventArgs e) {
            UpdateDbVersions();
            CheckDbVersion();
            var item = View.CurrentObject as GSTGroupProfile;
            var rpt = new GSTGroup_GSTDetail();
            rpt.SetGSTGroup(item);

            ReportServiceHelper.ShowReportFilterForm(rpt, false);
        }

        private void _ActionGSTReturn_Execute(object sender, SimpleActionExecuteEventArgs e) {
            UpdateDbVersions();
            CheckDbVersion();

            var item = View.CurrentObject as GSTGroupProfile;

            if(item != null) {
                // A new object space is used for the return, so the group is reloaded into it by
                // key, because an object can belong to only one object space.
                var os = Application.CreateObjectSpace();
                var tapReturn = os.CreateObject<TaxReturns>();
                tapReturn.GSTGroup = os.GetObjectByKey<GSTGroupProfile>(item.Id);

                ViewHelper.ShowDetailView(os, tapReturn);
            }
        }

        /// <summary>
        /// Reads the version of the database reached through the group's own session. It then finds
        /// the first company whose stored DbVersion differs from it. For example, if the current
        /// version is 5 and one company holds 4, the exception names that company with version 4.
        /// </summary>
        private void CheckDbVersion() {
            var item = View.CurrentObject as GSTGroupProfile;
            var sessin = item.Session;

            var conn = ConnectionHelper.GetSqlConnectionString(sessin);

            var currentVersion = PelriNo.Sys.Helpers.DbVersionHelper.GetDbVersion(conn);

            var differentDbCompany = item.Companies.Where(o => o.DbVersion != currentVersion).FirstOrDefault();

            if(differentDbCompany != null) {
                throw new UserFriendlyException($"Database [{differentDbCompany.CompanyName}::{differentDbCompany.DbVersion}] is not consistent with current database version {currentVersion}");
            }
        }

        public SimpleAction ActionGSTReturn {
            get {
                return _ActionGSTReturn;
            }
        }

        public SimpleAction ActionGSTDetails {
            get {
                return _ACtionGSTDetails;
            }
        }

        public SimpleAction ActionUpdateDbVersions {
            get {
                return _ActionUpdateDbVersions;
            }
        }
    }
}
