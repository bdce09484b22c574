/*
 * Stores reference rows for transaction tables, each with a code, a name and a document type. The
 * unique index on TableCode makes the database reject a second row with the same code.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace PelriNo.Common
{
    public class TransactionTables : XPBaseObject
    {
        public TransactionTables(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        int fId;
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        string fTableCode;
        /// <summary>
        /// Unique index, so inserting a duplicate code fails at commit; Size(20) caps the column at
        /// 20 characters.
        /// </summary>
        [Indexed(Name = "UQ__Transact__896A432326DAAD2D", Unique = true)]
        [Size(20)]
        public string TableCode
        {
            get { return fTableCode; }
            set { SetPropertyValue<string>("TableCode", ref fTableCode, value); }
        }

        string fTableName;
        public string TableName
        {
            get { return fTableName; }
            set { SetPropertyValue<string>("TableName", ref fTableName, value); }
        }

        string fDocType;
        [Size(20)]
        public string DocType
        {
            get { return fDocType; }
            set { SetPropertyValue<string>("DocType", ref fDocType, value); }
        }


    }

}
