/*
 * Defines two non-persistent XAF domain components that hold user input for accounting actions.
 * MarkAsBouncedCheque stores a bounced-cheque flag and a date, raising PropertyChanged on every
 * set so bound views refresh, and enables the date editor only while the flag is true.
 * SetForexGainLossPostingDate only carries an array of matched items.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using System;
using System.ComponentModel;

namespace PelriNo.Accounting
{
    [DomainComponent]
    public class MarkAsBouncedCheque : IBouncedCheque, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        bool _IsBouncedCheque;
        /// <summary>
        /// ImmediatePostData commits the flag as soon as it changes, so the appearance rules on
        /// BouncedChequeDate are re-evaluated right away.
        /// </summary>
        [ImmediatePostData, XafDisplayName("Bounced / Revert Cheque")]
        public bool IsBouncedCheque
        {
            get
            {
                return _IsBouncedCheque;
            }
            set
            {
                _IsBouncedCheque = value;
                RaisePropertyChangedEvent("IsBouncedCheque");
            }
        }
        DateTime _BouncedChequeDate;
        [Appearance("DisableBouncedChequeDate", Enabled = false, Criteria = "IsBouncedCheque = False")]
        [Appearance("EnableBouncedChequeDate", Enabled = true, Criteria = "IsBouncedCheque = True")]
        public DateTime BouncedChequeDate
        {
            get
            {
                return _BouncedChequeDate;
            }
            set
            {
                _BouncedChequeDate = value;
                RaisePropertyChangedEvent("BouncedChequeDate");
            }
        }
        public MarkAsBouncedCheque()
        {
            // Backing fields are set directly, so no PropertyChanged fires during construction.
            // The flag starts true, and the date is today with the time cut to midnight.
            this._IsBouncedCheque = true;
            var date = DateTime.Now;
            this._BouncedChequeDate = new DateTime(date.Year, date.Month, date.Day);
        }
        void RaisePropertyChangedEvent(string propertyName)
        {
            // The event is null when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DomainComponent]
    public class SetForexGainLossPostingDate
    {
        /// <summary>
        /// Items stays null until it is assigned.
        /// </summary>
        public IMatchedData[] Items { get; set; }
        
    }
}
