/*
 * Holds the deposit-selection context for a purchase document: the purchase document, the AP
 * document, and the outstanding deposit rows taken from an APDepositInquiry. GetDepositItems
 * reloads the inquiry first and then adopts its OutstandingItems list, so the rows reflect the
 * inquiry's latest load.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using PelriNo.Common;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Purchase;
using PelriNo.BO.SharedPart;

namespace PelriNo.BO.AP
{
    [DomainComponent]
    public class APDepositItems : IDefaultEditMode
    {
        /// <summary>
        /// False when PurchaseDoc is null or is any other purchase type.
        /// </summary>
        [VisibleInDetailView(false)]
        public bool IsGRNPO => PurchaseDoc is GoodsReceivedNotes || PurchaseDoc is PurchaseOrders;

        [VisibleInDetailView(false)]
        public PurchaseBaseObject PurchaseDoc { get; set; }

        [VisibleInDetailView(false)]
        public APDoc APDoc { get; set; }

        public IList<APDepositOutstandingItem> DepositOutstandingItems { get; set; }

        public void GetDepositItems(APDepositInquiry inquiry)
        {
            inquiry.ReloadData();
            DepositOutstandingItems = inquiry.OutstandingItems;
        }
    }
}
