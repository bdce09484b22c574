// Stand-in for the vendor's application framework (DevExpress.ExpressApp.Security.Strategy): the
// stored users and roles of the security system (a user's password check and granted rights).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.Security.Strategy
{
    public class SecuritySystemUser : BaseObject, ISecurityUserWithRoles
    {
        string userName, storedPassword;
        bool isActive = true;

        public SecuritySystemUser(Session session) : base(session) { }

        public string UserName { get => userName; set => SetPropertyValue(nameof(UserName), ref userName, value); }
        public bool IsActive { get => isActive; set => SetPropertyValue(nameof(IsActive), ref isActive, value); }

        [Browsable(false), Size(SizeAttribute.Unlimited)]
        public string StoredPassword { get => storedPassword; set => SetPropertyValue(nameof(StoredPassword), ref storedPassword, value); }

        [Association("Users-Roles")]
        public XPCollection<SecuritySystemRole> Roles => GetCollection<SecuritySystemRole>(nameof(Roles));

        IList<ISecurityRole> ISecurityUserWithRoles.Roles => Roles.Cast<ISecurityRole>().ToList();

        public void SetPassword(string password) => StoredPassword = Hash(password);

        /// <summary>Whether the password is the user's (a user without a password has the empty one).</summary>
        public bool ComparePassword(string password) => StoredPassword == null ? string.IsNullOrEmpty(password) : StoredPassword == Hash(password);

        /// <summary>An active user of an administrative role is granted every request; the stand-in keeps no finer rights.</summary>
        public bool IsGranted(IPermissionRequest permissionRequest) => IsActive && Roles.Any(r => r.IsAdministrative);

        static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }
    }

    public class SecuritySystemRole : BaseObject, ISecurityRole
    {
        string name;
        bool isAdministrative;

        public SecuritySystemRole(Session session) : base(session) { }

        public string Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }
        public bool IsAdministrative { get => isAdministrative; set => SetPropertyValue(nameof(IsAdministrative), ref isAdministrative, value); }

        [Association("Users-Roles")]
        public XPCollection<SecuritySystemUser> Users => GetCollection<SecuritySystemUser>(nameof(Users));
    }
}
