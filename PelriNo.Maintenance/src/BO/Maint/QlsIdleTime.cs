/*
 * Idle-time choices: Never is the first member and so the default value (0), and each IntervalN
 * shows its minute label.
 */
using DevExpress.ExpressApp.DC;

namespace PelriNo.BO.Maint
{
	public enum QlsIdleTime
	{
		Never
		,

		[XafDisplayName("Idle 5 Minutes")]
		Interval1,

		[XafDisplayName("Idle 10 Minutes")]
		Interval2,

		[XafDisplayName("Idle 20 Minutes")]
		Interval3,

        [XafDisplayName("Idle 30 Minutes")]
        Interval4,
	}
}
