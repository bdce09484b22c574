/*
 * Holds in-memory view data for picking customer deposits to apply against a sales or AR document.
 * DepositItems carries the target documents and fills DepositOutstandingItems from a
 * DepositInquiry, which is reloaded before its list is read. Each DepositOutstandingItem wraps one
 * Deposits record together with its outstanding balance and reads most of its fields straight from
 * that record. It keeps local overrides for Amount, AmountLocal and TakenAmt, and these raise
 * PropertyChanged so the list view refreshes. Local and pre-tax figures are derived from the
 * deposit's CurrencyRate and TaxRate.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.Security;
using DevExpress.Persistent.BaseImpl.Security;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.SharedPart;
using PelriNo.Common;
using PelriNo.BO.AR;
using PelriNo.Sys.Interfaces;

namespace PelriNo.BO.AR
{
    [DomainComponent]
    public class DepositItems: IDefaultEditMode
    {
        #region Non Persistent Properties
        [VisibleInDetailView(false)]
        public bool IsDOSO
        {
            // True only when SalesDoc is a delivery order or a sales order; any other sales
            // document type, or no SalesDoc at all, gives false. GSTReverseDate is shown only
            // while this is true.
            get
            {
                if (SalesDoc != null)
                {
                    if (SalesDoc as Sales.DeliveryOrders != null || SalesDoc as Sales.SalesOrders != null) return true;
                }
                return false;
            }
        }

        [VisibleInDetailView(false)]
        public Sales.SalesBaseObject SalesDoc { get; set; }
        [VisibleInDetailView(false)]
        public BO.SharedPart.ARDoc ARDoc { get; set; }

        [XafDisplayName("Reverse Date")]
        [Appearance("GSTReverseDate", Visibility = ViewItemVisibility.Show, Criteria = "IsDOSO = true")]
        public DateTime GSTReverseDate { get; set; }

        #endregion

        public IList<DepositOutstandingItem> DepositOutstandingItems { get; set; }

        /// <summary>
        /// Reloads the inquiry first so the list taken afterwards reflects current data; reading
        /// OutstandingItems before ReloadData would take whatever the inquiry held before.
        /// </summary>
        public void GetDepositItems(DepositInquiry inquiry)
        {
            inquiry.ReloadData();
            DepositOutstandingItems = inquiry.OutstandingItems;
        }

    }

    [DomainComponent]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [PelriNo.Attributes.ProcessCurrentObject(false)]
    public class DepositOutstandingItem : PelriNo.Interfaces.IDepositOutstandingItem, IIsChecked, INotifyPropertyChanged
    {
        #region Non-Persistant Properties

        /// <summary>
        /// The deposit this row stands for; it is set once by the constructor and read by the
        /// pass-through properties below.
        /// </summary>
        private Deposits _Doc;
        /// <summary>
        /// Zero in these override fields means no override, so the Amount and AmountLocal getters
        /// fall back to the deposit's own values.
        /// </summary>
        private decimal _Amount = decimal.Zero;
        private decimal _AmountLocal = decimal.Zero;
        private decimal _InvAmount = decimal.Zero;
        private decimal _TakenAmt = decimal.Zero;
        private decimal _TakenAmtLocal = decimal.Zero;

        [VisibleInListView(true)]
        [VisibleInDetailView(false)]
        public bool Checked { get; set; }
        
        /// <summary>
        /// Editable only when a currency difference can arise: it is disabled when the deposit rate
        /// is 1, when the row is marked IsSODO, or when the deposit and invoice rates match.
        /// </summary>
        [VisibleInListView(true)]
        [VisibleInDetailView(false)]
        [Appearance("DepositOutstandingItem_ForexPostingDate_Disabled", Enabled=false, Criteria="Doc.CurrencyRate = 1 Or IsSODO Or Doc.CurrencyRate = InvCurrencyRate")]
        public DateTime ForexPostingDate { get; set; }
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool HiddenChecked { get; set; }
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public bool IsTransferred { get; set; }

        /// <summary>
        /// Used as the first grouping level. It returns null when no deposit is set, while the
        /// other pass-through properties expect a deposit to be present.
        /// </summary>
        [ModelDefault("GroupIndex", "0")]
        public BO.GL.GLAccount Company { get { return _Doc == null ? null : _Doc.Debtor.GLAccount; } }

        [ModelDefault("GroupIndex", "1")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string DocumentCode { get { return _Doc.DocCode;  } }
        
        [XafDisplayName("Doc #")]
        public Deposits Doc { get { return _Doc; } }

        [XafDisplayName("Date")]
        public DateTime DocumentDate { get { return _Doc.DocDate;  } }

        [VisibleInListView(false)]
        public Guid Id { get { return _Doc.Id; } }
        
        [XafDisplayName("Deposit To")]
        public BO.GL.GLAccount GLAccount { get { return _Doc.GLAccount; } }
        public string Description { get { return _Doc.Description;  } }
        public string ReferenceNo { get { return _Doc.ReferenceNo;  } }
        
        public decimal Amount
        {
            // Because zero means unset, assigning 0 shows the deposit's Amount again rather than
            // zero; for example, a deposit of 500 with the override set to 0 still reads as 500.
            get { if(_Amount == decimal.Zero) return _Doc.Amount; else return _Amount; }
            set
            {
                _Amount = value;
                this.RaisePropertyChangedEvent("Amount");
            }
        }

        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("AmtL"), ToolTip("Amount Local")]
        public decimal AmountLocal
        {
            get { if (_AmountLocal == decimal.Zero) return _Doc.TotalAmountLocal; else return _AmountLocal; }
            set
            {
                _AmountLocal = value;
                this.RaisePropertyChangedEvent("AmountLocal");
            }
        }

        [VisibleInListView(false)]
        public decimal InvAmount { get { return _InvAmount; } set { _InvAmount = value; } }
        
        [VisibleInListView(false)]
        public bool IsSODO { get; set; }
        
        [VisibleInListView(false)]
        public DateTime InvDate { get; set; }

        [VisibleInListView(false)]
        public decimal InvCurrencyRate { get; set; }
        
        [Appearance("Outstanding_Highlight_Red", Criteria="Outstanding > 0", FontColor="Red")]
        public decimal Outstanding { get; set; }
        
        [Appearance("TakenAmt_Bold", FontStyle=FontStyle.Bold, BackColor="LightGreen")]
        [XafDisplayName("Deposit Amt")]
        public decimal TakenAmt { get { return _TakenAmt; } set { _TakenAmt = value; this.RaisePropertyChangedEvent("TakenAmt"); } }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Appearance("TakenAmtLocal_Bold", FontStyle = FontStyle.Bold, BackColor = "LightGreen")]
        [XafDisplayName("Deposit Amt Local")]
        public decimal TakenAmtLocal
        {
            get 
            {
                // Recomputed on every read from TakenAmt and the deposit rate, and a zero rate is
                // treated as 1; for example, TakenAmt 100 at rate 4.2 gives 420.00. The field only
                // holds the last result.
                _TakenAmtLocal = AdjustmentHelper.RoundUp(_TakenAmt * (_Doc.CurrencyRate == decimal.Zero ? decimal.One : _Doc.CurrencyRate), 2, MidpointRounding.AwayFromZero);
                return _TakenAmtLocal; 
            }
        }
        
        #endregion
        
        #region PelriNo.Interfaces.IDepositOutstandingItem Members

        /// <summary>
        /// Exposes the wrapped deposit through the interface, so callers that use
        /// IDepositOutstandingItem see it as an IAccountDoc.
        /// </summary>
        IAccountDoc PelriNo.Interfaces.IDepositOutstandingItem.AccountDoc { get { return Doc; } }

        #endregion
        #region Constructor
        /// <summary>
        /// Takes the outstanding balance from the caller instead of computing it. All amount
        /// overrides start at zero, so Amount and AmountLocal initially read from the deposit.
        /// </summary>
        public DepositOutstandingItem(Deposits doc, decimal totalOutstanding)
        {
            _Doc = doc;
            Outstanding = totalOutstanding;
        }
        #endregion

        #region Non-Persistant Calculation Methods

        private void RaisePropertyChangedEvent(string propertyName)
        {
            // Skips raising the event when nothing has subscribed, since invoking a null delegate
            // would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// With a TaxRate of zero the divisor is 1, so the result is TakenAmt rounded to two
        /// places.
        /// </summary>
        public decimal GetTakenAmountBeforeTax()
        {
            // A deposit is tax inclusive, so the tax is taken out at the deposit's rate: TakenAmt
            // 53 at a rate of 0.06 gives 50.00.
            return AdjustmentHelper.RoundUp(_TakenAmt / (1 + _Doc.TaxRate), 2, MidpointRounding.AwayFromZero);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
    }


}
