/*
 * Describes one row that matches a payment against a document it pays for. Each row carries both
 * sides' ids, codes and remarks, amounts in document and local currency, and the forex gain or
 * loss with its posting date. The attributes shape XAF list views: they hide ids and local
 * amounts, rename some columns and keep the two currency rates out of view. GetPaymentObject and
 * GetPayForObject return the full objects behind a row.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using PelriNo.BO;
using PelriNo.BO.GL;

namespace PelriNo.Interfaces
{
    /// <summary>
    /// DomainComponent registers this interface with XAF's type system so its rows can be shown in
    /// views.
    /// </summary>
    [DomainComponent]
    public interface IMatchedData
    {
        [VisibleInListView(false)]
        Guid Id { get; }
        string PaymentType { get; set; }
        [VisibleInListView(false)]
        GLAccount GLAccount { get; set; }
        [VisibleInListView(false)]
        Guid PaymentId { get; set; }
        [XafDisplayName("Payment #")]
        string PaymentCode { get; set; }
        string PaymentRemark { get; set; }
        [XafDisplayName("Doc Type")]
        string PayForType { get; set; }
        [VisibleInListView(false)]
        Guid PayForId { get; set; }
        [XafDisplayName("Doc #")]
        string PayForCode { get; set; }
        string PayForRemark { get; set; }
        decimal Payment { get; set; }
        [VisibleInListView(false)]
        decimal PaymentLocal { get; set; }
        [VisibleInListView(false)]
        decimal PayForAmountLocal { get; set; }
        /// <summary>
        /// ForexGainLoss is read-only. The appearance rules colour positive values green and
        /// negative ones red; zero keeps the default colour. It is shown with two decimals.
        /// </summary>
        [XafDisplayName("Forex Gain/Loss")]
        [Appearance("ForexGain", FontColor = "Green", Criteria = "ForexGainLoss > 0")]
        [Appearance("ForexLoss", FontColor = "Red", Criteria = "ForexGainLoss < 0")]
        [ModelDefault("DisplayFormat", "N2")]
        decimal ForexGainLoss { get; }
        [XafDisplayName("Posting Date")]
        DateTime ForexPostingDate { get; set; }
        [VisibleInListView(false)]
        decimal PayForProjectTotalAmount { get; set; }
        [VisibleInListView(false)]
        decimal PayForAccountAmount { get; set; }
        [Browsable(false)]
        decimal PaymentCurrencyRate { get; }
        [Browsable(false)]
        decimal PayForDocCurrencyRate { get; }
        IPayment GetPaymentObject();
        IPayFor GetPayForObject();
    }
}
