/*
 * Adds a drill-down level to the grid list of cash flow forecast inquiry master rows, so each
 * master row expands into a read-only child grid of its Details. OnActivated makes sure the grid
 * controls exist, then CustomizeView sets up the master view and builds a second GridView under
 * the level name "DetailData". The master-row events report one relation per valid row, give it
 * that same name, and supply the master's Details as the child list. When the master or detail
 * data source changes, the detail Amount columns copy their captions and positions from the
 * master's Amount1 to Amount12 columns.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PelriNo.BO.GL;
using System;
using System.Linq;

namespace PelriNo.GL.Win.Controllers
{
    public class WinCashFlowForecastInquiryMasterDataListViewController : ObjectViewController<ListView, CashFlowForecastAdvisorInquiryMasterData>
    {
        /// <summary>
        /// Set in OnActivated before CustomizeView runs; both handlers and
        /// UpdateForecastDetailColumnCaption read it.
        /// </summary>
        private GridView _masterView;
        private GridView _detailView;

        public WinCashFlowForecastInquiryMasterDataListViewController()
        {

        }

        protected override void OnActivated()
        {
            base.OnActivated();

            //for avoid posting error if not changed something

            ObjectSpace.NonPersistentChangesEnabled = true;

            //enable drilldown

            var gridListEditor = ((GridListEditor)View.Editor);
            // Creating the controls first ensures GridView and Grid are built before they are read
            // and customized below.
            if (gridListEditor.Control == null)
                gridListEditor.CreateControls();
            _masterView = gridListEditor.GridView;
            CustomizeView(gridListEditor.Grid);
        }

        private void CustomizeView(GridControl gridControl)
        {
            _masterView.OptionsView.ShowDetailButtons = true;
            _masterView.OptionsDetail.ShowDetailTabs = false;
            _masterView.OptionsDetail.EnableMasterViewMode = true;

            //setup master view
            _masterView.MasterRowGetRelationName += MasterView_MasterRowGetRelationName;
            _masterView.MasterRowGetRelationCount += MasterView_MasterRowGetRelationCount;
            _masterView.MasterRowEmpty += MasterView_MasterRowEmpty;
            _masterView.MasterRowGetChildList += MasterView_MasterRowGetChildList;
            // The master's data source change also re-syncs the detail captions, so a reload of
            // master data keeps the detail headers matching.
            _masterView.DataSourceChanged += DetailView_DataSourceChanged;

            //setup detail view
            _detailView = new GridView(gridControl);
            _detailView.DataSourceChanged += DetailView_DataSourceChanged;
            // This level name must equal the relation name returned in MasterRowGetRelationName;
            // that is how the grid picks _detailView for the child rows.
            gridControl.LevelTree.Nodes.Add("DetailData", _detailView);
            _detailView.OptionsView.ShowDetailButtons = false;
            _detailView.OptionsView.ShowGroupPanel = false;
            _detailView.OptionsView.ShowFooter = false;

            // ForecastType is bound but hidden, so the visible order is account code, name, then
            // the twelve amounts at indexes 2 to 13.
            _detailView.Columns.AddField("ForecastType").Visible = false;
            _detailView.Columns.AddField("GLAccountCode").VisibleIndex = 0;
            _detailView.Columns.AddField("GLAccountName").VisibleIndex = 1;
            _detailView.Columns.AddField("Amount1").VisibleIndex = 2;
            _detailView.Columns.AddField("Amount2").VisibleIndex = 3;
            _detailView.Columns.AddField("Amount3").VisibleIndex = 4;
            _detailView.Columns.AddField("Amount4").VisibleIndex = 5;
            _detailView.Columns.AddField("Amount5").VisibleIndex = 6;
            _detailView.Columns.AddField("Amount6").VisibleIndex = 7;
            _detailView.Columns.AddField("Amount7").VisibleIndex = 8;
            _detailView.Columns.AddField("Amount8").VisibleIndex = 9;
            _detailView.Columns.AddField("Amount9").VisibleIndex = 10;
            _detailView.Columns.AddField("Amount10").VisibleIndex = 11;
            _detailView.Columns.AddField("Amount11").VisibleIndex = 12;
            _detailView.Columns.AddField("Amount12").VisibleIndex = 13;

            _detailView.Columns["GLAccountCode"].Caption = "A/C #";
            _detailView.Columns["GLAccountName"].Caption = "Description";
            // Every detail column is made non-editable, so the child grid is display-only.
            foreach (GridColumn col in _detailView.Columns.ToList())
            {
                col.OptionsColumn.AllowEdit = false;
            }

            for (int i = 1; i <= 12; i++)
            {
                // With "n2" a value such as 1234.5 is shown with two decimals, for example
                // 1,234.50, with separators that depend on the culture.
                _detailView.Columns["Amount" + i.ToString()].DisplayFormat.FormatType = FormatType.Numeric;
                _detailView.Columns["Amount" + i.ToString()].DisplayFormat.FormatString = "n2";
            }
        }

        private void DetailView_DataSourceChanged(object sender, EventArgs e)
        {
            UpdateForecastDetailColumnCaption();
        }

        /// <summary>
        /// Depends on the master view having columns named Amount1 through Amount12 and on
        /// CustomizeView having created _detailView.
        /// </summary>
        public void UpdateForecastDetailColumnCaption()
        {
            for (int i = 1; i <= 12; i++)
            {
                _detailView.Columns["Amount" + i.ToString()].Caption = _masterView.Columns["Amount" + i.ToString()].Caption;

                // The index is shifted by two for the code and name columns: a master Amount3 at
                // index 3 lands at 5. A hidden master column (-1) or one at index 0 keeps its
                // index unchanged.
                if(_masterView.Columns["Amount" + i.ToString()].VisibleIndex > 0)
                    _detailView.Columns["Amount" + i.ToString()].VisibleIndex = _masterView.Columns["Amount" + i.ToString()].VisibleIndex + 2; // 2 = meaning + 2 for A/C # and Description
                else
                    _detailView.Columns["Amount" + i.ToString()].VisibleIndex = _masterView.Columns["Amount" + i.ToString()].VisibleIndex;
            }
        }

        private void MasterView_MasterRowGetChildList(object sender, MasterRowGetChildListEventArgs e)
        {
            // For an invalid handle no child list is set.
            if (e.RowHandle == GridControl.InvalidRowHandle) return;
            var master = (CashFlowForecastAdvisorInquiryMasterData)((GridView)sender).GetRow(e.RowHandle);
            e.ChildList = master.Details.ToList();
        }

        private void MasterView_MasterRowEmpty(object sender, MasterRowEmptyEventArgs e)
        {
            // Only an invalid handle counts as empty, so every real row offers expansion even when
            // its Details are empty.
            e.IsEmpty = e.RowHandle == GridControl.InvalidRowHandle;
        }

        private void MasterView_MasterRowGetRelationCount(object sender, MasterRowGetRelationCountEventArgs e)
        {
            // Each master row has exactly one detail relation.
            e.RelationCount = 1;
        }

        private void MasterView_MasterRowGetRelationName(object sender, MasterRowGetRelationNameEventArgs e)
        {
            if (e.RowHandle == GridControl.InvalidRowHandle)
                e.RelationName = "";
            else
                e.RelationName = "DetailData";
        }
    }
}
