/*
 * Two term kinds, 0 and 1, captioned through the XPO DisplayName attribute.
 */
using DevExpress.Xpo;

namespace PelriNo.BO.Maint
{
    public enum TermType
    {
        [DisplayName("Due in number of days")] DueInDays = 0,
        [DisplayName("Due in the month end")] DueInMonths = 1,
    }
}
