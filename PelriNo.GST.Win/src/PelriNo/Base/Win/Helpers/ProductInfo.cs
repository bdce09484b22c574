using System.Reflection;

namespace PelriNo.Base.Win.Helpers
{
    /// <summary>
    /// Name and version of the running program, as its start assembly gives them.
    /// </summary>
    public class ProductInfo
    {
        public static ProductInfo Instance { get; } = Create();

        public string Product { get; private set; }

        private static ProductInfo Create()
        {
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
                return null;
            var product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly.GetName().Name;
            return new ProductInfo { Product = product + " " + assembly.GetName().Version };
        }
    }
}
