using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;

namespace PelriNo.Xpo
{
    /// <summary>
    /// The connection string of the database a session or object space works on.
    /// </summary>
    public static class ConnectionHelper
    {
        public static string GetSqlConnectionString(Session session)
        {
            return session.DataLayer.Connection?.ConnectionString;
        }

        public static string GetSqlConnectionString(IObjectSpace objectSpace)
        {
            return GetSqlConnectionString(((XPObjectSpace)objectSpace).Session);
        }
    }
}
