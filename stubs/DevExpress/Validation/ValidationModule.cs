// Stand-in for the vendor's validation module (DevExpress.ExpressApp.Validation): the module that
// the program's modules require. Every object space that the application creates checks, when it
// commits, its objects to save for the Save context and its objects to delete for the Delete
// context; a broken Error rule stops the commit with a ValidationException.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Validation;

namespace DevExpress.ExpressApp.Validation
{
    public sealed class ValidationModule : ModuleBase
    {
        protected override IEnumerable<Type> GetDeclaredExportedTypes() => Type.EmptyTypes;
        protected override IEnumerable<Type> GetDeclaredControllerTypes() => Type.EmptyTypes;

        public override void Setup(XafApplication application)
        {
            base.Setup(application);
            application.ObjectSpaceCreated += (sender, e) => e.ObjectSpace.Committing += ObjectSpace_Committing;
        }

        private static void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            var objectSpace = (IObjectSpace)sender;
            var toDelete = objectSpace.GetObjectsToDelete(false).Cast<object>().ToList();
            var toSave = objectSpace.ModifiedObjects.Cast<object>().Where(o => !toDelete.Contains(o)).ToList();
            RuleSetValidationResult result = Validator.RuleSet.ValidateAllTargets(objectSpace, toSave, DefaultContexts.Save);
            result.Results.AddRange(Validator.RuleSet.ValidateAllTargets(objectSpace, toDelete, DefaultContexts.Delete).Results);
            if (result.State == ValidationState.Invalid) throw new ValidationException(result);
        }
    }
}
