/*
 * Holds one row of a yearly budget spreadsheet as text: description, account, year, project, cost
 * centre, and one value per month. Properties carrying ExcelMapping are tied to the header text it
 * names.
 */
using PelriNo.Attributes;

namespace SYSAVEL.ERP.BusinessObjects.GL
{
    /// <summary>
    /// One account's budget of a year as exported to and imported from a spreadsheet.
    /// </summary>
    public class MonthlyBudgetMapping
    {
        public string Description { get; set; }
        [ExcelMapping("Account No.")]
        public string GLAccount { get; set; }
        public string Year { get; set; }
        [ExcelMapping("Project Code")]
        public string Project { get; set; }
        [ExcelMapping("CostCentre Code")]
        public string CostCentre { get; set; }
        /// <summary>
        /// Month values are kept as text; turning them into amounts happens outside this class.
        /// </summary>
        public string Jan { get; set; }
        public string Feb { get; set; }
        public string Mar { get; set; }
        public string Apr { get; set; }
        public string May { get; set; }
        public string Jun { get; set; }
        public string Jul { get; set; }
        public string Aug { get; set; }
        /// <summary>
        /// Sept, not Sep, matches the names of MonthlyBudgetObjects.Month.
        /// </summary>
        public string Sept { get; set; }
        public string Oct { get; set; }
        public string Nov { get; set; }
        public string Dec { get; set; }
    }
}
