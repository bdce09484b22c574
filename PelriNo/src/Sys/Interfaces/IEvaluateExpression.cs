using DevExpress.ExpressApp.DC;

namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// A calculator bound to one member of one type: Update writes the worked-out value.
    /// </summary>
    public interface IEvaluateExpression
    {
        ITypeInfo TypeInfo { get; }

        IMemberInfo MemberInfo { get; }

        string EvaluateExpression { get; }

        void Update(object subject);
    }
}
