/*
 * AttachmentFileLink points at a file on disk by its full path instead of storing the file's
 * bytes, and implements IFileData so it can take the place of stored content. LoadFromStream keeps
 * only the name and the length, and the stream's bytes are discarded. SaveToStream either copies
 * the bytes from FullName into a destination stream, or opens the file in its associated program
 * when the destination is null. IsEmpty checks the disk every time it is read.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

namespace PelriNo.BO.Maint
{
    [DefaultProperty("FullName")]
    public class AttachmentFileLink : XPBaseObject, IFileData, IEmptyCheckable, ISupportFullName
    {
        private Guid fId;
        [Key(true)]
        public Guid Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<Guid>("Id", ref fId, value);
            }
        }
        /// <summary>
        /// Both name properties are capped at 260 characters and are read-only in the UI.
        /// </summary>
        [Size(260), Custom("AllowEdit", "False")]
        public string FileName
        {
            get { return GetPropertyValue<string>("FileName"); }
            set { SetPropertyValue<string>("FileName", value); }
        }

        [Size(260), Custom("AllowEdit", "False")]
        public string FullName
        {
            get { return GetPropertyValue<string>("FullName"); }
            set { SetPropertyValue<string>("FullName", value); }
        }

        void IFileData.Clear()
        {
            // Clear leaves FullName untouched, so IsEmpty still reflects whether that path exists.
            Size = 0;
            FileName = string.Empty;
        }

        void IFileData.LoadFromStream(string fileName, Stream source)
        {
            // Only the length and the name are kept. A length above int.MaxValue does not fit in
            // the int and is truncated by the unchecked cast.
            Size = (int)source.Length;
            FileName = fileName;
        }

        void IFileData.SaveToStream(Stream destination)
        {
            try
            {
                // A null destination means the file is opened rather than copied.
                if(destination == null)
                    OpenFileWithDefaultProgram(FullName);
                else
                    CopyFileToStream(FullName, destination);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, denied access or no associated program, is
                // rethrown as a UserFriendlyException so the UI can show it.
                throw new UserFriendlyException(ex);
            }
        }

        [Persistent]
        public int Size
        {
            get { return GetPropertyValue<int>("Size"); }
            // The size can only be set from inside this class, by Clear and LoadFromStream.
            private set { SetPropertyValue<int>("Size", value); }
        }

        public bool IsEmpty
        {
            get
            {
                // File.Exists returns false for a null or empty path, so a link without a path
                // counts as empty.
                return !System.IO.File.Exists(FullName);
            }
        }

        public void CopyFileToStream(string sourceFileName, Stream destination)
        {
            // Returns without copying anything when either argument is missing.
            if (string.IsNullOrEmpty(sourceFileName) || destination == null) return;
            using (Stream source = System.IO.File.OpenRead(sourceFileName))
            {
                CopyStream(source, destination);
            }
        }

        public void OpenFileWithDefaultProgram(string sourceFileName)
        {
            // Throws on a null or empty path before anything is started.
            Guard.ArgumentNotNullOrEmpty(sourceFileName, "sourceFileName");
            Process.Start(sourceFileName);
        }

        public void CopyStream(Stream source, Stream destination)
        {
            if (source == null || destination == null) return;
            // Copies in 4096-byte chunks from each stream's current position. For example, a
            // 10,000-byte file is read as 4096, 4096 and then 1808 bytes, after which Read returns
            // 0 and the loop ends.
            byte[] buffer = new byte[4096];
            int count = 0;
            while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                destination.Write(buffer, 0, count);
        }

        public AttachmentFileLink(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }
}
