/*
 * Adds a "GL Journals" toolbar action to any view of an IGLPostingHistory object, which opens a
 * modal list of the general-ledger transactions posted for the current document. The action
 * handler reads two system options and builds the list in one of three ways. When tax posting is
 * consolidated, tax lines are merged by account and dimensions. When forex is written off, forex
 * lines are netted into or merged with the other lines. Otherwise the standard persistent list
 * view is filtered by document id. OnActivated hides the action for delivery orders and goods
 * received notes under country or module conditions.
 */
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.CloneObject;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using QE = PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.BO.Purchase;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.Interfaces;
using PelriNo.BO.AR;
using PelriNo.BO.Sales;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Xpo;

namespace PelriNo.Accounting.Controllers
{
    /// <summary>
    /// Controller that owns the journal action and turns the selected posting document's GL lines
    /// into a read-only dialog list.
    /// </summary>
    public class GLJournalViewController : ViewController
    {
        /// <summary>
        /// Used as the action's id when the SimpleAction is constructed below.
        /// </summary>
        public const string ActionShowJournalId = "ActionShowJournal";
        public const string JournalListViewId = "GLTransaction_ListView_JournalDialog";
        public const string DisableReason = "Disabled in journals dialog";
        public SimpleAction ActionShowJournal
        {
            get { return _ActionShowJournal; }
        }
        private readonly SimpleAction _ActionShowJournal;


        public GLJournalViewController()
        {
            // Restricts activation to views whose object type is IGLPostingHistory, so the
            // handler's cast normally succeeds.
            TargetObjectType = typeof(IGLPostingHistory);

            // RequireSingleObject keeps the action disabled unless exactly one object is selected,
            // which the handler relies on when it reads View.CurrentObject.
            _ActionShowJournal = new SimpleAction(this, ActionShowJournalId, "Journal") {
                Caption = "GL Journals",
                ImageName = "BO_GLTransaction",
                ToolTip = "Show transaction posting details",
                SelectionDependencyType = SelectionDependencyType.RequireSingleObject,
                QuickAccess = true
            };

            _ActionShowJournal.Execute += _ActionShowJournal_Execute;
        }

        /// <summary>
        /// Builds the journal list for the current object and shows it in a modal dialog; nothing
        /// happens when the current object is not an IGLPostingHistory.
        /// </summary>
        private void _ActionShowJournal_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            var currentObject = View.CurrentObject as IGLPostingHistory;

