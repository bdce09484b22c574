/*
 * Stores reference rows for transaction types, each with a code, a name and an IsGL flag, as plain
 * XPO properties.
 */
using System;
using DevExpress.Xpo;

namespace PelriNo.Common
{
    public class TransactionTypes : XPBaseObject
    {
        public TransactionTypes(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        int fId;
        /// <summary>
        /// Plain [Key] does not auto-generate values, so callers must assign a distinct Id before
        /// saving.
        /// </summary>
        [Key]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }

        bool fIsGL;
        public bool IsGL
        {
            get { return fIsGL; }
            set { SetPropertyValue<bool>("IsGL", ref fIsGL, value); }
        }

        string fTypeCode;
        [Size(20)]
        public string TypeCode
        {
            get { return fTypeCode; }
            set { SetPropertyValue<string>("TypeCode", ref fTypeCode, value); }
        }

        string fTypeName;
        [Size(150)]
        public string TypeName
        {
            get { return fTypeName; }
            set { SetPropertyValue<string>("TypeName", ref fTypeName, value); }
        }

    }
}
