/*
 * Stores a tax group registration, with company name and registration number, that owns database
 * entries through the "GSTGroupProfile-Companies" association. The association is marked
 * Aggregated, so the entries belong to the group. UpdateDbVersions walks the entries and asks each
 * one with a usable connection string to refresh its stored version.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.GST
{
    [NavigationItem("GST")]
    [ImageName("Group")]
    [XafDisplayName("GST Group Registration")]
    [SysaVelModule(ModuleValue.Core | ModuleValue.GST)]
    [Country("MY;BN")]
    public class GSTGroupProfile : XPBaseObject
    {
        private string _CompanyName;
        private string _GSTRegNo;
        private System.Guid _Id;

        public GSTGroupProfile(Session session) : base(session)
        {

        }
        [Browsable(false), Key(true)]
        public System.Guid Id
        {
            get => _Id;
            set => SetPropertyValue(nameof(Id), ref _Id, value);
        }

        public string CompanyName
        {
            get => _CompanyName;
            set => SetPropertyValue(nameof(CompanyName), ref _CompanyName, value);
        }

        public string GSTRegNo
        {
            get => _GSTRegNo;
            set => SetPropertyValue(nameof(GSTRegNo), ref _GSTRegNo, value);
        }
        [Association("GSTGroupProfile-Companies"),Aggregated]
        public XPCollection<GSTDbItem> Companies
        {
            get { return GetCollection<GSTDbItem>(nameof(Companies)); }
        }
        
        public void UpdateDbVersions()
        {
            foreach (var item in Companies)
            {
                // Entries whose string is null, empty or whitespace are skipped and keep their
                // previous DbVersion.
                if (!string.IsNullOrWhiteSpace(item.ConnectionString))
                    item.UpdateDbVersion();
            }
        }
    }
}
