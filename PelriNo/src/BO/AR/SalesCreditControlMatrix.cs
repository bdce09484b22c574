/*
 * Builds the sales side of a debtor's credit control matrix as a non-persistent grid. It has one
 * row per CreditControlMatrixItemType value. Each row has a cell for All plus one per sales
 * document column. The matrix creates its rows in PopulateMatrixItems. Each row can reset its
 * cells to the default for its row type, and later writes All and every column into a given
 * CreditControl.
 */
using System;
using System.ComponentModel;

using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.BaseImpl;

using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.Sys;

namespace PelriNo.BO.AR
{
    [DomainComponent]
    [NonPersistent]
    [SysaVelModuleV2(ModuleValue2.CreditNote)]
    public class SalesCreditControlMatrix : CreditControlMatrix
    {
        public SalesCreditControlMatrix(Session session, Debtors debtor) : base(session, debtor) { }

        public override void PopulateMatrixItems()
        {
            // Replaces any earlier list, so calling this again discards edited rows; a row is
            // added for each enum value, in the order Enum.GetValues returns them.
            this._CreditControlMatrixItems = new BindingList<SalesCreditControlMatrixItem>();

            foreach (CreditControlMatrixItemType itemType in Enum.GetValues(typeof(CreditControlMatrixItemType)))
            {
                SalesCreditControlMatrixItem matrixItem = new SalesCreditControlMatrixItem(this.Session, itemType);
                this._CreditControlMatrixItems.Add(matrixItem);
            }
        }
    }

    [DomainComponent]
    [NonPersistent]
    public class SalesCreditControlMatrixItem : CreditControlMatrixItem
    {
        /// <summary>
        /// Cells are typed Object because the row type decides what they hold: ResetValues gives
        /// the enable and suspended rows booleans and the two limit rows CreditControlAction
        /// values.
        /// </summary>
        private Object _ARDN;
        private Object _INV;
        private Object _DN;
        private Object _CS;
        private Object _SINV;
        private Object _DO;
        private Object _SO;
        private Object _QT;

        public SalesCreditControlMatrixItem(Session session, CreditControlMatrixItemType itemType) : base(session, itemType) { }

        public Object QT { get { return this._QT; } set { base.SetPropertyValue<Object>("QT", ref this._QT, value); } }
        public Object SO { get { return this._SO; } set { base.SetPropertyValue<Object>("SO", ref this._SO, value); } }
        public Object DO { get { return this._DO; } set { base.SetPropertyValue<Object>("DO", ref this._DO, value); } }
        public Object SINV { get { return this._SINV; } set { base.SetPropertyValue<Object>("SINV", ref this._SINV, value); } }
        public Object CS { get { return this._CS; } set { base.SetPropertyValue<Object>("CS", ref this._CS, value); } }
        [DevExpress.Xpo.DisplayName("DN")]
        public Object DN { get { return this._DN; } set { base.SetPropertyValue<Object>("DN", ref this._DN, value); } }
        public Object INV { get { return this._INV; } set { base.SetPropertyValue<Object>("INV", ref this._INV, value); } }
        public Object ARDN { get { return this._ARDN; } set { base.SetPropertyValue<Object>("ARDN", ref this._ARDN, value); } }

        public override void ResetValues()
        {
            Object defaultValue;

            // Column cells are assigned through their fields, so no change notification is raised
            // for them, while All is set through its property; item types not listed keep their
            // current values.
            switch (this.ItemType)
            {
                case CreditControlMatrixItemType.EnableControl:
                    this.All = this._QT = this._SO = this._DO = this._SINV = this._CS = this._DN = this._INV = this._ARDN = defaultValue = false;
                    break;                    
                case CreditControlMatrixItemType.ExceedCreditLimit:
                case CreditControlMatrixItemType.ExceedOverdueLimit:
                    this.All = this._QT = this._SO = this._DO = this._SINV = this._CS = this._DN = this._INV = this._ARDN = defaultValue = CreditControlAction.NonApplicable;
                    break;
                case CreditControlMatrixItemType.Suspended:
                    this.All = this._QT = this._SO = this._DO = this._SINV = this._CS = this._DN = this._INV = this._ARDN = defaultValue = false;
                    break;
                    
            }
        } 

        public override void WriteValues(CreditControl creditControl)
        {
            // The target is stored in the shared field before any write; All is written first,
            // then each column keyed by its property name.
            this._CreditControl = creditControl;
            base.WriteValue("All", this.All);

            base.WriteValue("QT", this.QT);
            base.WriteValue("SO", this.SO);
            base.WriteValue("DO", this.DO);
            base.WriteValue("SINV", this.SINV);
            base.WriteValue("CS", this.CS);
            base.WriteValue("DN", this.DN);
            base.WriteValue("ARDN", this.ARDN);
            base.WriteValue("INV", this.INV);
        }
    }
}
