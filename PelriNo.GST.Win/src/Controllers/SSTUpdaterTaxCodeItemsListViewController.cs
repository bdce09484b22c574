/*
 * On the SSTUpdater_TaxCodeItems_ListView grid, turns the IsActive column into a check-box column
 * with a tooltip and redraws the edited row whenever IsActive changes, so the rest of that row
 * reflects the new value straight away.
 */
using System.Windows.Forms;

using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp;



using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Xpo;
using PelriNo.GST.BO;
using PelriNo.BO;
using PelriNo.BO.GST;
using PelriNo.BO.Stock;
using PelriNo.Common;


using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;

using PelriNo.Base.Win.Controllers;
using PelriNo.Base.Win.Controls;
using ListView = DevExpress.ExpressApp.ListView;


namespace PelriNo.GST.Win.Controllers
{
	public class SSTUpdaterTaxCodeItemsListViewController : ViewController<ListView>
	{
		public SSTUpdaterTaxCodeItemsListViewController()
		{
			TargetViewId = "SSTUpdater_TaxCodeItems_ListView";
		}

		protected override void OnViewControlsCreated()
		{
			base.OnViewControlsCreated();
			var editor = (GridListEditor)View.Editor;
			var gridView = editor.GridView;

			// Setup attaches the CellValueChanged handler each time controls are created for this
			// view.
			Setup(gridView);

			CheckColumnProvider ccb = new CheckColumnProvider();
			ccb.SetCheckBoxColumn(gridView, gridView.Columns["IsActive"], null);
			gridView.Columns["IsActive"].ToolTip = "Is Active";
		}

		private void Setup(GridView view)
		{
			view.CellValueChanged += new CellValueChangedEventHandler(sysaVelGridView1_CellValueChanged);
		}

		private void sysaVelGridView1_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
		{
			GridView view = (GridView)sender;

			// Only IsActive edits refresh the row; changes to other cells get no extra redraw.
			if (e.Column.FieldName == "IsActive")
				view.RefreshRow(e.RowHandle);
		}
	}
}
