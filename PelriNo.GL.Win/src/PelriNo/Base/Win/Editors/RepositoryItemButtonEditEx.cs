using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace PelriNo.Base.Win.Editors
{
    /// <summary>
    /// Settings of a <see cref="ButtonEditEx"/>: a button editor with one button to begin with,
    /// whose Enter event tells when the editor gets the focus.
    /// </summary>
    public class RepositoryItemButtonEditEx : RepositoryItemButtonEdit
    {
        public RepositoryItemButtonEditEx()
        {
            Buttons.Add(new EditorButton());
        }

        public event EventHandler Enter;

        public void RaiseEnter(object editor)
        {
            Enter?.Invoke(editor, EventArgs.Empty);
        }
    }
}
