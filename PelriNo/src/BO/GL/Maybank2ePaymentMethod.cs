/*
 * Defines a payment method for bank integration, identified by a unique PaymentCode of up to ten
 * characters, with a description and a default flag. GetDefault looks up a flagged record.
 * OnSaving clears the flag on the other flagged records whenever one is saved with it set.
 * ToString shows the code, so the code is the text seen wherever the record is referenced.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.BO.GL
{
    [SysaVelModuleV2(ModuleValue2.BankIntegration)]
    [DefaultClassOptions,NavigationItem("GL"),FriendlyKeyProperty(nameof(PaymentCode))]
    [XafDefaultProperty(nameof(PaymentCode))]
    [XafDisplayName("Payment Method"),ImageName("BO_Invoice")]
    [ModelDefault("IsCloneable", "True")]
    [VisibleInReports(true)]
    public class Maybank2ePaymentMethod : XPBaseObject
    {
        public Maybank2ePaymentMethod(Session session) : base(session) { }
        /// <summary>
        /// Returns a record with IsDefault true, or null when none has it. If several are flagged,
        /// FindObject returns one of them.
        /// </summary>
        public static Maybank2ePaymentMethod GetDefault(Session session)
        {
            return session.FindObject<Maybank2ePaymentMethod>(new BinaryOperator(nameof(IsDefault), true));

        }
        [Key(AutoGenerate = true), Persistent("Id"), Browsable(false)]
        public Int32 Id { get; set; }
        private string fPaymentCode;
        /// <summary>
        /// Uniqueness is enforced twice, by the database index and by the save rule. NonCloneable
        /// leaves the code out of a cloned copy, so a clone must get its own code before it passes
        /// the required and unique rules.
        /// </summary>
        [Indexed(Name = "UQ_Maybank2ePaymentMethod_PaymentCode", Unique = true), Size(10)]
        [ExcelTemplateMember]
        [RuleRequiredField, RuleUniqueValue(DefaultContexts.Save)]
        [NonCloneable]
        public string PaymentCode
        {
            get => fPaymentCode;
            set => SetPropertyValue(nameof(PaymentCode), ref fPaymentCode, value);
        }
        private string fDescription;
        [Size(100)]
        [ExcelTemplateMember]
        public string Description
        {
            get => fDescription;
            set => SetPropertyValue(nameof(Description), ref fDescription, value);
        }
        private bool fIsDefault;
        [ExcelTemplateMember]
        public bool IsDefault
        {
            get => fIsDefault;
            set => SetPropertyValue(nameof(IsDefault), ref fIsDefault, value);
        }
        public override string ToString()
        {
            return this.PaymentCode;
        }

        /// <summary>
        /// Example: with A flagged as default, saving B with IsDefault true sets A.IsDefault to
        /// false, and the item != this check keeps B flagged. Saving with IsDefault false leaves
        /// other records untouched.
        /// </summary>
        protected override void OnSaving()
        {
            if (IsDefault)
            {
                var others = Session.Query<Maybank2ePaymentMethod>().Where(o => o.IsDefault).ToArray();
                foreach (var item in others)
                {
                    if (item != this)
                        item.IsDefault = false;
                }
            }
            base.OnSaving();
        }
    }
}
