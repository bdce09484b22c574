/*
 * When a UserDefaultReportFormats detail view saves, makes the current user's marked detail the
 * only default within that report form list. Each detail row that belongs to the current user and
 * is flagged IsDefault registers its report as the default in the report data collection for the
 * report's parameter type. It then clears IsDefault on that user's rows in every other report of
 * the same form list and commits again.
 */
using System;
using System.Security.Permissions;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using System.Collections.Generic;
using System.Collections;

namespace PelriNo.Maintenance.Controllers
{
    public class UserDefaultReportFormatViewController : ViewController<DetailView>
    {
        public UserDefaultReportFormatViewController()
            : base()
        {
            TargetObjectType = typeof(UserDefaultReportFormats);
            TargetViewType = ViewType.DetailView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectSpace.ObjectSaved += ObjectSpace_ObjectSaved;
        }

        private void ObjectSpace_ObjectSaved(object sender, ObjectManipulatingEventArgs e)
        {
            UserDefaultReportFormats userReportFormLayout = (UserDefaultReportFormats)View.CurrentObject;
            foreach (UserDefaultReportFormatDetails uf in userReportFormLayout.UserDefaultReportFormatDetailsCollection)
            {
                // Rows of other users are skipped, so their defaults are untouched.
                if (uf.User.Oid.Equals(SecuritySystem.CurrentUserId))
                {
                    // Looks up the header within this object space by the Id on the detail's back
                    // reference.
                    UserDefaultReportFormats userReportRecord = ObjectSpace.FindObject<UserDefaultReportFormats>(new BinaryOperator("Id", uf.UserDefaultReportFormat.Id));
                    if (uf.IsDefault)
                    {
                        PelriNo.BO.Report.SysaVelReportDataCollection reportCol = GetReportDataCollection(userReportRecord.Report.ParametersObjectType);
                        BO.Report.SysaVelReportDataContainer reportContainer = new BO.Report.SysaVelReportDataContainer(userReportRecord.Report);
                        reportCol.SetDefault(reportContainer, userReportRecord.Report.ParametersObjectType);
                        // The criteria select the same ReportFormList with a different Report, so
                        // the record just saved keeps its flag. Example: with reports A, B and C
                        // in one list and A saved as default, the current user's rows in B and C
                        // are set to false.
                        IList<UserDefaultReportFormats> userReportFormats = ObjectSpace.GetObjects<UserDefaultReportFormats>(CriteriaOperator.And(new BinaryOperator("ReportFormList", userReportFormLayout.ReportFormList.Id), new NotOperator(new BinaryOperator("Report", userReportFormLayout.Report.Id))));
                        // The cast relies on the XPO object space returning an XPCollection.
                        foreach (UserDefaultReportFormats existingUserReportFormat in (XPCollection<UserDefaultReportFormats>)userReportFormats)
                        {
                            foreach (UserDefaultReportFormatDetails existingUserDefaultReportFormatDetail in existingUserReportFormat.UserDefaultReportFormatDetailsCollection)
                            {
                                if (existingUserDefaultReportFormatDetail.User.Oid.Equals(SecuritySystem.CurrentUserId))
                                    existingUserDefaultReportFormatDetail.IsDefault = false;
                            }
                        }
                        // Saves the cleared flags; this runs once for each matching default row of
                        // the current user.
                        ObjectSpace.CommitChanges();
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.ObjectSaved -= ObjectSpace_ObjectSaved;
            base.OnDeactivated();
        }

        /// <summary>
        /// Builds a report collection for a parameter type. Types implementing IReportModel get a
        /// model container, with a filter object created from ReportType when none is set. Other
        /// types get a plain filter container. Reports are then loaded through a reports object
        /// space that is disposed once loading ends.
        /// </summary>
        private static BO.Report.SysaVelReportDataCollection GetReportDataCollection(Type parametersObjectType)
        {
            Sys.Interfaces.IReportFilterContainer filterContainer = default(Sys.Interfaces.IReportFilterContainer);

            if (typeof(SYSAVEL.ERP.Sys.Plugin.Interfaces.IReportModel).IsAssignableFrom(parametersObjectType))
            {
                Report.ReportModelContainer c = new Report.ReportModelContainer(parametersObjectType);
                if (c.FilterObject == null) c.FilterObject = Activator.CreateInstance(c.ReportType);
                filterContainer = c;
            }
            else
            {
                Report.ReportFilterContainer c = new Report.ReportFilterContainer(parametersObjectType);
                filterContainer = c;
            }
            BO.Report.SysaVelReportDataCollection reportDataCollection = new PelriNo.BO.Report.SysaVelReportDataCollection();
            using (IObjectSpace objSpace = DevExpress.ExpressApp.ReportsV2.ReportDataProvider.ReportObjectSpaceProvider.CreateObjectSpace(DevExpress.ExpressApp.ReportsV2.ReportDataProvider.ReportsStorage.ReportDataType))
            {
                reportDataCollection.LoadReports(filterContainer, objSpace);
            }
            return reportDataCollection;
        }


    }
}
