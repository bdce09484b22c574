/*
 * Row set with a settable owner object and a features filter.
 */
namespace SYSAVEL.ERP.Sys.Plugin.Interfaces
{
    public interface IFeaturedObject : IDbSetBase
    {
        object Owner { get; set; }
        Common.FeaturesFilter FeaturesFilter { get; }
    }
}
