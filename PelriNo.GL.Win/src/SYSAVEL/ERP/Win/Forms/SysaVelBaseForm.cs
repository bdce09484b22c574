using System.Windows.Forms;
using DevExpress.XtraEditors;
using SYSAVEL.ERP.Win.UserControls;

namespace SYSAVEL.ERP.Win.Forms
{
    /// <summary>
    /// Base of the program's own Windows forms: the commands its navigation bar runs (each form
    /// overrides those it has) and the keys for them: F5 refreshes, Ctrl+S saves, Escape closes.
    /// </summary>
    public class SysaVelBaseForm : XtraForm
    {
        public SysaVelBaseForm()
        {
            KeyPreview = true;
            KeyDown += SysaVelBaseForm_KeyDown;
        }

        public GenericNavBar GenericNavBar { get; set; }

        public string ModuleName => GetType().Namespace;

        public string FormName => GetType().Name;

        public virtual void CloseWindow() => Close();
        public virtual void Save() { }
        public virtual void RefreshData() { }
        public virtual void AddNew() { }
        public virtual void Edit() { }
        public virtual void Delete() { }
        public virtual void Print() { }
        public virtual void Search() { }
        public virtual void DisplayBalance() { }
        public virtual void Help() { }
        public virtual void LocateTo(object key) { }
        public virtual bool CancelChanges() => true;

        protected virtual void SysaVelBaseForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
                RefreshData();
            else if (e.Control && e.KeyCode == Keys.S)
                Save();
            else if (e.KeyCode == Keys.Escape)
                CloseWindow();
            else
                return;
            e.Handled = true;
        }
    }
}
