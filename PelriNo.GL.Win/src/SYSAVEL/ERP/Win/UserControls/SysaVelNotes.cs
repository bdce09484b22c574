using System;
using System.Windows.Forms;
using DevExpress.Xpo;
using PelriNo.BO;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// The free-text notes of a record, kept in the Notes table under the record's id (MasterId);
    /// TableName, MasterField and NoteField name that table and its columns.
    /// </summary>
    public class SysaVelNotes : UserControl
    {
        private readonly TextBox _text = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
        private Guid _masterId;

        public SysaVelNotes()
        {
            Controls.Add(_text);
        }

        public string TableName { get; set; }
        public string MasterField { get; set; }
        public string NoteField { get; set; }

        public bool Editable
        {
            get { return !_text.ReadOnly; }
            set { _text.ReadOnly = !value; }
        }

        public Guid MasterId
        {
            get { return _masterId; }
            set
            {
                // A new record's notes are typed before it has an id, and stay when it gets one.
                string typed = _masterId == Guid.Empty ? _text.Text : string.Empty;
                _masterId = value;
                using (var session = new Session())
                    _text.Text = session.GetObjectByKey<Notes>(value)?.Notes1 ?? typed;
            }
        }

        public void SaveNotes()
        {
            if (_masterId == Guid.Empty)
                return;
            using (var uow = new UnitOfWork())
            {
                var notes = uow.GetObjectByKey<Notes>(_masterId) ?? new Notes(uow) { MasterId = _masterId, CreatedDate = DateTime.Now };
                notes.Notes1 = _text.Text;
                uow.CommitChanges();
            }
        }
    }
}
