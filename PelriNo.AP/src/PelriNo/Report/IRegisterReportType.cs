using System;

namespace PelriNo.Report
{
    /// <summary>
    /// Takes the filter type that prints the list (listing) or the documents (batch) of an object
    /// type.
    /// </summary>
    public interface IRegisterReportType
    {
        void RegisterListReport(Type objectType, Type filterType);
        void RegisterDetailReport(Type objectType, Type filterType);
    }
}
