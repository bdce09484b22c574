/*
 * Wraps XPO's default factories to build data stores and data layers from a connection string, and
 * opens a separate ADO.NET connection cloned from the running application's data layer.
 */
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Sys;
using PelriNo.Sys.Common;
using System;
using System.Data;

namespace PelriNo.Helpers
{
    public static class ConnectionHelper
    {

        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption)
        {
            return XpoDefault.GetConnectionProvider(connectionString, autoCreateOption);
        }

        /// <summary>
        /// The out array holds objects the caller must dispose when disconnecting from this store.
        /// </summary>
        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            return XpoDefault.GetConnectionProvider(connectionString, autoCreateOption, out objectsToDisposeOnDisconnect);
        }


        public static IDataLayer GetDataLayer(string connectionString, AutoCreateOption autoCreateOption)
        {
            return XpoDefault.GetDataLayer(connectionString, autoCreateOption);
        }


        /// <summary>
        /// The object space only lends its data layer and is disposed on return; the cloned
        /// connection outlives it, so the caller owns and must dispose the returned connection.
        /// </summary>
        public static IDbConnection CreateConnection()
        {
            using (var os = GlobalData.Application.CreateObjectSpace())
            {
                IDataLayer dl = ((XPObjectSpace)os).Session.DataLayer;
                IDbConnection idc = (IDbConnection)((ICloneable)dl.Connection).Clone();
                // A clone may already be open; Open is called only when it is not.
                if (idc.State != ConnectionState.Open)
                    idc.Open();
                return idc;
            }
        }

    }
}
