/*
 * Contract for recalculating a given XPO simple object.
 */
using DevExpress.Xpo;

namespace PelriNo.Calculators
{
    public interface IObjectEvaluator
    {
        void Recalculate(IXPSimpleObject targetObject);
    }
}
