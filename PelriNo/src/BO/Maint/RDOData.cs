/*
 * Persistent lookup that pairs a unique RDO code with its description under a generated Guid key.
 * The read-only RDOInfo joins both into one string from an alias expression and is hidden from
 * list and detail views.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.ComponentModel;

namespace PelriNo.BO.Maint
{
    [XafDisplayName("RDO Data")]
    public class RDOData : XPBaseObject
    {
        public RDOData(Session session) : base(session) { }
        private System.Guid fId;
        [Key(true)]
        [Browsable(false)]
        public System.Guid Id
        {
            get { return fId; }
            set { SetPropertyValue<System.Guid>("Id", ref fId, value); }
        }
        string _RDOCode;
        /// <summary>
        /// The unique index makes the database reject a duplicate code at commit.
        /// </summary>
        [XafDisplayName("RDO Code")]
        [Indexed(Unique = true)]
        public string RDOCode
        {
            get { return _RDOCode; }
            set { SetPropertyValue(nameof(RDOCode), ref _RDOCode, value); }
        }
        private string fRDODesc;
        [XafDisplayName("RDO Desc")]
        public string RDODesc
        {
            get { return fRDODesc; }
            set { SetPropertyValue<string>("RDODesc", ref fRDODesc, value); }
        }
        /// <summary>
        /// Because the property is a PersistentAlias, XPO can use the expression in criteria, and
        /// the getter evaluates it in memory. For example, code "A1" with description "North" gives
        /// "A1: North".
        /// </summary>
        [PersistentAlias("Concat(RDOCode, ': ', RDODesc)")]
        [XafDisplayName("RDO Info")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public string RDOInfo
        {
            // If the alias evaluates to null, Convert.ToString returns an empty string rather than
            // null.
            get { return Convert.ToString(EvaluateAlias("RDOInfo")); }
        }
    }
}
