/*
 * AttachmentCollection is an XPO collection of AttachmentLink rows narrowed to one owner by a
 * MasterId Guid. It takes the Guid from the owner's key (from ObjectId for CompanyProfile), gives
 * an owner whose key is empty a new Guid, filters on that value and stamps it on every link added.
 * Each AttachmentLink holds either stored content (File) or a disk link (Link), plus a URL and a
 * creation time. Setting one kind deletes the other, and FileData exposes whichever one is
 * present.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.XtraReports.UI;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Data.Linq.Helpers;

namespace PelriNo.BO.Maint
{
    public class AttachmentCollection : XPCollection<AttachmentLink>
    {
        /// <summary>
        /// The owner's Guid, shared by the criteria and by every link added through this
        /// collection.
        /// </summary>
        private Guid _MasterId;

        public AttachmentCollection(IXPSimpleObject owner)
            : base(((ISessionProvider)owner).Session)
        {
            var type = ((IXPClassInfoProvider)owner).ClassInfo.KeyProperty.MemberType;

            // CompanyProfile supplies its ObjectId. Any other owner's key is cast to Guid, so a
            // key of another type throws InvalidCastException here.
            if (owner.GetType() == typeof(CompanyProfile))
                this._MasterId = (owner as CompanyProfile).ObjectId;
            else
                this._MasterId = (Guid)Session.GetKeyValue(owner);

            // An owner that has no key yet gets a new Guid written into its key property, so links
            // can refer to it before it is saved.
            if (object.Equals(this._MasterId, Guid.Empty))
            {
                this._MasterId = Guid.NewGuid();
                ((IXPClassInfoProvider)owner).ClassInfo.KeyProperty.SetValue(owner, this._MasterId);
            }

            Criteria = new BinaryOperator("MasterId", this._MasterId);
        }

        public override int BaseAdd(object newObject)
        {
            AttachmentLink val = (AttachmentLink)newObject;
            val.MasterId = this._MasterId;
            return base.BaseAdd(newObject);
        }
    }

    [FileTypeFilter("DocumentsFilter", "Document files", 1, "*.txt", "*.doc")]
    [FileTypeFilter("ImagesFilter", "Image files", 2, "*.bmp", "*.png", "*.gif", "*.jpg")]
    [FileTypeFilter("AllFiles", 3, "*.*")]
    [DefaultProperty("FileData")]
    [FileAttachment("File")]
    [ReadFileAttchment("FileData")]
    [ImageName("BO_FileAttachment")]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public class AttachmentLink : BaseObject
    {
        private Attachments _file;
        private Guid _MasterId;
        private AttachmentFileLink _link;
        private string _Url;
        private DateTime fCreatedDate;

        /// <summary>
        /// Links can belong to owners of different types, so MasterId is stored without a database
        /// foreign key.
        /// </summary>
        [NoForeignKey()]
        [Persistent("MasterId")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        public System.Guid MasterId
        {
            get => this._MasterId;
            set => SetPropertyValue<Guid>("MasterId", ref this._MasterId, value);
        }

        /// <summary>
        /// Aggregated: the stored file belongs to the link and is edited and deleted together with
        /// it.
        /// </summary>
        [VisibleInDetailView(true)]
        [Aggregated]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [Persistent("AttachmentId")]
        [DevExpress.Xpo.DisplayName("File Data")]
        public Attachments File
        {
            get => this._file;
            set => SetPropertyValue<Attachments>("File", ref this._file, value);
        }

        [VisibleInListView(true)]
        [VisibleInDetailView(true)]
        [Aggregated]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [Persistent("AttachmentFileLinkId")]
        [DevExpress.Xpo.DisplayName("File Data Link")]
        public AttachmentFileLink Link
        {
            get => this._link;
            set => SetPropertyValue<AttachmentFileLink>("Link", ref this._link, value);
        }

        [Browsable(false)]
        public IFileData FileData
        {
            // Link takes precedence. When both are null the result is null.
            get => this.Link != null ? (IFileData)this.Link : (IFileData)this.File;
            set
            {
                // A value that is neither type, including null, leaves both properties unchanged.
                if (value is Attachments)
                    this.File = value as Attachments;
                else
                {
                    if (!(value is AttachmentFileLink))
                        return;
                    this.Link = value as AttachmentFileLink;
                }
            }
        }

        [VisibleInListView(true)]
        [VisibleInDetailView(true)]
        [EditorAlias("HyperLinkStringPropertyEditor")]
        [Size(1000)]
        public string Url
        {
            get => this._Url;
            set => SetPropertyValue<string>("Url", ref this._Url, value);
        }

        public AttachmentLink(Session session)
            : base(session)
        {
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Assigning a non-null File deletes and clears any Link, and assigning a non-null Link
            // deletes and clears any File, so at most one kind remains. Clearing the other
            // property calls OnChanged again with a null newValue, which matches neither branch,
            // so the calls do not repeat.
            if (propertyName == "File" && newValue != null)
            {
                if (this.Link != null)
                {
                    base.Session.Delete((object)this.Link);
                    this.Link = null;
                }
            }
            else if (propertyName == "Link" && newValue != null && this.File != null)
            {
                base.Session.Delete((object)this.File);
                this.File = null;
            }
            base.OnChanged(propertyName, oldValue, newValue);
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // The creation time is taken in local time, and only for new objects, so loaded links
            // keep their stored value.
            this.CreatedDate = DateTime.Now;
        }

        public DateTime CreatedDate
        {
            get => this.fCreatedDate;
            set => this.SetPropertyValue<DateTime>("CreatedDate", ref this.fCreatedDate, value);
        }
    }
}
