/*
 * Defines the event arguments used to gather general-ledger posting lines, and the in-memory line
 * item classes that fill them. CollectGLPostingItemsArguments carries the posting owner and a
 * mutable list that handlers add IAccountDetailItem entries to. TaxableAccountDetailItem is the
 * base line: a plain object, not an XPO record, holding GL account, dimensions, amounts in
 * transaction and local currency, tax and Indian GST components. Subclasses add a bounced date, a
 * GST reversal date, an ATC code or withholding-tax fields. SetAllAmount and SetAmount spread one
 * amount across the related amount fields, and LoadValues copies dimensions from a source object.
 */
using System;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp.Data;
using PelriNo.Sys;

namespace PelriNo.BO
{
    /// <summary>
    /// Handlers receive this object and add lines to PostingItems, and the raiser then reads the
    /// same list back.
    /// </summary>
    public class CollectGLPostingItemsArguments : EventArgs
    {
        readonly IGLPosting _PostingOwner;
        readonly List<IAccountDetailItem> _PostingItems = new List<IAccountDetailItem>();

        public CollectGLPostingItemsArguments(IGLPosting owner)
        {
            this._PostingOwner = owner;
            // The guard throws ArgumentNullException for a null owner, so no instance exists
            // without one; this constructor keeps the empty list created by the field initializer.
            DevExpress.Utils.Guard.ArgumentNotNull(owner, "owner");
        }

        public CollectGLPostingItemsArguments(IGLPosting owner
            , List<IAccountDetailItem> postingItems
            )
        {
            DevExpress.Utils.Guard.ArgumentNotNull(owner, "owner");
            DevExpress.Utils.Guard.ArgumentNotNull(postingItems, "postingItems");

            this._PostingOwner = owner;
            // The caller's list is stored as a reference, so lines added through PostingItems also
            // appear in the caller's list.
            this._PostingItems = postingItems;
        }
        public IGLPosting Owner
        {
            get { return _PostingOwner; }
        }
        /// <summary>
        /// The property cannot be reassigned, but the list itself is mutable.
        /// </summary>
        public List<IAccountDetailItem> PostingItems
        {
            get
            {
                return _PostingItems;
            }
        }

    }

    [DomainComponent]
    public class BouncedChequeAccountDetailItem : TaxableAccountDetailItem, IBouncedChequeAccountDetailItem
    {
        public BouncedChequeAccountDetailItem(Guid id) : base(id) { }
        public DateTime BouncedDate { get; set; }
        /// <summary>
        /// Sets Net, Sub and plain amounts but leaves TaxExclusiveAmount and tax amounts as they
        /// are. For example, SetAmount(100, 130) gives Amount = SubAmount = NetAmount = 100 and
        /// each Local counterpart 130.
        /// </summary>
        public void SetAmount(Decimal amount, Decimal amountLocal)
        {
            NetAmount = SubAmount = Amount = amount;
            NetAmountLocal = SubAmountLocal = AmountLocal = amountLocal;

        }



    }

    [DomainComponent]
    public class DepositAccountDetailItem : TaxableAccountDetailItem, IDepositAccountDetailItem
    {
        public DepositAccountDetailItem(Guid id) : base(id) { }


        public DateTime GSTReverseDate { get; set; }
    }

    [DomainComponent]
    public class VatATCAccountDetailItem : TaxableAccountDetailItem, IVatATCAccountDetailItem
    {
        public VatATCAccountDetailItem(Guid id) : base(id) { }
        public BO.Maint.ATCCodes ATCCode
        {
            get; set;
        }
    }

    /// <summary>
    /// Adds an ATC code to a withholding-tax line, matching the member VatATCAccountDetailItem adds
    /// to a plain taxable line.
    /// </summary>
    public class VatATCWTaxAccountDetailItem : PelriNo.BO.WTaxAccountDetailItem, PelriNo.BO.IVatATCAccountDetailItem
    {
        public VatATCWTaxAccountDetailItem(Guid id) : base(id) { }
        public BO.Maint.ATCCodes ATCCode
        {
            get; set;
        }
    }

    /// <summary>
    /// Same ATCCode addition, on top of WTaxWithWVatAccountDetailItem.
    /// </summary>
    public class VatATCWTaxWithWvatAccountDetailItem : PelriNo.BO.WTaxWithWVatAccountDetailItem, PelriNo.BO.IVatATCAccountDetailItem
    {
        public VatATCWTaxWithWvatAccountDetailItem(Guid id) : base(id) { }
        public BO.Maint.ATCCodes ATCCode
        {
            get; set;
        }
    }


