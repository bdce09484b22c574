/*
 * XAF domain component exposing one settable FurtherDescription string.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace PelriNo.Interfaces
{
    [DomainComponent]
    public interface IFurtherDescription
    {
        string FurtherDescription { get; set; }
    }
    
}
