/*
 * Models a chart-of-accounts tree node for DevExpress tree views through ITreeNode, exposing a
 * parent, its children and a display name. The Obsolete attribute is set with error true, so any
 * code that references this type fails to compile and points to ChartOfAccountTree instead.
 */
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base.General;
using System;
using System.ComponentModel;

namespace PelriNo.BO.GL
{
    [DisplayName("Chart Of Account")]
    [DevExpress.Xpo.NonPersistent]
    [DefaultProperty("AccountCode")]
    [Obsolete("Used ChartOfAccountTree instead", true)]
    public class ChartOfAccount : DevExpress.Xpo.XPBaseObject, ITreeNode
    {
        public ChartOfAccount(DevExpress.Xpo.Session session) : base(session) { }

        private Guid _Id;
        [DevExpress.Xpo.Persistent("Description")]
        protected string _Description;
        [DevExpress.Xpo.Persistent("GLAccountCode")]
        protected string _GLAccountCode;
        [DevExpress.Xpo.Persistent("ChartSequence")]
        protected int _ChartSequence;
        /// <summary>
        /// A read-only alias of the persisted _ChartSequence field, with no setter.
        /// </summary>
        [DevExpress.Xpo.PersistentAlias("_ChartSequence")]
        public int ChartSequence
        {
            get { return _ChartSequence; }
        }
        [DevExpress.Xpo.Key]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        ChartOfAccount _Parent;
        [DevExpress.Xpo.Persistent("ParentId")]
        public ChartOfAccount Parent
        {
            get { return _Parent; }
            set { SetPropertyValue("Parent", ref _Parent, value); }
        }

        /// <summary>
        /// XPO loads this collection by the name "Children", and ITreeNode.Children hands back the
        /// same collection as an IBindingList.
        /// </summary>
        public DevExpress.Xpo.XPCollection<ChartOfAccount> Children
        {
            get { return GetCollection<ChartOfAccount>("Children"); }
        }
        System.ComponentModel.IBindingList ITreeNode.Children { get { return Children; } }

        [DevExpress.Xpo.NonPersistent]
        [DevExpress.Xpo.DisplayName("Description")]
        public string Name
        {
            get
            {
                if (_Parent == null)
                {
                    return _GLAccountCode;
                }
                return _Description;
            }
        }
        ITreeNode ITreeNode.Parent
        {
            get { return _Parent; }
        }

        [Browsable(false)]
        [DevExpress.Xpo.PersistentAlias("_GLAccountCode")]
        public string AccountCode
        {
            // Returns null for root nodes, so only child nodes have a code to show as the
            // DefaultProperty.
            get { if (_Parent == null) return null; else return _GLAccountCode; }
        }
    }
}
