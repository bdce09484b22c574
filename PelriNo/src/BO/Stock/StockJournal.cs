/*
 * Holds one non-persistent row of stock movement data: type, date, code, description, in and out
 * quantities, balance, cost and sell values. These are plain auto-properties that raise no change
 * notifications.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Data.Filtering;

namespace PelriNo.BO.Stock
{
    [NonPersistent]
    public class StockJournal : PersistentBase
    {
        #region Constructors
        /// <summary>
        /// Static, so the single value -1 is shared by every instance.
        /// </summary>
        [Key]
        public static int ID = -1;
        public StockJournal(Session session) : base(session) { }
        #endregion

        public string Type { get; set; }
        public DateTime Date { get; set; }
        public string Code { get; set; }
        public string Desc { get; set; }
        public decimal In { get; set; }
        public decimal Out { get; set; }
        public decimal Balance { get; set; }
        public decimal Cost { get; set; }
        public decimal Sell { get; set; }
    }
    
}
