using System;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace PelriNo.Base.Win.Editors
{
    /// <summary>
    /// A button editor that reports getting the focus through its settings' Enter event; in a grid
    /// cell it knows the row object it edits.
    /// </summary>
    public class ButtonEditEx : ButtonEdit, IGridInplaceEdit
    {
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEditEx();

        public new RepositoryItemButtonEditEx Properties => (RepositoryItemButtonEditEx)base.Properties;

        public object GridEditingObject { get; set; }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Properties.RaiseEnter(this);
        }
    }
}
