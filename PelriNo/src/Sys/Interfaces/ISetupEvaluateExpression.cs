using DevExpress.ExpressApp.DC;

namespace PelriNo.Sys.Interfaces
{
    /// <summary>
    /// Binds a calculator to the type, member and expression it works out.
    /// </summary>
    public interface ISetupEvaluateExpression
    {
        void Setup(ITypeInfo typeInfo, IMemberInfo memberInfo, string expression);
    }
}
