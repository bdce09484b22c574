/*
 * Keeps one persistent audit record per document: the document's type name and id, when and by
 * whom it was first created and last modified, and a print counter. TrackDocumentModification is
 * the only method here that writes the audit fields. It takes the current user from the XAF
 * security system and stores that id as a string. FirstCreatedUser and LastModifiedUser turn those
 * strings back into Guids, fetch a UserInfo with a raw SQL query the first time they are read, and
 * cache the result in a private field.
 */
using System;
using System.Linq;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using System.Collections.Generic;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using DevExpress.ExpressApp.SystemModule;
using Xpand.Persistent.Base.General;

namespace PelriNo.BO
{
    [ProcessCurrentObject(false)]
    [NonKIVAuditable]
    [SerializationStrategy(SerializeStrategy.OID)]
    [NonAuditable]
    public class DocumentInfo : XPBaseObject
    {
        public DocumentInfo(Session session)
          : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // New records start with a print count of zero; nothing in this class increments it.
            PrintCount = 0;
        }

        /// <summary>
        /// Pass the document being saved. The creation fields are stamped only while that document
        /// is still new in this record's session. Type, id and last-modified fields are refreshed
        /// on every call, so repeated calls on a saved document leave FirstCreatedDate and
        /// FirstCreatedUserId untouched.
        /// </summary>
        public void TrackDocumentModification(IDocBase doc)
        {
            
            if (Session.IsNewObject(doc))
            {
                FirstCreatedDate = DateTime.Now;

                // With no current user the id stays as it was, which is null on a fresh record, so
                // FirstCreatedUser then returns null without querying.
                if (DevExpress.ExpressApp.SecuritySystem.CurrentUserId != null)
                    this.FirstCreatedUserId = SecuritySystem.CurrentUserId.ToString();
            }

            // Only the short type name is stored, so same-named classes in different namespaces
            // give the same DocType.
            this.DocType = doc.GetType().Name;
            this.DocumentId = doc.Id.ToString();

            // DateTime.Now is local time, not UTC.
            this.LastModifiedDate = System.DateTime.Now;
            if (DevExpress.ExpressApp.SecuritySystem.CurrentUserId != null)
                this.LastModifiedUserId = SecuritySystem.CurrentUserId.ToString();
        }

        private System.Guid fId;
        [Browsable(false)]
        [Key(true)]
        public System.Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<System.Guid>("Id", ref fId, value); }
        }

        private string fDocumentId;
        [Browsable(false)]
        [Indexed]
        public string DocumentId
        {
            get { return fDocumentId; }
            set { SetPropertyValue<string>("DocumentId", ref fDocumentId, value); }
        }

        private string fDocType;
        [Browsable(false)]
        public string DocType
        {
            get { return fDocType; }
            set { SetPropertyValue("DocType", ref fDocType, value); }
        }

        private System.DateTime fFirstCreatedDate;
        [ImmediatePostData()]
        [ModelDefault("EditMask", "G")]
        [ModelDefault("AllowEdit", "false")]
        public System.DateTime FirstCreatedDate
        {
            get { return fFirstCreatedDate; }
            set { SetPropertyValue<System.DateTime>("FirstCreatedDate", ref fFirstCreatedDate, value); }
        }

        private string fFirstCreatedUserId;
        [Browsable(false)]
        public string FirstCreatedUserId
        {
            get { return fFirstCreatedUserId; }
            set { SetPropertyValue<string>("FirstCreatedUserId", ref fFirstCreatedUserId, value); }
        }

        private UserInfo _FirstCreatedBy;
        [NonPersistent]
        [ImmediatePostData]
        public UserInfo FirstCreatedUser
        {
            get
            {
                // Lazy load: the query runs only while nothing is cached and an id is stored.
                // Guid.Parse throws FormatException if the stored string is not a Guid. When no
                // row matches, FirstOrDefault gives null, so the query runs again on the next
                // read.
                if (_FirstCreatedBy == null && fFirstCreatedUserId != null)
                {
                    IEnumerable<UserInfo> qry = Session.GetObjectsFromQuery<UserInfo>
                        (string.Format("Select UserName, FullName, Remarks, Signature, Email from Securitysystemuser where Oid = '{0}'",
                        Guid.Parse(this.FirstCreatedUserId)));

                    _FirstCreatedBy = qry.FirstOrDefault();
                }
                return _FirstCreatedBy;
            }
        }

        private System.DateTime fLastModifiedDate;
        [ImmediatePostData()]
        [ModelDefault("EditMask", "G")]
        [ModelDefault("AllowEdit", "false")]
        public System.DateTime LastModifiedDate
        {
            get { return fLastModifiedDate; }
            set { SetPropertyValue<System.DateTime>("LastModifiedDate", ref fLastModifiedDate, value); }
        }

        private string fLastModifiedUserId;
        [Browsable(false)]
        public string LastModifiedUserId
        {
            get { return fLastModifiedUserId; }
            set { SetPropertyValue<string>("LastModifiedUserId", ref fLastModifiedUserId, value); }
        }

        private UserInfo _LastModifiedBy;
        [ImmediatePostData]
        [NonPersistent]
        public UserInfo LastModifiedUser
        {
            get
            {
                // Same lazy lookup as FirstCreatedUser, driven by the last modifier's stored id.
                if (_LastModifiedBy == null && fLastModifiedUserId != null)
                {
                    IEnumerable<UserInfo> qry = Session.GetObjectsFromQuery<UserInfo>
                       (string.Format("Select UserName, FullName, Remarks, Signature, Email from Securitysystemuser where Oid = '{0}'",
                       Guid.Parse(this.fLastModifiedUserId)));

                    _LastModifiedBy = qry.FirstOrDefault();
                }
                return _LastModifiedBy;
            }
        }

        private int fPrintCount;
        public int PrintCount
        {
            get { return fPrintCount; }
            set { SetPropertyValue<int>("PrintCount", ref fPrintCount, value); }
        }

    }

}
