/*
 * Builds an in-memory credit-control grid for one creditor. The grid has one row for each
 * CreditControlMatrixItemType value and columns All, PO, GRN, PINV and CP. ResetValues gives each
 * row its defaults by type: false for the EnableControl and Suspended rows, and
 * CreditControlAction.NonApplicable for the two limit rows. WriteValues hands each column of a
 * row, by name, to the inherited WriteValue against a given CreditControl.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;

namespace PelriNo.BO.AP
{
    [DomainComponent, NonPersistent]
    public class PurchaseCreditControlMatrix : CreditControlMatrix
    {
        public PurchaseCreditControlMatrix(Session session, Creditors creditor) : base(session, creditor) { }
        public override void PopulateMatrixItems()
        {
            // A fresh list is created on every call, so repopulating replaces the rows rather than
            // appending duplicates.
            this._CreditControlMatrixItems = new BindingList<PurchaseCreditControlMatrixItem>();
            // Enum.GetValues yields one row per enum member, ordered by underlying value.
            foreach (CreditControlMatrixItemType enuItemType in Enum.GetValues(typeof(CreditControlMatrixItemType)))
                {
                    PurchaseCreditControlMatrixItem objItem = new PurchaseCreditControlMatrixItem(Session, enuItemType);
                    this._CreditControlMatrixItems.Add(objItem);
                }
        }
    }

    [DomainComponent, NonPersistent]
    public class PurchaseCreditControlMatrixItem : CreditControlMatrixItem
    {
        public PurchaseCreditControlMatrixItem(Session session, CreditControlMatrixItemType itemType) : base(session, itemType)
        {

        }
        /// <summary>
        /// The columns are typed object because a row holds either a bool or a CreditControlAction,
        /// depending on its ItemType.
        /// </summary>
        public object PO { get; set; }
        public object GRN { get; set; }
        public object PINV { get; set; }
        public object CP { get; set; }

        public override void ResetValues()
        {
            // Item types not matched here keep whatever values they already had.
            switch (ItemType)
            {
                case CreditControlMatrixItemType.EnableControl:

                    All = PO = GRN = PINV = CP = false;
                    break;

                case CreditControlMatrixItemType.ExceedCreditLimit:
                case CreditControlMatrixItemType.ExceedOverdueLimit:

                    All = PO = GRN = PINV = CP = CreditControlAction.NonApplicable;
                    break;

                case CreditControlMatrixItemType.Suspended:
                    All = PO = GRN = PINV = CP = false;

                    break;
            }

        }
        public override void WriteValues(CreditControl creditControl)
        {
            // The target is stored in the inherited _CreditControl field before any column is
            // written.
            this._CreditControl = creditControl;

            // All is written first, then the four document columns in a fixed order, each under
            // its property name.
            this.WriteValue("All", this.All);
            this.WriteValue("PO", this.PO);
            this.WriteValue("GRN", this.GRN);
            this.WriteValue("PINV", this.PINV);
            this.WriteValue("CP", this.CP);
        }
    }
}
