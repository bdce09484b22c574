using DevExpress.ExpressApp;

namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Calculator told when an object in the object space changes.
    /// </summary>
    public interface INotifyEvaluateExpression
    {
        void RaiseObjectChanged(IObjectSpace objectSpace, NotifyEvaluateEventArgs args);
    }
}
