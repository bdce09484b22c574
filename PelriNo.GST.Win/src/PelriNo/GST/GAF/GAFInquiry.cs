/*
 * Collects the GST audit file in memory. LoadCompanyInfo copies the company's name and numbers.
 * ReloadGAFData stamps the period and versions, then reads each session's tax details and general
 * ledger lines for PeriodFrom to PeriodTo into supply, purchase and ledger listings with their
 * counts and sums. Both methods write into the one Company object exposed as GAF, and the caller
 * sets PeriodFrom and PeriodTo before reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.GST.BO;
using PelriNo.GST.Reports.Filters;

namespace PelriNo.GST.GAF
{
    /// <summary>
    /// Builds the GST audit file of a period: the company information from the company profile,
    /// the supply and purchase listings from the taxable amounts and the general ledger lines, of
    /// every database (session) given.
    /// </summary>
    public class GAFInquiry
    {
        public GAFInquiry(string productVer, string gafVer)
        {
            ProductVer = productVer;
            GAFVer = gafVer;
            // The listings start empty so GAF can be read before any reload. ReloadGAFData
            // replaces these three objects, while CompanyInfo stays the same object and is filled
            // in place.
            GAF = new Company
            {
                CompanyInfo = new CompanyInformationCompany(),
                Purchase = new CompanyPurchase { PurchaseLines = new List<PurchaseListingPurchase>() },
                Supply = new CompanySupply { SupplyLines = new List<SupplyListingSupply>() },
                GLData = new CompanyGLData { GLDataLines = new List<GeneralLedgerLedgerEntry>() }
            };
        }

        public string ProductVer { get; }

        public string GAFVer { get; }

        public DateTime PeriodFrom { get; set; }

        public DateTime PeriodTo { get; set; }

        public Company GAF { get; }

        public void LoadCompanyInfo(Session session)
        {
            var profile = session.FindObject<CompanyProfile>(null);
            // With no company profile, the name and numbers keep whatever values they had before.
            if (profile == null)
                return;
            GAF.CompanyInfo.CompanyName = profile.CompanyName;
            GAF.CompanyInfo.CompanyBRN = profile.RegNo;
            GAF.CompanyInfo.CompanyGSTNo = profile.GSTRegNo;
        }

        public void ReloadGAFData(params Session[] sessions)
        {
            var info = GAF.CompanyInfo;
            info.PeriodStart = PeriodFrom;
            info.PeriodEnd = PeriodTo;
            info.GAFCreationDate = DateTime.Now;
            info.ProductVersion = ProductVer;
            info.GAFVersion = GAFVer;
            var filter = new GSTDetailFilter { TaxDateFrom = PeriodFrom, TaxDateTo = PeriodTo };
            // These lists are shared by all sessions, so lines of later databases follow earlier
            // ones and LineNo keeps counting: two supplies in the first session and one in the
            // second are numbered 1, 2, 3.
            var supplies = new List<SupplyListingSupply>();
            var purchases = new List<PurchaseListingPurchase>();
            var ledger = new List<GeneralLedgerLedgerEntry>();
            foreach (var session in sessions)
            {
                foreach (var o in new VATDetailInquiry(session).GetTaxDetail(filter))
                {
                    // Details with an output tax code become supply lines and all others become
                    // purchase lines; the document code serves as both the invoice number and the
                    // document code.
                    if (o.TaxCode.IsOutputTax)
                        supplies.Add(new SupplyListingSupply { CustomerName = o.BIRCompanyName, CustomerBRN = o.BIRRegNo, InvoiceDate = o.TaxDate, InvoiceNo = o.DocCode, DocCode = o.DocCode,
                            LineNo = supplies.Count + 1, ProductDescription = o.Description, SupplyValueMYR = o.TaxableAmountLocal, SupplyGSTValueMYR = o.TaxAmountLocal, TaxCode = o.TaxCode.TaxCode });
                    else
                        purchases.Add(new PurchaseListingPurchase { SupplierName = o.BIRCompanyName, SupplierBRN = o.BIRRegNo, InvoiceDate = o.TaxDate, InvoiceNo = o.DocCode, DocCode = o.DocCode,
                            LineNo = purchases.Count + 1, ProductDescription = o.Description, PurchaseValueMYR = o.TaxableAmountLocal, PurchaseGSTValueMYR = o.TaxAmountLocal, TaxCode = o.TaxCode.TaxCode });
                }
                // The running balance restarts at zero for each session.
                decimal balance = 0;
                // Using the day after PeriodTo as an exclusive end keeps postings made during
                // PeriodTo's last day when PeriodTo is at midnight: a period ending on day D reads
                // up to, not including, midnight starting day D+1.
                foreach (var gl in new XPQuery<GLTransaction>(session).Where(o => o.PostingDate >= PeriodFrom && o.PostingDate < PeriodTo.AddDays(1)).OrderBy(o => o.PostingDate).ToList())
                {
                    balance += gl.DebitLocal - gl.CreditLocal;
                    ledger.Add(new GeneralLedgerLedgerEntry { TransactionDate = gl.PostingDate, AccountID = gl.GLAccount?.GLAccountCode, AccountName = gl.GLAccount?.Description,
                        TransactionDescription = gl.Description, TransactionID = gl.Id.ToString(), SourceDocumentID = gl.DocumentCode, SourceType = gl.DocType,
                        Debit = gl.DebitLocal, Credit = gl.CreditLocal, RunningBalance = balance });
                }
            }
            GAF.Supply = new CompanySupply { SupplyLines = supplies, CountSupplyRecord = supplies.Count,
                SumSupplyValueMYR = supplies.Sum(o => o.SupplyValueMYR), SumSupplyGSTValueMYR = supplies.Sum(o => o.SupplyGSTValueMYR) };
            GAF.Purchase = new CompanyPurchase { PurchaseLines = purchases, CountPurchaseRecord = purchases.Count,
                SumPurchaseValueMYR = purchases.Sum(o => o.PurchaseValueMYR), SumPurchaseGSTValueMYR = purchases.Sum(o => o.PurchaseGSTValueMYR) };
            // The closing balance is total debit minus total credit over all lines, so it matches
            // the last running balance when a single session is read.
            GAF.GLData = new CompanyGLData { GLDataLines = ledger, CountLedgerRecord = ledger.Count, SumLedgerDebit = ledger.Sum(o => o.Debit),
                SumLedgerCredit = ledger.Sum(o => o.Credit), SumLedgerClosingBalance = ledger.Sum(o => o.Debit - o.Credit) };
        }
    }
}
