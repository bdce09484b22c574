/*
 * Holds a posting date alongside the document and tax dates kept by its base class, shown in the
 * UI as Posting Date. Changing the document date copies it into both other dates.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace PelriNo.Accounting.BO
{
    [DomainComponent]
    [XafDisplayName("Posting Date")]
    public class PostingDateObject : DocDateObject, PelriNo.BO.IPostingDate
    {
        DateTime _PostingDate;

        public PostingDateObject(DateTime postingDate, DateTime docDate, DateTime taxDate)
            : base(docDate, taxDate)
        {
            this._PostingDate = postingDate;
        }

        [ModelDefault("EditMask", "d")]
        public DateTime PostingDate
        {
            get
            {
                return _PostingDate;
            }
            set
            {
                _PostingDate = value;
                RaisePropertyChanged("PostingDate");
            }
        }

        /// <summary>
        /// Only a DocDate change acts here, overwriting earlier PostingDate and TaxDate edits;
        /// setting DocDate to 5 March makes all three dates 5 March.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "DocDate")
            {
                PostingDate = DocDate;
                TaxDate = DocDate;
            }
        }
    }
}
