/*
 * Read-only view of an amount to knock off: its reference id, owning account document, GL account,
 * amounts in document and local currency, project and XPO session.
 */
using System;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.Others;

namespace PelriNo.Interfaces
{
    public interface IKnockoffObject
    {
        Guid KnockoffRefId { get; }
        IAccountDoc Doc { get; }
        GLAccount KnockoffAccount { get; }
        decimal Amount { get; }
        decimal AmountLocal { get; }
        Project Project { get; }
        DevExpress.Xpo.Session Session { get; }
    }
}
