/*
 * Persistent row for a validation rule attached to a form field. It holds the same members as
 * FormValidationSystem but lives in a separate table. A rule is made of a type code, a condition
 * operator, two string comparison values, an optional other control and field to compare with,
 * case sensitivity, error text and error type, plus a logical operator for joining rules. The
 * class holds data only, and nothing here checks input against these rules.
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
    public class FormValidationUser : XPBaseObject
    {
        public FormValidationUser(Session session)
          : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private System.Guid fId;
        /// <summary>
        /// The Guid key is generated by XPO for each new row.
        /// </summary>
        [Key(true)]
        public System.Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<System.Guid>("Id", ref fId, value); }
        }

        private string fLogicalOperator;
        /// <summary>
        /// At most 5 characters for the operator that joins this rule to its neighbours.
        /// </summary>
        [Size(5)]
        public string LogicalOperator
        {
            get { return fLogicalOperator; }
            set { SetPropertyValue<string>("LogicalOperator", ref fLogicalOperator, value); }
        }

        private string fFormName;
        public string FormName
        {
            get { return fFormName; }
            set { SetPropertyValue<string>("FormName", ref fFormName, value); }
        }

        private string fFieldName;
        [Size(50)]
        public string FieldName
        {
            get { return fFieldName; }
            set { SetPropertyValue<string>("FieldName", ref fFieldName, value); }
        }

        private byte fValidationType;
        /// <summary>
        /// Stored as a byte, so only codes from 0 to 255 fit.
        /// </summary>
        public byte ValidationType
        {
            get { return fValidationType; }
            set { SetPropertyValue<byte>("ValidationType", ref fValidationType, value); }
        }

        private bool fIsCaseSensitive;
        /// <summary>
        /// Defaults to false, so comparisons are case-insensitive unless a rule sets this.
        /// </summary>
        public bool IsCaseSensitive
        {
            get { return fIsCaseSensitive; }
            set { SetPropertyValue<bool>("IsCaseSensitive", ref fIsCaseSensitive, value); }
        }

        private string fConditionOperator;
        [Size(20)]
        public string ConditionOperator
        {
            get { return fConditionOperator; }
            set { SetPropertyValue<string>("ConditionOperator", ref fConditionOperator, value); }
        }

        private string fErrorText;
        public string ErrorText
        {
            get { return fErrorText; }
            set { SetPropertyValue<string>("ErrorText", ref fErrorText, value); }
        }

        private string fErrorType;
        [Size(20)]
        public string ErrorType
        {
            get { return fErrorType; }
            set { SetPropertyValue<string>("ErrorType", ref fErrorType, value); }
        }

        private string fValue1;
        /// <summary>
        /// Values are strings regardless of the field's type; Value2 is simply a second slot
        /// alongside Value1.
        /// </summary>
        public string Value1
        {
            get { return fValue1; }
            set { SetPropertyValue<string>("Value1", ref fValue1, value); }
        }

        private string fValue2;
        public string Value2
        {
            get { return fValue2; }
            set { SetPropertyValue<string>("Value2", ref fValue2, value); }
        }

        private string fComparedControl;
        /// <summary>
        /// Both comparison targets are limited to 50 characters each.
        /// </summary>
        [Size(50)]
        public string ComparedControl
        {
            get { return fComparedControl; }
            set { SetPropertyValue<string>("ComparedControl", ref fComparedControl, value); }
        }

        private string fComparedField;
        [Size(50)]
        public string ComparedField
        {
            get { return fComparedField; }
            set { SetPropertyValue<string>("ComparedField", ref fComparedField, value); }
        }

    }

}
