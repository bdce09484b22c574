// Stand-in for the vendor's application framework (DevExpress.ExpressApp): the registry of type
// information, one entry per type, and the types the application's modules export.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;

namespace DevExpress.ExpressApp
{
    public interface ITypesInfo
    {
        ITypeInfo FindTypeInfo(Type type);
        IEnumerable<ITypeInfo> PersistentTypes { get; }
    }

    public class XafTypesInfo : ITypesInfo
    {
        readonly Dictionary<Type, TypeInfo> infos = new Dictionary<Type, TypeInfo>();
        readonly List<Type> registered = new List<Type>();

        public static ITypesInfo Instance { get; } = new XafTypesInfo();

        public static ITypeInfo CastTypeToTypeInfo(Type type) => Instance.FindTypeInfo(type);

        public ITypeInfo FindTypeInfo(Type type)
        {
            if (type == null) return null;
            lock (infos)
            {
                if (!infos.TryGetValue(type, out TypeInfo info)) infos[type] = info = new TypeInfo(type);
                return info;
            }
        }

        /// <summary>Registers a type the application uses (an exported type), so that it is listed below.</summary>
        internal static void RegisterEntity(Type type)
        {
            var self = (XafTypesInfo)Instance;
            lock (self.infos) if (!self.registered.Contains(type)) self.registered.Add(type);
        }

        public IEnumerable<ITypeInfo> PersistentTypes => registered.ToList().Select(FindTypeInfo).Where(t => t.IsPersistent).ToList();
    }
}
