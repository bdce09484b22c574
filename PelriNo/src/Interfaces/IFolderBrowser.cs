/*
 * Exposes one settable Path string.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.Interfaces
{
    public interface IFolderBrowser
    {
        string Path { get; set; }
    }
    
}
