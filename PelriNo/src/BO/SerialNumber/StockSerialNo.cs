using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.BO.SerialNumber
{
    /// <summary>
    /// A serial number's movement into or out of stock, with the document it moved by (its type
    /// code, key and code). NonPersistent here only keeps XPO from mapping this abstract class to
    /// its own table, so each derived class maps its own.
    /// </summary>
    [NonPersistent]
    public abstract class StockSerialNo : XPBaseObject
    {
        public StockSerialNo(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        [Key(true), VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return GetPropertyValue<Guid>(nameof(Id)); }
            set { SetPropertyValue(nameof(Id), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public string DocType
        {
            get { return GetPropertyValue<string>(nameof(DocType)); }
            set { SetPropertyValue(nameof(DocType), value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public Guid DocId
        {
            get { return GetPropertyValue<Guid>(nameof(DocId)); }
            set { SetPropertyValue(nameof(DocId), value); }
        }

        public string DocCode
        {
            get { return GetPropertyValue<string>(nameof(DocCode)); }
            set { SetPropertyValue(nameof(DocCode), value); }
        }
        public string SerialNo
        {
            get { return GetPropertyValue<string>(nameof(SerialNo)); }
            set { SetPropertyValue(nameof(SerialNo), value); }
        }
    }
}
