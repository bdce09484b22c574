/*
 * Property-value rule settings that reject tax transactions dated inside a submitted taxable
 * period.
 */
using System;
using System.ComponentModel;
using DevExpress.Persistent.Validation;

namespace PelriNo.ValidationRules
{
    public interface IRuleTaxableDateProperties:IRulePropertyValueProperties
    {
        [DefaultValue("Create/modify tax transaction in submitted taxable period is not allowed. Taxable period: {TaxablePeriodFrom:d} - {TaxablePeriodTo:d}."),
        Localizable(true),
        Category("Format")]
        string MessageTemplateFailed { get; set; }
        /// <summary>
        /// Both period bounds are hidden from the model editor. The default message prints them
        /// through placeholders that use the short date format specifier d.
        /// </summary>
        [Browsable(false)]
        DateTime TaxablePeriodFrom { get; set; }
        [Browsable(false)]
        DateTime TaxablePeriodTo { get; set; }
    }
}
