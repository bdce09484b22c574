/*
 * Lists, adds and opens files kept in a database table whose table and column names come from
 * TableName, MasterField, NameField, DataField and DateField. Setting MasterId reloads the list,
 * so the names should be set first. AddFile stores the chosen file's bytes under a new id and
 * reloads. A double click fetches the selected file's content by master id and name, writes it to
 * the temp folder and starts it. Each operation opens its own XPO Session.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DevExpress.Xpo;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// The files attached to a record: the rows of TableName whose MasterField is the record's id,
    /// with their name, content and date columns. Add attaches a file, a double click opens one.
    /// </summary>
    public class SysaVelAttachments : UserControl
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly Button _add = new Button { Text = "Add...", Dock = DockStyle.Bottom };
        private Guid _masterId;

        public SysaVelAttachments()
        {
            _list.Columns.Add("File", 240);
            _list.Columns.Add("Date", 120);
            _add.Click += (s, e) => AddFile();
            _list.DoubleClick += (s, e) => OpenFile();
            // The list is added before the button so the button docks at the bottom first and the
            // list fills the space left.
            Controls.Add(_list);
            Controls.Add(_add);
        }

        public string TableName { get; set; }
        public string MasterField { get; set; }
        public string NameField { get; set; }
        public string DataField { get; set; }
        public string DateField { get; set; }

        /// <summary>
        /// Only the Add button is switched; opening files by double click works either way.
        /// </summary>
        public bool Editable
        {
            get { return _add.Enabled; }
            set { _add.Enabled = value; }
        }

        public Guid MasterId
        {
            get { return _masterId; }
            set
            {
                _masterId = value;
                RefreshList();
            }
        }

        private void RefreshList()
        {
            _list.Items.Clear();
            // An empty id or a missing table name leaves the list empty without querying.
            if (_masterId == Guid.Empty || string.IsNullOrEmpty(TableName))
                return;
            using (var session = new Session())
            {
                // Name then date are selected, matching the list's File and Date columns; only the
                // first result set is read.
                var data = session.ExecuteQuery($"SELECT {NameField}, {DateField} FROM {TableName} WHERE {MasterField} = @MasterId", new[] { "@MasterId" }, new object[] { _masterId });
                // A missing value is shown as an empty cell, since Convert.ToString gives an empty
                // string for it.
                foreach (var row in data.ResultSet[0].Rows)
                    _list.Items.Add(new ListViewItem(new[] { Convert.ToString(row.Values[0]), Convert.ToString(row.Values[1]) }));
            }
        }

        private void AddFile()
        {
            using (var dialog = new OpenFileDialog())
            {
                // A cancelled dialog or an empty record id inserts nothing and skips the reload
                // below.
                if (dialog.ShowDialog() != DialogResult.OK || _masterId == Guid.Empty)
                    return;
                // The file is stored under its name without folder, with its whole content as
                // bytes and the current local time.
                using (var session = new Session())
                    session.ExecuteNonQuery($"INSERT INTO {TableName} (Id, {MasterField}, {NameField}, {DataField}, {DateField}) VALUES (@Id, @MasterId, @Name, @Data, @Date)",
                        new[] { "@Id", "@MasterId", "@Name", "@Data", "@Date" },
                        new object[] { Guid.NewGuid(), _masterId, Path.GetFileName(dialog.FileName), File.ReadAllBytes(dialog.FileName), DateTime.Now });
            }
            RefreshList();
        }

        private void OpenFile()
        {
            if (_list.SelectedItems.Count == 0)
                return;
            // The displayed name is the lookup key together with the master id; with two
            // attachments of the same name, ExecuteScalar returns the content of the first row
            // found.
            string name = _list.SelectedItems[0].Text;
            using (var session = new Session())
            {
                var content = session.ExecuteScalar($"SELECT {DataField} FROM {TableName} WHERE {MasterField} = @MasterId AND {NameField} = @Name",
                    new[] { "@MasterId", "@Name" }, new object[] { _masterId, name }) as byte[];
                // No row, or a value that is not a byte array, leaves the double click without
                // effect.
                if (content == null)
                    return;
                // The file goes to the temp folder under its stored name, replacing any file of
                // that name already there, and its path is then handed to Process.Start.
                string fileName = Path.Combine(Path.GetTempPath(), name);
                File.WriteAllBytes(fileName, content);
                Process.Start(fileName);
            }
        }
    }
}
