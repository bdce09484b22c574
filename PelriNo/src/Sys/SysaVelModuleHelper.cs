using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.Sys
{
    /// <summary>
    /// Answers whether a licensed module or edition is available. This installation holds no
    /// licence, so every check answers as an unlicensed installation: no module is enabled and it
    /// is neither a free edition nor a starter pack.
    /// </summary>
    public static class SysaVelModuleHelper
    {
        public static bool IsModuleEnabled(ModuleValue module, ModuleType moduleType = ModuleType.Standard)
        {
            return false;
        }

        public static bool IsModuleEnabled(ModuleValue2 module, ModuleType moduleType = ModuleType.Standard)
        {
            return false;
        }

        public static bool IsModuleEnabled(ModuleValue3 module, ModuleType moduleType = ModuleType.Standard)
        {
            return false;
        }

        public static bool IsFreeEdition()
        {
            return false;
        }

        public static bool IsStarterPack()
        {
            return false;
        }
    }
}
