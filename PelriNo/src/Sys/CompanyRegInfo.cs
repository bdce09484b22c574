using PelriNo.Sys.Interfaces;

namespace PelriNo.Sys
{
    /// <summary>
    /// Registration of this installation's company. The installation is not registered: it
    /// has no licence type and no transaction allowance of its own (zero gives the unregistered
    /// limit where postings are counted).
    /// </summary>
    public class CompanyRegInfo : IRegistrationInfo
    {
        public bool IsRegistered => false;

        public int TranxAllowed => 0;

        public string Type => null;
    }
}
