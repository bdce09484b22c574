using System;

namespace PelriNo.BO.Report
{
    /// <summary>
    /// A stored report layout: its name, the filter (parameters) type it prints for and its
    /// layout content.
    /// </summary>
    public interface ISysaVelReportData
    {
        Guid Id { get; }

        string DisplayName { get; }

        Type ParametersObjectType { get; }

        byte[] Content { get; set; }
    }
}
