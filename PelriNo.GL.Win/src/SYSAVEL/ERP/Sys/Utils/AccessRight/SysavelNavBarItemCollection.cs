using System.Collections.Generic;
using System.Linq;

namespace SYSAVEL.ERP.Sys.Utils.AccessRight
{
    /// <summary>
    /// The links of a navigation bar, also found by their item's name.
    /// </summary>
    public class SysavelNavBarItemCollection : List<SysavelNavBarItem>
    {
        public SysavelNavBarItem this[string name] => this.FirstOrDefault(o => o.BarItem.Name == name);
    }
}
