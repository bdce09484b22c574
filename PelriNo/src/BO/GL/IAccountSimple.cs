/*
 * Read-only view of an account: two ids, code, description, an optional parent id and its SAType
 * code.
 */
using PelriNo.Common;
using System;

namespace PelriNo.BO.GL
{
    public interface IAccountSimple
    {
        System.Guid Id { get; }
        System.Guid AccountId { get; }
        string AccountCode { get; }
        string Description { get; }
        System.Guid? ParentId { get; }
        SAType SACode { get; }
    }
}
