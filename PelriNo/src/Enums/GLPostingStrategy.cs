using DevExpress.ExpressApp.DC;

namespace PelriNo.Enums
{
    /// <summary>
    /// Use to indicate how do system posts to GL
    /// </summary>
    public enum GLPostingStrategy
    {
        /// <summary>
        /// Default choice, shown as "System Recommended".
        /// </summary>
        [XafDisplayName("System Recommended")]
        SystemDefault,

        [XafDisplayName("Group Posting")]
        GroupPosting,

        [XafDisplayName("Detail Posting")]
        DetailPosting
    }
}
