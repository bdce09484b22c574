/*
 * Bridges an account's stored CreditControl and a non-persistent editing model that shows it as a
 * grid. CreditControlMatrix holds flat copies of the header values plus a list of
 * CreditControlMatrixItem rows, which subclasses build in PopulateMatrixItems. ReadValues loads
 * the stored record for a GL account and fans it out to the items, and WriteValues pushes
 * everything back, creating the record if needed. Each item stands for one row type, such as the
 * credit-limit action or the suspend flag, and its columns are members whose names match
 * CreditControlDetail.ApplyTo values. Calling ReadValues first lets WriteValues update the loaded
 * record instead of querying again.
 */
using System;
using System.Collections;
using System.Linq;
using DevExpress.Xpo;
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;
using System.Collections.Generic;
using PelriNo.Common;
using PelriNo.BO.AR;
using PelriNo.Sys;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Others
{
    [SysaVelModuleV2(new ModuleValue2[] { ModuleValue2.CreditControl })]
    [NonPersistent]
    public abstract class CreditControlMatrix : PersistentBase
    {
        protected IList _CreditControlMatrixItems;
        private CreditControl _CreditControl;
        public abstract void PopulateMatrixItems();

        // PopulateMatrixItems runs before Owner is assigned, so implementations see a null Owner
        // and cannot use it.
        public CreditControlMatrix(Session session, ICreditLimitOwner owner) : base(session)
        {
            PopulateMatrixItems();
            Owner = owner;
        }

        public ICreditLimitOwner Owner { get; protected set; }

        public CreditControl CreditControl => _CreditControl;

        public IList MatrixItems => _CreditControlMatrixItems;

        // Builds a new CreditLimitInfo, evaluated against this session, on every read; returns
        // null unless Owner is a Debtors.
        public CreditLimitInfo CreditLimitInfo
        {
            get
            {
                if (Owner is Debtors)
                {
                    var debtors = Owner as Debtors;
                    var info = new CreditLimitInfo(debtors);
                    info.EvaluateCreditControl(Session);
                    return info;
                }
                return null;
            }
        }

        // True only when the EnableControl item has All set to boolean true. A null list or a
        // missing EnableControl item gives false, and SingleOrDefault throws if the list holds
        // more than one EnableControl item.
        public virtual bool IsAppliedToAll
        {
            get
            {
                if (_CreditControlMatrixItems == null) return false;
                CreditControlMatrixItem enableControl = _CreditControlMatrixItems.OfType<CreditControlMatrixItem>().Where(o => o.ItemType == CreditControlMatrixItemType.EnableControl).SingleOrDefault();
                if (enableControl != null)
                    return object.Equals(enableControl.All, true);
                return false;
            }
        }

        //Period Type
        public PeriodType OverdueType { get; set; }

        //Period More Than
        [DisplayName("Terms More Than")]
        public ushort OverdueMoreThan { get; set; }

        [DisplayName("Terms Limit")]
        public decimal OverDueLimit { get; set; }

        public decimal CreditLimit { get; set; }

        public bool IncludePDCheque { get; set; }

        public decimal AdditionalCreditLimit { get; set; }

        public DateTime AdditionalCreditLimitExpiryDate { get; set; }

        // Loads the first CreditControl for the account through QueryInTransaction, so uncommitted
        // changes in this session are visible. A positive month count wins: OverDueMonths 3 with
        // OverDueDays 0 gives Months/3, while 0 with 45 gives Days/45. With no record, every value
        // resets to zero or its default and each item clears itself. Every element of the item
        // list is cast to CreditControlMatrixItem in the loop below.
        public void ReadValues(GLAccount glaccount)
        {
            _CreditControl = null;
            _CreditControl = Session.QueryInTransaction<CreditControl>().Where(o => o.GLAccount == glaccount).FirstOrDefault();
            if (_CreditControl != null)
            {
                AdditionalCreditLimit = _CreditControl.AdditionalCreditLimit;
                AdditionalCreditLimitExpiryDate = _CreditControl.AdditionalCreditLimitExpiryDate;
                OverDueLimit = _CreditControl.OverDueLimit;
                CreditLimit = _CreditControl.CreditLimit;
                IncludePDCheque = _CreditControl.IsPDChequeIncluded;
                if (_CreditControl.OverDueMonths > 0)
                {
                    OverdueType = PeriodType.Months;
                    OverdueMoreThan = _CreditControl.OverDueMonths;
                }
                else
                {
                    OverdueType = PeriodType.Days;
                    OverdueMoreThan = _CreditControl.OverDueDays;
                }
            }
            else
            {
                AdditionalCreditLimit = 0;
                AdditionalCreditLimitExpiryDate = default(DateTime);
                OverDueLimit = 0;
                CreditLimit = 0;
                IncludePDCheque = false;
                OverdueType = PeriodType.Days;
                OverdueMoreThan = 0;
            }
            foreach (CreditControlMatrixItem item in _CreditControlMatrixItems)
            {
                if (_CreditControl == null)
                    item.ResetValues();
                else
                    item.ReadValues(_CreditControl);
            }
        }

        // Saves in three steps: find the target record, copy the header values, then let each item
        // write its detail rows. The target is the record cached by ReadValues, otherwise the
        // first one found for Owner's GL account, otherwise a new one. A new record has no account
        // when Owner is null; otherwise Owner.CreateCreditControl builds it.
        public void WriteValues()
        {
            var glaccount = Owner?.GetGLAccount();

            if (_CreditControl == null)
                _CreditControl = Session.QueryInTransaction<CreditControl>().Where(o=>o.GLAccount == glaccount).FirstOrDefault();
            if (_CreditControl == null)
            {
                if(Owner == null)
                    _CreditControl = new CreditControl(Session) { GLAccount = null };
                else
                    _CreditControl = Owner?.CreateCreditControl();
            }

            _CreditControl.AdditionalCreditLimit = AdditionalCreditLimit;
            _CreditControl.AdditionalCreditLimitExpiryDate = AdditionalCreditLimitExpiryDate;
            _CreditControl.CreditLimit = CreditLimit;
            _CreditControl.OverDueLimit = OverDueLimit;
            _CreditControl.IsPDChequeIncluded = IncludePDCheque;

            // Only one period field is assigned here, and CreditControl.OnChanged zeroes the other
            // when the value is positive. Example: Months with 2 sets OverDueMonths to 2 and
            // OverDueDays to 0. A value of 0 leaves the other field as it was.
            if (OverdueType == PeriodType.Months)
                _CreditControl.OverDueMonths = OverdueMoreThan;
            else
                _CreditControl.OverDueDays = OverdueMoreThan;
            foreach (CreditControlMatrixItem item in MatrixItems)
            {
                item.WriteValues(_CreditControl);
            }
        }
    }

    /// <summary>
    /// Represents one matrix row of a single type. ReadValues copies each stored detail's field
    /// into the member of this item named by that detail's ApplyTo, and WriteValue copies a value
    /// back into the detail for a given ApplyTo.
    /// </summary>
    [NonPersistent]
    [DomainComponent]
    public abstract class CreditControlMatrixItem : PersistentBase
    {
        protected CreditControl _CreditControl;
        private readonly CreditControlMatrixItemType _ItemType;

        public abstract void ResetValues();
        public abstract void WriteValues(CreditControl creditControl);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ResetValues runs from this base constructor before any subclass constructor body, so
        /// overrides see subclass fields still at their defaults.
        /// </summary>
        public CreditControlMatrixItem(Session session, CreditControlMatrixItemType itemType) : base(session)
        {
            _ItemType = itemType;
            ResetValues();
        }

        public CreditControlMatrixItemType ItemType => _ItemType;

        /// <summary>
        /// Column for the ApplyTo value 'All'; on the EnableControl row, IsAppliedToAll tests it
        /// for true.
        /// </summary>
        public object All { get; set; }

        /// <summary>
        /// Keeps the record so that later WriteValue calls can find or add its details; a null
        /// record resets the item instead.
        /// </summary>
        public virtual void ReadValues(CreditControl creditControl)
        {
            _CreditControl = creditControl;
            if (_CreditControl != null)
            {
                foreach (CreditControlDetail detail in _CreditControl.CreditControlDetails)
                {
                    ReadValueCore(detail);
                }
            }
            else
            {
                ResetValues();
            }
        }

        /// <summary>
        /// Needs _CreditControl to be non-null, because EnsureDataObjectExists dereferences it.
        /// </summary>
        protected void WriteValue(string applyTo, object value)
        {
            CreditControlDetail dataItem = EnsureDataObjectExists(applyTo);
            WriteValueCore(dataItem, value);
        }

        /// <summary>
        /// ItemType picks which detail field receives the value. The unboxing casts throw when the
        /// value has the wrong type, for example a null for Suspended or EnableControl. Raising
        /// PropertyChanged with a null property name signals that every property may have changed.
        /// </summary>
        protected virtual void WriteValueCore(CreditControlDetail dataItem, object value)
        {
            switch (ItemType)
            {
                case CreditControlMatrixItemType.ExceedCreditLimit:
                    dataItem.IfCreditLimitExceeds = (CreditControlAction)value;
                    break;
                case CreditControlMatrixItemType.ExceedOverdueLimit:
                    dataItem.IfOverdueExceeds = (CreditControlAction)value;
                    break;
                case CreditControlMatrixItemType.Suspended:
                    dataItem.IsSuspended = (bool)value;
                    break;
                case CreditControlMatrixItemType.SuspendReason:
                    dataItem.SuspendReason = value as string;
                    break;
                case CreditControlMatrixItemType.EnableControl:
                    dataItem.IsSelected = (bool)value;
                    break;
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(null));
            }
        }

        /// <summary>
        /// Details whose ApplyTo names no member on this item are skipped, so unknown targets are
        /// ignored rather than failing.
        /// </summary>
        protected virtual void ReadValueCore(CreditControlDetail dataItem)
        {
            DevExpress.Xpo.Metadata.XPMemberInfo miMember = ClassInfo.FindMember(dataItem.ApplyTo);
            if (miMember == null) return;
            switch (ItemType)
            {
                case CreditControlMatrixItemType.EnableControl:
                    miMember.SetValue(this, dataItem.IsSelected);
                    break;
                case CreditControlMatrixItemType.ExceedCreditLimit:
                    miMember.SetValue(this, dataItem.IfCreditLimitExceeds);
                    break;
                case CreditControlMatrixItemType.ExceedOverdueLimit:
                    miMember.SetValue(this, dataItem.IfOverdueExceeds);
                    break;
                case CreditControlMatrixItemType.Suspended:
                    miMember.SetValue(this, dataItem.IsSuspended);
                    break;
                case CreditControlMatrixItemType.SuspendReason:
                    miMember.SetValue(this, dataItem.SuspendReason);
                    break;
            }
        }

        /// <summary>
        /// Finds the detail for applyTo, or creates and attaches one, so repeated writes for the
        /// same target update a single row instead of adding another. Matching uses exact string
        /// equality.
        /// </summary>
        protected CreditControlDetail EnsureDataObjectExists(string applyTo)
        {
            var dataItem = _CreditControl.CreditControlDetails.Where(o => o.ApplyTo == applyTo).FirstOrDefault();
            if (dataItem == null)
            {
                dataItem = new CreditControlDetail(Session) { ApplyTo = applyTo, CreditControl = _CreditControl };
                _CreditControl.CreditControlDetails.Add(dataItem);
            }
            return dataItem;
        }

    }
}
