using System;

namespace PelriNo.Report
{
    /// <summary>
    /// Database function whose rows fill the marked report data class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class FuncNameAttribute : Attribute
    {
        public string FuncName { get; private set; }

        public FuncNameAttribute(string funcName)
        {
            FuncName = funcName;
        }
    }
}
