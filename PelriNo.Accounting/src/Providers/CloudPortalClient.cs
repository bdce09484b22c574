/*
 * Looks up the cloud portal record for a SQL Server database. GetDatabaseCloudPortalInfo takes the
 * data source and initial catalog from a connection string. GetCloudPortalDetails sends them
 * URL-escaped as query parameters in a GET with an app id header. A response without a DbCode
 * counts as no record and gives null.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using PelriNo.BO;
using PelriNo.Sys;
using RestSharp;
using RestSharp.Authenticators;
using System.Data.SqlClient;

namespace PelriNo.Accounting.Providers
{
    public class CloudPortalClient
    {
        const string AppId = "YOUR_APP_ID";
        const string ApiUrl
            = "https://portal.example:8080";
        
        /// <summary>
        /// This static client is shared by every call.
        /// </summary>
        static readonly RestClient Client = new RestClient(ApiUrl);

        public CloudPortalInfo GetCloudPortalDetails(string server, string database)
        {
            RestRequest request = new RestRequest($"api/cloudportal/details?server={Uri.EscapeDataString(server)}&database={Uri.EscapeDataString(database)}");
            request.AddHeader("X-APP-ID", AppId);
            // Result blocks the calling thread until the response has been read into a
            // CloudPortalInfo.
            var output = Client.GetAsync<CloudPortalInfo>(request).Result;
            if (output != null && !string.IsNullOrEmpty(output.DbCode)) return output;
            return null;
        }

        public static CloudPortalInfo GetDatabaseCloudPortalInfo(string connectionString)
        {
            SqlConnectionStringBuilder builder2Read = new SqlConnectionStringBuilder(connectionString);
            CloudPortalClient client = new CloudPortalClient();
            CloudPortalInfo info = client.GetCloudPortalDetails(builder2Read.DataSource, builder2Read.InitialCatalog);
            return info;
        }
    }

    public class CloudPortalInfo
    {
        public string DbCode { get; set; }
        public string MerchantPaymentId { get; set; }
    }
}
