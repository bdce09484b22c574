using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.Sys.Interfaces;

namespace PelriNo.Sys.Helpers
{
    /// <summary>
    /// Passes every property change in an object space to the calculators of the business
    /// objects, so that the values worked out from it, on the object itself or on its master,
    /// follow. The calculators are created on the first change; each one acts only on the types it
    /// belongs to.
    /// </summary>
    public class CalculatedValueNotifier
    {
        private readonly IEnumerable<Type> _types;
        private List<INotifyEvaluateExpression> _calculators;

        public CalculatedValueNotifier(IEnumerable<Type> types)
        {
            _types = types;
        }

        public void Attach(IObjectSpace objectSpace)
        {
            objectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            if (e.Object == null || string.IsNullOrEmpty(e.PropertyName)) return;
            if (_calculators == null)
                _calculators = _types.Where(t => !t.IsAbstract)
                    .SelectMany(t => EvaluateExpressionHelper.CollectCalculators(XafTypesInfo.Instance.FindTypeInfo(t)))
                    .OfType<INotifyEvaluateExpression>().ToList();
            var args = new NotifyEvaluateEventArgs(e.Object, e.PropertyName, e.OldValue, e.NewValue);
            foreach (INotifyEvaluateExpression calculator in _calculators)
                calculator.RaiseObjectChanged((IObjectSpace)sender, args);
        }
    }
}
