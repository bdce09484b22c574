using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Member by which reports find the marked class's objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ShowInReportKeyAttribute : Attribute
    {
        public string MemberName { get; private set; }

        public ShowInReportKeyAttribute(string memberName)
        {
            MemberName = memberName;
        }
    }
}
