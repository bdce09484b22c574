// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Localization): a localizer
// that reads its strings from an assembly's resources (the name itself when a string is not there).
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace DevExpress.ExpressApp.Localization
{
    public interface IXafResourceManagerParameters
    {
        string Name { get; }
        string BaseName { get; }
        string ModelNodeName { get; }
        Assembly Assembly { get; }
    }

    public class XafResourceManagerParameters : IXafResourceManagerParameters
    {
        public XafResourceManagerParameters(string name, string baseName, string modelNodeName, Assembly assembly)
        {
            Name = name; BaseName = baseName; ModelNodeName = modelNodeName; Assembly = assembly;
        }
        public string Name { get; }
        public string BaseName { get; }
        public string ModelNodeName { get; }
        public Assembly Assembly { get; }
    }

    public abstract class XafResourceLocalizer
    {
        ResourceManager resources;

        protected abstract IXafResourceManagerParameters GetXafResourceManagerParameters();

        public abstract void Activate();

        public string GetLocalizedString(string name)
        {
            if (resources == null)
            {
                IXafResourceManagerParameters parameters = GetXafResourceManagerParameters();
                resources = new ResourceManager(parameters.BaseName, parameters.Assembly);
            }
            try { return resources.GetString(name, CultureInfo.CurrentUICulture) ?? name; }
            catch (MissingManifestResourceException) { return name; }
        }
    }
}
