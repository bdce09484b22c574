using System.Collections.Generic;

namespace PelriNo.GST
{
    /// <summary>
    /// General ledger listing of the GST audit file with its totals.
    /// </summary>
    public class CompanyGLData
    {
        public List<GeneralLedgerLedgerEntry> GLDataLines { get; set; }
        public decimal SumLedgerDebit { get; set; }
        public decimal SumLedgerCredit { get; set; }
        public decimal SumLedgerClosingBalance { get; set; }
        public int CountLedgerRecord { get; set; }
    }
}
