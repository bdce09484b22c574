using DevExpress.ExpressApp.Win;

namespace PelriNo.Win
{
    /// <summary>The program's own application: its name and the modules it loads.</summary>
    public class PelriNoWinApplication : WinApplication
    {
        public PelriNoWinApplication()
        {
            ApplicationName = "PelriNo";
            Title = "PelriNo";
        }
    }
}
