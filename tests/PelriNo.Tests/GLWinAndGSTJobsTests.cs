using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using PelriNo.BO.GST;
using PelriNo.GST.BO;
using PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels;
using PelriNo.Images;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class GLWinAndGSTJobsTests
    {
        [Fact]
        public void StartLoadsTheGLAndGSTWindowsModules()
        {
            PelriNoWinApplication application = Program.CreateApplication();

            Assert.Contains(application.Modules, m => m is PelriNo.GL.Win.GLWinModule);
            Assert.Contains(application.Modules, m => m is PelriNo.GST.Win.GSTWinModule);
            Assert.Contains(typeof(PelriNo.GST.Win.Controllers.RecoverBadDebtKnockoffItemsViewControllerV2), application.ControllerTypes);
        }

        private class CountingImageSource : ImageSource
        {
            public List<string> Searched { get; } = new List<string>();

            protected override bool FindImageStream(string imageName, out string imageUrl, out System.IO.Stream imageStream, out string resourceName, string imageFolder)
            {
                Searched.Add(imageName);
                imageUrl = null; imageStream = null; resourceName = null;
                return false;
            }

            public override List<string> GetImageNames() => new List<string>();
        }

        [Fact]
        public void ImageWithNoPictureComesBackEmptyAndIsSearchedOnce()
        {
            Program.CreateApplication();
            var sources = (List<ImageSource>)typeof(ImageHelper).GetField("_imageSources", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(3, sources.OfType<SysaVelAssemblyResourceImageSource>().Count());
            var counter = new CountingImageSource();
            sources.Add(counter);
            try
            {
                string name = "NoSuchPicture" + Guid.NewGuid().ToString("N");

                Assert.Null(ImageHelper.GetImage(name));
                Assert.Null(ImageHelper.GetImage(name));

                Assert.Equal(new[] { name + "_16x16", name }, counter.Searched);
            }
            finally { sources.Remove(counter); }
        }

        [Fact]
        public void TaxCodeCheckerComparesWithTheOfficialListAndUpdates()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            TaxCodes sr = os.CreateObject<TaxCodes>();
            sr.TaxCode = "SR-T"; sr.Description = "Old text"; sr.IsActive = true;
            sr.TaxType = os.GetObjects<TaxTypes>().FirstOrDefault() ?? os.CreateObject<TaxTypes>();
            os.CommitChanges();
            var official = new TaxCodeData
            {
                TaxCodes = new[]
                {
                    new TaxCodeViewModel { TaxCode = "SR-T", Description = "Standard rated", IsActive = true },
                    new TaxCodeViewModel { TaxCode = "NEW-T", Description = "New code", IsActive = true },
                }
            };

            List<SSTTaxCodePageViewModel> outdated = new TaxCodeChecker(official).GetOutDatedTaxCodes(PelriNo.Xpo.ConnectionHelper.GetSqlConnectionString(os));

            Assert.Equal(new[] { PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels.TaxCodeUpdateAction.UpdateDescription, PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels.TaxCodeUpdateAction.Create }, outdated.Select(o => o.UpdateAction).ToArray());
            outdated.ForEach(o => o.Update());
            Assert.Empty(new TaxCodeChecker(official).GetOutDatedTaxCodes(PelriNo.Xpo.ConnectionHelper.GetSqlConnectionString(os)));
        }

        [Fact]
        public void MarginSchemeCostColumnStaysHiddenWhileTheLicenceCheckRefuses()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            Assert.False(PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue.MarginScheme, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.Dev));
            IObjectSpace os = application.CreateObjectSpace();
            ListView view = application.CreateListView(os, typeof(PelriNo.BO.Sales.SalesInvoiceDetails), true);
            Window window = application.CreateWindow(TemplateContext.View, null, false);
            window.SetView(view);
            view.CreateControls();

            Assert.True(window.GetController<PelriNo.GST.Win.Controllers.MarginSchemeController>().Active.ResultValue);
            var column = ((GridListEditor)view.Editor).GridView.Columns["MSUnitCost"];
            Assert.True(column == null || !column.Visible);
        }
    
        private static T CreateEditor<T>(XafApplication application, object obj, string member) where T : DevExpress.ExpressApp.Editors.PropertyEditor
        {
            var model = (DevExpress.ExpressApp.Model.IModelDetailView)application.FindModelView(application.GetDetailViewId(obj.GetType()));
            var editor = (T)Activator.CreateInstance(typeof(T), obj.GetType(), model.Items[member]);
            editor.CurrentObject = obj;
            editor.CreateControl();
            return editor;
        }

        [Fact]
        public void StatusAndLinkEditorsShowTheirValues()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var taxReturn = os.CreateObject<TaxReturns>();
            taxReturn.OutputTax = 1500m;
            var sstReturn = os.CreateObject<SSTReturns>();
            sstReturn.SstBadDebtOnly = true;

            var link = CreateEditor<PelriNo.GST.Win.Editors.TaxReturnLinkPropertyEditor>(application, taxReturn, nameof(TaxReturns.OutputTax));
            var status = CreateEditor<PelriNo.GST.Win.Editors.StatusPropertyEditor>(application, sstReturn, nameof(SSTReturns.SstBadDebtOnly));

            Assert.Equal(1500m, link.ControlValue);
            Assert.Equal(1500m.ToString("N2"), link.Control.Text);
            Assert.True(link.Control.Properties.ReadOnly);
            Assert.Equal(true, status.ControlValue);
        }
    
        [Fact]
        public void GAFFormOpensOverTheStartsApplication()
        {
            PelriNoWinApplication application = Program.CreateApplication();
            IObjectSpace os = application.CreateObjectSpace();
            var local = os.CreateObject<PelriNo.BO.Maint.Currencies>();
            local.CurrencyCode = "MYR"; local.ISOCurrencyCode = "MYR"; local.Description = "Ringgit"; local.DefaultPurchaseRate = 1; local.DefaultSalesRate = 1; local.IsForeign = false;
            os.CommitChanges();

            using (var form = new PelriNo.GST.Win.GAFForm())
            {
                Exception failure = null;
                System.Threading.ThreadExceptionEventHandler handler = (o, e) => failure = e.Exception;
                System.Windows.Forms.Application.ThreadException += handler;
                try { form.Show(); }
                finally { System.Windows.Forms.Application.ThreadException -= handler; }
                Assert.Null(failure?.ToString());
                Assert.True(form.Visible);
                form.Close();
            }
        }
    }
}
