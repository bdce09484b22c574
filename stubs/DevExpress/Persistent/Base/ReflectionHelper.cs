// Stand-in for the vendor's reflection helper (DevExpress.Persistent.Base): loading an assembly by
// name and reading its version.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DevExpress.Persistent.Base
{
    public static class ReflectionHelper
    {
        /// <summary>The loaded assembly of that name, else the one in the folder (null when there is none).</summary>
        public static Assembly LoadAssembly(string assemblyName, string path)
        {
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
            if (loaded != null) return loaded;
            string file = Path.Combine(string.IsNullOrEmpty(path) ? AppDomain.CurrentDomain.BaseDirectory : path, assemblyName + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }

        public static Version GetAssemblyVersion(Assembly assembly) => assembly.GetName().Version;
    }
}