    /// <summary>
    /// Base posting line. It is an ordinary object with no session, so nothing here is persisted
    /// directly. The Id comes from the constructor and only subclasses can change it.
    /// </summary>
    [DomainComponent]
    public class TaxableAccountDetailItem : ITaxableAccountDetailItem, IGroupPosting, PelriNo.Interfaces.IMultiCurrency, IPostDatedCheque, PelriNo.BO.GST.IIndiaGST, IGLPostingDetailDescription
    {
        /// <summary>
        /// Lines take part in group posting by default, and are not post-dated cheques unless this
        /// is set.
        /// </summary>
        private bool _GroupPosting = true;
        private bool _IsPostDatedCheque = false;

        public TaxableAccountDetailItem(Guid id)
        {
            Id = id;
        }
        public Guid Id { get; protected set; }

        public PelriNo.BO.GL.GLAccount GLAccount { get; set; }

        public string Description { get; set; }

        public string ReferenceNo { get; set; }

        public PelriNo.BO.Others.Project Project { get; set; }

        public Department Department { get; set; }

        public CostCentre CostCentre { get; set; }

        public decimal Amount { get; set; }

        public decimal AmountLocal { get; set; }

        public decimal LocalOneCentsDiff { get; set; }

        public decimal NetAmount { get; set; }

        public decimal NetAmountLocal { get; set; }

        public decimal SubAmount { get; set; }

        public decimal SubAmountLocal { get; set; }

        public PelriNo.BO.GST.TaxCodes TaxCode { get; set; }

        public bool IsTaxInclusive { get; set; }

        public decimal TaxRate { get; set; }

        public decimal TaxAmount { get; set; }

        public decimal TaxAmountLocal { get; set; }

        public PelriNo.Common.TaxClass TaxClass { get; set; }

        public string TaxClassValue { get; set; }

        public string TaxClassValueRef { get; set; }

        public int Pos { get; set; }

        public decimal TaxExclusiveAmount { get; set; }

        public decimal TaxExclusiveAmountLocal { get; set; }

        public IDocBase Doc { get; set; }

        /// <summary>
        /// Treats the amount as untaxed. For example, SetAllAmount(200, 50) makes Amount,
        /// SubAmount, TaxExclusiveAmount and NetAmount 200 and their Local counterparts 50, and
        /// sets both tax amounts to 0. TaxCode, TaxRate and the GST component amounts are not
        /// changed.
        /// </summary>
        public void SetAllAmount(Decimal amount, Decimal amountLocal)
        {
            NetAmount = TaxExclusiveAmount = SubAmount = Amount = amount;
            NetAmountLocal = TaxExclusiveAmountLocal = SubAmountLocal = AmountLocal = amountLocal;

            TaxAmount = 0;
            TaxAmountLocal = 0;

        }
        /// <summary>
        /// Copies only what the source implements, and each missing interface leaves its field
        /// unchanged. A null source matches no 'is' test, so nothing is copied.
        /// </summary>
        public void LoadValues(object sourceObject)
        {
            if (sourceObject is ISupportProject)
                this.Project = (sourceObject as ISupportProject).Project;

            if (sourceObject is ISupportDepartment)
                this.Department = (sourceObject as ISupportDepartment).Department;

            if (sourceObject is ISupportCostCentre)
                this.CostCentre = (sourceObject as ISupportCostCentre).CostCentre;

            if (sourceObject is IReferenceSimple)
                ReferenceNo = (sourceObject as IReferenceSimple).ReferenceNo;


        }

        public bool GroupPosting
        {
            get { return _GroupPosting; }
            set { _GroupPosting = value; }
        }

        public bool IsPostDatedCheque
        {
            get { return _IsPostDatedCheque; }
            set { _IsPostDatedCheque = value; }
        }

        public PelriNo.BO.Maint.Currencies Currency { get; set; }


        [SysaVelModule1Member(PelriNo.Sys.ModuleValue.AccountGainSetup)]
        public decimal CurrencyRate { get; set; }

        public string DetailDescription { get; set; }

        public string Reason { get; set; }

        /// <summary>
        /// GST split amounts in transaction and local currency. Neither SetAllAmount nor SetAmount
        /// resets them.
        /// </summary>
        public decimal SgstAmount { get; set; }

        public decimal CgstAmount { get; set; }

        public decimal IgstAmount { get; set; }

        public decimal SgstAmountLocal { get; set; }

        public decimal CgstAmountLocal { get; set; }

        public decimal IgstAmountLocal { get; set; }
    }

    /// <summary>
    /// Adds withholding-tax code, rate and amounts to a taxable line; nothing in this class
    /// computes them.
    /// </summary>
    public class WTaxAccountDetailItem : TaxableAccountDetailItem, PelriNo.Interfaces.IWTax
    {
        public WTaxAccountDetailItem(Guid id):base(id) { }

        public decimal WTaxAmount { get; set; }

        public decimal WTaxAmountLocal { get; set; }

        public BO.WTax.WTaxCodes WTaxCode { get; set; }

        public decimal WTaxRate { get; set; }

    }
}
