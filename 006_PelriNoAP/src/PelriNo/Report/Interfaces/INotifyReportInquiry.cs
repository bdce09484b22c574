// TEMPORARY: belongs to h-core (003 PelriNo.Report.Interfaces; 005 uses it too)
using System;

namespace PelriNo.Report.Interfaces
{
    /// <summary>
    /// An inquiry filter that tells when it starts to fetch its result.
    /// </summary>
    public interface INotifyReportInquiry
    {
        event EventHandler<EventArgs> InquiryBegin;
    }
}
