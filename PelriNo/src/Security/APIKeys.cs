/*
 * Persistent XPO record, shown under the System navigation group, that pairs a unique client
 * identifier with a random Base64 key and an active flag. A newly created record starts active
 * with a freshly generated key. The key is not editable in the UI and changes only through
 * GenerateAPIKey or code.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using System;

namespace PelriNo.Security;

[NavigationItem("System")]
[ImageName("IDE")]
[XafDisplayName("API Keys")]
public class APIKeys : BaseObject
{
    public APIKeys(Session session)
        : base(session)
    {
    }

    public override void AfterConstruction()
    {
        // Both values are set before base initialization runs.
        IsActive = true;
        GenerateAPIKey();
        base.AfterConstruction();
    }

    public void GenerateAPIKey()
    {
        // 32 random bytes encode to 44 Base64 characters, well inside the Size(128) column.
        byte[] tokenData = new byte[32];
        new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(tokenData);
        APIKey = Convert.ToBase64String(tokenData);
    }

    private string _ClientID;
    [Size(20)]
    [Indexed(Unique = true)]
    [RuleUniqueValue]
    public string ClientID
    {
        get { return _ClientID; }
        set { SetPropertyValue(nameof(ClientID), ref _ClientID, value); }
    }

    private string _APIKey;
    [Size(128)]
    [Indexed(Unique = true)]
    [RuleUniqueValue]
    [ModelDefault("AllowEdit", "False")]
    public string APIKey
    {
        get { return _APIKey; }
        set { SetPropertyValue(nameof(APIKey), ref _APIKey, value); }
    }

    private bool _IsActive;
    public bool IsActive
    {
        get { return _IsActive; }
        set { SetPropertyValue(nameof(IsActive), ref _IsActive, value); }
    }
}
