/*
 * Serves as the abstract XPO base for documents, giving each new one a Guid key and tying it to
 * audit-trail DocumentInfo records whose DocumentId equals that key. Those records are loaded
 * lazily into one cached collection. The collection is reloaded after each save and deleted along
 * with the document. The IsCancelled flag drives both the red highlighting rule and the status
 * text built by GetObjectStatusValues. Derived classes supply their detail rows through
 * DetailsCollection, which the explicit IMasterObject member passes on, and attachments come from
 * an AttachmentCollection owned by the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;

namespace PelriNo.BO.Base {
    [NonPersistent]
    [Appearance("HighlightCancelledObject", TargetItems = "*", Criteria = "IsCancelled = True", FontColor = "Red")]
    public abstract class DocBaseObject : XPBaseObject, ICancellable, IObjectStatus, IMasterObject, ISupportZoomIn, INotifyMessage {
        #region Properties

        /// <summary>
        /// Backing field for IsCancelled; the class-level appearance rule colours every item red
        /// when it is true.
        /// </summary>
        private bool _IsCancelled;
        [Browsable(false), Key(true)]
        public Guid Id {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }
        private Guid _Id;

        /// <summary>
        /// Stays null until DocumentInfo is first read, so OnSaved reloads only a collection that
        /// was actually created.
        /// </summary>
        private XPCollection<DocumentInfo> _DocumentInfo;

        private XPCollection<AttachmentLink> _Files;

        /// <summary>
        /// Each derived document returns its own list of detail rows; IMasterObject exposes it
        /// through the explicit member further down.
        /// </summary>
        protected abstract IList DetailsCollection { get; }

        #endregion

        #region Methods

        public DocBaseObject(Session session) : base(session) {
        }
        /// <summary>
        /// XPO calls AfterConstruction only for newly created objects, so a loaded document keeps
        /// its stored Id while a new one gets a fresh Guid.
        /// </summary>
        public override void AfterConstruction() {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }
        protected override void OnSaved() {
            // Refreshes the cached audit rows so the audit properties read what is in the database
            // after the save, not what was cached before it.
            if (_DocumentInfo != null) _DocumentInfo.Reload();
            base.OnSaved();
        }
        protected override void OnDeleting() {
            // With an empty Id the DocumentInfo criteria would match on an empty key, so the audit
            // rows are deleted only for a document with a real Id.
            if (Id != Guid.Empty) {
                Session.Delete(DocumentInfo);
            }
            base.OnDeleting();
        }

        [NonPersistent
            , Browsable(false)
        ]
        public bool IsNew {
            get { return Session.IsNewObject(this); }
        }

        [ImmediatePostData
        , VisibleInLookupListView(false)
        , VisibleInListView(false)
        , DevExpress.Xpo.DisplayName("Cancelled")
        , ExcelTemplateMember
        , NonCloneable]
        public bool IsCancelled {
            get => _IsCancelled;
            set => SetPropertyValue(nameof(IsCancelled), ref _IsCancelled, value);
        }

        #region Audit Trail

        /// <summary>
        /// Each audit property reads the first DocumentInfo row; with no rows the user names and
        /// dates are null and PrintCount is 0.
        /// </summary>
        public string FirstCreatedUser => DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault()?.UserName;

        public int PrintCount => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();

        /// <summary>
        /// The cast to DateTime? makes FirstOrDefault return null on an empty collection instead of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? FirstCreatedDate => DocumentInfo.Select(o => (DateTime?)o.FirstCreatedDate).FirstOrDefault();

        public string LastModifiedUser => DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault()?.UserName;

        public DateTime? LastModifiedDate => DocumentInfo.Select(o => (DateTime?)o.LastModifiedDate).FirstOrDefault();

        [Aggregated
        , VisibleInListView(false)
        , VisibleInDetailView(false)
        , CollectionOperationSet(AllowAdd = false, AllowRemove = false)
        , NonCloneable]
        public XPCollection<DocumentInfo> DocumentInfo
            => _DocumentInfo ?? (_DocumentInfo = new XPCollection<DocumentInfo>(Session, new BinaryOperator("DocumentId", Id)));

        [Aggregated]
        public XPCollection<AttachmentLink> Files
        {
            get
            {
                // Built once per document, with this document passed in as the owner of the
                // attachment links.
                if (_Files == null)
                {
                    _Files = new AttachmentCollection(this);
                }
                return _Files;
            }
        }
        #endregion Audit Trail

        /// <summary>
        /// Derived classes can override this to add more states; the base adds the Cancelled
        /// display text only while IsCancelled is true.
        /// </summary>
        protected virtual List<string> GetObjectStatusValues()
        {
            List<string> arrState = new List<string>();
            if (IsCancelled) arrState.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            return arrState;
        }

        #endregion

        #region ISupportZoomIn

        /// <summary>
        /// The zoom-in key is the document's Guid in string form.
        /// </summary>
        [Browsable(false)]
        string ISupportZoomIn.ZoomInObjectKey => Id.ToString();

        #endregion

        #region IMasterObject

        IList IMasterObject.DetailsCollection => DetailsCollection;

        #endregion IMasterObject

        #region IObjectStatus
        /// <summary>
        /// Joins the states with a comma, so ["Cancelled", "Posted"] gives "Cancelled, Posted",
        /// while an empty list gives null rather than an empty string.
        /// </summary>
        string IObjectStatus.GetObjectStatus()
        {
            List<string> states = GetObjectStatusValues();
            if (states.Count > 0) return string.Join(", ", states);
            else return null;
        }

        #endregion IObjectStatus

        #region INotifyMessage
        /// <summary>
        /// Not stored; it holds a runtime notice shown in bold red by a custom label editor and is
        /// hidden from list and detail views.
        /// </summary>
        [NonPersistent, EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false)]
        [Appearance("WebNotifyMsg", FontStyle = FontStyle.Bold, FontColor = "Red")]
        public string Message { get; set; }
        #endregion
    }
}
