using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.Maint;

namespace PelriNo.Sys
{
    /// <summary>
    /// System option values by code, as SystemData stores them. A code not yet cached is read
    /// from the database through the application, and the value (null included) is kept until
    /// Clear.
    /// </summary>
    public class SystemDataCache
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string this[string systemDataCode]
        {
            get
            {
                string value;
                if (!_values.TryGetValue(systemDataCode, out value))
                {
                    value = Load(systemDataCode);
                    _values[systemDataCode] = value;
                }
                return value;
            }
            set { _values[systemDataCode] = value; }
        }

        public bool Contains(string systemDataCode)
        {
            return _values.ContainsKey(systemDataCode);
        }

        public void Clear()
        {
            _values.Clear();
        }

        private static string Load(string systemDataCode)
        {
            XafApplication application = GlobalData.Application;
            if (application == null) return null;
            using (IObjectSpace os = application.CreateObjectSpace(typeof(SystemData)))
            {
                return SystemData.GetSystemData<string>(((XPObjectSpace)os).Session, systemDataCode);
            }
        }
    }
}
