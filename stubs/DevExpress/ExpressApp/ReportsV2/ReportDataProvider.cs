// Stand-in for the vendor's application framework (DevExpress.ExpressApp.ReportsV2): where report
// layouts are stored and the object spaces they are read in (the application's own store).
using System;
using System.Collections.Generic;

namespace DevExpress.ExpressApp.ReportsV2
{
    public static class ReportDataProvider
    {
        public static ReportObjectSpaceProvider ReportObjectSpaceProvider { get; set; }
        public static ReportStorage ReportsStorage { get; set; } = new ReportStorage();
    }

    /// <summary>The application's object space provider, asked for the object space of a report type.</summary>
    public class ReportObjectSpaceProvider : IObjectSpaceProvider
    {
        readonly IObjectSpaceProvider provider;
        public ReportObjectSpaceProvider(IObjectSpaceProvider provider) { this.provider = provider; }
        public IObjectSpace CreateObjectSpace(Type objectType) => provider.CreateObjectSpace();
        public IObjectSpace CreateObjectSpace() => provider.CreateObjectSpace();
        public IObjectSpace CreateUpdatingObjectSpace(bool allowUpdateSchema) => provider.CreateUpdatingObjectSpace(allowUpdateSchema);
        public void UpdateSchema(IEnumerable<Type> types) => provider.UpdateSchema(types);
    }

    public class ReportStorage
    {
        public Type ReportDataType { get; set; }
    }
}
