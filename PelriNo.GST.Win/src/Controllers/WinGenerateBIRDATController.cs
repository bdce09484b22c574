/*
 * Builds one monthly BIR DAT export, of importation, VAT sales or purchases, for the period and
 * transaction type on the current GenerateBIRDAT object, and then lets the user save it.
 * RefreshData reads the session, builds one header record followed by detail records sorted by
 * company name, and leaves the records, a FileHelpers MultiRecordEngine set up for that header and
 * detail pair, and a suggested file name in three fields. SaveToDAT must run RefreshData first,
 * because it writes exactly what those fields hold. The three selector methods tell header lines
 * from detail lines by counting commas. UpdateAppearance shows or hides the creditable and
 * input-tax view items by transaction type.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Xpo;
using FileHelpers;
using PelriNo.AP.BO;
using PelriNo.Base.Win.Helpers;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Purchase;
using PelriNo.Enums;
using PelriNo.Sys;
using PelriNo.GST.BO;
using PelriNo.GST.BO.BIRData.BIRDATFiles;
using PelriNo.GST.BO.BIRDATFiles;
using PelriNo.GST.Controllers;
using PelriNo.GST.Reports.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;

namespace PelriNo.GST.Win.Controllers
{
    /// <summary>
    /// Windows version of the DAT generator: it fills the export in RefreshData, writes it in
    /// SaveToDAT and toggles field visibility in UpdateAppearance.
    /// </summary>
    public class WinGenerateBIRDATController : GenerateBIRDATController
    {
        /// <summary>
        /// Records to write, in file order: the header first, then the detail records sorted by
        /// company name. RefreshData rebuilds it on each call.
        /// </summary>
        private List<object> _outputData;
        /// <summary>
        /// Engine built for the header and detail types of the last branch RefreshData ran, so it
        /// matches the record types in _outputData.
        /// </summary>
        private MultiRecordEngine _DATEngine;
        /// <summary>
        /// Suggested name for the save dialog: the company registration number without dashes, a
        /// type letter, a two-digit month and a four-digit year.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Reads the month, year and transaction type from the current object and takes one of
        /// three branches: Importation, VATSales, or anything else, which is treated as purchases.
        /// Each branch fills _outputData, _DATEngine and _fileName. The purchases branch also
        /// writes input-tax amounts back onto the current object.
        /// </summary>
        protected override void RefreshData()
        {
            // The finally block closes this status even when loading throws.
            ProgressHelper.UpdateStatus(nameof(RefreshData), "Loading...");

            try
            {
                var v = base.View;
                var bizObject = (GenerateBIRDAT)v.CurrentObject;
                int taxableMonth = bizObject.TaxableMonth;
                int taxableYear = bizObject.TaxableYear;
                var periodFrom = new DateTime(taxableYear, taxableMonth, 1);
                // The period runs from the first to the last day of the month. Adding a month and
                // stepping back one day gives day 29 for month 2 of a leap year and day 30 for
                // month 4.
                var periodTo = new DateTime(taxableYear, taxableMonth, 1).AddMonths(1).AddDays(-1);
                // The cast assumes an XPO object space; all queries below run on this session.
                var session = (base.ObjectSpace as XPObjectSpace).Session;
                _outputData = new List<object>();

                // A null criteria returns the first CompanyProfile found. Its RegNo and other
                // details go into every header and file name.
                var profile = session.FindObject<CompanyProfile>(null);

                GSTDetailFilter filters = new GSTDetailFilter
                {
                    TaxDateFrom = periodFrom,
                    TaxDateTo = periodTo
                };

                filters.WriteFilterValues();

                // The dates are set again after WriteFilterValues, so the filter passed to
                // GetTaxDetail carries the selected period whatever that call leaves in them.
                filters.TaxDateFrom = periodFrom;
                filters.TaxDateTo = periodTo;

                // Used only by the sales and purchases branches to format TINs and addresses.
                BirDatFormatter formatter = new BirDatFormatter();

                if (bizObject.TransactionType == TransactionType.Importation)
                {
                    // Relief importations are selected by TaxMonth within the period. This stays a
                    // query, so each later use runs it again against the session.
                    var reliefImports = session.Query<ReliefImportation>()
                        .Where(a => a.TaxMonth >= periodFrom && a.TaxMonth <= periodTo);

                    var tmpReliefImports = new List<ReliefImportation>();

                    // The records are loaded into a list once, so the loop below walks a fixed
                    // set.
                    tmpReliefImports.AddRange(reliefImports);

                    var reliefImportsFiltered = new List<ReliefImportation>();

                    // Matches between payments and the documents they pay are used below to net
                    // credit notes against the records they were applied to.
                    var q = session.Query<APMatchedData>();

                    foreach (var reliefImport in tmpReliefImports)
                    {
                        // Only credit notes can be set to false below; every other record is
                        // always written.
                        bool isIncluded = true;

                        // Each record is copied into a new object, so the supplier, classification
                        // and netting changes below are made on the copy and not on the loaded
                        // record.
                        var o = new ReliefImportation(session)
                        {
                            SequenceNo = reliefImport.SequenceNo,
                            TransactionId = reliefImport.TransactionId,
                            TransactionType = reliefImport.TransactionType,
                            TaxMonth = reliefImport.TaxMonth,
                            ImportEntryNo = reliefImport.ImportEntryNo,
                            SellerName = reliefImport.SellerName,
                            Supplier = reliefImport.Supplier,
                            ReleaseDate = reliefImport.ReleaseDate,
                            ImportationDate = reliefImport.ImportationDate,
                            Country = reliefImport.Country,
                            VatRate = reliefImport.VatRate,
                            TotalLandedCost = reliefImport.TotalLandedCost,
                            DutiableValue = reliefImport.DutiableValue,
                            Exempt = reliefImport.Exempt,
                            ORNumber = reliefImport.ORNumber,
                            VATPaymentDate = reliefImport.VATPaymentDate,
                            VAT = reliefImport.VAT
                        };

                        // For cash purchases, the classification comes from the purchase itself:
                        // the creditor if it has a BIR classification, otherwise the purchase's GL
                        // classification. Only one of the two is kept, so the detail mapping below
                        // sees just one source.
                        if (o.TransactionType == "CP")
                        {
                            var o1 = session.Query<CashPurchases>().Where(a => a.Id == reliefImport.TransactionId).FirstOrDefault();

                            if (o1 != null)
                            {
                                if (o1.Creditor != null && o1.Creditor.BIRClassification != null)
                                {
                                    o.Supplier = o1.Creditor;
                                    o.GLBIRClsInfo = null;
                                }
                                else
                                {
                                    // When neither source is present, the copy keeps the Supplier
                                    // copied from the stored record.
                                    if (o1.GLBIRClsInfo != null)
                                    {
                                        o.GLBIRClsInfo = o1.GLBIRClsInfo;
                                        o.Supplier = null;
                                    }
                                }
                            }
                        }
                        else if (o.TransactionType == "PV")
                        {
                            // For payment vouchers, the first Payment-type detail that has a GL
                            // classification supplies it and clears Supplier. If there is none,
                            // the copied Supplier stays.
                            var o1 = session.Query<Payment>().Where(a => a.Id == reliefImport.TransactionId).FirstOrDefault();

                            if (o1 != null)
                            {
                                var details = o1.Details.Where(a => a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.Payment);

                                if (details.Any())
                                {
                                    // Only the first qualifying detail is used; any others are
                                    // ignored.
                                    var detail = details.Where(a => a.GLBIRClsInfo != null).FirstOrDefault();

                                    if (detail != null)
                                    {
                                        o.GLBIRClsInfo = detail.GLBIRClsInfo;
                                        o.Supplier = null;
                                    }
                                }
                            }
                        }

                        if (o.TransactionType == "CCN")
                        {
                            // A new entry's landed cost change resets its dutiable value,
                            // exempt and VAT, so these are taken from the loaded record.
                            o.TotalLandedCost = o.TotalLandedCost * -1;
                            // Credit-note amounts are written negative, so an unmatched credit
                            // note reduces the file totals.
                            o.DutiableValue = reliefImport.DutiableValue * -1;
                            o.Exempt = reliefImport.Exempt * -1;
                            o.VAT = reliefImport.VAT * -1;

                            // A credit note that has been applied to a document is left out,
                            // because the loop below nets its amount into that document's record
                            // instead.
                            var matches = q.Where(a => a.PaymentId == o.TransactionId && a.PaymentType == o.TransactionType);

                            if (matches.Count() > 0)
                                isIncluded = false;
                        }
                        else
                        {
                            // A non-credit-note record is reduced by every matching credit note.
                            // Example: landed cost 1000 and matched credit notes of 200 and 100
                            // give 700. The credit-note values come from the stored records, so
                            // they are still positive here.
                            var matches = q.Where(a => a.PayForId == o.TransactionId && a.PayForType == o.TransactionType);

                            // Each matched credit note is looked up again through the period
                            // query, so only credit notes dated in the same month are netted. A
                            // match with a credit note from another month changes nothing.
                            if (matches.Count() > 0)
                            {
                                foreach (var match in matches)
                                {
                                    // Only records of type CCN count; matches to other payment
                                    // types are skipped.
                                    var cnImport = reliefImports.Where(a => a.TransactionId == match.PaymentId && a.TransactionType == "CCN").FirstOrDefault();

                                    if (cnImport != null)
                                    {
                                        // The landed cost change resets the entry's dutiable value,
                                        // exempt and VAT, so the amounts netted so far are kept first.
                                        decimal dutiableValue = o.DutiableValue, exempt = o.Exempt, vat = o.VAT;
                                        o.TotalLandedCost -= cnImport.TotalLandedCost;
                                        o.DutiableValue = dutiableValue - cnImport.DutiableValue;
                                        o.Exempt = exempt - cnImport.Exempt;
                                        o.VAT = vat - cnImport.VAT;
                                    }
                                }
                            }
                        }

                        // Only the adjusted copies are collected, so the totals and details below
                        // reflect the netting.
                        if (isIncluded)
                            reliefImportsFiltered.Add(o);
                    }

                    // Header totals are sums over the netted copies; with no records every amount
                    // is 0. DateTo is the latest TaxMonth in the list, or empty when the list is
                    // empty, while the detail records use the period end.
                    var headerFile = new BIRImportationDATHeaderFile()
                    {
                        Header = "H",
                        Importation = "I",
                        TotalDutiableValue = reliefImportsFiltered.Count() > 0 ? reliefImportsFiltered.Sum(a => a.DutiableValue) : 0,
                        TotalAllCharges = reliefImportsFiltered.Count() > 0 ? reliefImportsFiltered.Sum(a => a.AllCharges) : 0,
                        TotalExempt = reliefImportsFiltered.Count() > 0 ? reliefImportsFiltered.Sum(a => a.Exempt) : 0,
                        TotalTaxableGoods = reliefImportsFiltered.Count() > 0 ? reliefImportsFiltered.Sum(a => a.TaxableGoods) : 0,
                        TotalVAT = reliefImportsFiltered.Count() > 0 ? reliefImportsFiltered.Sum(a => a.VAT) : 0,
                        DateTo = reliefImportsFiltered.Count() > 0 ? reliefImportsFiltered.Max(a => a.TaxMonth).ToShortDateString() : "",
                        ReportMonth = taxableMonth.ToString()
                    };

                    // Company details come from the profile found above, not from the importation
                    // records.
                    headerFile.ReadCompanyProfile(profile);

                    _outputData.Add(headerFile);

                    // The party on each row is chosen in this order: the GL classification, then
                    // the supplier's BIR classification, then the stored seller name with empty
                    // person names. The registration number and branch code come only from
                    // Supplier and are empty without one.
                    var detailFiles = from o in reliefImportsFiltered

                                      select new BIRImportationDATDetailFile()
                                      {
                                          Detail = "D",
                                          Importation = "I",
                                          ImportEntryNo = o.ImportEntryNo.ToString(),
                                          ReleaseDate = o.ReleaseDate.ToShortDateString(),
                                          CompanyName = o.GLBIRClsInfo != null ? o.GLBIRClsInfo.CompanyName : (o.Supplier != null && o.Supplier.BIRClassification != null ? o.Supplier.BIRClassification.CompanyName : o.SellerName),
                                          LastName = o.GLBIRClsInfo != null ? o.GLBIRClsInfo.LastName : (o.Supplier != null && o.Supplier.BIRClassification != null ? o.Supplier.BIRClassification.LastName : ""),
                                          FirstName = o.GLBIRClsInfo != null ? o.GLBIRClsInfo.FirstName : (o.Supplier != null && o.Supplier.BIRClassification != null ? o.Supplier.BIRClassification.FirstName : ""),
                                          MiddleName = o.GLBIRClsInfo != null ? o.GLBIRClsInfo.MiddleName : (o.Supplier != null && o.Supplier.BIRClassification != null ? o.Supplier.BIRClassification.MiddleName : ""),
                                          ImportationDate = o.ImportationDate.ToShortDateString(),
                                          OriginCountry = o.Country,
                                          DutiableValue = o.DutiableValue,
                                          AllCharges = o.AllCharges,
                                          Exempt = o.Exempt,
                                          TaxableGoods = o.TaxableGoods,
                                          VAT = o.VAT,
                                          ORNumber = o.ORNumber,
                                          PaymentDate = o.VATPaymentDate.ToShortDateString(),
                                          CompanyRegNo = (o.Supplier != null ? o.Supplier.RegistrationNo.Replace("-", "") : ""),
                                          BranchCode = (o.Supplier != null ? o.Supplier.BranchCode : ""),
                                          DateTo = periodTo.ToShortDateString()
                                      };

                    // With no records, a single "NONE" detail with zero amounts is written, so the
                    // file still has a detail line after the header.
                    if (reliefImportsFiltered.Count() == 0)
                    {
                        var emptyDetailFile = new List<BIRImportationDATDetailFile>
                            {
                                new BIRImportationDATDetailFile()
                                {
                                    Detail = "D",
                                    Importation = "I",
                                    ImportEntryNo = "",
                                    ReleaseDate = "",
                                    CompanyName = "NONE",
                                    LastName = "",
                                    FirstName = "",
                                    MiddleName = "",
                                    ImportationDate = "",
                                    OriginCountry = "",
                                    DutiableValue = 0,
                                    AllCharges = 0,
                                    Exempt = 0,
                                    TaxableGoods = 0,
                                    VAT = 0,
                                    ORNumber = "",
                                    PaymentDate = "",
                                    CompanyRegNo = "",
                                    BranchCode = "",
                                    DateTo = periodTo.ToShortDateString()
                                }
                            };

                        detailFiles = emptyDetailFile.AsQueryable();
                    }

                    // Details are sorted by company name before they are added after the header.
                    detailFiles = detailFiles != null ? detailFiles.OrderBy(o => o.CompanyName) : null;

                    _outputData.AddRange(detailFiles);

                    // The selector is used when the engine reads lines; writing takes each
                    // record's type from the object itself.
                    _DATEngine = new MultiRecordEngine(typeof(BIRImportationDATHeaderFile), typeof(BIRImportationDATDetailFile))
                    {
                        RecordSelector = new RecordTypeSelector(ImportationCustomSelector)
                    };

                    // A null RegNo formats as an empty string, so the name then starts with the
                    // type letter.
                    _fileName = string.Format("{0}I{1:00}{2:0000}.DAT", profile.RegNo?.Replace("-", ""), taxableMonth, taxableYear);
                }
                else if (bizObject.TransactionType == TransactionType.VATSales)
                {
                    // When the global country code is PH, the report is asked to exclude e-sales.
                    bool excludeESales = false;

                    if (GlobalData.CountryCode == "PH")
                        excludeESales = true;

                    // transactionType 1 selects sales tax details from VATDetailInquiry.
                    var report = new VATDetailInquiry(session)
                    {
                        transactionType = 1,
                        ExcludeESales = excludeESales
                    };

                    var taxDetails = report.GetTaxDetail(filters);

                    // Header totals are summed over every returned detail, including those whose
                    // tax type is NA. The listed rows below leave those out, so the header need
                    // not equal the sum of the rows.
                    decimal exemptedSales = taxDetails.Sum(o => o.ExemptedSales);
                    decimal zeroRatedSales = taxDetails.Sum(o => o.ZeroRatedSales);
                    decimal vatSales = taxDetails.Sum(o => o.TaxableSales);
                    decimal outputTax = taxDetails.Sum(o => o.TaxAmountLocal);

                    var headerFile = new BIRSalesDATHeaderFile()
                    {
                        Header = "H",
                        Sales = "S",
                        TotalOutputTax = outputTax,
                        TotalEexemptSales = exemptedSales,
                        TotalZeroRatedSales = zeroRatedSales,
                        TotalVATSales = vatSales,
                        DateTo = periodTo.ToShortDateString(),
                        ReportMonth = taxableMonth.ToString()
                    };

                    headerFile.ReadCompanyProfile(profile);

                    _outputData.Add(headerFile);

                    // Rows whose tax code has tax type NA are not listed per party.
                    var listedTaxDetails = taxDetails.Where(o => o.TaxCode.TaxType.Pos != (int)PelriNo.Attributes.TaxType.NA);

                    // Rows are grouped by the document GL account text joined with the company and
                    // individual names. For example, two invoices to the same customer on the same
                    // account, with taxable sales of 100 and 250, give one row with 350. Names,
                    // TIN and addresses are taken from the first row in each group.
                    var groupedData = from o in listedTaxDetails
                                      group o by ((o.DocGLAccount == null ? "" : o.DocGLAccount.ToString()) + o.BIRCompanyName + o.IndividualName) into g
                                      select new GSTTaxDetailItem(session)
                                      {
                                          BIRCompanyName = g.Select(a => a.BIRCompanyName).First(),
                                          BIRRegNo = g.Select(a => a.BIRRegNo).First(),
                                          LastName = g.Select(a => a.LastName).First(),
                                          FirstName = g.Select(a => a.FirstName).First(),
                                          MiddleName = g.Select(a => a.MiddleName).First(),
                                          BIRAddress1 = g.Select(a => a.BIRAddress1).First(),
                                          BIRAddress2 = g.Select(a => a.BIRAddress2).First(),
                                          ExemptedSales = g.Sum(a => a.ExemptedSales),
                                          ZeroRatedSales = g.Sum(a => a.ZeroRatedSales),
                                          TaxableSales = g.Sum(a => a.TaxableSales),
                                          TaxAmountLocal = g.Sum(a => a.TaxAmountLocal)
                                      };

                    var detailFiles = from o in groupedData
                                      select new BIRSalesDATDetailFile()
                                      {
                                          // Apostrophes, ampersands and commas are removed from
                                          // the company name, and a null name stays null.
                                          // Addresses are passed through the formatter, and
                                          // CompanyRegNo is always the reporting company's own
                                          // number.
                                          Detail = "D",
                                          Sales = "S",
                                          TINNo = formatter.FormatTIN(o.BIRRegNo),
                                          CompanyName = o.BIRCompanyName?.Replace("'", "").Replace("&", "").Replace(",", ""),
                                          LastName = o.LastName,
                                          FirstName = o.FirstName,
                                          MiddleName = o.MiddleName,
                                          Address1 = formatter.RemoveInvalidCharacters(o.BIRAddress1),
                                          Address2 = formatter.RemoveInvalidCharacters(o.BIRAddress2),
                                          TotalEexemptSales = o.ExemptedSales,
                                          TotalZeroRatedSales = o.ZeroRatedSales,
                                          TotalVATSales = o.TaxableSales,
                                          TotalOutputTax = o.TaxAmountLocal,
                                          CompanyRegNo = profile.RegNo?.Replace("-", ""),
                                          DateTo = periodTo.ToShortDateString()
                                      };

                    // Count runs the grouping query. With no groups, one "NONE" row is written in
                    // its place.
                    if (detailFiles.Count() == 0)
                    {
                        var emptyDetailFile = new List<BIRSalesDATDetailFile>
                            {
                                new BIRSalesDATDetailFile()
                                {
                                    Detail = "D",
                                    Sales = "S",
                                    TINNo = "",
                                    CompanyName = "NONE",
                                    LastName = "",
                                    FirstName = "",
                                    MiddleName = "",
                                    Address1 = "",
                                    Address2 = "",
                                    TotalEexemptSales = 0,
                                    TotalZeroRatedSales = 0,
                                    TotalVATSales = 0,
                                    TotalOutputTax = 0,
                                    CompanyRegNo = profile.RegNo?.Replace("-", ""),
                                    DateTo = periodTo.ToShortDateString()
                                }
                            };

                        detailFiles = emptyDetailFile.AsEnumerable();
                    }

                    detailFiles = detailFiles != null ? detailFiles.OrderBy(o => o.CompanyName) : null;

                    _outputData.AddRange(detailFiles);

                    // This pairs the sales header and detail types with SalesCustomSelector.
                    _DATEngine = new MultiRecordEngine(typeof(BIRSalesDATHeaderFile), typeof(BIRSalesDATDetailFile))
                    {
                        RecordSelector = new RecordTypeSelector(SalesCustomSelector)
                    };

                    _fileName = string.Format("{0}S{1:00}{2:0000}.DAT", profile.RegNo?.Replace("-", ""), taxableMonth, taxableYear);
                }
                else
                {
                    // transactionType 2 selects purchase tax details. This branch also runs for
                    // any transaction type other than Importation and VATSales.
                    var report = new VATDetailInquiry(session)
                    {
                        transactionType = 2
                    };

                    // The results are materialised, so the filter and the sums below work on one
                    // fixed array.
                    var taxDetails = report.GetTaxDetail(filters).ToArray();

                    // Freight tax codes are removed before any total or row is computed.
                    taxDetails = taxDetails.Where(o => o.TaxCode.TaxDescriptionPH != TaxDescriptionPH.Freight).ToArray();

                    // These five totals cover every non-freight detail, including NA tax types and
                    // Payment tax codes.
                    decimal nonDeductibleInput = taxDetails.Sum(o => o.ExemptedPurchase);
                    decimal zeroDeductibleInput = taxDetails.Sum(o => o.ZeroRatedPurchase);
                    decimal serviceInput = taxDetails.Sum(o => o.PurchaseOfServices);
                    decimal capitalInput = taxDetails.Sum(o => o.PurchaseOfCaptialGoods);
                    decimal otherInput = taxDetails.Sum(o => o.PurchaseOtherThanCapitalGoods);

                    // Input tax counts only details that are neither NA tax type nor Payment tax
                    // code, the same rule that picks the listed rows below.
                    decimal totalInputTax = taxDetails.Where(o => o.TaxCode.TaxType.Pos != (int)PelriNo.Attributes.TaxType.NA && o.TaxCode.TaxDescriptionPH != TaxDescriptionPH.Payment).Sum(o => o.TaxAmountLocal);

                    // This must run before the header is built, because the header reads
                    // TotalInputTax, CreditableAmount and NonCreditableAmount back from the object
                    // after this call.
                    bizObject.UpdateCreditableAmount(totalInputTax);

                    var headerFile = new BIRPurchasesDATHeaderFile()
                    {
                        Header = "H",
                        Purchases = "P",
                        TotalInputTax = bizObject.TotalInputTax,
                        TotalEexemptPurchases = nonDeductibleInput,
                        TotalZeroRatedPurchases = zeroDeductibleInput,
                        TotalPurchasesOfServices = serviceInput,
                        TotalPurchasesOfCapitalGoods = capitalInput,
                        TotalOtherPurchases = otherInput,
                        Creditable = bizObject.CreditableAmount,
                        NonCreditable = bizObject.NonCreditableAmount,
                        DateTo = periodTo.ToShortDateString(),
                        ReportMonth = taxableMonth.ToString()
                    };

                    headerFile.ReadCompanyProfile(profile);

                    _outputData.Add(headerFile);

                    // The listed rows use the same filter as the input-tax total above.
                    var listedTaxDetails = taxDetails.Where(o => o.TaxCode.TaxType.Pos != (int)PelriNo.Attributes.TaxType.NA && o.TaxCode.TaxDescriptionPH != TaxDescriptionPH.Payment);

                    // The grouping key and the first-row choice of names work as in the sales
                    // branch; the five purchase amounts and the tax amount are summed per group.
                    var groupedData = from o in listedTaxDetails
                                      group o by ((o.DocGLAccount == null ? "" : o.DocGLAccount.ToString()) + o.BIRCompanyName + o.IndividualName) into g
                                      select new GSTTaxDetailItem(session)
                                      {
                                          BIRCompanyName = g.Select(a => a.BIRCompanyName).First(),
                                          BIRRegNo = g.Select(a => a.BIRRegNo).First(),
                                          LastName = g.Select(a => a.LastName).First(),
                                          FirstName = g.Select(a => a.FirstName).First(),
                                          MiddleName = g.Select(a => a.MiddleName).First(),
                                          BIRAddress1 = g.Select(a => a.BIRAddress1).First(),
                                          BIRAddress2 = g.Select(a => a.BIRAddress2).First(),
                                          TaxAmountLocal = g.Sum(a => a.TaxAmountLocal),
                                          PurchaseOfServices = g.Sum(a => a.PurchaseOfServices),
                                          PurchaseOtherThanCapitalGoods = g.Sum(a => a.PurchaseOtherThanCapitalGoods),
                                          PurchaseOfCaptialGoods = g.Sum(a => a.PurchaseOfCaptialGoods),
                                          ZeroRatedPurchase = g.Sum(a => a.ZeroRatedPurchase),
                                          ExemptedPurchase = g.Sum(a => a.ExemptedPurchase)
                                      };

                    // Name cleaning, address formatting and the own CompanyRegNo work as in the
                    // sales branch.
                    var detailFiles = from o in groupedData
                                      select new BIRPurchasesDATDetailFile()
                                      {
                                          Detail = "D",
                                          Purchases = "P",
                                          TINNo = formatter.FormatTIN(o.BIRRegNo),
                                          CompanyName = o.BIRCompanyName?.Replace("'", "").Replace("&", "").Replace(",", ""),
                                          LastName = o.LastName,
                                          FirstName = o.FirstName,
                                          MiddleName = o.MiddleName,
                                          Address1 = formatter.RemoveInvalidCharacters(o.BIRAddress1),
                                          Address2 = formatter.RemoveInvalidCharacters(o.BIRAddress2),
                                          TotalInputTax = o.TaxAmountLocal,
                                          TotalPurchasesOfServices = o.PurchaseOfServices,
                                          TotalOtherPurchases = o.PurchaseOtherThanCapitalGoods,
                                          TotalPurchasesOfCapitalGoods = o.PurchaseOfCaptialGoods,
                                          TotalZeroRatedPurchases = o.ZeroRatedPurchase,
                                          TotalEexemptPurchases = o.ExemptedPurchase,
                                          CompanyRegNo = profile.RegNo?.Replace("-", ""),
                                          DateTo = periodTo.ToShortDateString()
                                      };

                    // With no rows, a single placeholder is written. It differs from the sales
                    // placeholder by a fixed TIN and "NONE" addresses.
                    if (detailFiles.Count() == 0)
                    {
                        var emptyDetailFile = new List<BIRPurchasesDATDetailFile>
                            {
                                new BIRPurchasesDATDetailFile()
                                {
                                    Detail = "D",
                                    Purchases = "P",
                                    TINNo = "000000001",
                                    CompanyName = "NONE",
                                    LastName = "",
                                    FirstName = "",
                                    MiddleName = "",
                                    Address1 = "NONE",
                                    Address2 = "NONE",
                                    TotalInputTax = 0,
                                    TotalPurchasesOfServices = 0,
                                    TotalOtherPurchases = 0,
                                    TotalPurchasesOfCapitalGoods = 0,
                                    TotalZeroRatedPurchases = 0,
                                    TotalEexemptPurchases = 0,
                                    CompanyRegNo = profile.RegNo?.Replace("-", ""),
                                    DateTo = periodTo.ToShortDateString()
                                }
                            };

                        detailFiles = emptyDetailFile.AsEnumerable();
                    }

                    detailFiles = detailFiles != null ? detailFiles.OrderBy(o => o.CompanyName) : null;

                    _outputData.AddRange(detailFiles);

                    // This pairs the purchases header and detail types with
                    // PurchasesCustomSelector.
                    _DATEngine = new MultiRecordEngine(typeof(BIRPurchasesDATHeaderFile), typeof(BIRPurchasesDATDetailFile))
                    {
                        RecordSelector = new RecordTypeSelector(PurchasesCustomSelector)
                    };

                    // The name uses the letter P; a null RegNo is formatted as in the other
                    // branches.
                    _fileName = string.Format("{0}P{1:00}{2:0000}.DAT", profile.RegNo?.Replace("-", ""), taxableMonth, taxableYear);
                }
            }
            finally
            {
                // This runs on every exit from RefreshData, including an exception in any branch.
                ProgressHelper.CloseStatus();
            }
        }

        /// <summary>
        /// Called by the engine for each line it reads. A line with exactly 17 commas, that is 18
        /// fields, is the sales header, and any other line that is not empty is read as a detail.
        /// </summary>
        private Type SalesCustomSelector(MultiRecordEngine engine, string recordLine)
        {
            // discard empty line
            if (recordLine.Length == 0)
                return null;

            // Commas are counted on the raw line, so a comma inside a field value changes the
            // count.
            int nOfCommas = recordLine.Count(f => f == ',');

            if (nOfCommas == 17)
                return typeof(BIRSalesDATHeaderFile);

            return typeof(BIRSalesDATDetailFile);
        }

        /// <summary>
        /// Same scheme as the sales selector: exactly 21 commas marks the purchases header, and
        /// every other line that is not empty is a detail.
        /// </summary>
        private Type PurchasesCustomSelector(MultiRecordEngine engine, string recordLine)
        {
            // discard empty line
            if (recordLine.Length == 0)
                return null;

            int nOfCommas = recordLine.Count(f => f == ',');

            if (nOfCommas == 21)
                return typeof(BIRPurchasesDATHeaderFile);

            return typeof(BIRPurchasesDATDetailFile);
        }

        /// <summary>
        /// Same scheme again: exactly 18 commas marks the importation header.
        /// </summary>
        private Type ImportationCustomSelector(MultiRecordEngine engine, string recordLine)
        {
            // discard empty line
            if (recordLine.Length == 0)
                return null;

            int nOfCommas = recordLine.Count(f => f == ',');

            if (nOfCommas == 18)
                return typeof(BIRImportationDATHeaderFile);

            return typeof(BIRImportationDATDetailFile);
        }

        /// <summary>
        /// Visibility depends only on the transaction type. For VATSales and Importation the
        /// NonCreditableAmount, CreditableAmount and TotalInputTax items are shown, and for any
        /// other type they are hidden.
        /// </summary>
        protected override void UpdateAppearance()
        {
            var obj = base.ViewCurrentObject;
            // FindItem may find no item, or one that does not support appearance visibility; the
            // cast then gives null and that item is skipped.
            var nonCreditableItem = base.View.FindItem("NonCreditableAmount") as IAppearanceVisibility;
            var creditableItem = base.View.FindItem("CreditableAmount") as IAppearanceVisibility;
            var totalInputTaxItem = base.View.FindItem("TotalInputTax") as IAppearanceVisibility;

            if (obj.TransactionType == TransactionType.VATSales || obj.TransactionType == TransactionType.Importation)
            {
                if (nonCreditableItem != null)
                {
                    nonCreditableItem.Visibility = ViewItemVisibility.Show;
                }

                if (creditableItem != null)
                {
                    creditableItem.Visibility = ViewItemVisibility.Show;
                }

                if (totalInputTaxItem != null)
                {
                    totalInputTaxItem.Visibility = ViewItemVisibility.Show;
                }
            }
            else
            {
                if (nonCreditableItem != null) nonCreditableItem.Visibility = ViewItemVisibility.Hide;
                if (creditableItem != null) creditableItem.Visibility = ViewItemVisibility.Hide;
                if (totalInputTaxItem != null) totalInputTaxItem.Visibility = ViewItemVisibility.Hide;
            }
        }

        /// <summary>
        /// Rebuilds the export, asks for a target path and writes the records there. The user can
        /// then open the folder with the new file selected.
        /// </summary>
        protected override void SaveToDAT()
        {
            // This fills _fileName, _outputData and _DATEngine for the current selection. It runs
            // before the dialog, so cancelling still leaves any amounts written onto the current
            // object by the purchases branch.
            RefreshData();

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // The suggested name comes from RefreshData, and the filter shows only .DAT files.
                dlg.FileName = _fileName;
                dlg.Filter = "DAT File|*.DAT";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The records are written in list order, so the header is the first line,
                    // followed by the sorted details.
                    _DATEngine.WriteFile(dlg.FileName, _outputData);

                    // The folder is offered only after a successful write; No just closes the
                    // prompt.
                    if (Messaging.DefaultMessaging.Show("DAT file has been generated successfully!\r\nDo you want to open the destination folder?", "Success", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The path is quoted so that paths with spaces still select the file in
                        // Explorer.
                        System.Diagnostics.Process.Start("explorer.exe", @"/select, """ + dlg.FileName + "\"");
                    }
                }
            }
        }
    }
}
