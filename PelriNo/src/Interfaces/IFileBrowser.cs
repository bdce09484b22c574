/*
 * Exposes one settable FileName string.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.Interfaces
{
    public interface IFileBrowser
    {
        string FileName { get; set; }
    }
    
}
