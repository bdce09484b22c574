/*
 * Per-code India GST data: a description, decimal SGST, CGST and IGST values, and a GL posting
 * account for each of the three.
 */
using PelriNo.BO.GL;

namespace PelriNo.BO.GST
{
    public interface ITaxCodeIndia
    {        
        TaxDescriptionIN TaxDescriptionIN { get; }

        decimal SGST { get; }
        decimal CGST { get; }
        decimal IGST { get; }

        GLAccount SgstPostingAccount { get; }
        GLAccount CgstPostingAccount { get; }
        GLAccount IgstPostingAccount { get; }
    }
}
