using System.Windows.Forms;
using DevExpress.ExpressApp;

namespace PelriNo.Base.Controllers
{
    /// <summary>
    /// Shows a detail view in a maximized window; subclasses set the object type it applies to.
    /// </summary>
    public class MaximizeDetailViewController : ViewController<DetailView>
    {
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            Window window = Frame as Window;
            if (window != null && window.Template is Form form)
                form.WindowState = FormWindowState.Maximized;
        }
    }
}
