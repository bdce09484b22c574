/*
 * Stores the Indian GST supply details of a document: its place of supply, whether reverse charge
 * applies, whether tax is paid under provisional assessment, and the e-commerce operator's GSTIN.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.GST
{
    [SysaVelModule(ModuleValue.ACCRCVBLE | ModuleValue.ACCPYBL | ModuleValue.PRCHSE | ModuleValue.SLS | ModuleValue.CNTRCT)]
    [Country("IN")]
    public class IndiaGstSupplyInfo : XPBaseObject
    {
        public IndiaGstSupplyInfo(Session session) : base(session) { }

        /// <summary>
        /// XPO generates this Guid key on save, and it is not shown in the UI.
        /// </summary>
        [Key(true), Browsable(false)]
        public System.Guid Id
        {
            get => GetPropertyValue<System.Guid>(nameof(Id));
            set => SetPropertyValue(nameof(Id), value);
        }

        /// <summary>
        /// Limited to 100 characters in the database.
        /// </summary>
        [Size(100)]
        public string PlaceOfSupply
        {
            get => GetPropertyValue<string>(nameof(PlaceOfSupply));
            set => SetPropertyValue(nameof(PlaceOfSupply),value);
        }

        [ToolTip("Indicate if supply attracts reverse charge.")]
        public bool ReverseCharge
        {
            get => GetPropertyValue<bool>(nameof(ReverseCharge));
            set => SetPropertyValue(nameof(ReverseCharge), value);
        }

        [ToolTip("Tax on this invoice is paid under provisional assessment.")]
        public bool ProvisionalAssessment
        {
            get => GetPropertyValue<bool>(nameof(ProvisionalAssessment));
            set => SetPropertyValue(nameof(ProvisionalAssessment), value);
        }

        /// <summary>
        /// Has no Size attribute, so the XPO default string column size applies.
        /// </summary>
        [ToolTip("GSTIN of e-commerce operator(if aplicable)."), XafDisplayName("E-GSTIN")]
        public string EGSTIN
        {
            get => GetPropertyValue<string>(nameof(EGSTIN));
            set => SetPropertyValue(nameof(EGSTIN), value);
        }
    }
}
