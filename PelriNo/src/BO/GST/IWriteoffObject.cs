/*
 * A write-off source with settable target account and tax code, an items inquiry, and a method
 * returning the items to write off.
 */
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using System.Collections.Generic;

namespace PelriNo.BO.GST
{
    public interface IWriteoffObject
    {
        GLAccount ToAccount { get; set; }
        TaxCodes ToTaxCode { get; set; }
        IAccountItemsInquiry ItemsInquiry { get; }

        IList<AccountOutstandingItem> GetWriteoffItems();
    }
}
