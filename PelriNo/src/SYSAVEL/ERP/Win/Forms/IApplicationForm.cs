using DevExpress.ExpressApp;

namespace SYSAVEL.ERP.Win.Forms
{
    /// <summary>
    /// A form that works with the running application once it is given it.
    /// </summary>
    public interface IApplicationForm
    {
        void Setup(XafApplication application);
    }
}
