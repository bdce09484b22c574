using System;
using System.Linq;
using System.Text;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.BO.Report
{
    /// <summary>
    /// A report layout kept in the database. Layouts saved by users have no PredefinedReportType;
    /// the parameters type is stored by its full name.
    /// </summary>
    public class SysaVelReportData : XPBaseObject, ISysaVelReportData, IReportDataV2
    {
        public SysaVelReportData(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>(nameof(Id)); }
            set { SetPropertyValue(nameof(Id), value); }
        }

        public string DisplayName
        {
            get { return GetPropertyValue<string>(nameof(DisplayName)); }
            set { SetPropertyValue(nameof(DisplayName), value); }
        }

        [Size(SizeAttribute.Unlimited)]
        public byte[] Content
        {
            get { return GetPropertyValue<byte[]>(nameof(Content)); }
            set { SetPropertyValue(nameof(Content), value); }
        }

        /// <summary>
        /// The layout content as text (the layout is stored as UTF-8 XML).
        /// </summary>
        [NonPersistent]
        public string XmlContent
        {
            get { return Content == null ? null : Encoding.UTF8.GetString(Content); }
            set { Content = value == null ? null : Encoding.UTF8.GetBytes(value); }
        }

        [Size(512)]
        public string ParametersObjectTypeName
        {
            get { return GetPropertyValue<string>(nameof(ParametersObjectTypeName)); }
            set { SetPropertyValue(nameof(ParametersObjectTypeName), value); }
        }

        /// <summary>
        /// The type named by ParametersObjectTypeName among the loaded assemblies; null when none.
        /// </summary>
        [NonPersistent]
        public Type ParametersObjectType
        {
            get
            {
                string name = ParametersObjectTypeName;
                return string.IsNullOrEmpty(name) ? null : AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            }
            set { ParametersObjectTypeName = value?.FullName; }
        }

        [Size(512)]
        public string PredefinedReportType
        {
            get { return GetPropertyValue<string>(nameof(PredefinedReportType)); }
            set { SetPropertyValue(nameof(PredefinedReportType), value); }
        }
    }
}
