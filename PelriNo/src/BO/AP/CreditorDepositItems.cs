/*
 * Holds the outstanding deposit rows for a view. GetDepositItems reloads the given inquiry and
 * then exposes that inquiry's own list instance.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp.DC;
using PelriNo.Sys.Interfaces;

namespace PelriNo.BO.AP
{
    [DomainComponent]
    public class CreditorDepositItems : IDefaultEditMode
    {
        public IList<CreditorDepositOutstanding> CreditorDepositOutstanding { get; set; }

        public void GetDepositItems(CreditorDepositInquiry inquiry)
        {
            inquiry.ReloadData();
            CreditorDepositOutstanding = inquiry.OutstandingItems;
        }
    }
}