            if (currentObject != null)
            {
                // A fresh object space per click, so the merged rows created below live in a
                // session separate from the calling view's.
                var ows = Application.CreateObjectSpace();
                // The option is compared as an exact, case-sensitive string, so any value other
                // than "True" falls through to the other branch.
                if (PelriNo.Sys.GlobalData.Instance.SystemOptions["ConsolidateTaxPosting"] == "True")
                {
                    // The XPO session is needed both to query GLTransaction rows and to construct
                    // the merged, in-memory GLTransaction objects.
                    Session tempSession = ((XPObjectSpace)ows).Session;
                    // list of all the GLTransactions
                    List<GLTransaction> allTransactions = tempSession.Query<GLTransaction>().Where(a => a.DocumentId == currentObject.GetGLPostingDocumentId()).ToList();

                    // Self-join picks lines whose FromAccount is another line's GLAccount when
                    // both lines carry a tax code; Distinct drops repeats of a line that matched
                    // several partners.
                    List<GLTransaction> tax = allTransactions.Join(allTransactions, (o) => o.FromAccount?.Id, (a) => a.GLAccount.Id, (o, a) => new { o, a }).Where(a => a.o.TaxCode != null && a.a.TaxCode != null).Select(a => a.o).Distinct().ToList();
                    // Tax lines sharing account, project, cost centre and department collapse into
                    // one new row; amounts are summed and every other field takes the group's
                    // maximum, e.g. two lines with DebitLocal 10 and 5 become one row with
                    // DebitLocal 15.
                    List<GLTransaction> consolidTransactions = tax.GroupBy(o => new { o.GLAccount, o.Project, o.CostCentre, o.Department }).Select(g => new GLTransaction(tempSession) {
                        TransactionDate = g.Max(a => a.TransactionDate),
                        PostingDate = g.Max(a => a.PostingDate),
                        DocumentCode = g.Max(a => a.DocumentCode),
                        GLAccount = g.Key.GLAccount,
                        Description = g.Max(a => a.Description),
                        DetailDescription = g.Max(a => a.DetailDescription),
                        Project = g.Key.Project,
                        Department = g.Key.Department,
                        CostCentre = g.Key.CostCentre,
                        Currency = g.Max(a => a.Currency),
                        CurrencyRate = g.Max(a => a.CurrencyRate),
                        DebitLocal = g.Sum(a => a.DebitLocal),
                        DebitForeign = g.Sum(a => a.DebitForeign),
                        CreditLocal = g.Sum(a => a.CreditLocal),
                        CreditForeign = g.Sum(a => a.CreditForeign),
                        TableType = g.Max(a => a.TableType),
                        TransactionType = g.Max(a => a.TransactionType),
                        DocumentId = g.Max(a => a.DocumentId),
                        IsPostDatedCheque = g.Max(a => a.IsPostDatedCheque),
                        JournalType = g.Max(a => a.JournalType),
                        DocType = g.Max(a => a.DocType),
                        TaxCode = g.Max(a => a.TaxCode),
                        ReferenceNo = g.Max(a => a.ReferenceNo),
                    }).ToList();


                    // Only the tax lines in a merged group's dimensions are removed, so the merged
                    // row stands in for them and other lines keep their own rows; ToList copies the
                    // matches first because the list is changed inside the loop.
                    foreach (var consolidated in consolidTransactions)
                        foreach (var taxLine in tax.Where(a => a.GLAccount == consolidated.GLAccount && a.Project == consolidated.Project && a.CostCentre == consolidated.CostCentre && a.Department == consolidated.Department).ToList())
                            allTransactions.Remove(taxLine);
                    // Merged rows are appended after the removals, so they end up after the
                    // untouched lines in display order.
                    foreach (var consolidated in consolidTransactions)
                        allTransactions.Add(consolidated);


                    // The in-memory list is wrapped so the list view shows these objects as they
                    // are instead of querying the database again.
                    NonPersistentCollectionSource collection = new NonPersistentCollectionSource(ows, typeof(GLTransaction));
                    collection.SetSource(allTransactions);
                    ListView lv = Application.CreateListView(Application.GetListViewId(typeof(GLTransaction)), collection, false);
                    e.ShowViewParameters.CreatedView = lv;
                }
                else
                {
                    // Default persistent list view; it is replaced below when forex is written
                    // off, and otherwise filtered by document id.
                    ListView lv = Application.CreateListView(ows, typeof(GLTransaction), false);


                    // Only the WriteOffForex strategy reshapes the rows; any other value leaves
                    // the persistent view from above.
                    if (PelriNo.Sys.GlobalData.Instance.SystemOptions["ForexPostingStrategy"] == ForexPostingStrategy.WriteOffForex.ToString())
                        {
                            Session tempSession = ((XPObjectSpace)ows).Session;
                            // Loads every GL line of the current document once, for both the
                            // netting path and the merge path.
                            List<GLTransaction> allTransactions = tempSession.Query<GLTransaction>().Where(a => a.DocumentId == currentObject.GetGLPostingDocumentId()).ToList();
                            // The netting path runs only when the document has at least one forex
                            // line; otherwise all lines are merged by dimensions.
                            if (allTransactions.Where(a => a.TransactionType == TranxType.ForexGL).Any())
                            {
                                List<GLTransaction> forexTransactions = new List<GLTransaction>();
                                // Only accounts with a line other than forex are looked at, so a
                                // forex line with nothing to net into stays as it is.
                                var toRemove = allTransactions.GroupBy(gl => gl.GLAccount).Where(grp => grp.Any(gl => gl.TransactionType != TranxType.ForexGL));

                                // Forex lines are moved out of the main list into
                                // forexTransactions, leaving exactly the non-forex lines they can
                                // be netted into.
                                foreach (var toRemoveItem in toRemove)
                                {
                                    foreach (var transaction in toRemoveItem)
                                    {
                                        // A transaction is removed from allTransactions while the
                                        // grouping over that same list is being enumerated;
                                        // GroupBy has already buffered its groups by then.
                                        if (transaction.TransactionType == TranxType.ForexGL)
                                        {
                                            forexTransactions.Add(transaction); //add the write off in a new list
                                            allTransactions.Remove(transaction); // remove from the old list
                                        }
                                    }
                                }

                                // loop through the forex list
                                foreach (var forexAcct in forexTransactions)
                                {
                                    //find the match
                                    GLTransaction match = allTransactions.Where(a => a.GLAccount == forexAcct.GLAccount).FirstOrDefault();

                                    //remove from the old list
                                    allTransactions.Remove(match);

                                    // make changes to debit/credit amount
                                    if (match.DebitLocal > 0 && forexAcct.DebitLocal > 0)
                                        match.DebitLocal += forexAcct.DebitLocal;

                                    else if (match.CreditLocal > 0 && forexAcct.CreditLocal > 0)
                                        match.CreditLocal += forexAcct.CreditLocal;
                                    else
                                    {
                                        // Opposite sides offset each other: a match with
                                        // DebitLocal 100 and a forex CreditLocal 5 leaves
                                        // DebitLocal 95; a match with CreditLocal 200 and a forex
                                        // DebitLocal 10 leaves CreditLocal 190. Same sides add,
                                        // e.g. 100 debit plus 5 debit gives 105.
                                        if (match.DebitLocal > 0)
                                            match.DebitLocal -= forexAcct.CreditLocal;
                                        else
                                            match.CreditLocal -= forexAcct.DebitLocal;
                                    }
                                    //add to the old list
                                    allTransactions.Add(match);
                                }

                                // set the collectionview with new source
                                NonPersistentCollectionSource collection = new NonPersistentCollectionSource(ows, typeof(GLTransaction));
                                // The netted list holds the non-forex lines, with the adjusted
                                // matches moved to the end, plus any forex lines whose account had
                                // no other line.
                                collection.SetSource(allTransactions);
                                // The view id is given by name here, while the consolidated-tax
                                // branch looks it up with GetListViewId.
                                lv = Application.CreateListView("GLTransaction_ListView", collection, false);
                            }
                            else
                            {
                                // Distinct compares object references, so it removes only a line
                                // that appears twice in the list.
                                var distinctTransactions = allTransactions.Distinct().Select(o => o).ToList();
                                // Same grouping and field rules as the consolidated-tax merge,
                                // applied to all lines of the document, not just the tax lines.
                                List<GLTransaction> mergedTransactions = distinctTransactions.GroupBy(o => new { o.GLAccount, o.Project, o.CostCentre, o.Department }).Select(g => new GLTransaction(tempSession) {
                                    TransactionDate = g.Max(a => a.TransactionDate),
                                    PostingDate = g.Max(a => a.PostingDate),
                                    DocumentCode = g.Max(a => a.DocumentCode),
                                    GLAccount = g.Key.GLAccount,
                                    Description = g.Max(a => a.Description),
                                    DetailDescription = g.Max(a => a.DetailDescription),
                                    Project = g.Key.Project,
                                    Department = g.Key.Department,
                                    CostCentre = g.Key.CostCentre,
                                    Currency = g.Max(a => a.Currency),
                                    CurrencyRate = g.Max(a => a.CurrencyRate),
                                    DebitLocal = g.Sum(a => a.DebitLocal),
                                    DebitForeign = g.Sum(a => a.DebitForeign),
                                    CreditLocal = g.Sum(a => a.CreditLocal),
                                    CreditForeign = g.Sum(a => a.CreditForeign),
                                    TableType = g.Max(a => a.TableType),
                                    TransactionType = g.Max(a => a.TransactionType),
                                    DocumentId = g.Max(a => a.DocumentId),
                                    IsPostDatedCheque = g.Max(a => a.IsPostDatedCheque),
                                    JournalType = g.Max(a => a.JournalType),
                                    DocType = g.Max(a => a.DocType),
                                    TaxCode = g.Max(a => a.TaxCode),
                                    ReferenceNo = g.Max(a => a.ReferenceNo),
                                }).ToList();
                                // ToList copies the matching originals before removal, because
                                // allTransactions is changed inside the inner loop.
                                foreach (var merged in mergedTransactions)
                                    foreach (var original in allTransactions.Where(a => a.GLAccount == merged.GLAccount && a.Project == merged.Project && a.CostCentre == merged.CostCentre && a.Department == merged.Department).ToList())
                                        allTransactions.Remove(original);
                                foreach (var merged in mergedTransactions)
                                    allTransactions.Add(merged);
                                // As in the netting path, the dialog shows an in-memory list
                                // rather than a database query.
                                NonPersistentCollectionSource collection = new NonPersistentCollectionSource(ows, typeof(GLTransaction));
                                collection.SetSource(allTransactions);
                                lv = Application.CreateListView("GLTransaction_ListView", collection, false);
                            }
                        }

                    if (PelriNo.Sys.GlobalData.Instance.SystemOptions["ForexPostingStrategy"] != ForexPostingStrategy.WriteOffForex.ToString())
                        lv.CollectionSource.SetCriteria("Current GL Posting", new BinaryOperator("DocumentId", currentObject.GetGLPostingDocumentId()).ToString());

                    e.ShowViewParameters.CreatedView = lv;
                }
                // The journal opens in its own modal window instead of replacing the current view.
                e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                DialogController dlc = Application.CreateController<DialogController>();
                // With SaveOnAccept off, OK closes the dialog without committing the object space,
                // so in-memory merged rows and netted amounts are not committed by it.
                dlc.SaveOnAccept = false;
                e.ShowViewParameters.Controllers.Add(dlc);
                // The cancel button is hidden, leaving OK as the only way to close the dialog.
                dlc.CancelAction.Active["Not necessary"] = false;
                // Resizing waits for the dialog's window template, and is applied only when the
                // application implements ISysaVelApplication.
                dlc.WindowTemplateChanged += (object o, EventArgs evt) => {
                    if (Application is ISysaVelApplication)
                    {
                        (Application as ISysaVelApplication).Resize(((dlc).Window.Template as IFrameTemplate), 900, 300, true);
                    }
                };
            }
        }

        /// <summary>
        /// Hides the journal action for document types whose posting does not apply under the
        /// current country or module settings.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // ObjectTypeInfo is checked for null first, since both checks below read its Type.
            if (View.ObjectTypeInfo != null)
            {
                string countryCode = PelriNo.Sys.GlobalData.CountryCode;
                // The delivery-order rule applies only when the country code is anything other
                // than "MY".
                if (countryCode != "MY")
                {
                      // The "HideIfDO" key stays set to false, which keeps the action inactive
                      // until that key is set to true again.
                      if (View.ObjectTypeInfo.Type == typeof(DeliveryOrders))
                          ActionShowJournal.Active.SetItemValue("HideIfDO", false);
                } 
                {
                    // This block is not tied to the country check above, so it runs for every
                    // country; matching on CurrentObject also catches goods received notes shown
                    // in views declared for a base type.
                    if (View.ObjectTypeInfo.Type == typeof(GoodsReceivedNotes) || View.CurrentObject is GoodsReceivedNotes)
                        if (!SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.GL))
                            ActionShowJournal.Active.SetItemValue("HideIfGRN", false);
                }
            }
        }
    }
}
