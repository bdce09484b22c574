/*
 * Persists workflow records tied to documents, each identified by a document identity, type, code
 * and form type. A record also holds a short state string, a subscriber list, a binary data
 * payload and a message, along with creator and last-modifier ids and timestamps. Properties are
 * plain XPO fields, and the class sets no values itself. Subscribers, Data and Message use
 * unlimited-length columns, while DocType, DocCode and State are capped at 20 characters and
 * FormType at 250.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;

namespace PelriNo.Workflow
{
    public class Workflows : XPBaseObject
    {
        public Workflows(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        int fId;
        /// <summary>
        /// Key(true) auto-generates the id on insert.
        /// </summary>
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }
        string fCreatedUser;
        /// <summary>
        /// The property is named CreatedUser, but its column is CreatedUserId, so criteria must use
        /// the property name while raw SQL must use the column name.
        /// </summary>
        [Persistent("CreatedUserId")]
        public string CreatedUser
        {
            get { return fCreatedUser; }
            set { SetPropertyValue<string>("CreatedUser", ref fCreatedUser, value); }
        }
        DateTime fCreatedDateTime;
        public DateTime CreatedDateTime
        {
            get { return fCreatedDateTime; }
            set { SetPropertyValue<DateTime>("CreatedDateTime", ref fCreatedDateTime, value); }
        }
        string fLastModifiedUserId;
        public string LastModifiedUserId
        {
            get { return fLastModifiedUserId; }
            set { SetPropertyValue<string>("LastModifiedUserId", ref fLastModifiedUserId, value); }
        }
        DateTime fLastModifiedDateTime;
        public DateTime LastModifiedDateTime
        {
            get { return fLastModifiedDateTime; }
            set { SetPropertyValue<DateTime>("LastModifiedDateTime", ref fLastModifiedDateTime, value); }
        }
        string fSubscribers;
        [Size(-1)]
        public string Subscribers
        {
            get { return fSubscribers; }
            set { SetPropertyValue<string>("Subscribers", ref fSubscribers, value); }
        }
        /// <summary>
        /// Has no Size attribute, so XPO applies its default string length to this column.
        /// </summary>
        string fDocIdentity;
        public string DocIdentity
        {
            get { return fDocIdentity; }
            set { SetPropertyValue<string>("DocIdentity", ref fDocIdentity, value); }
        }
        string fDocType;
        [Size(20)]
        public string DocType
        {
            get { return fDocType; }
            set { SetPropertyValue<string>("DocType", ref fDocType, value); }
        }
        string fFormType;
        [Size(250)]
        public string FormType
        {
            get { return fFormType; }
            set { SetPropertyValue<string>("FormType", ref fFormType, value); }
        }
        string fDocCode;
        [Size(20)]
        public string DocCode
        {
            get { return fDocCode; }
            set { SetPropertyValue<string>("DocCode", ref fDocCode, value); }
        }
        string fState;
        [Size(20)]
        public string State
        {
            get { return fState; }
            set { SetPropertyValue<string>("State", ref fState, value); }
        }
        /// <summary>
        /// Raw bytes in an unlimited-length column; nothing here reads or writes their contents.
        /// </summary>
        byte[] fData;
        [Size(-1)]
        public byte[] Data
        {
            get { return fData; }
            set { SetPropertyValue<byte[]>("Data", ref fData, value); }
        }
        string fMessage;
        [Size(-1)]
        public string Message
        {
            get { return fMessage; }
            set { SetPropertyValue<string>("Message", ref fMessage, value); }
        }


    }

}
