/*
 * Supplies localized message strings from the "PelriNo.Localization.Messages" resources in its own
 * assembly, and keeps one shared instance in a static property.
 */
using DevExpress.ExpressApp.Localization;
using System.Reflection;

namespace PelriNo.Localization
{
    public class MessagesLocalizer : XafResourceLocalizer
    {
        static MessagesLocalizer activeLocalizer;
        static MessagesLocalizer()
        {
            activeLocalizer = new MessagesLocalizer();
        }
        public static MessagesLocalizer Active
        {
            get { return activeLocalizer; }
            set { activeLocalizer = value; }
        }
        protected override IXafResourceManagerParameters GetXafResourceManagerParameters()
        {
            return new XafResourceManagerParameters("Messages", "PelriNo.Localization.Messages", string.Empty, typeof(MessagesLocalizer).Assembly);
        }
        /// <summary>
        /// Activating an instance replaces the static Active one, so later readers of Active get
        /// whichever localizer was activated last.
        /// </summary>
        public override void Activate()
        {
            Active = this;
        }
    }
}
