/*
 * Represents one chart-of-accounts node as an opening-balance row in a tree, with foreign-currency
 * amounts (Debit, Credit) and local amounts (DebitLocal, CreditLocal). Setting any amount raises
 * PropertyChanged and then makes the parent recompute that column as the sum of its children. That
 * recompute goes through the parent's own setter, so one leaf change updates every ancestor up to
 * the root. On a leaf, a positive amount on one side clears the other side. RefreshData writes a
 * stored balance into the owning OBMaint's matching row, then asks OBMaint to notify its
 * collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.BO.Others;
using PelriNo.BO.Maint;

namespace PelriNo.BO.GL
{
    /// <summary>
    /// Root rows are bold, rows whose SACode is anything but NONE are blue, and rows with children
    /// show their amount columns in blue italics because those columns hold totals.
    /// </summary>
    [NonPersistent, XafDisplayName("Opening Balance"), Appearance ("RootNode", FontStyle = System.Drawing.FontStyle.Bold,
     TargetItems = "*", Criteria = "IsNull(Parent)"), Appearance("OB_HighlightRow", Criteria = "SACode != 'NONE'",  FontColor = "BLUE", TargetItems = "*"),
     Appearance("OB_HighlightValue", Criteria = "HasChildren", FontColor = "BLUE",  FontStyle = System.Drawing.FontStyle.Italic,
     TargetItems = "CreditLocal, Credit, DebitLocal, Debit")]
    public class OBDataItem : ITreeNode, INotifyPropertyChanged
    {
        /// <summary>
        /// Parent totals are summed over this list, and a non-empty list is what HasChildren
        /// reports.
        /// </summary>
        readonly BindingList<OBDataItem> _children = new BindingList<OBDataItem>();

        /// <summary>
        /// GLAccountId stays null for account-type nodes, so RefreshOBValue never loads amounts
        /// into those rows.
        /// </summary>
        [Browsable(false)]
        public OBDataItem(OBMaint ob, ChartOfAccountTreeDataItem coa)
        {
            OBMaint = ob;
            Name = coa.Name;
            if(!coa.IsAccountType) GLAccountId = coa.ID;
            AccountCode = coa.Code;
            CurrencyCode = coa.CurrencyCode;
            Rate = coa.DefaultCurrencySalesRate;
            SACode = coa.SACode;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Text properties on form

        [Browsable(false)]
        public Guid? GLAccountId { get; private set; }

        [XafDisplayName("Account Code")]
        public string AccountCode { get; private set; }
        public string CurrencyCode { get; set; }

        [ModelDefault("DisplayFormat", "#,0.00000000;(#,0.00000000); "),
         ModelDefault("EditMask", "N8")]
        public decimal Rate { get; set; }
        public SAType SACode { get; set; }

        #endregion

        #region Other propertie
        [Browsable(false)]
        public bool AllowEdit { get; internal set; }
        public int ChartSequence { get; internal set; }

        [Browsable(false)]
        public OBMaint OBMaint { get; set; }

        #endregion

        #region ITreeNode Members

        [Browsable(false)]
        public IBindingList Children
        {
            get { return _children; }
        }

        [XafDisplayName("Description")]
        public string Name { get; internal set; }

        [Browsable(false)]
        public ITreeNode Parent { get; internal set; }

        private decimal _DebitLocal;
        public decimal DebitLocal
        {
            get { return _DebitLocal; }
            set
            {
                _DebitLocal = value;
                RaisePropertyChanged("DebitLocal");
                // The parent recompute runs before the opposite side is cleared, so clearing
                // CreditLocal triggers a second recompute for that column. Example: a leaf holding
                // CreditLocal 40 that is set to DebitLocal 100 raises the parent's DebitLocal by
                // 100 and lowers its CreditLocal by 40.
                if (Parent != null)
                {
                    ((OBDataItem)Parent).UpdateDebitLocal();
                }

                // Only leaves are forced onto one side; a parent keeps both totals because its
                // children can hold debits and credits. Setting the other side to 0 does not
                // recurse back, since 0 is not greater than 0.
                if (_DebitLocal > 0 && !HasChildren) CreditLocal = 0m;
            }
        }

        private decimal _CreditLocal;

        public decimal CreditLocal
        {
            get { return _CreditLocal; }
            set
            {
                _CreditLocal = value;
                RaisePropertyChanged("CreditLocal");
                if (Parent != null)
                {
                    ((OBDataItem)Parent).UpdateCreditLocal();
                }
                if (_CreditLocal > 0 && !HasChildren) DebitLocal = 0m;
            }
        }

        private decimal _Debit;
        public decimal Debit
        {
            get { return _Debit; }
            set
            {
                _Debit = value;
                RaisePropertyChanged("Debit");
                if (Parent != null)
                {
                    ((OBDataItem)Parent).UpdateDebit();
                }

                if (_Debit > 0 && !HasChildren) Credit = 0m;
            }
        }

        private decimal _Credit;
        public decimal Credit
        {
            get { return _Credit; }
            set
            {
                _Credit = value;
                RaisePropertyChanged("Credit");
                if (Parent != null)
                {
                    ((OBDataItem)Parent).UpdateCredit();
                }
                if (_Credit > 0 && !HasChildren) Debit = 0m;
            }
        }

        /// <summary>
        /// Assigning through the property setter rather than the field carries the new total on to
        /// this node's own parent.
        /// </summary>
        private void UpdateDebit()
        {
            Debit = _children.Sum(o => o.Debit);
        }

        private void UpdateCredit()
        {
            Credit = _children.Sum(o => o.Credit);
        }

        private void UpdateDebitLocal()
        {
            DebitLocal = _children.Sum(o => o.DebitLocal);
        }

        private void UpdateCreditLocal()
        {
            CreditLocal = _children.Sum(o => o.CreditLocal);
        }

        [Browsable(false)]
        public bool HasChildren
        {
            get { return (_children.Count > 0); }
        }
        #endregion

      
        #region Others
        /// <summary>
        /// Looks the row up by GL account across the owner's whole collection, so it can update a
        /// row other than this instance. The amounts are written through the setters so parent
        /// totals follow, and the final notification lets views bound to OBDataItemCollection
        /// reload.
        /// </summary>
        public void RefreshData(GLOpeningBalance ob)
        {
            var obd = OBMaint.OBDataItemCollection.Where(o => o.GLAccountId == ob.GLAccount.Id).Select(o => o).FirstOrDefault();
            obd.Credit = ob.CreditForeign;
            obd.CreditLocal = ob.CreditLocal;
            obd.Debit = ob.DebitForeign;
            obd.DebitLocal = ob.DebitLocal;
            obd.CurrencyCode = ob.Currency.CurrencyCode;
            obd.Rate = ob.CurrencyRate;

            OBMaint.RefreshProperty("OBDataItemCollection");
        }

        protected void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        
    }
}
