/*
 * Represents one debtor's line on a meter billing list and keeps its readings, usage, amount and
 * description consistent as fields are edited. OnChanged drives a cascade. Choosing a debtor pulls
 * the master's description and billing date. Date and meter changes rebuild their description
 * fragments and recompute Usage. Usage sets Amount from the master's unit rate and surcharge, and
 * Amount is raised to the master's minimum charge. Six private non-persistent fragments are kept
 * through GetPropertyValue/SetPropertyValue, so changing any of them also raises OnChanged, and
 * that branch reassembles Description. Every branch except a cleared debtor reads
 * MeterBillingList, so the line must belong to its list before these fields change.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.XtraReports.UI;
using PelriNo.Sys.Interfaces;

using PelriNo.BO.GST;
using PelriNo.BO.GL;
using Xpand.Persistent.Base.ModelAdapter;
using PelriNo.Sys.Helpers;
using PelriNo.Attributes;
using System.Linq;
using PelriNo.BO.AR;
using DevExpress.ExpressApp.Model;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Lines are edited in the list view only, with no new-item row.
    /// </summary>
    [DefaultListViewOptions(DevExpress.ExpressApp.MasterDetailMode.ListViewOnly, true, DevExpress.ExpressApp.NewItemRowPosition.None)]
    [ProcessCurrentObject(true)]
    public class MeterBillingListDetails : DevExpress.Xpo.XPBaseObject, IPosition
    {
        public MeterBillingListDetails(DevExpress.Xpo.Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        [Key(true), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public Guid Id
        {
            get
            {
                return GetPropertyValue<Guid>("Id");
            }
            set
            {
                SetPropertyValue<Guid>("Id", value);
            }
        }

        /// <summary>
        /// Position value exposed through IPosition; hidden from every view.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public int Pos
        {
            get
            {
                return GetPropertyValue<int>("Pos");
            }
            set
            {
                SetPropertyValue<int>("Pos", value);
            }
        }

        /// <summary>
        /// Owning list, stored in the MeterBillingListId column. OnChanged reads the rate,
        /// surcharge, minimum charge, description and description flags from it.
        /// </summary>
        [Association("MeterBillingList-Details"), Persistent("MeterBillingListId"), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public MeterBillingList MeterBillingList
        {
            get
            {
                return GetPropertyValue<MeterBillingList>("MeterBillingList");
            }
            set
            {
                SetPropertyValue<MeterBillingList>("MeterBillingList", value);
            }
        }


        /// <summary>
        /// The lookup offers only ACTIVE or SUSPENDED debtors that are not group companies,
        /// searched and shown by CompanyCode; a debtor is required.
        /// </summary>
        [LookupEditorMode(LookupEditorMode.Search), Persistent("DebtorId"), DataSourceCriteria("([StatusValue] = 'ACTIVE' or [StatusValue] = 'SUSPENDED') And ISNULL(IsGroupCompany, false) = false"),
        ImmediatePostData, ModelDefault("LookupProperty", "CompanyCode"), DevExpress.Xpo.DisplayName("Acc. Code"), RuleRequiredField, ExcelTemplateMember]
        public Debtors Debtor
        {
            get
            {
                return GetPropertyValue<Debtors>("Debtor");
            }
            set
            {
                SetPropertyValue<Debtors>("Debtor", value);
            }
        }

        [NonPersistent, DevExpress.ExpressApp.ConditionalAppearance.Appearance("ReadOnlyAccountName", Enabled = false), DevExpress.Xpo.DisplayName("Acc. Name")]
        public string AccountName
        {
            get
            {
                // Read-only display of the debtor's company name, or an empty string when no
                // debtor is chosen.
                return Debtor == null ? string.Empty : Debtor.CompanyName;
            }
        }

        [ExcelTemplateMember, Size(250)]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue<string>("Description", value);
            }
        }

        /// <summary>
        /// Fragment taken from the master's description. Like the other five private fragments it
        /// is not stored, but changing it raises OnChanged, which rebuilds Description.
        /// </summary>
        [NonPersistent, Browsable(false)]
        private string MasterDescription
        {
            get
            {
                return GetPropertyValue<string>("MasterDescription");
            }
            set
            {
                SetPropertyValue<string>("MasterDescription", value);
            }
        }

        [NonPersistent, Browsable(false)]
        private string PriorDateDescription
        {
            get
            {
                return GetPropertyValue<string>("PriorDateDescription");
            }
            set
            {
                SetPropertyValue<string>("PriorDateDescription", value);
            }
        }

        [NonPersistent, Browsable(false)]
        private string CurrDateDescription
        {
            get
            {
                return GetPropertyValue<string>("CurrDateDescription");
            }
            set
            {
                SetPropertyValue<string>("CurrDateDescription", value);
            }
        }

        [NonPersistent, Browsable(false)]
        private string PriorMeterDescription
        {
            get
            {
                return GetPropertyValue<string>("PriorMeterDescription");
            }
            set
            {
                SetPropertyValue<string>("PriorMeterDescription", value);
            }
        }

        [NonPersistent, Browsable(false)]
        private string CurrMeterDescription
        {
            get
            {
                return GetPropertyValue<string>("CurrMeterDescription");
            }
            set
            {
                SetPropertyValue<string>("CurrMeterDescription", value);
            }
        }

        [NonPersistent, Browsable(false)]
        private string UsageDescription
        {
            get
            {
                return GetPropertyValue<string>("UsageDescription");
            }
            set
            {
                SetPropertyValue<string>("UsageDescription", value);
            }
        }

        [ExcelTemplateMember]
        public DateTime PriorDate
        {
            get
            {
                return GetPropertyValue<DateTime>("PriorDate");
            }
            set
            {
                SetPropertyValue<DateTime>("PriorDate", value);
            }
        }

        [DbType("decimal(28, 2)"), ExcelTemplateMember]
        public decimal PriorMeter
        {
            get
            {
                return GetPropertyValue<decimal>("PriorMeter");
            }
            set
            {
                SetPropertyValue<decimal>("PriorMeter", value);
            }
        }

        [ExcelTemplateMember]
        public DateTime CurrentDate
        {
            get
            {
                return GetPropertyValue<DateTime>("CurrentDate");
            }
            set
            {
                SetPropertyValue<DateTime>("CurrentDate", value);
            }
        }

        [DbType("decimal(28, 2)"), ExcelTemplateMember]
        public decimal CurrentMeter
        {
            get
            {
                return GetPropertyValue<decimal>("CurrentMeter");
            }
            set
            {
                SetPropertyValue<decimal>("CurrentMeter", value);
            }
        }

        /// <summary>
        /// Set by OnChanged to CurrentMeter - PriorMeter and shown read-only; any change to it
        /// still recomputes Amount.
        /// </summary>
        [DbType("decimal(28, 2)"), DevExpress.ExpressApp.ConditionalAppearance.Appearance("ReadOnlyUsage", Enabled = false), ExcelTemplateMember]
        public decimal Usage
        {
            get
            {
                return GetPropertyValue<decimal>("Usage");
            }
            set
            {
                SetPropertyValue<decimal>("Usage", value);
            }
        }

        [DbType("decimal(28, 2)"), ExcelTemplateMember]
        public decimal Amount
        {
            get
            {
                return GetPropertyValue<decimal>("Amount");
            }
            set
            {
                SetPropertyValue<decimal>("Amount", value);
            }
        }

        /// <summary>
        /// AR Invoice associated with to the details.
        /// </summary>
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("ReadOnlyInvoice", Enabled = false), Persistent("InvoiceId"), ExcelTemplateMember, Aggregated]
        public Invoices Invoice
        {
            get
            {
                return GetPropertyValue<Invoices>("Invoice");
            }
            set
            {
                SetPropertyValue<Invoices>("Invoice", value);
            }
        }

        #region methods

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Skipped while the object is being loaded, so stored Usage, Amount and Description
            // keep their loaded values and the cascade runs only on edits.
            if (IsLoading)
                return;
            if (propertyName == "Debtor")
            {
                // Picking a debtor copies the master's description and billing date; each set
                // raises OnChanged again and rebuilds the matching fragment.
                if (Debtor != null)
                {
                    MasterDescription = MeterBillingList.Description;
                    CurrentDate = MeterBillingList.MeterBillingDate;
                }
                else
                {
                    // Clearing the debtor resets the dates and the prior reading; the PriorMeter
                    // reset recomputes Usage and then Amount. This path does not read
                    // MeterBillingList.
                    MasterDescription = string.Empty;
                    CurrentDate = DateTime.MinValue;
                    PriorDate = DateTime.MinValue;
                    PriorMeter = 0;
                }
            }
            else if (propertyName == "PriorDate")
            {
                PriorDateDescription = string.Empty;
                // Dates appear in the description only when the master asks for them, and an unset
                // date (DateTime.MinValue) leaves the fragment empty. The "/" in dd/MM/yyyy is
                // replaced by the current culture's date separator.
                if (MeterBillingList.IncludeMeterReadingDateInDescription)
                {
                    if (PriorDate != DateTime.MinValue)
                        PriorDateDescription = string.Format("from:{0}", PriorDate.ToString("dd/MM/yyyy"));
                }
            }
            else if (propertyName == "CurrentDate")
            {
                CurrDateDescription = string.Empty;
                if (MeterBillingList.IncludeMeterReadingDateInDescription)
                {
                    if (CurrentDate != DateTime.MinValue)
                        CurrDateDescription = string.Format("to:{0}", CurrentDate.ToString("dd/MM/yyyy"));
                }
            }
            else if (propertyName == "PriorMeter")
            {
                PriorMeterDescription = string.Empty;
                if (MeterBillingList.IncludeMeterReadingInDescription)
                {
                    // Unlike the current reading, a prior reading of 0 is still written, as
                    // from:0.
                    PriorMeterDescription = string.Format("from:{0}", PriorMeter);
                }

                // Example: prior 1200 and current 1350 give Usage 150, which then sets Amount.
                Usage = CurrentMeter - PriorMeter;
            }
            else if (propertyName == "CurrentMeter")
            {
                CurrMeterDescription = string.Empty;
                if (MeterBillingList.IncludeMeterReadingInDescription)
                {
                    // A current reading of 0 is treated as not entered and left out of the
                    // description.
                    if (CurrentMeter != 0)
                        CurrMeterDescription = string.Format("to:{0}", CurrentMeter);
                }

                Usage = CurrentMeter - PriorMeter;
            }
            else if (propertyName == "Usage")
            {
                UsageDescription = string.Empty;
                // Zero or negative usage charges nothing and adds no usage text. Example: usage
                // 150, unit rate 0.5 and surcharge 10 give 150 * 0.5 + 10 = 85.
                if (Usage > 0)
                {
                    UsageDescription = string.Format("Usage:{0}", Usage);
                    Amount = (Usage * MeterBillingList.UnitRate) + MeterBillingList.Surcharge;
                }
                else
                    Amount = 0;
            }
            else if (propertyName == "MasterDescription" ||
                propertyName == "PriorDateDescription" ||
                propertyName == "CurrDateDescription" ||
                propertyName == "PriorMeterDescription" ||
                propertyName == "CurrMeterDescription" ||
                propertyName == "UsageDescription")
            {
                string dt = string.Empty;
                // When meter readings go into the description, the ",meter" marker is added and a
                // missing prior-meter fragment is filled in. That set re-enters this branch and
                // builds Description first; the outer call then builds it again from the same
                // parts.
                if (MeterBillingList.IncludeMeterReadingInDescription)
                {
                    dt = ",meter";
                    if (string.IsNullOrEmpty(PriorMeterDescription))
                        PriorMeterDescription = string.Format("from:{0}", PriorMeter);
                }
                // Seven parts joined by single spaces, so empty parts leave runs of spaces. For
                // example, "Water" with empty date fragments and set meter fragments becomes
                // "Water   ,meter from:1200 to:1350 Usage:150".
                Description = string.Format("{0} {1} {2} {3} {4} {5} {6}", MasterDescription, PriorDateDescription, CurrDateDescription, dt, PriorMeterDescription, CurrMeterDescription, UsageDescription);
            }
            else if (propertyName == "Amount")
            {
                // A zero amount is kept, so lines with no usage are not charged. A positive amount
                // below the master's minimum, say 85 against 100, becomes 100. That set re-enters
                // this branch and stops there, because Amount now equals the minimum.
                if (Amount != 0)
                {
                    if (Amount < MeterBillingList.MinimumCharge)
                        Amount = MeterBillingList.MinimumCharge;
                }
            }
        }
        #endregion
    }
}
