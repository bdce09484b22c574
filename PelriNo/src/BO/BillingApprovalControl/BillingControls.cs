/*
 * Edits the three approval-bypass flags as comma-separated lists of document codes and keeps the
 * BillingControlSettings records in step with them. BillingControls loads every settings record
 * when it is built. For each flag, it joins the ApplyTo codes of the records that have that flag
 * set into one string. Every later property change runs OnChanged, which walks all twelve document
 * codes, creates any missing records, and sets the changed flag on each record by whether its code
 * appears in the new string. BillingControlSettings is the stored record: one ApplyTo code and
 * three bool flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.BillingApprovalControl;
using PelriNo.Sys.Attributes;
using PelriNo.Sys;
using PelriNo.Sys.Security;

namespace PelriNo.BO.BillingApprovalControl
{
    [SysaVelModuleV2(ModuleValue2.BillingApprovalControl)]
    [NavigationItem("Billing Approval Control")]
    [System.ComponentModel.DisplayName("Billing Control Settings")]
    [ImageName("Properties")]
    [SecurityType(typeof(BillingControlSettings))]
    [NonPersistent]
    [DomainComponent]
    public class BillingControls : PersistentBase
    {
        /// <summary>
        /// Loaded once in the constructor and extended by EnsureDataObjectExists; the write path
        /// searches this list, so records created there are reused on later edits rather than
        /// created again.
        /// </summary>
        private IList<BillingControlSettings> billingControlSettings;
        /// <summary>
        /// Each of these strings lists the codes whose flag is set, joined with a comma and a
        /// space.
        /// </summary>
        private string _AllowToExportBeforeApprove;
        private string _AllowToEditBeforeApprove;
        private string _AllowToTransferBeforeApprove;

        public BillingControls(Session session) : base(session)
        {
            LoadSettings();
        }


        /// <summary>
        /// ImmediatePostData sends each change to the object as soon as it is made, so the records
        /// are updated on every check rather than when the editor loses focus.
        /// </summary>
        [ImmediatePostData, CheckedComboBoxEditor(new object[] { "QT", "SO", "DO", "SINV", "SDN", "SCN", "PR", "PO", "GRN", "PINV", "PDN", "PCN" })]
        public string AllowToExportBeforeApprove
        {
            get
            {
                return _AllowToExportBeforeApprove;
            }
            set
            {
                SetPropertyValue(nameof(AllowToExportBeforeApprove), ref _AllowToExportBeforeApprove, value);
            }
        }
        
        [ImmediatePostData, CheckedComboBoxEditor(new object[] { "QT", "SO", "DO", "SINV", "SDN", "SCN", "PR", "PO", "GRN", "PINV", "PDN", "PCN" })]
        public string AllowToEditBeforeApprove
        {
            get
            {
                return _AllowToEditBeforeApprove;
            }
            set
            {
                SetPropertyValue(nameof(AllowToEditBeforeApprove), ref _AllowToEditBeforeApprove, value);
            }
        }
        
        [ImmediatePostData, CheckedComboBoxEditor(new object[] { "QT", "SO", "DO", "SINV", "SDN", "SCN", "PR", "PO", "GRN", "PINV", "PDN", "PCN" })]
        public string AllowToTransferBeforeApprove
        {
            get
            {
                return _AllowToTransferBeforeApprove;
            }
            set
            {
                SetPropertyValue(nameof(AllowToTransferBeforeApprove), ref _AllowToTransferBeforeApprove, value);
            }
        }

        /// <summary>
        /// Builds the three strings in the order the records were loaded. For example, records QT
        /// and PO with AllowToEditBeforeApprove set give "QT, PO"; when no record has the flag set,
        /// the string is empty.
        /// </summary>
        private void LoadSettings()
        {
            billingControlSettings = Session.QueryInTransaction<BillingControlSettings>().Select(o => o).ToList();
            List<string> editBeforeAllowed = new List<string>();
            List<string> exportBeforeAllowed = new List<string>();
            List<string> transferBeforeAllowed = new List<string>();
            
            foreach(var item in billingControlSettings)
            {
                if (item.AllowToEditBeforeApprove) editBeforeAllowed.Add(item.ApplyTo);
                if (item.AllowToExportBeforeApprove) exportBeforeAllowed.Add(item.ApplyTo);
                if (item.AllowToTransferBeforeApprove) transferBeforeAllowed.Add(item.ApplyTo);
            }
            // Assigns the backing fields directly, so OnChanged and with it WriteSettings do not
            // run during loading.
            _AllowToEditBeforeApprove = string.Join(", ", editBeforeAllowed);
            _AllowToExportBeforeApprove = string.Join(", ", exportBeforeAllowed);
            _AllowToTransferBeforeApprove = string.Join(", ", transferBeforeAllowed);
        }

        /// <summary>
        /// Runs for every property change, including ones unrelated to the three flags;
        /// WriteSettings still visits all twelve codes in that case, so missing records are created
        /// even though WriteValueCore's switch sets nothing.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            WriteSettings(propertyName);
        }

        private void WriteSettings(string propertyName)
        {
            WriteValue("QT", propertyName);
            WriteValue("SO", propertyName);
            WriteValue("DO", propertyName);
            WriteValue("SINV", propertyName);
            WriteValue("SDN", propertyName);
            WriteValue("SCN", propertyName);
            WriteValue("PR", propertyName);
            WriteValue("PO", propertyName);
            WriteValue("GRN", propertyName);
            WriteValue("PINV", propertyName);
            WriteValue("PDN", propertyName);
            WriteValue("PCN", propertyName);
        }

        private void WriteValue(string applyTo, string propertyName)
        {
            var billingItem = EnsureDataObjectExists(applyTo);
            WriteValueCore(billingItem, propertyName);
        }

        /// <summary>
        /// Membership is a substring test on the joined text, so the flag becomes true exactly when
        /// the record's ApplyTo appears somewhere in the string for the changed property; the other
        /// two flags are not touched.
        /// </summary>
        private void WriteValueCore(BillingControlSettings dataItem, string propertyName)
        {
            switch (propertyName)
            {
                case "AllowToEditBeforeApprove":
                    dataItem.AllowToEditBeforeApprove = AllowToEditBeforeApprove.Contains(dataItem.ApplyTo);
                    break;
                case "AllowToExportBeforeApprove":
                    dataItem.AllowToExportBeforeApprove = AllowToExportBeforeApprove.Contains(dataItem.ApplyTo);
                    break;
                case "AllowToTransferBeforeApprove":
                    dataItem.AllowToTransferBeforeApprove = AllowToTransferBeforeApprove.Contains(dataItem.ApplyTo);
                    break;
            }
        }
        
        /// <summary>
        /// Reuses the first loaded record with this ApplyTo; otherwise it creates a new record in
        /// this session and adds it to the list so the next call finds it.
        /// </summary>
        private BillingControlSettings EnsureDataObjectExists(string applyTo)
        {
            BillingControlSettings dataItem = billingControlSettings.Where(o => o.ApplyTo == applyTo).FirstOrDefault();
            if (dataItem == null)
            {
                dataItem = new BillingControlSettings(Session) { ApplyTo = applyTo };
                billingControlSettings.Add(dataItem);
            }
            return dataItem;
        }
    }

    /// <summary>
    /// Stored flags for one document code; readers in this code take the first record with a given
    /// ApplyTo.
    /// </summary>
    [SysaVelModuleV2(ModuleValue2.BillingApprovalControl)]
    public class BillingControlSettings : XPBaseObject
    {
        private Guid _Id;
        private string _ApplyTo;
        private bool _AllowToExportBeforeApprove;
        private bool _AllowToEditBeforeApprove;
        private bool _AllowToTransferBeforeApprove;

        public BillingControlSettings(Session session) : base(session)
        {
        }

        /// <summary>
        /// XPO calls AfterConstruction only for newly created objects, not loaded ones, so existing
        /// records keep their stored flags.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            AllowToEditBeforeApprove = AllowToExportBeforeApprove = AllowToTransferBeforeApprove = false;
        }

        /// <summary>
        /// Key(true) lets XPO generate the Guid key for new records; the key is hidden from both
        /// views.
        /// </summary>
        [Key(true), VisibleInDetailView(false), VisibleInListView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        public string ApplyTo
        {
            get => _ApplyTo;
            set => SetPropertyValue(nameof(ApplyTo), ref _ApplyTo, value);
        }

        public bool AllowToExportBeforeApprove
        {
            get => _AllowToExportBeforeApprove;
            set=>SetPropertyValue(nameof(AllowToExportBeforeApprove), ref _AllowToExportBeforeApprove, value);
        }

        public bool AllowToEditBeforeApprove
        {
            get => _AllowToEditBeforeApprove;
            set=>SetPropertyValue(nameof(AllowToEditBeforeApprove), ref _AllowToEditBeforeApprove, value);
        }

        public bool AllowToTransferBeforeApprove
        {
            get => _AllowToTransferBeforeApprove;
            set=>SetPropertyValue(nameof(AllowToTransferBeforeApprove), ref _AllowToTransferBeforeApprove, value);
        }
    }
}
