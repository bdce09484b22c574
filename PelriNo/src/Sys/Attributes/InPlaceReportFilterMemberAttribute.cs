using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Report filter member that the marked member fills when a report is printed in place.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class InPlaceReportFilterMemberAttribute : Attribute
    {
        public string FilterMemberName { get; private set; }

        public InPlaceReportFilterMemberAttribute(string filterMemberName)
        {
            FilterMemberName = filterMemberName;
        }
    }
}
