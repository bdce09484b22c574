/*
 * Keeps a stock inquiry in memory. The caller sets Stock, DateFrom and DateTo, then calls Inquiry,
 * which runs InquirySql through the session and stores the returned rows in StockJournals. The
 * last purchase and sale properties are plain values that nothing in this class sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;

namespace PelriNo.BO.Stock
{
    /// <summary>
    /// Non-persistent holder for a stock inquiry. It has last purchase and sale details plus a
    /// journal filled by Inquiry.
    /// </summary>
    [NonPersistent]
    public class StockMoreInfo : PersistentBase
    {
        #region Constructors
        /// <summary>
        /// A static field, so it is shared by every instance and is not per-object state.
        /// </summary>
        [Key]
        public static int ID = -1;
        public StockMoreInfo(Session session) : base(session) { }
        #endregion

        public Stocks Stock { get; set; }

        public decimal LastPruchasePrice { get; set; }
        public DateTime LastPurchaseDate { get; set; }
        public string LastPurchaseDocument { get; set; }
        public string LastPurchaseType { get; set; }


        public decimal LastSalesPrice { get; set; }
        public DateTime LastSalesDate { get; set; }
        public string LastSellDocument { get; set; }
        public string LastSellType { get; set; }

        /// <summary>
        /// Both dates are passed to the query unchanged, so an unset date is DateTime.MinValue.
        /// </summary>
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }

        #region Stockjournals
        /// <summary>
        /// Null until Inquiry runs, and each call replaces the whole collection.
        /// </summary>
        public ICollection<StockJournal> StockJournals { get; set; }


        #endregion

        public void Inquiry()
        {
            // Needs Stock to be set, because a null Stock throws. DateFrom and DateTo bound the
            // journal, and both ends are inclusive.
            StockJournals = Session.GetObjectsFromQuery<StockJournal>(InquirySql,
                new string[] {  "@stockId", "@dateFrom", "@dateTo" },
                new object[] { Stock.Id, DateFrom, DateTo });
        }

        #region SQL
        public const string InquirySql = @"--select @stockId = id from Stocks where StockCode = 'AMD-XP/1800' 

DECLARE @stkJournal TABLE(
		Id int identity(1,1),
		DocType varchar(20),
        TransactionDate date,
        DocumentCode varchar(30),
        Description nvarchar(250),
        Qty decimal(28,8),
        Price decimal(28,8),
        Amount decimal(28,2),
        IsBF bit
)

declare @runningBal decimal(28,8) = 0

select @runningBal = IsNull(SUM(Qty),0) From StockTransactions Where StockId = @stockId
And TransactionDate < @dateFrom

Insert Into @stkJournal
Select
'' as DocType,
@dateFrom, 
'' as DocumentCode, 
'BALANCE B/F' as Description,
@runningBal As Qty,
0 As Price,
0 as Amount,
1 as IsBF

Insert Into @stkJournal
Select
DocType,
TransactionDate, 
DocumentCode, 
Description,
Qty,
NetAmount/NullIf(Qty,0) As Price,
NetAmount As Amount,
0 As IsBF
From StockTransactions 
Where StockId = @stockId
And TransactionDate >= @dateFrom And TransactionDate <= @dateTo
Order By TransactionDate, TransactionTime

Select 
stk1.DocType as [Type],
stk1.TransactionDate as [Date],
stk1.DocumentCode as [Code],
stk1.Description as [Desc],
case when IsBF = 1 then 0 when qty > 0 then qty else 0 end as [In],
case when IsBF = 1 then 0 when qty < 0 then Abs(qty) else 0 end as [Out],
(Select SUM(Qty) From @stkJournal STK2 Where STK2.Id<=stk1.Id) As Balance,
case when IsBF = 1 then 0 when Price > 0 then Price else 0 end as [Cost],
case when IsBF = 1 then 0 when Price < 0 then Abs(Price) else 0 end as [Sell]
From @stkJournal stk1";
        #endregion
    }

}
