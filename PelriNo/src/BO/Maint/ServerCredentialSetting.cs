/*
 * Non-persistent editor for the upgrade-server domain, user name and password, which are kept as
 * rows in the SystemData table. The constructor reads the three values from SystemData with SQL
 * and decrypts the stored password into DPassword, the value the user edits, while Password keeps
 * the encrypted form and stays hidden. SetServerCredential runs the path in reverse: it encrypts
 * DPassword back into Password and writes all three values in one parameterized batch of UPDATE
 * statements. XPO saves nothing here, so edits reach the database only when SetServerCredential is
 * called.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using System.ComponentModel;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Security;
using DevExpress.ExpressApp.Model;

namespace PelriNo.BO.Maint
{
    [DomainComponent]
    [XafDisplayName("Update Server Credential")]
    [NonPersistent]
    public class ServerCredentialSetting : XPBaseObject
    {
        public ServerCredentialSetting(Session session) : base(session)
        {
            // Because loading happens in the constructor, each instance holds the SystemData
            // values as they were when it was created.
            ReadCredentialValue(Session);
        }
        public string Domain { get => GetPropertyValue<string>("Domain"); set => SetPropertyValue<string>("Domain", value); }
        public string UserName { get => GetPropertyValue<string>("UserName"); set => SetPropertyValue<string>("UserName", value); }
        [ModelDefault("IsPassword", "true")]
        [Browsable(false)]
        [XafDisplayName("Encrypted")]
        public string Password { get => GetPropertyValue<string>("Password"); set => SetPropertyValue<string>("Password", value); }
        [ModelDefault("IsPassword", "true")]
        [VisibleInLookupListView(false)]
        [VisibleInListView(false)]
        [XafDisplayName("Password")]
        public string DPassword { get => GetPropertyValue<string>("DPassword"); set => SetPropertyValue<string>("DPassword", value); }

        void ReadCredentialValue(Session session)
        {
            // TOP 1 reads a single row per code. When the row is missing, ExecuteScalar returns
            // null and ?. leaves the property null instead of throwing.
            Domain = session.ExecuteScalar("SELECT TOP 1 SystemDataValue FROM SystemData WHERE SystemDataCode = 'UPGRADE_SERVER_DOMAIN'")?.ToString();
            UserName = session.ExecuteScalar("SELECT TOP 1 SystemDataValue FROM SystemData WHERE SystemDataCode = 'UPGRADE_SERVER_USERNAME'")?.ToString();
            Password = session.ExecuteScalar("SELECT TOP 1 SystemDataValue FROM SystemData WHERE SystemDataCode = 'UPGRADE_SERVER_PASSWORD'")?.ToString();
            // Decryption runs only when a stored value exists, so a missing or empty password
            // leaves DPassword unset.
            if (!string.IsNullOrEmpty(Password))
                DPassword = RijndaelCryptography.Decrypt(Password);

        }

        public void SetServerCredential()
        {
            // When DPassword is empty, encryption is skipped and Password keeps the encrypted
            // value read at construction, so the stored password is written back unchanged.
            if (!string.IsNullOrEmpty(DPassword))
                Password = RijndaelCryptography.Encrypt(DPassword);

            // Each UPDATE changes only a row that already exists; if the row for a code is absent,
            // nothing is inserted for it.
            var query = @"UPDATE [SystemData] SET [SystemDataValue] = @DOMAIN WHERE [SystemDataCode] = 'UPGRADE_SERVER_DOMAIN'
                           UPDATE [SystemData] SET [SystemDataValue] = @USERNAME WHERE [SystemDataCode] = 'UPGRADE_SERVER_USERNAME'
                           UPDATE [SystemData] SET [SystemDataValue] = @PASSWORD WHERE [SystemDataCode] = 'UPGRADE_SERVER_PASSWORD'";
            // The values are passed as parameters matched by position to the names, so quotes
            // inside them do not change the SQL text.
            Session.ExecuteScalar(query, new string[] { "@DOMAIN", "@USERNAME", "@PASSWORD" }, new object[] { Domain, UserName, Password });


        }
    }
}
