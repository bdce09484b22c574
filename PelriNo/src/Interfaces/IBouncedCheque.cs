/*
 * A settable flag and a date for a bounced cheque. BouncedChequeDate is a non-nullable DateTime,
 * so it holds a value even when the flag is false.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using System;

namespace PelriNo.Interfaces
{
    [DomainComponent]
    public interface IBouncedCheque
    {
        bool IsBouncedCheque { get; set; }
        DateTime BouncedChequeDate { get; set; }
    }
}
