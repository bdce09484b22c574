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
    public class FormLayouts : XPBaseObject
    {
        public FormLayouts(Session session)
          : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private int fId;
        /// <summary>
        /// The database assigns the integer key on insert, so Id is zero until the record is saved.
        /// </summary>
        [Key(AutoGenerate = true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        private string fFormName;
        public string FormName
        {
            get { return fFormName; }
            set { SetPropertyValue<string>("FormName", ref fFormName, value); }
        }

        private string fLayoutName;
        /// <summary>
        /// LayoutName is capped at 50 characters, while FormName keeps XPO's default string size.
        /// </summary>
        [Size(50)]
        public string LayoutName
        {
            get { return fLayoutName; }
            set { SetPropertyValue<string>("LayoutName", ref fLayoutName, value); }
        }

        private byte[] fLayoutData;
        /// <summary>
        /// Unlimited size so a serialized layout of any length fits in the column.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        public byte[] LayoutData
        {
            get { return fLayoutData; }
            set { SetPropertyValue<byte[]>("LayoutData", ref fLayoutData, value); }
        }

        /// <summary>
        /// Stored as a plain string with no reference to a user object, so the database does not
        /// enforce it.
        /// </summary>
        private string fUserId;
        public string UserId
        {
            get { return fUserId; }
            set { SetPropertyValue<string>("UserId", ref fUserId, value); }
        }

        /// <summary>
        /// Neither date is set in this class, so both stay at DateTime.MinValue unless the caller
        /// assigns them.
        /// </summary>
        private System.DateTime fCreatedDate;
        public System.DateTime CreatedDate
        {
            get { return fCreatedDate; }
            set { SetPropertyValue<System.DateTime>("CreatedDate", ref fCreatedDate, value); }
        }

        private System.DateTime fModifyDate;
        public System.DateTime ModifyDate
        {
            get { return fModifyDate; }
            set { SetPropertyValue<System.DateTime>("ModifyDate", ref fModifyDate, value); }
        }

    }

}
