// Stand-in for the vendor's object layer (DevExpress.Xpo): a value converter that stores bytes
// compressed (GZip).
using System;
using System.IO;
using System.IO.Compression;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public class CompressionConverter : ValueConverter
    {
        public override Type StorageType => typeof(byte[]);

        public override object ConvertToStorageType(object value)
        {
            if (!(value is byte[] bytes)) return value;
            using (var output = new MemoryStream())
            {
                using (var zip = new GZipStream(output, CompressionMode.Compress)) zip.Write(bytes, 0, bytes.Length);
                return output.ToArray();
            }
        }

        public override object ConvertFromStorageType(object value)
        {
            if (!(value is byte[] bytes) || bytes.Length == 0) return value;
            using (var input = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
