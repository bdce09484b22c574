/*
 * Presents the billing-approval flags as a grid. There is one BillingControlMatrixItem row for
 * each BillingControlMatrixItemType value, and one object-typed column for each document code (QT,
 * SO, DO, SINV, SDN, SCN, PR, PO, GRN, PINV, PDN, PCN) holding a bool. BillingControlMatrix builds
 * the rows in its constructor. ReadValues loads every BillingControlSettings record, and each row
 * then copies the flag chosen by its type from the record whose ApplyTo matches a column name.
 * WriteValues goes the other way: it makes sure a settings record exists for each document code
 * and pushes each row's column values into the flag for that row's type. All rows share the
 * matrix's settings list, so a record created by one row is reused by the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Helpers;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Purchase;
using PelriNo.Sys;

namespace PelriNo.BO.BillingApprovalControl
{
    [NonPersistent]
    [DomainComponent]
    public class BillingControlMatrix : PersistentBase
    {
        /// <summary>
        /// Holds one row per enum value and is rebuilt by PopulateMatrixItems; it is a BindingList,
        /// which raises list-change notifications when rows are added.
        /// </summary>
        private IList<BillingControlMatrixItem> _BillingControlMatrixItems;
        /// <summary>
        /// Stays null until ReadValues or WriteValues fills it; PopulateBillingControls builds its
        /// own list only while this is null, so after ReadValues the queried list is the one reused
        /// and extended.
        /// </summary>
        private IList<BillingControlSettings> _BillingControlSettings;
        public BillingControlMatrix(Session session) : base(session)
        {
            PopulateMatrixItems();
        }
        [Browsable(false)]
        public IList<BillingControlSettings> BillingControlSettings
        {
            get
            {
                return _BillingControlSettings;
            }
        }

        public IList<BillingControlMatrixItem> MatrixItems => _BillingControlMatrixItems;

        /// <summary>
        /// Replaces the cached settings with every BillingControlSettings record the session can
        /// see, including uncommitted ones, and then has each row read them; ToList yields an empty
        /// list rather than null when no records exist, and the rows then keep their current
        /// values.
        /// </summary>
        public void ReadValues()
        {
            _BillingControlSettings = Session.QueryInTransaction<BillingControlSettings>().Select(o=> o).ToList();
            foreach (var billingItem in _BillingControlMatrixItems)
            {
                if (_BillingControlSettings == null)
                {
                    billingItem.ResetValues();
                }
                else
                {
                    billingItem.ReadValues(_BillingControlSettings);
                }
               
            }
        }

        /// <summary>
        /// Discards any existing rows and creates one fresh row per enum value in declared order;
        /// each new row starts from ResetValues, so calling this again also drops edits made in the
        /// grid.
        /// </summary>
        public void PopulateMatrixItems()
        {
            
            _BillingControlMatrixItems = new BindingList<BillingControlMatrixItem>();
            foreach (BillingControlMatrixItemType itemType in Enum.GetValues(typeof(BillingControlMatrixItemType)))
            {
                BillingControlMatrixItem item = new BillingControlMatrixItem(Session, itemType);
                _BillingControlMatrixItems.Add(item);
            }
        }

        /// <summary>
        /// PopulateBillingControls runs first so the shared list exists even if ReadValues was
        /// never called; each row then writes its twelve columns, and any code still without a
        /// record gets a new one added to that same list.
        /// </summary>
        public void WriteValues()
        {
            PopulateBillingControls();
            foreach (var matrixItem in MatrixItems)
            {
                matrixItem.WriteValues(_BillingControlSettings);
            }
        }

        private void PopulateBillingControls()
        {
            // Skipped when ReadValues already loaded the list; otherwise each document code takes
            // the first stored record with that ApplyTo or a new unsaved one, so the list ends
            // with exactly twelve entries in this order.
            if (_BillingControlSettings == null)
            {
                _BillingControlSettings = new BindingList<BillingControlSettings>();
                string[] applyToTypes = new string[]
                    { "QT", "SO", "DO", "SINV", "SDN", "SCN", "PR", "PO", "GRN", "PINV", "PDN", "PCN" };
                foreach (string type in applyToTypes)
                {
                    var billingItem = Session.QueryInTransaction<BillingControlSettings>()
                        .Where(o => o.ApplyTo == type).FirstOrDefault();
                    if (billingItem == null)
                        billingItem = new BillingControlSettings(Session) { ApplyTo = type };
                    _BillingControlSettings.Add(billingItem);
                    
                }
            }
        }
    }

    /// <summary>
    /// One grid row showing the flag chosen by ItemType, once per document code; the columns are
    /// typed object but hold boxed bools, which WriteValueCore casts back to bool.
    /// </summary>
    [NonPersistent]
    [DomainComponent]
    public class BillingControlMatrixItem : PersistentBase
    {
        /// <summary>
        /// Holds the owner's list last passed to ReadValues or WriteValues, so records that
        /// EnsureDataObjectExists adds here are visible to the other rows.
        /// </summary>
        private IList<BillingControlSettings> _BillingControlSettings;
        private readonly BillingControlMatrixItemType _ItemType;
        /// <summary>
        /// Each column is named exactly like a document code, and ReadValueCore relies on this when
        /// it looks up a member by ApplyTo.
        /// </summary>
        private object _QT;
        private object _SO;
        private object _DO;
        private object _SINV;
        private object _SDN;
        private object _SCN;
        private object _PR;
        private object _PO;
        private object _GRN;
        private object _PINV;
        private object _PDN;
        private object _PCN;

        public event PropertyChangedEventHandler PropertyChanged;

        public BillingControlMatrixItem(Session session, BillingControlMatrixItemType itemType) : base(session)
        {
            _ItemType = itemType;
            // Gives every column a boxed false for the listed item types before any settings are
            // read, so the bool casts in WriteValueCore have a value to unbox.
            ResetValues();
        }

        public BillingControlMatrixItemType ItemType => _ItemType;

        public object QT
        {
            get => _QT;
            set => SetPropertyValue(nameof(QT), ref _QT, value);
        }

        public object SO
        {
            get => _SO;
            set => SetPropertyValue(nameof(SO), ref _SO, value);
        }

        public object DO
        {
            get => _DO;
            set => SetPropertyValue(nameof(DO), ref _DO, value);
        }

        public object SINV
        {
            get => _SINV;
            set => SetPropertyValue(nameof(SINV), ref _SINV, value);
        }

        public object SDN
        {
            get => _SDN;
            set=>SetPropertyValue(nameof(SDN), ref _SDN, value);
        }

        public object SCN
        {
            get => _SCN;
            set=>SetPropertyValue(nameof(SCN), ref _SCN, value);
        }

        public object PR
        {
            get => _PR;
            set=>SetPropertyValue(nameof(PR), ref _PR, value);
        }

        public object PO
        {
            get => _PO;
            set=>SetPropertyValue(nameof(PO), ref _PO, value);
        }

        public object GRN
        {
            get => _GRN;
            set=>SetPropertyValue(nameof(GRN), ref _GRN, value);
        }

        public object PINV
        {
            get => _PINV;
            set=>SetPropertyValue(nameof(PINV), ref _PINV, value);
        }

        public object PDN
        {
            get => _PDN;
            set=>SetPropertyValue(nameof(PDN), ref _PDN, value);
        }

        public object PCN
        {
            get => _PCN;
            set=>SetPropertyValue(nameof(PCN), ref _PCN, value);
        }
        
        /// <summary>
        /// Each record sets the column named by its ApplyTo, so when two records share an ApplyTo
        /// the later one in the list wins; a null list resets the row instead.
        /// </summary>
        public void ReadValues(IList<BillingControlSettings> billingControlSettings)
        {
            _BillingControlSettings = billingControlSettings;
            if (_BillingControlSettings != null)
            {
                foreach(var billingItem in _BillingControlSettings)
                    ReadValueCore(billingItem);
            }
            else
            {
                ResetValues();
            }
        }

        /// <summary>
        /// Writes the fields directly instead of through the setters, so no change notification is
        /// raised; an item type not listed in the switch keeps its current values.
        /// </summary>
        public void ResetValues()
        {
            switch (ItemType)
            {
                case BillingControlMatrixItemType.AllowToEditBeforeApprove:
                    _QT = _SO = _DO = _SINV = _SDN = _SCN = _PR = _PO = _GRN = _PINV = _PDN = _PCN = false;
                    break;
                case BillingControlMatrixItemType.AllowToExportBeforeApprove:
                    _QT = _SO = _DO = _SINV = _SDN = _SCN = _PR = _PO = _GRN = _PINV = _PDN = _PCN = false;
                    break;
                case BillingControlMatrixItemType.AllowToTransferBeforeApprove:
                    _QT = _SO = _DO = _SINV = _SDN = _SCN = _PR = _PO = _GRN = _PINV = _PDN = _PCN = false;
                    break;
            }
        }

        /// <summary>
        /// Keeps the list so EnsureDataObjectExists can search and extend it, then writes the
        /// twelve columns in a fixed order, each to the record with the same ApplyTo.
        /// </summary>
        public void WriteValues(IList<BillingControlSettings> billingControlSettings)
        {
            _BillingControlSettings = billingControlSettings;
            WriteValue("QT", QT);
            WriteValue("SO", SO);
            WriteValue("DO", DO);
            WriteValue("SINV", SINV);
            WriteValue("SDN", SDN);
            WriteValue("SCN", SCN);
            WriteValue("PR", PR);
            WriteValue("PO", PO);
            WriteValue("GRN", GRN);
            WriteValue("PINV", PINV);
            WriteValue("PDN", PDN);
            WriteValue("PCN", PCN);
        }

        private void WriteValue(string applyTo, object value)
        {
            var billingItem = EnsureDataObjectExists(applyTo);
            WriteValueCore(billingItem, value);
        }

        /// <summary>
        /// The first record with the given ApplyTo wins; when none exists, a new
        /// BillingControlSettings is created in this row's session and appended to the shared list,
        /// so the next row finds it.
        /// </summary>
        private BillingControlSettings EnsureDataObjectExists(string applyTo)
        {
            BillingControlSettings dataItem = _BillingControlSettings.Where(o => o.ApplyTo == applyTo).FirstOrDefault();
            if (dataItem == null)
            {
                dataItem = new BillingControlSettings(Session) { ApplyTo = applyTo };
                _BillingControlSettings.Add(dataItem);
            }
            return dataItem;
        }

        /// <summary>
        /// Sets only the flag belonging to this row's type and leaves the record's other two flags
        /// as other rows wrote them. For example, an AllowToExportBeforeApprove row with PO = true
        /// sets AllowToExportBeforeApprove on the PO record.
        /// </summary>
        private void WriteValueCore(BillingControlSettings dataItem, object value)
        {
            switch(ItemType)
            {
                case BillingControlMatrixItemType.AllowToEditBeforeApprove:
                    dataItem.AllowToEditBeforeApprove = (bool)value;
                    break;
                case BillingControlMatrixItemType.AllowToExportBeforeApprove:
                    dataItem.AllowToExportBeforeApprove = (bool)value;
                    break;
                case BillingControlMatrixItemType.AllowToTransferBeforeApprove:
                    dataItem.AllowToTransferBeforeApprove = (bool)value;
                    break;
            }
            // hack -- in order to refresh items in a collection
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
        
        /// <summary>
        /// ApplyTo is used as a member name of this class, so a record for GRN sets the GRN column;
        /// an ApplyTo that matches no member leaves the row unchanged.
        /// </summary>
        private void ReadValueCore(BillingControlSettings dataItem)
        {
            var member = ClassInfo.FindMember(dataItem.ApplyTo);
            if (member == null) return;

            switch (ItemType)
            {
                case BillingControlMatrixItemType.AllowToEditBeforeApprove:
                    member.SetValue(this, dataItem.AllowToEditBeforeApprove);
                    break;
                case BillingControlMatrixItemType.AllowToExportBeforeApprove:
                    member.SetValue(this, dataItem.AllowToExportBeforeApprove);
                    break;
                case BillingControlMatrixItemType.AllowToTransferBeforeApprove:
                    member.SetValue(this, dataItem.AllowToTransferBeforeApprove);
                    break;
            }
        }
    }
}
