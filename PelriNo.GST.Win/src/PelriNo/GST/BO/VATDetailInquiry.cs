using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Posting;
using PelriNo.BO.Sales;
using PelriNo.Enums;
using PelriNo.Interfaces;
using PelriNo.GST.Reports.Filters;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Lists the taxable amounts posted to the general ledger in the filter's tax dates: each line
    /// that carries a tax code, other than the tax lines on the code's own account, with the tax
    /// posted for it (the tax lines of the same document line and code), and the name and
    /// registration of its document's customer or supplier. transactionType 1 keeps sales (output
    /// tax), 2 keeps purchases (input tax), 0 keeps both; ExcludeESales leaves out the documents marked
    /// as e-sales.
    /// </summary>
    public class VATDetailInquiry
    {
        private readonly Session _session;

        public VATDetailInquiry(Session session)
        {
            _session = session;
        }

        public int transactionType { get; set; }

        public bool ExcludeESales { get; set; }

        public IEnumerable<GSTTaxDetailItem> GetTaxDetail(GSTDetailFilter filter)
        {
            var lines = new XPQuery<GLTransaction>(_session)
                .Where(o => o.TaxCode != null && o.PostingDate >= filter.TaxDateFrom && o.PostingDate < filter.TaxDateTo.AddDays(1))
                .ToList()
                .Where(o => transactionType == 0 || o.TaxCode.IsOutputTax == (transactionType == 1)).ToList();
            var taxLines = lines.Where(o => o.GLAccount == o.TaxCode.GLAccount).ToList();
            lines = lines.Except(taxLines).ToList();
            if (ExcludeESales)
            {
                var eSales = ESalesDocuments();
                lines = lines.Where(o => !eSales.Contains(o.DocumentId)).ToList();
            }
            return lines.Select(o => CreateItem(o, taxLines.Where(t => t.DocumentId == o.DocumentId && t.SourceKey == o.SourceKey && t.TaxCode == o.TaxCode))).ToList();
        }

        /// <summary>
        /// The documents marked as e-sales.
        /// </summary>
        private HashSet<System.Guid> ESalesDocuments()
        {
            var ids = new HashSet<System.Guid>();
            ids.UnionWith(new XPQuery<Invoices>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<ARDN>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<ARCN>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<SalesInvoices>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<SalesDN>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<SalesCN>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<CashSales>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<Receipt>(_session).Where(o => o.IsESales).Select(o => o.Id));
            ids.UnionWith(new XPQuery<Journal>(_session).Where(o => o.IsESales).Select(o => o.Id));
            return ids;
        }

        /// <summary>
        /// The customer or supplier of a document: the debtor or creditor whose own account (keyed
        /// as the debtor or creditor) one of the document's ledger lines posts to.
        /// </summary>
        private ICompany DocumentCompany(System.Guid documentId)
        {
            return new XPQuery<GLTransaction>(_session).Where(o => o.DocumentId == documentId).ToList()
                .Where(o => o.GLAccount != null)
                .Select(o => (ICompany)_session.GetObjectByKey<Debtors>(o.GLAccount.Id) ?? _session.GetObjectByKey<Creditors>(o.GLAccount.Id))
                .FirstOrDefault(o => o != null);
        }

        private GSTTaxDetailItem CreateItem(GLTransaction gl, IEnumerable<GLTransaction> taxLines)
        {
            TaxCodes code = gl.TaxCode;
            decimal amount = code.IsOutputTax ? gl.CreditLocal - gl.DebitLocal : gl.DebitLocal - gl.CreditLocal;
            decimal tax = code.IsOutputTax ? taxLines.Sum(o => o.CreditLocal - o.DebitLocal) : taxLines.Sum(o => o.DebitLocal - o.CreditLocal);
            ICompany company = DocumentCompany(gl.DocumentId);
            var taxTypeId = code.TaxType != null ? code.TaxType.Id : System.Guid.Empty;
            var item = new GSTTaxDetailItem(_session)
            {
                Id = gl.Id,
                TaxDate = gl.PostingDate,
                DocumentId = gl.DocumentId,
                DocCode = gl.DocumentCode,
                Description = gl.Description,
                TaxCode = code,
                DocGLAccount = gl.FromAccount,
                BIRCompanyName = company?.CompanyName ?? string.Empty,
                BIRRegNo = company?.RegistrationNo,
                BIRAddress1 = company?.Address1,
                BIRAddress2 = company?.Address2,
                TaxableAmountLocal = amount,
                TaxAmountLocal = tax
            };
            if (code.IsOutputTax)
            {
                if (taxTypeId == TaxTypes.ExemptKey) item.ExemptedSales = amount;
                else if (taxTypeId == TaxTypes.ZeroRatedKey) item.ZeroRatedSales = amount;
                else item.TaxableSales = amount;
            }
            else if (taxTypeId == TaxTypes.ExemptKey) item.ExemptedPurchase = amount;
            else if (taxTypeId == TaxTypes.ZeroRatedKey) item.ZeroRatedPurchase = amount;
            else if (code.TaxDescriptionPH == TaxDescriptionPH.SR_PCG) item.PurchaseOfCaptialGoods = amount;
            else if (code.TaxDescriptionPH == TaxDescriptionPH.SR_PSD || code.TaxDescriptionPH == TaxDescriptionPH.SR_PSI) item.PurchaseOfServices = amount;
            else item.PurchaseOtherThanCapitalGoods = amount;
            return item;
        }
    }
}
