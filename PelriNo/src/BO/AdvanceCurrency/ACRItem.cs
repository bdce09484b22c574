/*
 * Holds one unsaved balance to be revalued: its foreign outstanding amount, carrying rate and
 * local amount. The AdvanceCurrencyRevaluationDetail constructor copies these values into a saved
 * detail.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;

namespace PelriNo.BO.AdvanceCurrency
{
    [NonPersistent]
    public class ACRItem : PersistentBase
    {
        public ACRItem(Session session) : base(session) { }
        public string DocType { get; set; }
        public string DocumentCode { get; set; }
        public DateTime DocumentDate { get; set; }
        public decimal Outstanding { get; set; }
        public decimal CurrencyRate { get; set; }
        /// <summary>
        /// The local-currency carrying amount. The detail's adjustment compares it with Outstanding
        /// multiplied by the revaluation rate.
        /// </summary>
        public decimal OutstandingLocal { get; set; }
        [Browsable(false)]
        public string CompanyCode { get; set; }
    }
}
