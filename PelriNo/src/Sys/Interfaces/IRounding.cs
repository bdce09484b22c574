using System;
using DevExpress.Xpo;

namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Rounding of a value to the precision the settings give for ObjectType.
    /// </summary>
    public interface IRounding
    {
        Type ObjectType { get; set; }

        decimal Roundup(Session session, decimal value);
    }
}
