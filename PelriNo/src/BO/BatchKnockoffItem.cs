/*
 * Wraps one IPayment as a row for batch knockoff views, exposing read-only document values such as
 * type, code, date, reference, description and project that are read from the payment's document,
 * or from the payment itself, on every get. Remark is the only value the user edits here, and its
 * setter raises PropertyChanged. MatchedAmount is assigned from outside and UnmatchedAmount is
 * derived from it. Derived classes supply the Knockoff that does the actual matching.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using PelriNo.Common;
using PelriNo.Interfaces;
using System;
using System.ComponentModel;

namespace PelriNo.BO
{
    

    [DomainComponent, DefaultListViewOptions(MasterDetailMode.ListViewAndDetailView)]
    public abstract class BatchKnockoffItem : IBatchKnockoffItem, INotifyPropertyChanged, ISupportZoomIn
    {
        #region IBatchKnockoffItem Members

        [VisibleInListView(false), EditorAlias("DetailProperty")]
        public abstract Knockoff Knockoff { get; }
      
        /// <summary>
        /// payBy must not be null, because every display getter below dereferences it directly.
        /// </summary>
        public BatchKnockoffItem(IPayment payBy)
        {
            _PayBy = payBy;
        }

        IPayment _PayBy;
        [VisibleInListView(false),
      VisibleInDetailView(false)]
        public IPayment Pay
        {
            get { return _PayBy; }
        }
        [VisibleInDetailView(false)]
        public string DocType
        {
            get { return _PayBy.Doc == null ? string.Empty : _PayBy.Doc.JournalType; }
        }
        [VisibleInDetailView(false)]
        public string DocCode
        {
            get { return _PayBy.Doc == null ? string.Empty : _PayBy.Doc.DocCode; }
        }
        [VisibleInDetailView(false)]
        public DateTime? DocDate
        {
            get { return _PayBy.Doc != null ? _PayBy.Doc.DocDate : (Nullable<DateTime>)null; }
        }
        [VisibleInDetailView(false)]
        public string ReferenceNo
        {
            // With no document the result is empty; the payment's own ReferenceNo is used only
            // when a document exists but its reference is null or empty.
            get { return _PayBy.Doc == null ? string.Empty : string.IsNullOrEmpty(_PayBy.Doc.ReferenceNo) ? _PayBy.ReferenceNo : _PayBy.Doc.ReferenceNo; }
        }
        [Browsable(false)]
        public int ProjectId
        {
            get
            {
                // FakePayment and journal details carry the project on the payment itself, while
                // other payments take it from their document; -2 means no project could be found.
                if (_PayBy is FakePayment)
                    return _PayBy.Project == null? -2: _PayBy.Project.Id;
                else if (_PayBy is PelriNo.BO.GL.JournalDetail)
                    return _PayBy.Project == null ? -2 : _PayBy.Project.Id;
                else if (_PayBy.Doc != null)
                    return _PayBy.Doc.Project == null ? -2 : _PayBy.Doc.Project.Id;
                return -2;
            }
        }
        string _Remark;

        [ImmediatePostData]
        [VisibleInDetailView(false)]
        public string Remark
        {
            get { return _Remark; }
            set
            {
                _Remark = value;
                RaisePropertyChangedEvent("Remark");   
            }
        }
        [ImmediatePostData]
        [VisibleInDetailView(false)]
        public string Description
        {
            // Prefers PostDescription when the document implements IPostDescription, otherwise
            // falls back to its plain Description.
            get { return _PayBy.Doc == null ? string.Empty : _PayBy.Doc is IPostDescription ? ((IPostDescription)_PayBy.Doc).PostDescription : _PayBy.Doc.Description; }
        }
        [VisibleInDetailView(false)]
        [ModelDefault("DisplayFormat", "#,###,###,##0.00;(#,###,###,##0.00); ")]
        public decimal Amount
        {
            get { return _PayBy.Amount; }
        }

        [XafDisplayName("Unmatched")]
        [VisibleInDetailView(false)]
        [ModelDefault("DisplayFormat", "#,###,###,##0.00;(#,###,###,##0.00); ")]
        public decimal UnmatchedAmount
        {
            // Example: an Amount of 1000 with a MatchedAmount of 400 gives 600.
            get { return _PayBy.Amount - MatchedAmount; }
        }

        [Browsable(false), ModelDefault("DisplayFormat", "#,###,###,##0.00;(#,###,###,##0.00); ")]
        public decimal MatchedAmount { get; set; }

        #endregion
        /// <summary>
        /// Empty hook that derived classes may override.
        /// </summary>
        public virtual void GetKnockoff()
        {
            
        }
        #region INotifyPropertyChanged Members
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        [Browsable(false)]
        string ISupportZoomIn.ZoomInObjectKey => Pay.Doc == null ? null : Pay.Doc.Id.ToString();
    }
}
