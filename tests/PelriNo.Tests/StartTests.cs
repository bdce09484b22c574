using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsTheModulesUpdatesTheDatabaseAndLogsOn()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            Assert.Contains(application.Modules, m => m is PelriNo.Base.PelriNoModule);
            Assert.Contains(application.Modules, m => m is DevExpress.ExpressApp.Validation.ValidationModule);
            Assert.Equal(PelriNoWinApplication.AdminUserName, SecuritySystem.CurrentUserName);
            Assert.NotNull(SecuritySystem.CurrentUserId);
        }

        [Fact]
        public void AnOptionIsReadThroughGlobalData()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace objectSpace = application.CreateObjectSpace();
            PelriNo.BO.Maint.SystemData.SetSystemData(((DevExpress.ExpressApp.Xpo.XPObjectSpace)objectSpace).Session, "CountryCode", "PH");
            objectSpace.CommitChanges();
            Assert.Equal("PH", PelriNo.Sys.GlobalData.CountryCode);
        }
    }
}
