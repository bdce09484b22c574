using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Helpers;

namespace PelriNo.Sys.Helpers
{
    /// <summary>
    /// The version of the database a connection string leads to: the version that its main module
    /// was last updated to.
    /// </summary>
    public static class DbVersionHelper
    {
        public static string GetDbVersion(string connectionString)
        {
            using (Session session = new Session(ConnectionHelper.GetDataLayer(connectionString, AutoCreateOption.None)))
            {
                return session.ExecuteScalar("SELECT Version FROM ModuleInfo WHERE IsMain = 1") as string;
            }
        }
    }
}
