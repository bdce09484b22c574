using System;

namespace PelriNo.Interfaces
{
    /// <summary>
    /// Records that support send Documents via batch email.
    /// </summary>
    public interface ISupportBatchEmail
    {
        /// <summary>
        /// Company.
        /// </summary>
        ICompany Company { get; }

        /// <summary>
        /// System Unique Key(Guid).
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Document Number.
        /// </summary>
        string Code { get; }
    }
}
