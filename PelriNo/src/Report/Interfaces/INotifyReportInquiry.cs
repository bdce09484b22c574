using System;

namespace PelriNo.Report.Interfaces
{
    /// <summary>
    /// A report filter that runs an inquiry and tells its listeners before it does.
    /// </summary>
    public interface INotifyReportInquiry
    {
        event EventHandler<EventArgs> InquiryBegin;
    }
}
