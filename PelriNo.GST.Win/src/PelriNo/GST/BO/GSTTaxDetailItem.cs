/*
 * A non-persistent data row of tax detail. It holds the document and its tax code and GL account,
 * the counterparty's BIR names and address, and the Local taxable and tax amounts. It also splits
 * the amount into sales and purchase columns. Its members are auto-properties, so unlike
 * SetPropertyValue properties they raise no change notifications.
 */
using System;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// One taxable amount posted to the general ledger, with its tax, split into the sales and
    /// purchase columns of the tax listings.
    /// </summary>
    [NonPersistent]
    public class GSTTaxDetailItem : XPBaseObject
    {
        public GSTTaxDetailItem(Session session) : base(session) { }

        /// <summary>
        /// The Guid key is not generated here, so code that creates items has to give each a
        /// distinct Id.
        /// </summary>
        [Key]
        public Guid Id { get; set; }
        public DateTime TaxDate { get; set; }
        public Guid DocumentId { get; set; }
        public string DocCode { get; set; }
        public string Description { get; set; }
        public TaxCodes TaxCode { get; set; }
        public GLAccount DocGLAccount { get; set; }
        public string BIRCompanyName { get; set; }
        public string BIRRegNo { get; set; }
        public string IndividualName { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string BIRAddress1 { get; set; }
        public string BIRAddress2 { get; set; }
        public decimal TaxableAmountLocal { get; set; }
        public decimal TaxAmountLocal { get; set; }
        /// <summary>
        /// The sales and purchase columns are plain values. Nothing here derives them from
        /// TaxableAmountLocal or keeps them in step with it.
        /// </summary>
        public decimal ExemptedSales { get; set; }
        public decimal ZeroRatedSales { get; set; }
        public decimal TaxableSales { get; set; }
        public decimal ExemptedPurchase { get; set; }
        public decimal ZeroRatedPurchase { get; set; }
        public decimal PurchaseOfServices { get; set; }
        public decimal PurchaseOfCaptialGoods { get; set; }
        public decimal PurchaseOtherThanCapitalGoods { get; set; }
    }
}
