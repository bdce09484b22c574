using System;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace PelriNo.Base.Win.Editors
{
    /// <summary>
    /// A button editor that reports getting the focus through its settings' Enter event.
    /// </summary>
    public class ButtonEditEx : ButtonEdit
    {
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEditEx();

        public new RepositoryItemButtonEditEx Properties => (RepositoryItemButtonEditEx)base.Properties;

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Properties.RaiseEnter(this);
        }
    }
}
