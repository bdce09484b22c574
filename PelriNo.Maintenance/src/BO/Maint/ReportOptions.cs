/*
 * Report printing options: which information stamp to print and where, on which report kinds,
 * whether to use the company profile's global header, forced PDF rendering, a watermark on
 * cancelled transactions, and how reports are sent through WhatsApp. The stamp string drives three
 * conditional appearance rules that hide the location and the two report-kind switches while it is
 * empty. All values load from and save to system data through the base class under their property
 * names.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Enums;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;

namespace PelriNo.BO.Maint {

    #region Report Options

    [NonPersistent]
    [ModelDefault("HideToolBar", "True")]
    public class ReportOptions : BaseSystemOptions {
        private bool _AllowGlobalCompanyProfileHeader;
        private string _ReportDateTimeStamp;
        private ReportDateTimeStampLocation _ReportDateTimeStampLocation;
        /// <summary>
        /// Field initializers give the values held before LoadData. Afterwards, members with a
        /// DefaultValue take it when no usable row exists, while SendReportViaWhatsAppType, which
        /// has none, keeps WebBrowser.
        /// </summary>
        private bool _forcePdfRender = false;
        private bool _ShowCancelledWatermark = true;
        private bool _DateTimeStampInTransactionReports = false;
        private bool _DateTimeStampInOtherReports = false;
        private ReportSendViaWhatsAppType _SendReportViaWhatsAppType = ReportSendViaWhatsAppType.WebBrowser;

        #region Constructor

        public ReportOptions(Session session)
            : base(session) {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// After LoadData, a missing or blank saved value becomes "" from this DefaultValue, which
        /// matches the hide criteria on the three properties below.
        /// </summary>
        [ImmediatePostData]
        [ToolTip("Time & Date Stamp Options of Printed report")]
        [XafDisplayName("Report Information Stamp")]
        [DefaultValue("")]
        [CheckedComboBoxEditor("Date", "Time", "User", "System Version")]
        public string ReportDateTimeStamp {
            get { return _ReportDateTimeStamp; }
            set { SetPropertyValue<string>("ReportDateTimeStamp", ref _ReportDateTimeStamp, value); }
        }

        /// <summary>
        /// Loaded with Enum.Parse, so the saved text must be a member name or number of
        /// ReportDateTimeStampLocation. Anything else throws inside LoadDataCore and falls back to
        /// the DefaultValue path.
        /// </summary>
        [DefaultValue(ReportDateTimeStampLocation.Right)]
        [ToolTip("Stamp Location of Printed report")]
        [XafDisplayName("Stamp Location")]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("HideReportDateTimeStampLocation",
            Criteria = "ReportDateTimeStamp = ''", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
        public ReportDateTimeStampLocation ReportDateTimeStampLocation {
            get { return _ReportDateTimeStampLocation; }
            set { SetPropertyValue<ReportDateTimeStampLocation>("ReportDateTimeStampLocation", ref _ReportDateTimeStampLocation, value); }
        }

        /// <summary>
        /// Both report-kind switches only show while a stamp is chosen. Hiding does not change
        /// them, so clearing ReportDateTimeStamp leaves their stored values in place.
        /// </summary>
        [XafDisplayName("Transaction Reports")]
        [ToolTip("Enable to show Time & Date Stamp in Transaction Reports.")]
        [DefaultValue(false)]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("HideDateTimeStampInTransactionReports",
            Criteria = "ReportDateTimeStamp = ''", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
        [ImmediatePostData]
        public bool DateTimeStampInTransactionReports {
            get { return _DateTimeStampInTransactionReports; }
            set { SetPropertyValue<bool>("DateTimeStampInTransactionReports", ref _DateTimeStampInTransactionReports, value); }
        }

        [XafDisplayName("Other Reports")]
        [ToolTip("Enable to show Time & Date Stamp in Other Reports.")]
        [DefaultValue(false)]
        [DevExpress.ExpressApp.ConditionalAppearance.Appearance("HideDateTimeStampInOtherReports",
            Criteria = "ReportDateTimeStamp = ''", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
        [ImmediatePostData]
        public bool DateTimeStampInOtherReports {
            get { return _DateTimeStampInOtherReports; }
            set { SetPropertyValue<bool>("DateTimeStampInOtherReports", ref _DateTimeStampInOtherReports, value); }
        }

        /// <summary>
        /// The display name differs from the property name, but the system data code is still
        /// "AllowGlobalCompanyProfileHeader".
        /// </summary>
        [System.ComponentModel.Category("Report")]
        [System.ComponentModel.DisplayName("Use Project Header")]
        [Browsable(true)]
        [DefaultValue(false)]
        [ToolTip("If this option is enabled, system will allow you update the Global Header of Company Profile.")]
        [ImmediatePostData]
        public bool AllowGlobalCompanyProfileHeader {
            get { return _AllowGlobalCompanyProfileHeader; }
            set { SetPropertyValue<bool>("AllowGlobalCompanyProfileHeader", ref _AllowGlobalCompanyProfileHeader, value); }
        }

        /// <summary>
        /// Starts false from both the field and the DefaultValue, so loading with no saved row
        /// leaves it as it was.
        /// </summary>
        [System.ComponentModel.Category("Report")]
        [DefaultValue(false)]
        [ToolTip("If report viewer does not render your language(for example, Khmer) correctly, enable this option.\n(Warning: System will consume more resources when this option is enabled.)")]
        [ImmediatePostData]
        public bool ForcePdfRender {
            get { return _forcePdfRender; }
            set { SetPropertyValue<bool>("ForcePdfRender", ref _forcePdfRender, value); }
        }

        /// <summary>
        /// The field initializer and the DefaultValue are both true, so this stays enabled unless a
        /// saved false is loaded.
        /// </summary>
        [System.ComponentModel.Category("Report")]
        [DefaultValue(true)]
        [ToolTip("If this option is enabled, watermark will be shown in cancelled transacions.")]
        [ImmediatePostData]
        public bool ShowCancelledWatermark {
            get { return _ShowCancelledWatermark; }
            set { SetPropertyValue<bool>("ShowCancelledWatermark", ref _ShowCancelledWatermark, value); }
        }

        /// <summary>
        /// Uses nameof, so the stored code follows a rename automatically. Unlike the other options
        /// here it has no ImmediatePostData and no DefaultValue. Saved text is parsed with
        /// Enum.Parse on load.
        /// </summary>
        [System.ComponentModel.Category("Report")]
        [DevExpress.Persistent.Base.EditorAlias("EnumRadioGroupPropertyEditor")]
        [DevExpress.Persistent.Base.ToolTip("Send report via WhatsApp through Desktop App or Web Browser")]
        [DevExpress.ExpressApp.DC.XafDisplayName("Send WhatsApp Report")]
        public ReportSendViaWhatsAppType SendReportViaWhatsAppType {
            get => _SendReportViaWhatsAppType;
            set => SetPropertyValue(nameof(SendReportViaWhatsAppType), ref _SendReportViaWhatsAppType, value);
        }

        #endregion Properties
    }
    #endregion
}
