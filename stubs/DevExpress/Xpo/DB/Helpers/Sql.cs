// Stand-in for the vendor's object layer (DevExpress.Xpo.DB.Helpers): the session's direct SQL,
// answered from the in-memory store's rows.
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace DevExpress.Xpo.DB.Helpers
{
    /// <summary>Answers a session's direct SQL from the in-memory store.</summary>
    internal sealed class Sql
    {
        readonly Session session;
        Sql(Session session) { this.session = session; }

        public static Sql Answer(Session session) => new Sql(session);

        static Exception Refuse(string statement) =>
            new NotSupportedException("The in-memory store does not run this SQL statement: " + statement);

        public object Scalar(string sql, string[] names, object[] values) => throw Refuse(sql);
        public int NonQuery(string sql, string[] names, object[] values) => throw Refuse(sql);
        public SelectedData Query(string sql, string[] names, object[] values, bool withMetadata = false) => throw Refuse(sql);
        public SelectedData Sproc(string name, OperandValue[] parameters) => throw Refuse("EXEC " + name);
        public ICollection<T> Objects<T>(IList<DevExpress.Xpo.Metadata.XPMemberInfo> members, string sql, string[] names, object[] values) => throw Refuse(sql);
        public ICollection<T> ObjectsFromSproc<T>(string name, OperandValue[] parameters) => throw Refuse("EXEC " + name);
    }
}
