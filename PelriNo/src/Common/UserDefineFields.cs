/*
 * Describes user-defined fields attached to a table type. Each definition records the field name,
 * display name, data type, length, input control and whether the field is required. For lookups it
 * records either literal values or a table with its display and value columns. It also records who
 * created the definition and when. The class only stores these settings.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace PelriNo.Common
{
    public class UserDefineFields : XPBaseObject
    {
        public UserDefineFields(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        int fId;
        [Key(true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>("Id", ref fId, value); }
        }
        /// <summary>
        /// Typed by the TableType enum, so the column stores that enum's underlying value.
        /// </summary>
        TableType fTableId;
        public TableType TableId
        {
            get { return fTableId; }
            set { SetPropertyValue<TableType>("TableId", ref fTableId, value); }
        }
        string fFieldName;
        [Size(50)]
        public string FieldName
        {
            get { return fFieldName; }
            set { SetPropertyValue<string>("FieldName", ref fFieldName, value); }
        }
        string fDisplayName;
        [Size(50)]
        public string DisplayName
        {
            get { return fDisplayName; }
            set { SetPropertyValue<string>("DisplayName", ref fDisplayName, value); }
        }
        /// <summary>
        /// EnumNameConverter stores the enum member's name as text rather than its number, so
        /// renaming a UDFType member breaks rows saved under the old name; Size(50) limits the
        /// stored name length.
        /// </summary>
        UDFType fFieldType;
        [Size(50)]
        [ValueConverter(typeof(EnumNameConverter<UDFType>))]
        public UDFType FieldType
        {
            get { return fFieldType; }
            set { SetPropertyValue<UDFType>("FieldType", ref fFieldType, value); }
        }
        int fFieldLength;
        public int FieldLength
        {
            get { return fFieldLength; }
            set { SetPropertyValue<int>("FieldLength", ref fFieldLength, value); }
        }
        ControlType fControlTypeId;
        /// <summary>
        /// The Persistent attribute pins the column name to ControlTypeId.
        /// </summary>
        [Persistent("ControlTypeId")]
        public ControlType ControlTypeId
        {
            get { return fControlTypeId; }
            set { SetPropertyValue<ControlType>("ControlTypeId", ref fControlTypeId, value); }
        }
        string fLookupValues;
        /// <summary>
        /// Unlimited-length text for an inline list of lookup values.
        /// </summary>
        [Size(-1)]
        public string LookupValues
        {
            get { return fLookupValues; }
            set { SetPropertyValue<string>("LookupValues", ref fLookupValues, value); }
        }
        /// <summary>
        /// These three 50-character columns name a lookup table and the columns used for display
        /// and value.
        /// </summary>
        string fLookupTable;
        [Size(50)]
        public string LookupTable
        {
            get { return fLookupTable; }
            set { SetPropertyValue<string>("LookupTable", ref fLookupTable, value); }
        }
        string fLookupDisplayField;
        [Size(50)]
        public string LookupDisplayField
        {
            get { return fLookupDisplayField; }
            set { SetPropertyValue<string>("LookupDisplayField", ref fLookupDisplayField, value); }
        }
        string fLookupValueField;
        [Size(50)]
        public string LookupValueField
        {
            get { return fLookupValueField; }
            set { SetPropertyValue<string>("LookupValueField", ref fLookupValueField, value); }
        }
        bool fIsRequired;
        public bool IsRequired
        {
            get { return fIsRequired; }
            set { SetPropertyValue<bool>("IsRequired", ref fIsRequired, value); }
        }
        /// <summary>
        /// Unset creation dates hold DateTime.MinValue.
        /// </summary>
        DateTime fCreatedDate;
        public DateTime CreatedDate
        {
            get { return fCreatedDate; }
            set { SetPropertyValue<DateTime>("CreatedDate", ref fCreatedDate, value); }
        }
        string fCreatedUserId;
        public string CreatedUserId
        {
            get { return fCreatedUserId; }
            set { SetPropertyValue<string>("CreatedUserId", ref fCreatedUserId, value); }
        }
    }

}
