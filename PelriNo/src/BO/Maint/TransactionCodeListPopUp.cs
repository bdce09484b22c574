/*
 * Non-persistent domain component, shown as "Running Number", holding the editable settings of a
 * running-number scheme: name, format, sample text, target table, start sequence, fill character,
 * reset option, default flag and per-project numbering. It has plain auto-properties with display
 * names and no logic of its own.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys.Common;

namespace PelriNo.BO.Maint
{
    [DomainComponent,XafDisplayName("Running Number")]
    public class TransactionCodeListPopUp
    {
        /// <summary>
        /// Hidden in both views; it carries the identity of the row the popup describes.
        /// </summary>
        [VisibleInDetailView(false), VisibleInListView(false)]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Format { get; set; }
        public string Sample { get; set; }
        [XafDisplayName("Table")]
        public TableType CodeType { get; set; }
        [XafDisplayName("Start Sequence")]
        public int NextNumber { get; set; }
        [XafDisplayName("Space Holder")]
        public string SuffixFillChar { get; set; }
        public ResetRunningNumber ResetMonthly { get; set; }
        [XafDisplayName("Default")]
        public bool IsDefault { get; set; }
        [XafDisplayName("Different Project Different Running No.")]
        public bool UseProjectCode { get; set; }
    }
}
