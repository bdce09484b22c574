/*
 * Attachments stores a file's content in the database, compressed by CompressionConverter and
 * loaded only when it is first read (Delayed). A separate persisted size field is updated every
 * time Content is set, so Size can be read without loading the content. LoadFromStream reads an
 * entire stream into Content, SaveToStream writes Content back out, and Clear empties both the
 * content and the name.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Persistent.Validation;
using System.IO;
using DevExpress.ExpressApp.Utils;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.ConditionalAppearance;

namespace PelriNo.BO.Maint
{
    public class Attachments : XPBaseObject, IFileData
    {
        Guid fId;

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

        string fFileName;

        /// <summary>
        /// The persisted length of Content. Only the Content setter changes it, and Size exposes it
        /// as read-only.
        /// </summary>
        [Persistent]
        private int size;

        [Size(SizeAttribute.Unlimited)]
        public string FileName
        {
            get
            {
                return fFileName;
            }
            set
            {
                SetPropertyValue<string>("FileName", ref fFileName, value);
            }
        }

        [ValueConverter(typeof(CompressionConverter)), Delayed(true), MemberDesignTimeVisibility(false), Persistent("FileData"), Browsable(false)]
        public byte[] Content
        {
            get
            {
                return GetDelayedPropertyValue<byte[]>("Content");
            }
            set
            {
                // The old size is captured first so that the change notification carries both
                // values. Null content gives a size of 0.
                int lastSize = this.size;
                if (value != null)
                    this.size = value.Length;
                else
                    this.size = 0;
                SetDelayedPropertyValue<byte[]>("Content", value);
                // The size field is written directly rather than through SetPropertyValue, so the
                // Size change is raised here by hand.
                OnChanged("Size", lastSize, this.size);
            }
        }

        public void Clear()
        {
            // Clearing goes through the Content setter, so the size also drops to 0.
            this.Content = null;
            this.FileName = string.Empty;
        }

        public void LoadFromStream(string fileName, Stream stream)
        {
            Guard.ArgumentNotNull(stream, "stream");
            Guard.ArgumentNotNullOrEmpty(fileName, "fileName");
            this.FileName = fileName;
            // Reads the whole stream from its start, sized by stream.Length, so the stream must
            // be seekable.
            byte[] buffer = new byte[stream.Length];
            // Rewinds before reading, and the loop accepts short reads. If Length says 100 but the
            // stream ends after 60 bytes, the buffer is trimmed to 60 and Size becomes 60.
            stream.Position = 0;
            int offset = 0;
            int read;
            while (offset < buffer.Length && (read = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
                offset += read;
            if (offset < buffer.Length)
                Array.Resize(ref buffer, offset);
            this.Content = buffer;
        }

        public void SaveToStream(Stream stream)
        {
            // Saving requires a file name and throws InvalidOperationException when it is null or
            // empty.
            if (string.IsNullOrEmpty(this.FileName))
            {
                throw new InvalidOperationException();
            }
            // Reading Content here loads the delayed data, and exactly Size bytes of it are
            // written.
            stream.Write(this.Content, 0, this.Size);
            stream.Flush();
        }

        public int Size
        {
            get
            {
                return this.size;
            }
        }

        public Attachments(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
    }
}
