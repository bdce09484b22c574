using System;
using System.Windows.Forms;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// A lookup editor: a drop-down list of its Properties' rows whose value is the selected row's
    /// value field (the null value when none is selected).
    /// </summary>
    public class SysaVelPopupContainerEdit : ComboBox
    {
        public SysaVelPopupContainerEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            SelectedValueChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public RepositoryItemSysaVelPopupContainerEdit Properties { get; } = new RepositoryItemSysaVelPopupContainerEdit();

        public string AutoSearchColumn { get; set; }
        public string AutoSearchText { get; set; }
        public bool IsImmediatePopup { get; set; }
        public bool EnterMoveNextControl { get; set; }
        public object StyleController { get; set; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get
            {
                Bind();
                return SelectedValue ?? Properties.NullValue;
            }
            set
            {
                Bind();
                if (value == null || Equals(value, Properties.NullValue))
                    SelectedIndex = -1;
                else
                    SelectedValue = value;
            }
        }

        /// <summary>
        /// Takes the rows and fields of the Properties, once they are set.
        /// </summary>
        private void Bind()
        {
            if (DataSource == Properties.DataSource)
                return;
            DisplayMember = Properties.DisplayMember;
            ValueMember = Properties.ValueMember;
            DataSource = Properties.DataSource;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Bind();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (EnterMoveNextControl && e.KeyCode == Keys.Enter)
                Parent?.SelectNextControl(this, true, true, true, true);
        }
    }
}
