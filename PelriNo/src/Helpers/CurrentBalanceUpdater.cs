/*
 * Keeps stored balance columns in line with committed ledger and stock transactions. BeginUpdate
 * registers a session by hooking its commit events. Before each commit, the AR/AP GL accounts, the
 * stocks and the (stock, batch) pairs touched by saved or deleted transactions are recorded for
 * that session. After the commit, each recorded item is recomputed by a SQL sum and written back,
 * either on the session's data layer or on a new data layer inside a background worker, and the
 * session is then unregistered by EndUpdate. Every read or write of the two per-session
 * dictionaries happens inside the one static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.Common;
using DevExpress.Xpo.DB;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Posting;
using PelriNo.BO.Stock;
using System.ComponentModel;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.DB.Helpers;
using PelriNo.BO.BatchNumber;
using PelriNo.BO.Inventory;

namespace PelriNo.Helpers
{

    /// <summary>
    /// Process-wide singleton whose instance is created lazily, without locking, on the first
    /// Instance read. The protected constructor keeps callers on Instance.
    /// </summary>
    public class CurrentBalanceUpdater
    {
        private static CurrentBalanceUpdater _Instance;
        /// <summary>
        /// Per-session list of GL accounts and stocks gathered before commit. A key being present
        /// is what marks a session as registered.
        /// </summary>
        private Dictionary<Session, List<object>> dict = new Dictionary<Session, List<object>>();
        /// <summary>
        /// Per-session (stock, batch number) pairs. GetObjecctsToUpdate takes a pair's batch only
        /// if its stock is also in dict.
        /// </summary>
        private Dictionary<Session, List<Tuple<object,object>>> stockbatch_dict = new Dictionary<Session, List<Tuple<object, object>>>();
        protected CurrentBalanceUpdater() { }
        public static CurrentBalanceUpdater Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new CurrentBalanceUpdater();
                return _Instance;
            }
        }
        public void BeginUpdate(Session session)
        {
            lock (lockObject)
            {
                // An already registered session returns here, so its handlers are not attached a
                // second time.
                if (dict.ContainsKey(session)) return;
                session.BeforeCommitTransaction += new SessionManipulationEventHandler(session_BeforeCommitTransaction);
                session.AfterCommitTransaction += new SessionManipulationEventHandler(session_AfterCommitTransaction);
                session.FailedCommitTransaction += new SessionOperationFailEventHandler(session_FailedCommitTransaction);
                dict.Add(session, new List<object>());
                if (stockbatch_dict.ContainsKey(session)) return;
                stockbatch_dict.Add(session, new List<Tuple<object, object>>());
            }
        }
        public bool UseBackgroundWorker { get; set; }
        /// <summary>
        /// Detaches the commit handlers and drops both lists. It is called after each balance
        /// update, so BeginUpdate must run again before the next commit is tracked. Remove on an
        /// absent key just returns false.
        /// </summary>
        public void EndUpdate(Session session)
        {
            lock (lockObject)
            {
                session.BeforeCommitTransaction -= new SessionManipulationEventHandler(session_BeforeCommitTransaction);
                session.AfterCommitTransaction -= new SessionManipulationEventHandler(session_AfterCommitTransaction);
                if (dict.ContainsKey(session))
                    dict[session].Clear();
                dict.Remove(session);
                if (stockbatch_dict.ContainsKey(session))
                    stockbatch_dict[session].Clear();
                stockbatch_dict.Remove(session);
            }
        }
        static readonly object lockObject = new object();
        /// <summary>
        /// Runs under the lock and appends to the lists registered by BeginUpdate. It throws
        /// KeyNotFoundException if the session was never registered.
        /// </summary>
        void session_BeforeCommitTransaction(object sender, SessionManipulationEventArgs e)
        {
            Session session = e.Session;
            lock (lockObject)
            {
            List<object> list = dict[session];
            // Rows without an account are dropped here so that GLAccount.SACode can be read below.
            var gls = session.GetObjectsToSave(false).OfType<GLTransaction>().Where(o => o.GLAccount != null);
            var gld = session.GetObjectsToDelete(false).OfType<GLTransaction>().Where(o => o.GLAccount != null);
            // Saved and deleted rows are both taken, so a deletion also triggers a recount.
            // Example: two saved lines on one debtor account and one on a bank account add a
            // single entry.
            list.AddRange(gls.Union(gld).Where(o => o.GLAccount.SACode == SAType.AR || o.GLAccount.SACode == SAType.AP).Select(o => o.GLAccount).Distinct());
            var sts = session.GetObjectsToSave(false).OfType<StockTransactions>();
            var std = session.GetObjectsToDelete(false).OfType<StockTransactions>();
            // Every stock transaction contributes its stock, whatever its StockControl value; that
            // flag is checked only later, in UpdateCurrentBalance.
            list.AddRange(sts.Union(std).Select(o => o.Stock).Distinct());
            var stsbatch_dict = stockbatch_dict[session];
            // Distinct on tuples compares both items, so each stock/batch pair is recorded once
            // per commit.
            stsbatch_dict.AddRange(
                sts.Where(o => o.StockBatchNumber != null).Union(std.Where(o => o.StockBatchNumber != null)).ToList().Select(o => new Tuple<object, object>(o.Stock, o.StockBatchNumber)).Distinct()
                );
            }
        }
        void session_AfterCommitTransaction(object sender, SessionManipulationEventArgs e)
        {
            Session session = e.Session;
            if (this.UseBackgroundWorker)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(delegate(object s, DoWorkEventArgs evt)
                {
                    // The worker builds its own data layer from the session's connection string
                    // and disposes it afterwards. It reads the session's lists only when it
                    // actually runs.
                    using (IDataLayer dl = CreateDataLayer(session.DataLayer)) { UpdateBalanceCore(dl, session); }
                });
                bw.RunWorkerAsync();
            }
            else
            {
                // The synchronous path reuses the session's own data layer.
                UpdateBalanceCore(session.DataLayer, session);
            }
        }
        void UpdateBalanceCore(IDataLayer dataLayer, Session fromSession)
        {
            lock (lockObject)
            {
                // The list is snapshotted before the balances are recomputed, and EndUpdate later
                // discards the originals.
                object[] objs = GetObjecctsToUpdate(fromSession);
                using (UnitOfWork uow = new UnitOfWork(dataLayer))
                {
                    foreach (object theObject in objs)
                    {
                        UpdateCurrentBalance(uow, theObject);
                    }
                }
                EndUpdate(fromSession);
            }
        }
        /// <summary>
        /// Returns the tracked accounts and stocks, then the batch numbers of each tracked stock.
        /// Example: with stock A tracked and pairs (A,b1), (A,b2), the result is A, b1, b2.
        /// </summary>
        object[] GetObjecctsToUpdate(Session session)
        {
            List<object> objs = dict[session].ToList();
            var stksbat= stockbatch_dict[session];
            if (stksbat.Count > 0)
            {
                foreach (var stk in dict[session].OfType<Stocks>())
                {
                    // The stock is matched by reference equality against the tuple's first item.
                    foreach(var sbl in stksbat.Where(o=>stk==o.Item1 as Stocks).Select(o=>o.Item2).ToList())
                    {
                        var sb = (StockBatchNumbers)sbl;
                        objs.Add(sb);
                    }
                }
            }
            object[] result = objs.ToArray();
            return result;
        }
        void session_FailedCommitTransaction(object sender, SessionOperationFailEventArgs e)
        {
            EndUpdate((Session)sender);
        }
        /// <summary>
        /// Dispatches on the runtime type. A stock is recalculated only when StockControl is set,
        /// and any other object is ignored.
        /// </summary>
        void UpdateCurrentBalance(UnitOfWork uow, object theObject)
        {
            if (theObject is GLAccount)
            {
                GLAccount acc = ((GLAccount)theObject);
                UpdateAccountBalance(uow, acc.SACode, acc.Id);
            }
            else if (theObject is Stocks)
            {
                Stocks stk = ((Stocks)theObject);
                if (stk.StockControl) UpdateStockBalance(uow, stk.Id);
            }
            else if (theObject is StockBatchNumbers)
            {
                var sb = (StockBatchNumbers)theObject;
                UpdateStockBatchNoBalance(uow, sb.Stock.Id, sb.Id);
            }
        }

        private static IDataLayer CreateDataLayer(IDataLayer dataLayer)
        {
            var connectionString = GetDataLayerConnectionString(dataLayer);
            // DatabaseAndSchema lets XPO create the database and schema if they are missing.
            return XpoDefault.GetDataLayer(connectionString, AutoCreateOption.DatabaseAndSchema);
        }

        /// <summary>
        /// Follows the Nested chain through wrapper layers until it reaches a BaseDataLayer, then
        /// reads the SQL provider's connection string. Any other layer type yields null.
        /// </summary>
        private static string GetDataLayerConnectionString(IDataLayer dataLayer)
        {
            while (true)
            {
                if (dataLayer is BaseDataLayer)
                {
                    var basedataLayer = (BaseDataLayer)dataLayer;
                    var provider = (ConnectionProviderSql)basedataLayer.ConnectionProvider;
                    return provider.ConnectionString;
                }

                if (dataLayer is DataLayerWrapperS18452)
                {
                    dataLayer = ((DataLayerWrapperS18452)dataLayer).Nested;
                    continue;
                }

                return null;
            }
        }

        /// <summary>
        /// The balance is the foreign debit sum minus the foreign credit sum, skipping cancelled
        /// rows, post-dated cheques and transaction type 8. Debtors store it as is, while creditors
        /// store it negated. Example: debits 500 and credits 800 give -300, so the creditor shows
        /// 300.
        /// </summary>
        public static decimal UpdateAccountBalance(Session session, SAType specialAccountType, Guid accountId)
        {
            decimal result = 0;
            object obj = session.ExecuteScalar(
                  "Select IsNull(Sum(DebitForeign),0)  - IsNull(Sum(CreditForeign),0) From GLTransactions Where GLAccountId = @GLAccountId And IsCancelled = 0 And IsPostDatedCheque = 0  AND TransactionTypeId != 8",
                  new string[] { "@GLAccountId" }, new object[] { accountId });
            // A scalar that is not a decimal leaves the balance at 0.
            if (obj is decimal) result = (decimal)obj;
            if (specialAccountType == SAType.AR)
                session.ExecuteNonQuery(
                      "Update Debtors Set CurrentBalance = @Bal Where GLAccountId = @GLAccountId",
                      new string[] { "@GLAccountId", "@Bal" }, new object[] { accountId, result });
            else if (specialAccountType == SAType.AP)
                session.ExecuteNonQuery(
                      "Update Creditors Set CurrentBalance = @Bal Where GLAccountId = @GLAccountId",
                      new string[] { "@GLAccountId", "@Bal" }, new object[] { accountId, -result });
            return result;
        }

        public static decimal UpdateStockBalance(Session session, Guid stockId)
        {
            object obj = session.ExecuteScalar(
                           "Select Sum(Qty) From StockTransactions Where StockId = @Id",
                           new string[] { "@Id" }, new object[] { stockId });
            // A null scalar, as when there are no transactions, stores 0.
            decimal result = obj == null ? 0 : (decimal)obj;
            session.ExecuteNonQuery(
                          "Update Stocks Set CurrentBalance = @Bal Where Id = @Id",
                          new string[] { "@Id", "@Bal" }, new object[] { stockId, result });
            return result;
        }
        /// <summary>
        /// Same as UpdateStockBalance, but sums only the rows for this stock and batch, and writes
        /// the result to the batch's BalanceQty.
        /// </summary>
        public static decimal UpdateStockBatchNoBalance(Session session, Guid stockId, Guid stockBatchNumberId)
        {
            object obj = session.ExecuteScalar(
                           "Select Sum(Qty) From StockTransactions Where StockId = @StockId And StockBatchNumberId = @StockBatchNumberId",
                           new string[] { "@StockId", "@StockBatchNumberId" }, new object[] { stockId, stockBatchNumberId });
            decimal result = obj == null ? 0 : (decimal)obj;
            session.ExecuteNonQuery(
                          "Update StockBatchNumbers Set BalanceQty = @Bal Where Id = @Id",
                          new string[] { "@Id", "@Bal" }, new object[] { stockBatchNumberId, result });
            return result;
        }
    }
}
