/*
 * Holds one removal line under a K1GoodsRemoved header: the amount removed and the source account
 * line it draws from. The source is stored in three private persisted references, one for each
 * line type. AccountItem presents them as a single ITaxableAccountDetailItem and keeps at most one
 * of the three set.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using System;

namespace PelriNo.BO.GL
{
    public class K1GoodsRemovedDetails : XPBaseObject
    {
        public K1GoodsRemovedDetails(Session session) : base(session)
        { }

        private Guid _Id;
        private K1GoodsRemoved _K1GoodsRemoved;
        /// <summary>
        /// These private fields are persisted under the named columns and are read and written only
        /// through AccountItem.
        /// </summary>
        [Persistent("FromJournalDetailId")]
        private JournalDetail fFromJournalDetail;
        [Persistent("FromBillDetailId")]
        private BillDetails fFromBillDetail;
        [Persistent("FromAPDNDetailId")]
        private APDNDetails fFromAPDNDetail;
        private decimal _RemoveAmount;

        [Key(true)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }
        [Association("K1GoodsRemoved-K1GoodsRemovedDetails")]
        [Persistent("K1GoodsRemovedId")]
        public K1GoodsRemoved K1GoodsRemoved
        {
            get { return _K1GoodsRemoved; }
            set { SetPropertyValue(nameof(K1GoodsRemoved), ref _K1GoodsRemoved, value); }
        }
        [NonPersistent]
        public ITaxableAccountDetailItem AccountItem
        {
            // Checks the three sources in a fixed order (journal line, then bill line, then AP
            // debit note line) and returns null if none is set.
            get
            {
                //  Guard Code - No Mixed of Different Doc Type
                if (fFromJournalDetail != null)
                    return fFromJournalDetail;
                else if (fFromBillDetail != null)
                    return fFromBillDetail;
                else if (fFromAPDNDetail != null)
                    return fFromAPDNDetail;
                else
                    return null;
            }
            set
            {
                // Clearing all three references first means switching to another line type leaves
                // no stale reference behind. Null, or an item of any other
                // ITaxableAccountDetailItem type, leaves all three empty.
                fFromJournalDetail = null;
                fFromBillDetail = null;
                fFromAPDNDetail = null;
                if (value != null)
                {
                    if (value is JournalDetail)
                        fFromJournalDetail = (JournalDetail)value;
                    else if (value is APDNDetails)
                        fFromAPDNDetail = (APDNDetails)value;
                    else if (value is BillDetails)
                        fFromBillDetail = (BillDetails)value;
                }
                // The fields are assigned directly rather than through SetPropertyValue, so change
                // notifications are raised here for each field and for AccountItem. This marks the
                // object as modified and refreshes its bindings.
                OnChanged(nameof(fFromJournalDetail));
                OnChanged(nameof(fFromBillDetail));
                OnChanged(nameof(fFromAPDNDetail));
                OnChanged(nameof(AccountItem));
            }
        }
        public decimal RemoveAmount
        {
            get { return _RemoveAmount; }
            set { SetPropertyValue("RemoveAmount", ref _RemoveAmount, value); }
        }
    }
}
