using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Posting;
using PelriNo.BO.Sales;
using PelriNo.Enums;
using PelriNo.GST.Reports.Filters;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Lists the taxable amounts posted to the general ledger in the filter's tax dates: each line
    /// that carries a tax code, its tax at the code's rate. transactionType 1 keeps sales (output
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
                .Where(o => transactionType == 0 || o.TaxCode.IsOutputTax == (transactionType == 1));
            if (ExcludeESales)
            {
                var eSales = ESalesDocuments();
                lines = lines.Where(o => !eSales.Contains(o.DocumentId));
            }
            return lines.Select(CreateItem).ToList();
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

        private GSTTaxDetailItem CreateItem(GLTransaction gl)
        {
            TaxCodes code = gl.TaxCode;
            decimal amount = code.IsOutputTax ? gl.CreditLocal - gl.DebitLocal : gl.DebitLocal - gl.CreditLocal;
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
                BIRCompanyName = gl.FromAccount != null ? gl.FromAccount.Description : string.Empty,
                TaxableAmountLocal = amount,
                TaxAmountLocal = amount * code.TaxRate / 100m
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
