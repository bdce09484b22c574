// Stand-in for the vendor's object layer (DevExpress.Xpo): data layers over a data store, and the
// defaults (XpoDefault) that sessions created without one use.
using System;
using System.Data;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public interface IDataLayer : IDisposable
    {
        IDataStore ConnectionProvider { get; }
        XPDictionary Dictionary { get; }
        IDbConnection Connection { get; }
    }

    public abstract class BaseDataLayer : IDataLayer
    {
        protected BaseDataLayer(XPDictionary dictionary, IDataStore provider)
        {
            Dictionary = dictionary ?? XpoDefault.Dictionary;
            ConnectionProvider = provider ?? throw new ArgumentNullException(nameof(provider));
            // sessions made without a data layer use the latest one: the program has one store
            XpoDefault.DataLayer = this;
        }

        public IDataStore ConnectionProvider { get; }
        public XPDictionary Dictionary { get; }
        /// <summary>
        /// Always null here; XPO gives the connection of an SQL-based provider.
        /// </summary>
        public IDbConnection Connection => null;
        internal InMemoryDataStore Store => ConnectionProvider as InMemoryDataStore
            ?? throw new NotSupportedException("Only the in-memory data store is available here.");
        public virtual void Dispose() { }
    }

    public class SimpleDataLayer : BaseDataLayer
    {
        public SimpleDataLayer(IDataStore provider) : base(null, provider) { }
        public SimpleDataLayer(XPDictionary dictionary, IDataStore provider) : base(dictionary, provider) { }
    }

    public class ThreadSafeDataLayer : BaseDataLayer
    {
        public ThreadSafeDataLayer(IDataStore provider) : base(null, provider) { }
        public ThreadSafeDataLayer(XPDictionary dictionary, IDataStore provider) : base(dictionary, provider) { }
    }

    public static class XpoDefault
    {
        static IDataLayer dataLayer;

        public static XPDictionary Dictionary { get; set; } = new ReflectionDictionary();

        public static string ConnectionString { get; set; } = "XpoProvider=InMemoryDataStore";

        /// <summary>The data layer of sessions created without one: the latest data layer made, else one over the default connection string.</summary>
        public static IDataLayer DataLayer
        {
            get => dataLayer ?? (dataLayer = GetDataLayer(ConnectionString, AutoCreateOption.DatabaseAndSchema));
            set => dataLayer = value;
        }

        /// <summary>
        /// Any connection string gives an in-memory store here, whatever provider it names; XPO
        /// builds the provider the string names.
        /// </summary>
        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption) =>
            InMemoryDataStore.ForConnection(connectionString, autoCreateOption);

        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            objectsToDisposeOnDisconnect = new IDisposable[0];
            return GetConnectionProvider(connectionString, autoCreateOption);
        }

        public static IDataLayer GetDataLayer(string connectionString, AutoCreateOption autoCreateOption) =>
            new SimpleDataLayer(Dictionary, GetConnectionProvider(connectionString, autoCreateOption));

        public static IDataLayer GetDataLayer(IDataStore provider) => new SimpleDataLayer(Dictionary, provider);
    }
}

namespace DevExpress.Xpo.Helpers
{
    /// <summary>A data layer that wraps another one.</summary>
    public class DataLayerWrapperS18452 : IDataLayer
    {
        public DataLayerWrapperS18452(IDataLayer nested) { Nested = nested; }
        public IDataLayer Nested { get; }
        public IDataStore ConnectionProvider => Nested.ConnectionProvider;
        public Metadata.XPDictionary Dictionary => Nested.Dictionary;
        public System.Data.IDbConnection Connection => Nested.Connection;
        public void Dispose() { }
    }
}
