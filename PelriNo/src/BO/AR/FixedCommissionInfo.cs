/*
 * Holds the fixed commission terms for a sales contract and derives its commission schedule from
 * them. Only price, rate, advance, amortized months and the key are stored; total commission,
 * balance and monthly amortization are recomputed from those values on every read. Settlement
 * progress comes from the database: FullyPaid counts linked sales invoices whose matched payments
 * equal their net total, and PaidAmount, RemainingMonths and RemainingCommissionBalance build on
 * that count. HasFinalized and HasFinalizedInSalesInvoice query SalesInvoices for non-cancelled
 * invoices that reference this record; the second one needs SalesInvoiceId set before it is read.
 */
using System;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Attributes;

namespace PelriNo.BO.AR
{
    [SalesPermissions, ManagerPermissionsAttribute(@"Navigate;Read"), Persistent("FixedCommissionInfos"), SysaVelModuleV3(ModuleValue3.Sales)]
    public class FixedCommissionInfo : XPBaseObject
    {
        #region Constructors

        public FixedCommissionInfo(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Starts a new record at zero contract price, so every derived commission figure also
            // starts at zero.
            TotalContractPrice = 0;
        }
        #endregion

        #region Collections
        int fId;
        decimal fTotalContractPrice;
        decimal fCommissionRate;
        decimal fAdvanceCommission;
        int fAmortizedMonths;
        int fFullyPaid;

