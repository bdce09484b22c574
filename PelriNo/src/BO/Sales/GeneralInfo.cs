/*
 * Holds a running number, debtor code and name, document date and document code in memory only;
 * NonPersistent keeps XPO from mapping it to a table, and VisibleInReports offers it as a report
 * data source.
 */
using System;
using DevExpress.Data.Filtering;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.ConditionalAppearance;
using System.ComponentModel.DataAnnotations.Schema;
using PelriNo.BO.AR;

namespace PelriNo.BO.Sales
{
    [NonPersistent]
    [VisibleInReports(true)]
    public class GeneralInfo
    {

        public int RunningNo { get; set; }

        public string DebtorCode { get; set; }
        public string DebtorName { get; set; }
        public DateTime DocDate { get; set; }

        public string DocCode { get; set; }
    }
}
