using System;

namespace PelriNo.Report
{
    /// <summary>
    /// Database view whose rows fill the marked report data class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class VWNameAttribute : Attribute
    {
        public string ViewName { get; private set; }

        public VWNameAttribute(string viewName)
        {
            ViewName = viewName;
        }
    }
}
