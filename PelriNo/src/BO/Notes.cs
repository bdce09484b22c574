/*
 * Persistent free-text note keyed by a Guid, with an unlimited text body and a creation date. The
 * text property is named Notes1 because C# forbids a member from sharing its class's name, but it
 * maps to a column called Notes.
 */
using System;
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
    public class Notes : XPBaseObject
    {
        public Notes(Session session)
          : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private System.Guid fMasterId;
        /// <summary>
        /// Key(true) makes XPO generate the Guid for new records, and being the key it allows only
        /// one row per value.
        /// </summary>
        [Key(true)]
        public System.Guid MasterId
        {
            get { return fMasterId; }
            set { SetPropertyValue<System.Guid>("MasterId", ref fMasterId, value); }
        }

        private string fNotes1;
        [Size(SizeAttribute.Unlimited)]
        [PersistentAttribute("Notes")]
        public string Notes1
        {
            get { return fNotes1; }
            set { SetPropertyValue<string>("Notes1", ref fNotes1, value); }
        }

        private System.DateTime fCreatedDate;
        /// <summary>
        /// Not set by this class, so it stays DateTime.MinValue unless assigned.
        /// </summary>
        public System.DateTime CreatedDate
        {
            get { return fCreatedDate; }
            set { SetPropertyValue<System.DateTime>("CreatedDate", ref fCreatedDate, value); }
        }

    }

}
