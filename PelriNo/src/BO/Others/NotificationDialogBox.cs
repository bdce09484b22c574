/*
 * Stores a notification record per user and message type, with a flag for whether the user chose
 * not to see it again. Its Message text is displayed but never saved. The two-argument constructor
 * stamps the current security user's id, so records created through it belong to whoever is logged
 * in. Message is drawn by a custom label editor in red.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;

namespace PelriNo.BO.Others
{
    public class NotificationDialogBox : XPBaseObject
    {
        public NotificationDialogBox(Session session) : base(session) { }

        private int fId;

        /// <summary>
        /// Key(true) lets the database generate Id on insert; it stays 0 until the object is saved.
        /// </summary>
        [Key(true)]
        [Browsable(false)]
        public int Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue("Id", ref fId, value);
            }
        }

        private string fMessageType;

        [Browsable(false)]
        public string MessageType
        {
            get
            {
                return fMessageType;
            }
            set
            {
                SetPropertyValue("MessageType", ref fMessageType, value);
            }
        }

        private string fMessage;

        /// <summary>
        /// Because this is NonPersistent, SetPropertyValue only raises change notification so the
        /// view refreshes; the text is gone once the object is reloaded.
        /// </summary>
        [NonPersistent]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("NotificationDialogBox_Message", FontColor = "Red")]
        public string Message
        {
            get
            {
                return fMessage;
            }
            set
            {
                SetPropertyValue<string>("Message", ref fMessage, value);
            }
        }

        private bool fDoNotShowAgain = false;

        [Browsable(false)]
        public bool DoNotShowAgain
        {
            get
            {
                return fDoNotShowAgain;
            }
            set
            {
                SetPropertyValue("DoNotShowAgain", ref fDoNotShowAgain, value);
            }
        }

        private Guid fUserId;

        [Browsable(false)]
        public Guid UserId
        {
            get
            {
                return fUserId;
            }
            set
            {
                SetPropertyValue("UserId", ref fUserId, value);
            }
        }

        /// <summary>
        /// Requires a logged-in user whose id text parses as a Guid. Guid.Parse throws
        /// FormatException otherwise, and a null CurrentUserId fails at ToString before parsing is
        /// reached.
        /// </summary>
        public NotificationDialogBox(Session session, string messageType) : base(session)
        {
            MessageType = messageType;
            UserId = Guid.Parse(SecuritySystem.CurrentUserId.ToString());
        }

    }
}
