using DevExpress.Xpo;
using PelriNo.BO.Maint;

namespace SYSAVEL.ERP.BusinessObjects
{
    /// <summary>
    /// Reads a system setting's value (null when it is not set).
    /// </summary>
    public static class SystemDataHelper
    {
        public static object GetSystemValue(object systemDataCode)
        {
            using (var session = new Session())
                return SystemData.GetSystemData<string>(session, systemDataCode.ToString());
        }
    }
}
