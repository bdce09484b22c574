/*
 * Keeps one helper per XafApplication and lists the stored report layouts whose parameters type is
 * a given report type, as display-name and handle pairs sorted by display name. FindCacheInstance
 * is the only way to get a helper, since the constructor is private. GetReports opens a fresh
 * object space on each call, so only the helpers themselves are kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using PelriNo.BO.Report;

namespace PelriNo.Report.Core
{
    /// <summary>
    /// The in-place reports of an application: the stored layouts printed for a report type.
    /// </summary>
    public class SYSAVELInplaceReportsCacheHelper
    {
        /// <summary>
        /// Shared across threads. Entries are added but never removed, so each application passed
        /// in stays referenced here.
        /// </summary>
        private static readonly Dictionary<XafApplication, SYSAVELInplaceReportsCacheHelper> _instances = new Dictionary<XafApplication, SYSAVELInplaceReportsCacheHelper>();

        private readonly XafApplication _application;

        private SYSAVELInplaceReportsCacheHelper(XafApplication application)
        {
            _application = application;
        }

        public static SYSAVELInplaceReportsCacheHelper FindCacheInstance(XafApplication application)
        {
            // The lock makes the lookup and the add one step, so two threads asking for the same
            // application get the same helper.
            lock (_instances)
            {
                if (!_instances.TryGetValue(application, out SYSAVELInplaceReportsCacheHelper instance))
                    _instances[application] = instance = new SYSAVELInplaceReportsCacheHelper(application);
                return instance;
            }
        }

        /// <summary>
        /// The layouts whose parameters type is the report type, by name.
        /// </summary>
        public List<SYSAVELReportDataInfo> GetReports(Type targetObjectType, Type reportType)
        {
            using (IObjectSpace objectSpace = _application.CreateObjectSpace(typeof(SysaVelReportData)))
            {
                // The handle is the layout's Id as text, which SYSAVELReportsStorage parses back
                // into a Guid. ToList runs the query before the object space is disposed.
                return objectSpace.GetObjects<SysaVelReportData>(new BinaryOperator("ParametersObjectType", reportType))
                    .OrderBy(o => o.DisplayName)
                    .Select(o => new SYSAVELReportDataInfo { DisplayName = o.DisplayName, ReportContainerHandle = o.Id.ToString() })
                    .ToList();
            }
        }
    }
}
