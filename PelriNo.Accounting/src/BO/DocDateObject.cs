/*
 * Non-persistent holder for a document date and a tax date, with a fixed help note that explains
 * the document, posting, tax and withholding dates. Setting DocDate copies the same date into
 * TaxDate through the OnPropertyChanged hook. That hook runs before the PropertyChanged event, so
 * DocDate listeners see TaxDate already updated. Subclasses can override the hook to copy the date
 * into more fields.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.Sys;
using System;
using System.ComponentModel;

namespace PelriNo.Accounting.BO
{
    [DomainComponent]
    [XafDisplayName("Doc Date")]
    [Appearance("DocDateObject_Note", TargetItems = "Note", FontColor = "BLACK")]
    public class DocDateObject : IDocDate, ITaxDate, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fields are written directly, so both dates stay exactly as passed and no change events
        /// or copying happen at construction.
        /// </summary>
        public DocDateObject(DateTime docDate, DateTime taxDate)
        {
            _DocDate = docDate;
            _TaxDate = taxDate;
        }

        private DateTime _DocDate;
        private const string _Note = @"Document Date: The actual date of the document e.g. the invoice date in your customer/supplier invoice. Debtor/Creditor Statement will always use 'Document Date', In Debtor/Creditor Aging Report, you can select the option 'Document Date' or 'Posting Date'.

Posting Date: also known as 'Account Date', The date we post to the General Ledger, Trial Balance and Financial Reports.

Tax Date: also known as 'GST Date', The date we post to the GST Return Form, e.g. if you want to claim your input tax later, you can always select different date compare to posting date.

WTax Date: The date for Withholding Tax posting.
 
e.g. 
It is useful for the scenario below: The Monthly Financial Report of 'November 2015' already submitted to the Management, GST Return for the taxable period 'December 2015' also submitted, However, company only receive the supplier bill on Jan 2016 and want to include the expenses in the year of 2015.
In this case, you can put :
Document Date in the month of November 2015 (With this date, your Debtor/Creditor Aging and Debtor/Creditor Statement will be tally with your customer/supplier's account.
Posting Date in the month of December 2015 (With this date, your yearly or monthly account will be more accurate).
Tax Date in the month of January 2016 (With this date, you can claim your input tax in different period without affecting your monthly account.";

        /// <summary>
        /// ImmediatePostData posts each edit at once, so TaxDate follows DocDate in the open view
        /// before anything is saved.
        /// </summary>
        [ImmediatePostData]
        [ModelDefault("EditMask", "d")]
        public DateTime DocDate
        {
            get { return _DocDate; }
            set
            {
                _DocDate = value;
                RaisePropertyChanged("DocDate");
            }
        }


        private DateTime _TaxDate;
        [ModelDefault("EditMask", "d")]
        public DateTime TaxDate
        {
            get { return _TaxDate; }
            set
            {
                _TaxDate = value;
                RaisePropertyChanged("TaxDate");
            }
        }


        /// <summary>
        /// Read-only; always returns the constant help text, shown at unlimited size.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        public String Note { get { return _Note; } }
        /// <summary>
        /// The hook runs first, then the event; for a DocDate edit the order is TaxDate set,
        /// TaxDate event, then DocDate event.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "DocDate")
            {
                // Going through the setter raises a TaxDate event; the hook ignores that name, so
                // the chain stops there.
                TaxDate = DocDate;
            }

        }
    }
}
