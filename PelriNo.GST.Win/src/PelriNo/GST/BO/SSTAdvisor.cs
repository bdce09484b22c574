using DevExpress.Xpo;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Wizard object run before a new SST return: the same taxable period as the GST advisor's,
    /// under its own type so the SST wizard has its own view.
    /// </summary>
    [NonPersistent]
    public class SSTAdvisor : GSTAdvisor
    {
        public SSTAdvisor(Session session) : base(session) { }
    }
}
