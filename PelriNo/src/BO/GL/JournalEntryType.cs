/*
 * Journal entry origins shown by XAF display name: plain journal entry, currency revaluation for
 * GL, AR and AP, and foreign account adjustment, valued 0 to 4.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.GL
{    
    public enum JournalEntryType
    {
        [XafDisplayName("Journal Entry")]
        JV,
        [XafDisplayName("Advance Currency Revaluation - GL")]
        ACR_GL,
        [XafDisplayName("Advance Currency Revaluation - AR")]
        ACR_AR,
        [XafDisplayName("Advance Currency Revaluation - AP")]
        ACR_AP,
        [XafDisplayName("Foreign Account Adjustment")]
        FAA
    }
}
