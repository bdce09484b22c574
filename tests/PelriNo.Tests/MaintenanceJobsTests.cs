using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.Maintenance;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class MaintenanceJobsTests
    {
        [Fact]
        public void StartLoadsTheMaintenanceModule()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            Assert.Contains(application.Modules, m => m is MaintModule);
        }
    }
}
