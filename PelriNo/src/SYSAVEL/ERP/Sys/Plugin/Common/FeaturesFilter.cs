using System.Collections.Generic;

namespace SYSAVEL.ERP.Sys.Plugin.Common
{
    /// <summary>
    /// The filters a featured data set applies, by field name: each value is a criteria string
    /// such as "ProjectId = '12'".
    /// </summary>
    public class FeaturesFilter
    {
        public Dictionary<string, string> Filters { get; } = new Dictionary<string, string>();
    }
}
