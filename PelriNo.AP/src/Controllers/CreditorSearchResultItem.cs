using DevExpress.ExpressApp.DC;

namespace PelriNo.AP.Controllers
{
    /// <summary>
    /// Non-persistent row of a supplier search; exported by APModule.
    /// </summary>
    [DomainComponent]
    public class CreditorSearchResultItem
    {
    }
}