        /// <summary>
        /// Database-generated integer key; the SQL in HasFinalized, HasFinalizedInSalesInvoice and
        /// FullyPaid matches SalesInvoices.FixedCommissionInfoId against it.
        /// </summary>
        [Key(true), Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// Stored with two decimals; ImmediatePostData pushes edits to the object at once, so the
        /// computed commission values shown with it refresh.
        /// </summary>
        [DbType("decimal(28,2)")]
        [SysaVelModule3Member(ModuleValue3.Sales)]
        [ExcelTemplateMember]
        [ImmediatePostData]
        [ModelDefault("AllowEdit", "false")]
        public decimal TotalContractPrice
        {
            get { return fTotalContractPrice; }
            set { SetPropertyValue("TotalContractPrice", ref fTotalContractPrice, value); }
        }

        /// <summary>
        /// A percentage kept to eight decimals; TotalCommission divides it by 100.
        /// </summary>
        [DbType("decimal(28,8)")]
        [SysaVelModule3Member(ModuleValue3.Sales)]
        [ExcelTemplateMember]
        [ModelDefault("AllowEdit", "false")]
        public decimal CommissionRate
        {
            get { return fCommissionRate; }
            set { SetPropertyValue("CommissionRate", ref fCommissionRate, value); }
        }

        [NonPersistent]
        [SysaVelModule3Member(ModuleValue3.Sales)]
        public decimal TotalCommission
        {
            get
            {
                // Example: price 100000 at rate 2.5 gives 100000 * 2.5 / 100 = 2500.
                return TotalContractPrice * CommissionRate / 100;
            }
        }

        [DbType("decimal(28,2)")]
        [SysaVelModule3Member(ModuleValue3.Sales)]
        [ExcelTemplateMember]
        public decimal AdvanceCommission
        {
            get { return fAdvanceCommission; }
            set { SetPropertyValue("AdvanceCommission", ref fAdvanceCommission, value); }
        }

        [NonPersistent]
        [SysaVelModule3Member(ModuleValue3.Sales)]
        public decimal CommissionBalance
        {
            get
            {
                // Example: 2500 total commission less a 500 advance leaves 2000 to amortize.
                return TotalCommission - AdvanceCommission;
            }
        }

        [SysaVelModule3Member(ModuleValue3.Sales)]
        [XafDisplayName("Number of Amortized Months")]
        [ExcelTemplateMember]
        [ModelDefault("DisplayFormat", "#;;\"")]
        public int AmortizedMonths
        {
            get { return fAmortizedMonths; }
            set { SetPropertyValue("AmortizedMonths", ref fAmortizedMonths, value); }
        }

        bool fHasFinalized = false;
        [NonPersistent, Browsable(false)]
        public bool HasFinalized
        {
            get
            {
                // A new object has no row yet, so no invoice can reference it and the query is
                // skipped.
                if (Session.IsNewObject(this))
                    fHasFinalized = false;
                else
                {
                    // Returns a bit that is 1 when any non-cancelled sales invoice points at this
                    // record; the query runs on every read, and the backing field only keeps the
                    // last answer.
                    string sqlHasFinalized = @"IF EXISTS (SELECT TOP 1 1 FROM SalesInvoices WHERE IsCancelled = 0 AND FixedCommissionInfoId = @p0)
                            BEGIN SELECT CAST(1 AS BIT) END
                            ELSE BEGIN SELECT CAST(0 AS BIT) END";
                    fHasFinalized = (bool)Session.ExecuteScalar(sqlHasFinalized, new QueryParameterCollection(new OperandValue(Id)));
                }
                return fHasFinalized;
            }
        }

        bool fHasFinalizedInSalesInvoice = false;
        [NonPersistent, Browsable(false)]
        public bool HasFinalizedInSalesInvoice
        {
            get
            {
                if (Session.IsNewObject(this))
                    fHasFinalizedInSalesInvoice = false;
                else
                {
                    // Same check, but it leaves out the invoice whose Id equals SalesInvoiceId, so
                    // only other non-cancelled invoices count.
                    string sqlHasFinalized = @"IF (SELECT COUNT(Id) FROM SalesInvoices WHERE IsCancelled = 0 AND FixedCommissionInfoId = @p0 AND Id <> @p1) > 0
                                    BEGIN SELECT CAST(1 AS BIT) END
                                    ELSE BEGIN SELECT CAST(0 AS BIT) END";
                    fHasFinalizedInSalesInvoice = (bool)Session.ExecuteScalar(sqlHasFinalized, new QueryParameterCollection(new OperandValue(Id), new OperandValue(SalesInvoiceId)));
                }
                return fHasFinalizedInSalesInvoice;
            }
        }

        /// <summary>
        /// Not stored; the caller sets it to name the invoice that HasFinalizedInSalesInvoice
        /// should ignore.
        /// </summary>
        [NonPersistent, Browsable(false)]
        public Guid SalesInvoiceId { get; set; }

        [NonPersistent]
        [SysaVelModule3Member(ModuleValue3.Sales)]
        public decimal MonthlyAmortization
        {
            get
            {
                // Zero months would divide by zero, so no amortization is reported.
                if (AmortizedMonths == 0)
                    return 0;
                // Example: a 2000 balance over 4 months gives 500 a month.
                return CommissionBalance / AmortizedMonths;
            }
        }

        [NonPersistent, SysaVelModule3Member(ModuleValue3.Sales), VisibleInListView(false), VisibleInDetailView(false)]
        public int FullyPaid
        {
            get
            {
                // Counts this record's sales invoices whose summed ARMatched amounts equal
                // NetTotalAmountLocal, then subtracts one. An invoice with no matched payments
                // gets a NULL TotalPaid from the left join and fails the equality, so it is not
                // counted. Both parameters carry the same Id.
                string sqlPaidSQL = @"SELECT COUNT(SalesInvoiceCode) - 1
                                FROM SalesInvoices HDR
                                LEFT JOIN
                                (
                                SELECT PayForId AS DocId, SUM(PayForAmountLocal) AS TotalPaid
                                FROM ARMatched
                                WHERE PayForId IN (SELECT Id FROM SalesInvoices WHERE FixedCommissionInfoId = @p0) 
                                GROUP BY PayForId
                                ) ARM ON ARM.DocId = Id
                                WHERE FixedCommissionInfoId = @p1
                                AND ARM.TotalPaid - NetTotalAmountLocal = 0";
                fFullyPaid = (int)Session.ExecuteScalar(sqlPaidSQL, new QueryParameterCollection(new OperandValue(Id), new OperandValue(Id)));
                // Clamped into 0..AmortizedMonths: with no fully paid invoice, the count minus one
                // is -1 and becomes 0; with 4 months, a result of 6 becomes 4.
                if (fFullyPaid < 0)
                    fFullyPaid = 0;
                if (fFullyPaid > AmortizedMonths)
                    fFullyPaid = AmortizedMonths;
                return fFullyPaid;
            }
        }
        [SysaVelModule3Member(ModuleValue3.Sales), ModelDefault("AllowEdit", "false")]
        public decimal PaidAmount
        {
            get
            {
                // Example: 500 a month times 2 fully paid gives 1000. Each read repeats the
                // FullyPaid query.
                return MonthlyAmortization * FullyPaid;
            }
        }

        [SysaVelModule3Member(ModuleValue3.Sales), ModelDefault("AllowEdit", "false")]
        [ModelDefault("DisplayFormat", "#;;\"")]
        public int RemainingMonths
        {
            get
            {
                // With 4 months and 2 fully paid, 2 remain; the clamp in FullyPaid keeps the
                // result between 0 and AmortizedMonths.
                return AmortizedMonths - FullyPaid;
            }
        }

        [NonPersistent]
        [SysaVelModule3Member(ModuleValue3.Sales)]
        public decimal RemainingCommissionBalance
        {
            get
            {
                // Example: a 2000 balance less 1000 paid leaves 1000.
                return CommissionBalance - PaidAmount;
            }
        }
        #endregion
    }
}
