// Stand-in for the vendor's business-object interfaces (DevExpress.Persistent.Base): file data,
// empty check and full name, as the program's classes implement them.
using System.IO;

namespace DevExpress.Persistent.Base
{
    public interface IFileData
    {
        string FileName { get; set; }
        int Size { get; }
        void Clear();
        void LoadFromStream(string fileName, Stream source);
        void SaveToStream(Stream destination);
    }

    public interface IEmptyCheckable
    {
        bool IsEmpty { get; }
    }

    public interface ISupportFullName
    {
        string FullName { get; set; }
    }
}
