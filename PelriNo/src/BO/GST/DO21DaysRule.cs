/*
 * Severity for the DO 21-day check: error, warning or no message, stored as explicit values 1 to
 * 3.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GST
{
    public enum DO21DaysRule
    {
        [XafDisplayName("Prompt as Error Message")]
        PromptAsError = 1,

        [XafDisplayName("Prompt as Warning Message")]
        PromptAsWarning = 2,

        [XafDisplayName("No Warning Message")]
        NoError = 3,
    }
}
