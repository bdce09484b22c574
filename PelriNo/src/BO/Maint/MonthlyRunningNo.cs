/*
 * MonthlyRunningNo is a persisted row that keeps a next number for a transaction code within one
 * year and month. Its members are plain stored properties with no counting logic of their own, so
 * whatever reads or increments NextNumber does so from outside this class. The class-level
 * permission attribute grants Read.
 */
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.Sys.Security;

namespace PelriNo.BO.Maint
{
    // Add Permission
    [DefaultPermissions("Read")]

    public class MonthlyRunningNo : XPBaseObject
    {
        public MonthlyRunningNo(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        int fId;
        [Key(true)]
        public int Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<int>("Id", ref fId, value);
            }
        }

        /// <summary>
        /// Reference to the transaction code that this counter belongs to.
        /// </summary>
        private TransactionCodes fFormatId;
        public TransactionCodes FormatId
        {
            get
            {
                return fFormatId;  
            }
            set
            {
                SetPropertyValue<TransactionCodes>("FormatId", ref fFormatId, value);
            }
        }

        private int fRunningNoYear;
        public int RunningNoYear
        {
            get
            {
                return fRunningNoYear;  
            }
            set
            {
                SetPropertyValue<int>("RunningNoYear", ref fRunningNoYear, value);
            }
        }

        /// <summary>
        /// A plain int with no range check in this class, so the month value is not limited to 1
        /// through 12 here.
        /// </summary>
        private int fRunningNoMonth;
        public int RunningNoMonth
        {
            get
            {
                return fRunningNoMonth;  
            }
            set
            {
                SetPropertyValue<int>("RunningNoMonth", ref fRunningNoMonth, value);
            }
        }

        private int fNextNumber;
        /// <summary>
        /// The stored value itself, which nothing in this class advances.
        /// </summary>
        public int NextNumber
        {
            get
            {
                return fNextNumber;  
            }
            set
            {
                SetPropertyValue<int>("NextNumber", ref fNextNumber, value);
            }
        }
    }
}
