using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.Xpo;

namespace PelriNo.Security.BO
{
    /// <summary>
    /// A user of the program, named by the settings that are kept per user. Its members are kept in
    /// the users' table (SecuritySystemUser), where the documents' queries read them.
    /// </summary>
    [MapInheritance(MapInheritanceType.ParentTable)]
    public class SysaVelUser : SecuritySystemUser
    {
        private string fFullName;
        private string fRemarks;
        private byte[] fSignature;
        private string fEmail;

        public SysaVelUser(Session session) : base(session) { }

        public string FullName
        {
            get => fFullName;
            set => SetPropertyValue(nameof(FullName), ref fFullName, value);
        }

        public string Remarks
        {
            get => fRemarks;
            set => SetPropertyValue(nameof(Remarks), ref fRemarks, value);
        }

        /// <summary>The user's signature image bytes.</summary>
        public byte[] Signature
        {
            get => fSignature;
            set => SetPropertyValue(nameof(Signature), ref fSignature, value);
        }

        public string Email
        {
            get => fEmail;
            set => SetPropertyValue(nameof(Email), ref fEmail, value);
        }
    }
}
