// Stand-in for the vendor's Windows application host (DevExpress.ExpressApp.Win): shows the
// program's main window. Written from its callers in this repository.
using System.Windows.Forms;

namespace DevExpress.ExpressApp.Win
{
    public class WinApplication : XafApplication
    {
        public Form MainWindow { get; private set; }

        public virtual void Start()
        {
            MainWindow = new Form { Text = Title ?? ApplicationName, Width = 1024, Height = 700 };
            Application.Run(MainWindow);
        }
    }
}
