/*
 * Carries one in-memory ageing summary row tagged with company and currency codes. NonPersistent
 * keeps XPO from mapping or saving it, while XPLiteObject still gives change notification through
 * SetPropertyValue. Amounts are spread across a current-month bucket and eleven monthly buckets,
 * Age1Month through Age11Months, plus OpenCredit and AgeingBalance, all as of AsOfDate. The class
 * only stores values: whatever fills it must set every bucket and the balance, because none is
 * derived from another.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;

namespace PelriNo.BO.AR
{
    [NonPersistent]
    public class SOASummary : XPLiteObject
    {
        private DateTime _AsOfDate;
        private decimal _AgeingBalance;
        private decimal _OpenCredit;
        private decimal _Age11Months;
        private decimal _Age10Months;
        private decimal _Age9Months;
        private decimal _Age8Months;
        private decimal _Age7Months;
        private decimal _Age6Months;
        private decimal _Age5Months;
        private decimal _Age4Months;
        private decimal _Age3Months;
        private decimal _Age2Months;
        private decimal _Age1Month;
        private decimal _CurrentMonth;
        private string _CurrencyName;
        private string _CurrencyCode;
        private string _CompanyCode;

        /// <summary>
        /// Instances need a Session for XPO change notification but have no table to be saved to.
        /// </summary>
        public SOASummary(Session session) : base(session) { }

        public string CompanyCode
        {
            get { return _CompanyCode; }
            set { SetPropertyValue(nameof(CompanyCode), ref _CompanyCode, value); }
        }
        public string CurrencyCode
        {
            get { return _CurrencyCode; }
            set { SetPropertyValue(nameof(CurrencyCode), ref _CurrencyCode, value); }
        }
        public string CurrencyName
        {  
            get { return _CurrencyName; }
            set { SetPropertyValue(nameof(CurrencyName), ref _CurrencyName, value); }
        }

        /// <summary>
        /// Unset, AsOfDate stays DateTime.MinValue. Nothing here checks it against the bucket
        /// values.
        /// </summary>
        public DateTime AsOfDate
        {
            get { return _AsOfDate; }
            set { SetPropertyValue(nameof(AsOfDate), ref _AsOfDate, value); }
        }

        /// <summary>
        /// Buckets default to 0, so a bucket the caller skips reads as an empty month rather than
        /// as missing data.
        /// </summary>
        public decimal CurrentMonth
        {
            get { return _CurrentMonth; }
            set { SetPropertyValue(nameof(CurrentMonth), ref _CurrentMonth, value); }
        }

        /// <summary>
        /// With CurrentMonth there are twelve buckets in all. Adding a month means adding a new
        /// field and property, since there is no indexed access to the buckets.
        /// </summary>
        public decimal Age1Month
        {
            get { return _Age1Month; }
            set { SetPropertyValue(nameof(Age1Month), ref _Age1Month, value); }
        }

        public decimal Age2Months
        {
            get { return _Age2Months; }
            set { SetPropertyValue(nameof(Age2Months), ref _Age2Months, value); }
        }

        public decimal Age3Months
        {
            get { return _Age3Months; }
            set { SetPropertyValue(nameof(Age3Months), ref _Age3Months, value); }
        }

        public decimal Age4Months
        {
            get { return _Age4Months; }
            set { SetPropertyValue(nameof(Age4Months), ref _Age4Months, value); }
        }

        public decimal Age5Months
        {
            get { return _Age5Months; }
            set { SetPropertyValue(nameof(Age5Months), ref _Age5Months, value); }
        }

        public decimal Age6Months
        {
            get { return _Age6Months; }
            set { SetPropertyValue(nameof(Age6Months), ref _Age6Months, value); }
        }

        public decimal Age7Months
        {
            get { return _Age7Months; }
            set { SetPropertyValue(nameof(Age7Months), ref _Age7Months, value); }
        }

        public decimal Age8Months
        {
            get { return _Age8Months; }
            set { SetPropertyValue(nameof(Age8Months), ref _Age8Months, value); }
        }

        public decimal Age9Months
        {
            get { return _Age9Months; }
            set { SetPropertyValue(nameof(Age9Months), ref _Age9Months, value); }
        }

        public decimal Age10Months
        {
            get { return _Age10Months; }
            set { SetPropertyValue(nameof(Age10Months), ref _Age10Months, value); }
        }
        public decimal Age11Months
        {
            get { return _Age11Months; }
            set { SetPropertyValue(nameof(Age11Months), ref _Age11Months, value); }
        }

        /// <summary>
        /// OpenCredit is kept apart from the monthly buckets and is not folded into any of them
        /// here.
        /// </summary>
        public decimal OpenCredit
        {
            get { return _OpenCredit; }
            set { SetPropertyValue(nameof(OpenCredit), ref _OpenCredit, value); }
        }

        /// <summary>
        /// AgeingBalance is stored independently. Changing a bucket or OpenCredit does not update
        /// it, and nothing checks that it equals their sum.
        /// </summary>
        public decimal AgeingBalance
        {
            get { return _AgeingBalance; }
            set { SetPropertyValue(nameof(AgeingBalance), ref _AgeingBalance, value); }
        }
    }
}
