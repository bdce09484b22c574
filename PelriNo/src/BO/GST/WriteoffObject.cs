/*
 * Fetches outstanding items for write-off by passing the target account's and tax code's ids to
 * the assigned inquiry.
 */
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using System.Collections.Generic;

namespace PelriNo.BO.GST
{ 
    public class WriteoffObject: IWriteoffObject
    {
        public GLAccount ToAccount { get; set; }
        public TaxCodes ToTaxCode { get; set; }
        public IAccountItemsInquiry ItemsInquiry { get; set; }
        
        public IList<AccountOutstandingItem> GetWriteoffItems()
        {
            // All three properties must be set beforehand, since a null one throws on member
            // access here.
            var lst= ItemsInquiry.GetWriteOffItems(ToAccount.Id, ToTaxCode.Id);
            return lst;
        }
    }
}
