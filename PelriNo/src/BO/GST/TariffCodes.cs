using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys.Security;
using System;
using System.ComponentModel;

namespace PelriNo.BO.GST
{
    /// <summary>
    /// A customs tariff code that sales, purchase and journal lines can carry for tax reporting.
    /// </summary>
    [DefaultProperty(nameof(TariffCode))]
    [DefaultPermissions("Read")]
    public class TariffCodes : XPBaseObject
    {
        private Guid _Id;
        private String _TariffCode;

        [DevExpress.Xpo.Key(true), VisibleInLookupListView(false), VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id { get { return _Id; } set { SetPropertyValue(nameof(Id), ref _Id, value); } }

        public String TariffCode { get { return _TariffCode; } set { SetPropertyValue(nameof(TariffCode), ref _TariffCode, value); } }

        public TariffCodes(Session session) : base(session) { }
    }
}
