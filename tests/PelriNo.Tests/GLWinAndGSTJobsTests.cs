using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class GLWinAndGSTJobsTests
    {
        [Fact]
        public void StartLoadsTheGLAndGSTWindowsModules()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            Assert.Contains(application.Modules, m => m is PelriNo.GL.Win.GLWinModule);
            Assert.Contains(application.Modules, m => m is PelriNo.GST.Win.GSTWinModule);
            Assert.Contains(typeof(PelriNo.GST.Win.Controllers.RecoverBadDebtKnockoffItemsViewControllerV2), application.ControllerTypes);
        }
    }
}
