/*
 * Defines a payment method code with a description and two flags, active and default. New records
 * start active and not default. When a record is saved with IsDefault set, OnSaving runs a SQL
 * update that sets IsDefault to 0 on the table's rows. ToString shows the method code.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace PelriNo.BO.GL
{
    [DefaultClassOptions]
    [NavigationItem("GL")]
    [SysaVelModule(ModuleValue.PaymentMethodMaintenance)]
    
    [Persistent("PaymentMethodMaintenance")]
    [DisplayName("Payment Method Maintenance")]
   [ImageName("Financial_16x16")]

    public class PaymentMethodMaintenance : XPBaseObject
    {
        private Guid fId;

        public PaymentMethodMaintenance(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            IsActive = true;
        }
        /// <summary>
        /// The update has no WHERE clause, so it covers every row in the table. It goes straight to
        /// the database rather than through loaded objects, so objects already in memory keep their
        /// flag values. A save with IsDefault false runs no update.
        /// </summary>
        protected override void OnSaving()
        {
            base.OnSaving();
            if (IsDefault)Session.ExecuteNonQuery("update PaymentMethodMaintenance set IsDefault = 0");
        }
        [Browsable(false)]
        [Key(true)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        private string _MethodCode;
        /// <summary>
        /// Stored as varchar(20) and shown under the caption "Method"; ToString returns it, so a
        /// null code displays as nothing.
        /// </summary>
        [XafDisplayName("Method")]
        [DbType("varchar(20)")]
        public string MethodCode
        {
            get => _MethodCode;
            set => SetPropertyValue(nameof(MethodCode), ref _MethodCode, value);
        }

        private string _Description;
        [DbType("varchar(50)")]
        public string Description
        {
            get => _Description;
            set => SetPropertyValue(nameof(Description), ref _Description, value);
        }

        /// <summary>
        /// Starts true here as well as in AfterConstruction, so a record is active unless a user
        /// clears the flag.
        /// </summary>
        private bool _IsActive = true;
        public bool IsActive
        {
            get => _IsActive;
            set => SetPropertyValue(nameof(IsActive), ref _IsActive, value);
        }
        private bool _IsDefault = false;
        public bool IsDefault
        {
            get => _IsDefault;
            set => SetPropertyValue(nameof(IsDefault), ref _IsDefault, value);
        }
        public override string ToString()
        {
            return MethodCode;
        }
    }
}
