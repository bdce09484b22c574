using System;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DevExpress.ExpressApp.SystemModule;

namespace PelriNo.BO
{
    public class Notifications : XPBaseObject
    {
        public Notifications(Session session)
          : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Every new notification starts with IsNew true, and code elsewhere clears it.
            IsNew = true;
            // Stamped once at construction in local time; records loaded from the database keep
            // their stored value, because AfterConstruction runs only for new objects.
            ReceivedDateTime = DateTime.Now;
        }

        private int fId;
        /// <summary>
        /// The database assigns the key on insert, so Id is zero before the first save.
        /// </summary>
        [Key(AutoGenerate = true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        private string fUserId;
        public string UserId
        {
            get { return fUserId; }
            set { SetPropertyValue<string>("UserId", ref fUserId, value); }
        }

        private bool fIsNew;
        public bool IsNew
        {
            get { return fIsNew; }
            set { SetPropertyValue<bool>("IsNew", ref fIsNew, value); }
        }

        private System.DateTime fReceivedDateTime;
        public System.DateTime ReceivedDateTime
        {
            get { return fReceivedDateTime; }
            set { SetPropertyValue<System.DateTime>("ReceivedDateTime", ref fReceivedDateTime, value); }
        }

        private string fCategory;
        [Size(255)]
        public string Category
        {
            get { return fCategory; }
            set { SetPropertyValue<string>("Category", ref fCategory, value); }
        }
        /// <summary>
        /// This is the reference end of the NotificationsReferencesMessageInfos association, so
        /// many notifications can point at one MessageInfos.
        /// </summary>
        [Association(@"NotificationsReferencesMessageInfos")]
        public MessageInfos MessageInfoId
        {
            get { return fMessageInfoId; }
            set { SetPropertyValue<MessageInfos>("MessageInfoId", ref fMessageInfoId, value); }
        }
                    private MessageInfos fMessageInfoId;

    }

}
