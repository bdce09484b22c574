/*
 * Two XAF domain components model billing approval. IBillingApprovalControl is the owning side: it
 * has net totals with local counterparts, a nullable approved total, approval state flags, and the
 * IBillingApprovalProcess entries from ApprovalDetails, and GetDefaultApprover is its one method.
 * Each process entry carries a Level, requestor and approver users, approval or rejection with a
 * reason and a nullable date, and a MaxAmountLimit. Each entry points back to its control through
 * BillingApprovalControl.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.Purchase;
using System;
using System.Collections.Generic;

namespace PelriNo.Interfaces
{
    [DevExpress.ExpressApp.DC.DomainComponent]
    public interface IBillingApprovalControl
    {
        decimal? ApprovedTotalAmount { get; }
        bool IsApproved { get; set; }
        bool HasApproved { get; }
        bool IsRejected { get; }
        bool IsNew { get; }
        string RequestByUserId { get; }
        decimal NetTotalAmount { get; }
        decimal NetTotalAmountLocal { get; }
        void GetDefaultApprover();
        IEnumerable<IBillingApprovalProcess> ApprovalDetails { get; }

    }

    [DevExpress.ExpressApp.DC.DomainComponent]
    public interface IBillingApprovalProcess 
    {
        Guid Id { get; }
        int Level { get; }
        string RequestorUserId { get; }
        bool IsRequestor { get; }
        UserInfo RequestorUser { get; }
        string CurrentUserId { get; }
        string ApproverUserId { get; }
        bool IsApprover { get; }
        SystemUser ApproverUser { get; set; }
        bool IsApproved { get; set; }
        bool IsRejected { get; set; }
        string RejectedReason { get; set; }
        DateTime? Date { get; set; }
        decimal MaxAmountLimit { get; }
        bool IsApprovalRequired { get; set; }
        IBillingApprovalControl BillingApprovalControl { get; }

    }
}
