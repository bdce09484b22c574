/*
 * Declares how callers identify a company and document, set an as-of date, reload, and read
 * outstanding items or filter write-off items by GL account and tax-code keys.
 */
using PelriNo.BO.GL;
using System;
using System.Collections.Generic;

namespace PelriNo.BO.AR
{
    public interface IAccountItemsInquiry
    {
        System.Guid CompanyId { get; set; }

        System.Guid DocumentId { get; set; }

        bool IsInputTaxItems { get; }

        List<AccountOutstandingItem> OutstandingItems { get; }

        IList<AccountOutstandingItem> GetWriteOffItems(object glaccountKey, object taxCodeKey);

        void ReloadData();

        void SetDate(DateTime asOfDate);
    }
}
