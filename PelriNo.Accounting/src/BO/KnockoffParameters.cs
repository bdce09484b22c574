/*
 * Non-persistent parameter object holding one decimal Payment, labelled Amount on screen.
 */
using DevExpress.ExpressApp.DC;
using System;
namespace PelriNo.Accounting.BO
{
    [DomainComponent]
    [XafDisplayName("Amount Knock Off")]
    public class KnockoffParameters
    {
        [XafDisplayName("Amount")]
        public Decimal Payment { get; set; }
    }
}
