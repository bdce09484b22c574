/*
 * Wraps one outstanding line of an account document so it can be listed, checked and partly taken.
 * Its values come from one of three sources chosen by the constructor: a taxable detail item, a
 * past taxable document, or a Bills record read through its K1GoodsRemoved entry. Header values
 * such as code, date and GL account come from the owning IAccountDoc. Most amount and tax
 * properties hold an optional override that yields the source's value while it is zero or empty.
 * Callers set TakenAmt, and the Get...BeforeTax methods split it into its pre-tax share.
 */
using System;
using Xpand.Persistent.Base.General;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.BO.Maint;

namespace PelriNo.BO
{
    [DomainComponent]
    [ProcessCurrentObject(false)]
    [DefaultListViewOptions(DevExpress.ExpressApp.MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    public class AccountOutstandingItem : ITaxableAccountDetailItem, IIsChecked, System.ComponentModel.INotifyPropertyChanged, ISupportZoomIn
    {
        /// <summary>
        /// Each constructor stores one of these three sources and nulls the other two. The getters
        /// test _K1Doc first, then _Item, and otherwise read _DocItem, so the constructor that was
        /// used decides which source every fallback reads.
        /// </summary>
        ITaxableAccountDetailItem _Item;
        ITaxableAccountPastDoc _DocItem;
        Bills _K1Doc;

        /// <summary>
        /// The owning document. Header-level properties (GLAccount, Description, ReferenceNo,
        /// Project, Department, CostCentre, Id) read from it whenever _Item is null, which covers
        /// both the past-document and the Bills constructors.
        /// </summary>
        IAccountDoc _Doc;
        ICompany _CompanyInfo;
        TaxCodes _TaxCode;
        /// <summary>
        /// Nullable so that an explicit false can be told apart from "not set"; while it has no
        /// value, IsTaxInclusive reads the source.
        /// </summary>
        bool? _IsTaxInclusive;
        /// <summary>
        /// Override fields from here on. A getter treats 0 (or an empty string) as "not set" and
        /// returns the source value instead, so assigning 0 cannot force a zero result.
        /// </summary>
        decimal _TaxRate;
        decimal _Amount;
        decimal _AmountLocal;
        string _TaxClassValue;
        string _TaxClassValueRef;
        decimal _SubAmount;
        decimal _SubAmountLocal;
        decimal _TaxAmount;
        decimal _TaxAmountLocal;
        decimal _TaxableAmount;
        decimal _TaxableAmountLocal;
        decimal _NetAmount;
        decimal _NetAmountLocal;
        decimal _TakenAmt;

        /// <summary>
        /// Detail-item source: amounts and tax values come from the detail item, and header values
        /// also come from it rather than from doc.
        /// </summary>
        public AccountOutstandingItem(IAccountDoc doc, ITaxableAccountDetailItem dtlItem, decimal totalOutstanding,
                                      decimal itemOutstanding)
        {
            _Item = dtlItem;
            _Doc = doc;
            _DocItem = null;
            _K1Doc = null;
            // totalOutstanding is the whole document's open balance and itemOutstanding is this
            // line's share; both are stored as given, with no check against each other.
            Outstanding = totalOutstanding;
            ItemOutstanding = itemOutstanding;
        }

        /// <summary>
        /// Past-document source: tax and amount values come from the document totals such as
        /// TotalAmount and NetTotalAmount.
        /// </summary>
        public AccountOutstandingItem(IAccountDoc doc, ITaxableAccountPastDoc docItem, decimal totalOutstanding,
                                      decimal itemOutstanding)
        {
            _Item = null;
            _Doc = doc;
            _DocItem = docItem;
            _K1Doc = null;
            Outstanding = totalOutstanding;
            ItemOutstanding = itemOutstanding;
        }

        /// <summary>
        /// Bills source: amounts come from k1Doc.K1GoodsRemoved, and that entry's AssessedAmount
        /// also serves as the local-currency value.
        /// </summary>
        public AccountOutstandingItem(IAccountDoc doc, Bills k1Doc, decimal totalOutstanding, decimal itemOutstanding)
        {
            _Item = null;
            _Doc = doc;
            _DocItem = null;
            _K1Doc = k1Doc;
            Outstanding = totalOutstanding;
            ItemOutstanding = itemOutstanding;
        }

        [VisibleInListView(true)]
        [VisibleInDetailView(false)]
        public bool Checked { get; set; }

        /// <summary>
        /// Returns the detail item exactly as stored, which is null for the other two constructors.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ITaxableAccountDetailItem AccountItem
        {
            get
            {
                if (_Item != null)
                    return _Item;
                else return null;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public IAccountDoc Doc
        {
            get { return _Doc; }
        }

        [System.ComponentModel.Browsable(false)]
        public ITaxableAccountPastDoc DocItem
        {
            get
            {
                if (_DocItem != null)
                    return _DocItem;
                else return null;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public Bills K1Doc
        {
            get
            {
                if (_K1Doc != null)
                    return _K1Doc;
                else return null;
            }
        }

        /// <summary>
        /// Grouping key for the list view. For a Journal the account comes from the detail item, so
        /// a Journal paired with a non-item source throws a NullReferenceException here.
        /// </summary>
        [ModelDefault("GroupIndex", "0")]
        public GLAccount Company
        {
            get
            {
                if (_Doc == null) return null;

                if (_Doc is Journal)
                    return _Item.GLAccount;
                else return _Doc.GLAccount;
            }
        }

        [VisibleInListView(false)]
        public ICompany CompanyInfo
        {
            get
            {
                // Each read opens a new Session. The lookup runs only while nothing is cached: an
                // AR account searches Debtors and an AP account searches Creditors, matching
                // CompanyCode to GLAccountCode. Any other SACode leaves the value null, and a
                // failed lookup is tried again on the next read.
                using (Session s = new Session())
                {
                    if (Company != null && _CompanyInfo == null)
                    {
                        if (Company.SACode == SAType.AR)
                            _CompanyInfo = s.FindObject<Debtors>(new BinaryOperator("CompanyCode", Company.GLAccountCode));
                        else if (Company.SACode == SAType.AP)
                            _CompanyInfo = s.FindObject<Creditors>(new BinaryOperator("CompanyCode", Company.GLAccountCode));
                    }

                    return _CompanyInfo;

                }
            }
        }

        [ModelDefault("GroupIndex", "1")]
        [XafDisplayName("Doc #")]
        public string DocumentCode
        {
            get
            {

                // Requires a non-null _Doc, unlike Company, which returns null when there is no
                // document.
                return _Doc.DocCode;
            }
        }

        [XafDisplayName("Date")]
        public DateTime DocumentDate
        {
            get
            {

                return _Doc.DocDate;
            }
        }

        [XafDisplayName("Tax Date")]
        [VisibleInListView(false)]
        public DateTime TaxDate
        {
            get
            {
                // The cast throws an InvalidCastException if the document does not implement
                // ITaxDate.
                return ((ITaxDate)_Doc).TaxDate;
            }
        }

        /// <summary>
        /// Plain settable values with no fallback to the source.
        /// </summary>
        [VisibleInListView(false)]
        public GLAccount TakenGLAccount { get; set; }

        [VisibleInListView(false)]
        public TaxCodes TakenTaxCode { get; set; }

        [VisibleInListView(false)]
        public Guid Id
        {
            get
            {
                // The detail item's own Id when there is one; otherwise the document's Id, so
                // past-document and Bills lines share their document's Id.
                return _Item == null ? _Doc.Id : _Item.Id;
            }
        }

        public GLAccount GLAccount
        {
            get
            {
                if (_Item == null)
                    return _Doc.GLAccount;
                else return _Item.GLAccount;
            }
        }

        public string Description
        {
            get
            {
                if (_Item == null)
                    return _Doc.Description;
                else return _Item.Description;
            }
        }

        public string ReferenceNo
        {
            get
            {
                if (_Item == null)
                    return _Doc.ReferenceNo;
                else return _Item.ReferenceNo;
            }
        }

        public TaxCodes TaxCode
        {
            get
            {
                // A non-null override wins. Otherwise the tax code comes from the Bills entry, the
                // detail item, or the past document, in that order.
                if (_TaxCode == null)
                    return  _K1Doc == null ? _Item == null ? _DocItem.TaxCode : _Item.TaxCode : _K1Doc.K1GoodsRemoved.TaxCode;

                else return _TaxCode;
            }

            set
            {
                _TaxCode = value;
            }

        }

        [VisibleInListView(false)]
        [XafDisplayName("Tax Inclusive")]
        public bool IsTaxInclusive
        {
            get
            {
                // For a Bills source, with no override, this is always false.
                if (_IsTaxInclusive.HasValue) return _IsTaxInclusive.Value;

                else return _K1Doc == null ? _Item == null ? _DocItem.IsTaxInclusive : _Item.IsTaxInclusive : false;
            }

            set { _IsTaxInclusive = value; }
        }

        [ModelDefault("DisplayFormat", "P"), ModelDefault("EditMask", "p"), EditorAlias("PercentagePropertyEditor")]
        public decimal TaxRate
        {
            get
            {
                // A zero override counts as unset, so a rate set to 0 still shows the source rate.
                if (_TaxRate == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.TaxRate : _Item.TaxRate : _K1Doc.K1GoodsRemoved.TaxRate;
                else return _TaxRate;
            }

            set
            {
                _TaxRate = value;
                
            }
        }

        public decimal Amount
        {
            get
            {
                // For a Bills source the amount is K1GoodsRemoved.AssessedAmount. The setter is
                // one of only two setters here that raises PropertyChanged.
                if (_Amount == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.TotalAmount : _Item.Amount : _K1Doc.K1GoodsRemoved.AssessedAmount;
                else return _Amount;
            }

            set
            {
                _Amount = value;
                RaisePropertyChangedEvent("Amount");
            }

        }

        [VisibleInListView(false)]
        [XafDisplayName("AmtL"), ToolTip("Amount Local")]
        public decimal AmountLocal
        {
            get
            {
                // For a Bills source the same AssessedAmount is returned as the local amount.
                if (_AmountLocal == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.TotalAmountLocal : _Item.AmountLocal : _K1Doc.K1GoodsRemoved.AssessedAmount;
                else return _AmountLocal;
            }

            set
            {
                _AmountLocal = value;
            }

        }

        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public decimal LocalOneCentsDiff { get; set; }

        [VisibleInListView(false)]
        public Project Project
        {
            get { return _Item == null ? _Doc.Project : _Item.Project; }
        }

        [VisibleInListView(false)]
        public Department Department
        {
            get { return _Item == null ? _Doc.Department : _Item.Department; }
        }

        [VisibleInListView(false)]
        public CostCentre CostCentre
        {
            get { return _Item == null ? _Doc.CostCentre : _Item.CostCentre; }
        }

        [VisibleInListView(false)]
        public int Pos
        {
            // Lines without a detail item report position 0.
            get { return _Item == null ? 0 : _Item.Pos; }
        }

        [VisibleInListView(false)]
        public TaxClass TaxClass
        {
            get
            {
                // Has no override. For past-document and Bills sources it reads through TaxCode,
                // so a null tax code on that source throws.
                return _K1Doc == null ? _Item == null ? _DocItem.TaxCode.TaxClass : _Item.TaxClass : _K1Doc.K1GoodsRemoved.TaxCode.TaxClass;
            }
        }

        [VisibleInListView(false)]
        public string TaxClassValue
        {
            get
            {
                // An empty or null override counts as unset.
                if (String.IsNullOrEmpty(_TaxClassValue))
                    return _K1Doc == null ? _Item == null ? _DocItem.TaxCode.TaxClassValue : _Item.TaxClassValue : _K1Doc.K1GoodsRemoved.TaxCode.TaxClassValue ;

                else return _TaxClassValue;
            }

            set
            {
                _TaxClassValue = value;
            }

        }

        [VisibleInListView(false)]
        public string TaxClassValueRef
        {
            get
            {
                // Without a detail item and with no override, this returns an empty string rather
                // than null.
                if (String.IsNullOrEmpty(_TaxClassValueRef))
                    return _Item == null ? "" : _Item.TaxClassValueRef;
                else return _TaxClassValueRef;
            }

            set
            {
                _TaxClassValueRef = value;
            }

        }

        [VisibleInListView(false)]
        public decimal SubAmount
        {
            get
            {
                if (_SubAmount == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.SubtotalAmount : _Item.SubAmount : _K1Doc.K1GoodsRemoved.AssessedAmount;
                else return _SubAmount;
            }

            set
            {
                _SubAmount = value;
            }

        }

        [VisibleInListView(false)]
        public decimal SubAmountLocal
        {
            get
            {
                if (_SubAmountLocal == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.SubtotalAmountLocal : _Item.SubAmountLocal : _K1Doc.K1GoodsRemoved.AssessedAmount;
                else return _SubAmountLocal;
            }

            set
            {
                _SubAmountLocal = value;
            }

        }

        [XafDisplayName("Tax"), ToolTip("Tax Amount")]
        public decimal TaxAmount
        {
            get
            {
                if (_TaxAmount == 0)
                    return  _K1Doc == null ? _Item == null ? _DocItem.TaxTotalAmount : _Item.TaxAmount : _K1Doc.K1GoodsRemoved.TaxAmount;
                else return _TaxAmount;
            }

            set
            {
                _TaxAmount = value;
            }

        }

        [VisibleInListView(false)]
        public decimal TaxAmountLocal
        {
            get
            {
                if (_TaxAmountLocal == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.TaxTotalAmountLocal : _Item.TaxAmountLocal : _K1Doc.K1GoodsRemoved.TaxAmount;
                else return _TaxAmountLocal;
            }

            set
            {
                _TaxAmountLocal = value;
            }

        }

        [VisibleInListView(false)]
        public decimal TaxExclusiveAmount
        {
            get
            {
                // Backed by _TaxableAmount; zero falls back to the source's tax-exclusive amount,
                // or to AssessedAmount for Bills.
                if (_TaxableAmount == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.TaxExclusiveTotalAmount : _Item.TaxExclusiveAmount : _K1Doc.K1GoodsRemoved.AssessedAmount;
                else return _TaxableAmount;
            }

            set
            {
                _TaxableAmount = value;
            }

        }

        [VisibleInListView(false)]
        public decimal TaxExclusiveAmountLocal
        {
            get
            {
                if (_TaxableAmountLocal == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.TaxExclusiveTotalAmountLocal : _Item.TaxExclusiveAmountLocal : _K1Doc.K1GoodsRemoved.AssessedAmount;
                else return _TaxableAmountLocal;
            }

            set
            {
                _TaxableAmountLocal = value;
            }

        }

        public decimal NetAmount
        {
            get
            {
                // For Bills the net amount is assessed amount plus tax, so with AssessedAmount
                // 1000 and TaxAmount 70 it is 1070.
                if (_NetAmount == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.NetTotalAmount : _Item.NetAmount : _K1Doc.K1GoodsRemoved.AssessedAmount + _K1Doc.K1GoodsRemoved.TaxAmount;
                else return _NetAmount;
            }

            set
            {
                _NetAmount = value;
            }

        }

        [VisibleInListView(false)]
        public decimal NetAmountLocal
        {
            get
            {
                if (_NetAmountLocal == 0)
                    return _K1Doc == null ? _Item == null ? _DocItem.NetTotalAmountLocal : _Item.NetAmountLocal : _K1Doc.K1GoodsRemoved.AssessedAmount + _K1Doc.K1GoodsRemoved.TaxAmount;
                else return _NetAmountLocal;
            }

            set
            {
                _NetAmountLocal = value;
            }

        }

        /// <summary>
        /// Shown in red whenever this line still has a positive outstanding amount.
        /// </summary>
        [AppearanceAttribute("ItemOutstanding_Highlight_Red", FontColor = "Red", Criteria = "ItemOutstanding > 0")]
        [XafDisplayName("Item O/S"), ToolTip("Item Outstanding Amount")]
        public decimal ItemOutstanding { get; set; }

        [AppearanceAttribute("Outstanding_Highlight_Red", FontColor = "Red", Criteria = "Outstanding > 0")]
        [XafDisplayName("O/S"), ToolTip("Total Oustanding Amount")]
        public decimal Outstanding { get; set; }

        [AppearanceAttribute("TakenAmt_Bold", FontStyle = System.Drawing.FontStyle.Bold, BackColor = "LightGreen")]
        [XafDisplayName("Token Amt")]
        public decimal TakenAmt
        {
            // The amount taken against this line; it has no fallback and starts at 0.
            get { return _TakenAmt; }
            set
            {
                _TakenAmt = value;
                RaisePropertyChangedEvent("TakenAmt");
            }
        }

        /// <summary>
        /// Explicit interface member that exposes the same document as Doc, typed as IDocBase.
        /// </summary>
        IDocBase IAccountDetailItem.Doc
        {
            get { return _Doc; }
        }

        /// <summary>
        /// Converts TakenAmt to its pre-tax part, rounded to 2 places with midpoint away from zero.
        /// A NetAmount of 0 throws a DivideByZeroException.
        /// </summary>
        public decimal GetTakenAmountBeforeTax()
        {
            if (IsTaxInclusive)
            {
                // Tax-inclusive case: the taken share of the net is applied to the net less tax.
                // With NetAmount 107, TaxAmount 7 and TakenAmt 53.5, p is 0.5 and the result is
                // 100 × 0.5 = 50.
                decimal p = TakenAmt/NetAmount;
                return AdjustmentHelper.RoundUp((NetAmount - TaxAmount)*p, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                // Tax-exclusive case: TakenAmt × Amount / NetAmount. With TakenAmt 53.5, Amount
                // 100 and NetAmount 107 the result is 50.
                return AdjustmentHelper.RoundUp(TakenAmt*Amount/NetAmount, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Same split on the local-currency values, using the same TakenAmt against NetAmountLocal,
        /// TaxAmountLocal and AmountLocal.
        /// </summary>
        public decimal GetTakenAmountBeforeTaxLocal()
        {
            if (IsTaxInclusive)
            {
                decimal p = TakenAmt/NetAmountLocal;
                return AdjustmentHelper.RoundUp((NetAmountLocal - TaxAmountLocal)*p, 2, MidpointRounding.AwayFromZero);
            }
            else
                return AdjustmentHelper.RoundUp(TakenAmt*AmountLocal/NetAmountLocal, 2, MidpointRounding.AwayFromZero);
        }

        #region Events

        /// <summary>
        /// Notifies the listening client that a property value has changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event, indicating the property that has changed.
        /// </summary>
        /// <param name="propertyName">Data field whose value has changed for the current instance.</param>
        void RaisePropertyChangedEvent(string propertyName)
        {
            // Skips raising when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region ISupportZoomIn Members

        [System.ComponentModel.Browsable(false)]
        public string ZoomInObjectKey
        {
            get
            {
                // The key is the owning document's Id as text, so every line of one document
                // shares one key.
                return Doc.Id.ToString();
            }
        }

        #endregion Members.
    }
}
