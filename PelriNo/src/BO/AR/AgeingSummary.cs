/*
 * Carries one debtor's ageing row: the not-due amount with its due date text, four due-range
 * amounts with a label for the last, optional term days and a total.
 */
using DevExpress.Xpo;
using PelriNo.BO.Base;
using PelriNo.BO.SharedPart;
using PelriNo.BO.GST;
using PelriNo.BO.GL;

namespace PelriNo.BO.AR
{
    public class AgeingSummary
    {
        public string DebtorCode { get; set; }
        public string DebtorName { get; set; }
        public decimal NotDue { get; set; }
        public string NotDue_DueDate { get; set; }
        public decimal DueRange1 { get; set; }
        public decimal DueRange2 { get; set; }
        public decimal DueRange3 { get; set; }
        public decimal DueRange4 { get; set; }
        public string DueRange4_Range { get; set; }
        public int? ARDebtorTermsDays { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
