/*
 * Shows the tax code pages that are not yet complete in a checkable list, with each page's code,
 * description and update action, and lets the user apply or skip them in one pass. The constructor
 * builds the list and the button row, then fills the list from the pages it is given. Update walks
 * the rows. It calls Update on each checked page and SkipTaxCode on each unchecked one, then
 * rebuilds the list from the pages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels;

namespace PelriNo.GST.Win.Forms.TaxCodeUpdateWizard
{
    /// <summary>
    /// Lists the tax codes that differ from the official list with the update each needs; Update
    /// applies the updates of the codes not skipped.
    /// </summary>
    public class TaxCodeUpdateWizardForm : Form
    {
        /// <summary>
        /// The rows are rebuilt from this list on every refill, so a row's content reflects the
        /// page's state at that moment.
        /// </summary>
        private readonly List<SSTTaxCodePageViewModel> _pages;
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, CheckBoxes = true, FullRowSelect = true };

        public TaxCodeUpdateWizardForm(List<SSTTaxCodePageViewModel> pages)
        {
            _pages = pages;
            Text = "GST Tax Codes Update Wizard";
            _list.Columns.Add("Tax Code", 120);
            _list.Columns.Add("Description", 260);
            _list.Columns.Add("Update", 140);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = "Close" };
            close.Click += (s, e) => Close();
            var update = new Button { Text = "Update" };
            update.Click += (s, e) => UpdateTaxCodes();
            buttons.Controls.Add(close);
            buttons.Controls.Add(update);
            // Adding the fill-docked list before the bottom-docked button panel puts it first in
            // z-order. It is then docked last and takes only the space the panel leaves.
            Controls.Add(_list);
            Controls.Add(buttons);
            FillList();
        }

        private void FillList()
        {
            _list.Items.Clear();
            // Every row starts checked, so pressing Update without changes applies all listed
            // updates. The row's Tag keeps its page for UpdateTaxCodes.
            foreach (var page in _pages.Where(o => !o.IsComplete))
                _list.Items.Add(new ListViewItem(new[] { page.TaxCode.TaxCode, page.TaxCode.Description, page.UpdateAction.ToString() }) { Tag = page, Checked = true });
        }

        private void UpdateTaxCodes()
        {
            foreach (ListViewItem item in _list.Items)
            {
                var page = (SSTTaxCodePageViewModel)item.Tag;
                if (item.Checked)
                    page.Update();
                else
                    page.SkipTaxCode();
            }
            // Only pages whose IsComplete is still false come back, and they come back checked
            // again.
            FillList();
        }
    }
}
