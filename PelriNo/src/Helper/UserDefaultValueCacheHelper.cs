/*
 * Stores and reads one UserDefaultValues object through a DevExpress value manager; all three
 * methods look up the same key, so what SetCache stores is what GetCache returns until ClearCache
 * sets it to null.
 */
using DevExpress.Persistent.Base;

namespace PelriNo.Helper {
    public static class UserDefaultValueCacheHelper {
        internal static UserDefaultValues GetCache() {
            var valueManager = ValueManager.GetValueManager<UserDefaultValues>("Application_UserDefaultValues");
            // After ClearCache this is null until SetCache runs again.
            return valueManager.Value;
        }

        internal static void SetCache(UserDefaultValues values) {
            var valueManager = ValueManager.GetValueManager<UserDefaultValues>("Application_UserDefaultValues");
            valueManager.Value = values;
        }

        public static void ClearCache() {            
            var valueManager = ValueManager.GetValueManager<UserDefaultValues>("Application_UserDefaultValues");
            valueManager.Value = null;
        }
    }
}
