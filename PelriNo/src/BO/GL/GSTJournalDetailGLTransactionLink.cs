/*
 * Stores one link between a JournalDetail and a GLTransaction in the JournalDetailId and
 * GLTransactionId columns; the save rules require both. For zooming in, it reports the document
 * code of the journal that owns the linked detail.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.BO.Posting;
using PelriNo.Sys.Attributes;
using System;
using System.ComponentModel;
using DevExpress.Persistent.Validation;
using PelriNo.Interfaces;

namespace PelriNo.BO.GL
{

    public class GSTJournalDetailGLTransactionLink : XPBaseObject, ISupportZoomIn
    {
        private Guid fId;
        private JournalDetail fJournalDetail;
        private GLTransaction fGLTransaction;
        public GSTJournalDetailGLTransactionLink(Session session) : base(session) { }
        [Key(true), Browsable(false)]
        public Guid Id
        {
            get { return this.fId; }
            set { base.SetPropertyValue(nameof(Id), ref fId, value); }
        }

        [Persistent("JournalDetailId")]
        [RuleRequiredField]
        public JournalDetail JournalDetail
        {
            get { return this.fJournalDetail; }
            set { base.SetPropertyValue<JournalDetail>(nameof(JournalDetail), ref fJournalDetail, value); }
        }
        [Persistent("GLTransactionId")]
        [RuleRequiredField]
        public GLTransaction GLTransaction
        {
            get { return this.fGLTransaction; }
            set { base.SetPropertyValue<GLTransaction>(nameof(GLTransaction), ref fGLTransaction, value); }
        }

        /// <summary>
        /// Follows JournalDetail to its Journal, so a link with no JournalDetail, or a detail with
        /// no Journal, throws NullReferenceException here.
        /// </summary>
        string ISupportZoomIn.ZoomInObjectKey => this.JournalDetail.Journal.DocCode;
    }
}
