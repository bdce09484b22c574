/*
 * Adds a "Relief Importation" action and an "Inquiry" action to views, and keeps ReliefImportation
 * records in step with the purchase or payment document they belong to. OnActivated turns the
 * relief action on only when the country code is "PH" and the view shows a target type. It also
 * opens a second object space, whose session serves every relief lookup and write, and hooks the
 * object-space and delete events. The relief action builds or reloads a relief for the current
 * document and shows it in a modal dialog; accepting writes a VAT line into the document and saves
 * the relief in the second session. Committing then flags the document or drops its relief, and
 * Committed rewrites the relief's detail rows and commits the second object space, while Inquiry
 * refills a relief's match list from its supplier's lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.Sys.Interfaces;
using PelriNo.BO;
using PelriNo.BO.Base;
using PelriNo.Sys;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Templates;
using PelriNo.AP.BO;
using PelriNo.Enums;
using PelriNo.Interfaces;
using DevExpress.ExpressApp.DC;

namespace PelriNo.AP.Controllers
{
    // BO. names below mean PelriNo.BO, not this part's own BO namespace.
    using BO = PelriNo.BO;

    /// <summary>
    /// Both actions are created in the constructor, so they exist in every view this controller
    /// serves; OnActivated hides the relief action by default and shows it again only for detail
    /// views in the target branch, while the Inquiry action is never hidden and simply does nothing
    /// unless the current object is a ReliefImportation.
    /// </summary>
    public class ReliefImportationViewController : ViewController
    {
        public ReliefImportationViewController()
        {
            // The exact view object type must be one of these three for the relief action to
            // become visible; ObjectChanged uses the same list to decide whether to re-evaluate
            // enablement on property changes.
            targetTypes = new Type[] { typeof(PelriNo.BO.AP.Bills), typeof(PelriNo.BO.GL.Payment), typeof(PelriNo.BO.AP.APDN) };
            this._ActionReliefImportation = new SimpleAction(this, "ReliefImportation", DevExpress.Persistent.Base.PredefinedCategory.RecordEdit);
            this._ActionReliefImportation.Caption = "Relief Importation";
            this._ActionReliefImportation.ImageName = "BO_TaxCode";
            this._ActionReliefImportation.PaintStyle = DevExpress.ExpressApp.Templates.ActionItemPaintStyle.CaptionAndImage;
            this._ActionReliefImportation.Execute += _ActionReliefImportation_Execute;
            // The third argument is a custom category string rather than a PredefinedCategory, so
            // where the button appears depends on which template or model node hosts that
            // category.
            this._ActionInquiry = new SimpleAction(this, "ReliefImportDtlInquiry", "ReliefImportationDetailInquiry");
            this._ActionInquiry.Caption = "Inquiry";
            this._ActionInquiry.Execute += _ActionInquiry_Execute;
        }

        Type[] targetTypes;
        SimpleAction _ActionReliefImportation;
        SimpleAction _ActionInquiry;
        /// <summary>
        /// OS is a separate object space created on each activation, and session is its XPO
        /// session. Relief lookups, the new relief and its detail rows all live here. OS is
        /// committed only in DeleteAction_Execute and ObjectSpace_Committed, independently of the
        /// view's own ObjectSpace, so reads through session see persisted data rather than the
        /// view's unsaved edits.
        /// </summary>
        DevExpress.ExpressApp.IObjectSpace OS;
        Session session;

       
        /// <summary>
        /// This is cached across executions of the action for the same document while the
        /// controller is active. When it is not null and its dialog has been accepted, the commit
        /// handlers mark the document as relief imported and rewrite the relief's detail rows.
        /// </summary>
        ReliefImportation relief;
        /// <summary>
        /// Reset to false whenever a new relief is looked up for a different document, and set to
        /// true only when the dialog's accept passes the already-matched check and saves the
        /// relief; it then stays true for that document, gating the work in both Committing and
        /// Committed.
        /// </summary>
        bool reliefAccepted;
        /// <summary>
        /// Detaches exactly the handlers OnActivated attached, with the same detail-view split;
        /// removing a handler that was never added is a no-op for .NET events, so this also runs
        /// safely when activation skipped the hookup because the country or type did not match.
        /// </summary>
        protected override void OnDeactivated()
        {
            if (this.View is DetailView)
            {
                this.ObjectSpace.ObjectChanged -= new EventHandler<ObjectChangedEventArgs>(ObjectSpace_ObjectChanged);
                this.ObjectSpace.Committed -= new EventHandler(ObjectSpace_Committed);
            }
            this.ObjectSpace.Committing -= new System.EventHandler<System.ComponentModel.CancelEventArgs>(ObjectSpace_Committing);
            var DeleteObjectsController = Frame.GetController<DevExpress.ExpressApp.SystemModule.DeleteObjectsViewController>();
            if (DeleteObjectsController != null)
            {
                DeleteObjectsController.DeleteAction.Execute -= new SimpleActionExecuteEventHandler(DeleteAction_Execute);
            }
            base.OnDeactivated();
        }
        protected override void OnActivated()
        {
            // Perform various tasks depending on the target View.
            base.OnActivated();
            // Active is a keyed bool list in which any false entry hides the action, so it stays
            // hidden unless the branch below sets the same "Visible" key back to true.
            _ActionReliefImportation.Active["Visible"] = false;
            if (GlobalData.CountryCode == "PH" && targetTypes.Contains(this.View.ObjectTypeInfo.Type))
            {
                //ph specific version
                OS = Application.CreateObjectSpace();
                // The cast assumes the application creates XPO object spaces; every session query
                // and new ReliefImportation below depends on this session.
                session = ((XPObjectSpace)OS).Session;

                if (this.View is DetailView)
                {
                    _ActionReliefImportation.Active["Visible"] = true;

                    if (!targetTypes.Contains(this.View.ObjectTypeInfo.Type) && ObjectSpace.IsNewObject(this.View.CurrentObject))
                    {
                        _ActionReliefImportation.Enabled.SetItemValue("Enabled", false);
                    }
                    else
                    {
                        
                        // For an APPayment the action is enabled only when at least one matched
                        // item typed "BIL" or "CDN" resolves to a bill or debit note with a
                        // taxable detail whose tax code has TaxDescriptionPH ERT. The loop stops
                        // at the first such hit. Any other document type keeps whatever enabled
                        // state it already has, and Committed repeats this same check after every
                        // save.
                        if (this.View.CurrentObject is BO.AP.APPayment)
                        {
                            BO.AP.APPayment payment = this.View.CurrentObject as BO.AP.APPayment;
                            bool enabled = false;
                            foreach (BO.AP.APMatchedData match in payment.MatchedDetails)
                            {
                                if (match.PayForType == "BIL")
                                {
                                  // The lookup runs through the second session, so it reads the
                                  // matched bill as stored, not any unsaved changes held in the
                                  // view's object space.
                                  BO.AP.Bills bill =  session.Query<PelriNo.BO.AP.Bills>().Where(a => a.Id == match.PayForId).FirstOrDefault();
                                  if (bill != null && ((IMasterObject)bill).DetailsCollection.OfType<BO.ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT).Any())
                                  {
                                      enabled = true;
                                      break;
                                  }
                                }
                                else if (match.PayForType == "CDN")
                                {
                                    BO.AP.APDN debitNote = session.Query<PelriNo.BO.AP.APDN>().Where(a => a.Id == match.PayForId).FirstOrDefault();
                                    if (debitNote != null && ((IMasterObject)debitNote).DetailsCollection.OfType<BO.ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT).Any())
                                    {
                                        enabled = true;
                                        break;
                                    }
                                }
                            }
                            // The "Enabled" key is shared with ObjectChanged and Committed;
                            // whichever of them runs last decides the state.
                            _ActionReliefImportation.Enabled.SetItemValue("Enabled", enabled);
                        }
                    }

                    // These two handlers are attached only for detail views, because they read
                    // View.CurrentObject as a single document.
                    this.ObjectSpace.ObjectChanged += new EventHandler<ObjectChangedEventArgs>(ObjectSpace_ObjectChanged);
                    this.ObjectSpace.Committed += new EventHandler(ObjectSpace_Committed);
                }

                // Committing is hooked for list and detail views alike, so deleting or cancelling
                // through either still removes the document's relief.
                this.ObjectSpace.Committing += new System.EventHandler<System.ComponentModel.CancelEventArgs>(ObjectSpace_Committing);
                // The hook goes on the standard delete action and runs after its own delete, so
                // relief rows are removed only once the document itself is deleted.
                var DeleteObjectsController = Frame.GetController<DevExpress.ExpressApp.SystemModule.DeleteObjectsViewController>();
                if (DeleteObjectsController != null)
                {
                    DeleteObjectsController.DeleteAction.Execute += new SimpleActionExecuteEventHandler(DeleteAction_Execute);
                }
            }
        }

        /// <summary>
        /// Removes every ReliefImportation linked to the deleted document, together with its
        /// ReliefImportationDetail rows, and commits through the separate object space. This runs
        /// after the document's own delete, so a delete that is not confirmed or fails keeps them.
        /// </summary>
        private void DeleteAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // Maps the deleted object to the transaction id and type code its relief was stored
            // under: Payment gives "PV", Bills "BIL", APDN "CDN" and CashPurchases "CP". Any other
            // object leaves id empty, so nothing is deleted.
            Guid id = Guid.Empty;
            string type = string.Empty;
            if (e.CurrentObject is BO.GL.Payment)
            {
                id = (e.CurrentObject as BO.GL.Payment).Id;
                type = "PV";
            }
            else if (e.CurrentObject is BO.AP.Bills)
            {
                id = (e.CurrentObject as BO.AP.Bills).Id;
                type = "BIL";
            }
            else if (e.CurrentObject is BO.AP.APDN)
            {
                id = (e.CurrentObject as BO.AP.APDN).Id;
                type = "CDN";
            }
            else if (e.CurrentObject is BO.Purchase.CashPurchases)
            {
                id = (e.CurrentObject as BO.Purchase.CashPurchases).Id;
                type = "CP";
            }
            if (id != Guid.Empty && type != string.Empty)
            {
                // Only the single type code is matched here, whereas the dialog and Committing
                // look a relief up under either of two codes.
                XPCollection<ReliefImportation> reliefs = new XPCollection<ReliefImportation>(session, CriteriaOperator.Parse("TransactionId = ? And TransactionType = ?", id, type));
                if (reliefs.Any())
                {
                    foreach (ReliefImportation relief in reliefs)
                    {
                        // Each relief's detail rows are queued for deletion in OS before the
                        // reliefs themselves, so the single commit below removes both together.
                        XPCollection<ReliefImportationDetail> dtls = new XPCollection<ReliefImportationDetail>(session, new BinaryOperator("ReliefImportation", relief.SequenceNo));
                        OS.Delete(dtls);
                    }
                    OS.Delete(reliefs);
                    // This commit goes through OS, independently of the document's object space.
                    OS.CommitChanges();
                }
            }
        }

        /// <summary>
        /// Builds or reloads the relief for the current document, opens it in a modal dialog over
        /// OS, and attaches an Accepting handler that writes the VAT line and saves the relief.
        /// Nothing is committed here; the relief reaches the database only when the document is
        /// saved and ObjectSpace_Committed commits OS.
        /// </summary>
        void _ActionReliefImportation_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            object currObj = this.View.CurrentObject;
            // Stays true unless the current document is a Bills and one of its matched "PV"
            // payments already has a relief, in which case the user-friendly exception below stops
            // the action before any dialog opens.
            bool hasnotmatched = true;
            if (currObj is BO.AP.Bills)
            {
                BO.AP.Bills bill = currObj as BO.AP.Bills;
                if (bill.MatchedDataCollection.Any())
                {
                    foreach (BO.AP.APMatchedData match in bill.MatchedDataCollection)
                    {
                        if (match.PaymentType == "PV")
                        {
                            var existrelief =  session.Query<ReliefImportation>().Where(a => a.TransactionId == match.PaymentId && a.TransactionType == match.PaymentType).FirstOrDefault();
                            if (existrelief != null)
                            {
                                hasnotmatched = false;
                                break;
                            }
                        }
                    }
                }
            }
            if (!hasnotmatched)
                throw new UserFriendlyException("Matched Pay Bill already have Relief Importation.");
            else
            {
                // docType is the document's JournalType, except that purchase invoices are forced
                // to "BIL" and purchase debit notes to "CDN"; the second test is a separate if, so
                // it overrides JournalType. doctType2 is a second accepted code: Bills also match
                // "CP" and CashPurchases also match "BIL", while for every other type both codes
                // are the same.
                IDocBase docBase = currObj as IDocBase;
                string docType = "";
                if (currObj is BO.IAccountDoc)
                    docType = (currObj as BO.IAccountDoc).JournalType;
                if (currObj is BO.Purchase.PurchaseInvoices)
                    docType = "BIL";
                else if (currObj is BO.Purchase.PurchaseDN)
                    docType = "CDN";
                    
                string doctType2 = docType;
                if (currObj is BO.AP.Bills)
                    doctType2 = "CP";
                else if (currObj is BO.Purchase.CashPurchases)
                    doctType2 = "BIL";

                // This lookup runs the first time and whenever the current document changes. Later
                // executions for the same document reuse the cached relief, including any unsaved
                // dialog edits.
                if (relief == null || relief.TransactionId != docBase.Id)//first time search
                {
                    reliefAccepted = false;
                    // reliefAccepted is cleared first so an accept made for an earlier document
                    // cannot flag or rewrite this one. The query accepts either type code, so a
                    // relief saved for a Bills is found whether its TransactionType is the
                    // JournalType or "CP".
                    relief = session.Query<ReliefImportation>().Where(a => a.TransactionId == docBase.Id && (a.TransactionType == docType || a.TransactionType == doctType2)).FirstOrDefault();
                    if (relief == null)
                    {
                        // A new relief starts from the current document's ERT-taxed detail items;
                        // for an APPayment, the ERT items of every matched "BIL" bill and "CDN"
                        // debit note found in session are appended to the same list.
                        List<ITaxableAccountDetailItem> lstTaxableItems = (currObj as IMasterObject).DetailsCollection.OfType<ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT).ToList();
                        if (currObj is BO.AP.APPayment)
                        {
                            BO.AP.APPayment payment = currObj as BO.AP.APPayment;
                            foreach (BO.AP.APMatchedData match in payment.MatchedDetails)
                            {
                                if (match.PayForType == "BIL")
                                {
                                    BO.AP.Bills bill = session.Query<PelriNo.BO.AP.Bills>().Where(a => a.Id == match.PayForId).FirstOrDefault();
                                    if (bill != null)
                                        lstTaxableItems.AddRange(((IMasterObject)bill).DetailsCollection.OfType<ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT));
                                }
                                else if (match.PayForType == "CDN")
                                {
                                    BO.AP.APDN debitNote = session.Query<PelriNo.BO.AP.APDN>().Where(a => a.Id == match.PayForId).FirstOrDefault();
                                    if (debitNote != null)
                                        lstTaxableItems.AddRange(((IMasterObject)debitNote).DetailsCollection.OfType<ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT));
                                }
                            }
                           
                        }
                        // The seller name comes from the document's creditor company name, from
                        // the payee for a GL Payment, or from GLBIRClsInfo for a cash purchase
                        // without a creditor. It stays empty for any type not listed here.
                        string sellerName = "";
                        if (currObj is BO.AP.Bills)
                            sellerName = (currObj as BO.AP.Bills).Creditor?.CompanyName;
                        else if (currObj is BO.Purchase.PurchaseInvoices)
                            sellerName = (currObj as BO.Purchase.PurchaseInvoices).Creditor?.CompanyName;
                        else if (currObj is BO.Purchase.CashPurchases)
                        {
                            BO.Purchase.CashPurchases cp = currObj as BO.Purchase.CashPurchases;
                            sellerName = cp.Creditor != null ? cp.Creditor.CompanyName : cp.GLBIRClsInfo != null ? cp.GLBIRClsInfo.DisplayName : "";
                        }
                        else if (currObj is BO.AP.APDN)
                            sellerName = (currObj as BO.AP.APDN).Creditor?.CompanyName;
                        else if (currObj is BO.Purchase.PurchaseDN)
                            sellerName = (currObj as BO.Purchase.PurchaseDN).Creditor?.CompanyName;
                        else if (currObj is BO.AP.APCN)
                            sellerName = (currObj as BO.AP.APCN).Creditor?.CompanyName;
                        else if (currObj is BO.Purchase.PurchaseReturns)
                            sellerName = (currObj as BO.Purchase.PurchaseReturns).Creditor?.CompanyName;
                        else if (currObj is BO.AP.APPayment)
                            sellerName = (currObj as BO.AP.APPayment).Creditor?.CompanyName;
                        else if (currObj is BO.GL.Payment)
                            sellerName = (currObj as BO.GL.Payment).PayTo;

                        // Supplier matching ignores spaces on both sides, so a seller named "A B
                        // C" matches a creditor stored as "ABC"; when several creditors match, the
                        // first one returned is taken.
                        BO.AP.Creditors supplier = session.Query<PelriNo.BO.AP.Creditors>().Where(a => a.CompanyName.Replace(" ", "") == sellerName.Replace(" ", "")).FirstOrDefault();
                        // The relief is created in the second session, so it is persisted only
                        // when OS commits. TaxMonth is the month end of the document date, and
                        // TotalLandedCost is the sum of Amount over the collected ERT items.
                        relief = new ReliefImportation(session)
                        {
                            TransactionId = docBase.Id,
                            TransactionType = docType,
                            SellerName = sellerName,
                            Supplier = supplier,
                            TaxMonth = docBase.DocDate.MonthEnd(),
                            TotalLandedCost = lstTaxableItems.Sum(a => a.Amount)
                        };
                        // A new relief starts at VATRate.Ten, with DutiableValue and Exempt both
                        // equal to the landed cost; for example, ERT items of 400 and 600 give
                        // TotalLandedCost, DutiableValue and Exempt all equal to 1000.
                        relief.VatRate = VATRate.Ten;
                        relief.DutiableValue =relief.TotalLandedCost;
                        relief.Exempt =relief.TotalLandedCost;
                    }
                    else
                    {
                        // For an existing relief, the match list is rebuilt from its saved detail
                        // rows. Each "BIL" or "APDN" row pulls that document's ERT lines that are
                        // not FromReliefImportation, skipping bills marked IsK1GoodsRemoved. These
                        // lines are grouped by date, code, GL account and description into one
                        // ticked match entry per group; for example, two lines on the same account
                        // and description for 100 and 250 become a single entry with Amount 350.
                        var dtls = session.Query<ReliefImportationDetail>().Where(a => a.ReliefImportation == relief);
                        foreach (ReliefImportationDetail dtl in dtls)
                        {
                            if (dtl.DocType == "BIL")
                            {
                                var billdetails = session.Query<BO.AP.BillDetails>().Where(a => a.Bill.Id == dtl.DocId && !a.Bill.IsK1GoodsRemoved && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT && !a.FromReliefImportation);
                                // Inside each group TaxCode, TaxRate and ReferenceNo take the
                                // group's Max, while Amount, NetAmount and TaxAmount are summed.
                                foreach (var dtl2 in billdetails.GroupBy(a => new { DocDate = a.Bill.DocDate, DocCode = a.Bill.DocCode, GLAccount = a.GLAccount, Description = a.Description }))
                                 relief.Details.Add(new ReliefImportationMatchDetail()
                                {
                                    DocType = dtl.DocType,
                                    DocId = dtl.DocId,
                                    DocDate = dtl2.Key.DocDate,
                                    DocCode = dtl2.Key.DocCode,
                                    GLAccount = dtl2.Key.GLAccount,
                                    Description = dtl2.Key.Description,

                                    TaxCode = dtl2.Max(a => a.TaxCode),
                                    TaxRate = dtl2.Max(a => a.TaxRate),
                                    Amount = dtl2.Sum(a => a.Amount),
                                    NetAmount = dtl2.Sum(a => a.NetAmount),
                                    TaxAmount = dtl2.Sum(a => a.TaxAmount),
                                    ReferenceNo = dtl2.Max(a => a.ReferenceNo),
                                    Match = true
                                });
                            }
                            else if (dtl.DocType == "APDN")
                            {
                                var debitNoteDetails = session.Query<BO.AP.APDNDetails>().Where(a => a.APDN.Id == dtl.DocId && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT && !a.FromReliefImportation);
                                foreach (var dtl2 in debitNoteDetails.GroupBy(a => new { DocDate = a.APDN.DocDate, DocCode = a.APDN.DocCode, GLAccount = a.GLAccount, Description = a.Description }))
                                    relief.Details.Add(new ReliefImportationMatchDetail()
                                    {
                                        DocType = dtl.DocType,
                                        DocId = dtl.DocId,
                                        DocDate = dtl2.Key.DocDate,
                                        DocCode = dtl2.Key.DocCode,
                                        GLAccount = dtl2.Key.GLAccount,
                                        Description = dtl2.Key.Description,

                                        TaxCode = dtl2.Max(a => a.TaxCode),
                                        TaxRate = dtl2.Max(a => a.TaxRate),
                                        Amount = dtl2.Sum(a => a.Amount),
                                        NetAmount = dtl2.Sum(a => a.NetAmount),
                                        TaxAmount = dtl2.Sum(a => a.TaxAmount),
                                        ReferenceNo = dtl2.Max(a => a.ReferenceNo),
                                        Match = true
                                    });
                            }
                        }
                    }
                }
                // The dialog's view is created over OS and is not the root view, so edits stay in
                // the second session. Together with SaveOnAccept being false, this means accepting
                // never commits by itself.
                e.ShowViewParameters.CreatedView = Application.CreateDetailView(OS, relief, false);
                e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                DialogController dc = Application.CreateController<DialogController>();
                dc.SaveOnAccept = false;
                // The template handler only resizes the dialog window; it has no effect on the
                // data.
                dc.WindowTemplateChanged += new EventHandler(dc_WindowTemplateChanged);
                dc.Accepting += new EventHandler<DialogControllerAcceptingEventArgs>((s, e1) =>
                {
                    // Runs when the user accepts the dialog, in this order: reconcile the total
                    // landed cost, validate, drop unticked entries, write the VAT line into the
                    // document, reject entries already matched by another relief, then mark
                    // changes and save the relief.
                    IEnumerable<ReliefImportationMatchDetail> selecteds = relief.Details.Where(a => a.Match);
                    decimal curramount = selecteds.Sum(a => a.NetAmount);
                    // The prompt appears only when something is ticked and TotalLandedCost is zero
                    // or differs from the ticked NetAmount total; for example, ticked entries of
                    // 300 and 200 against a total of 1000 offer to set it to 500. On Yes, VAT
                    // becomes TaxableGoods multiplied by the VatRate's integer value over 100.
                    if (selecteds.Any() && (relief.TotalLandedCost == 0M || relief.TotalLandedCost != curramount))//暂时设置为由 Total landed Cost为主
                    {
                        ConfirmationResult crs = ((ISysaVelApplication)Application).AskConfirmation(string.Format("Do you want to set Total Landed Cost to {0}?", curramount.ToString("C")));
                        if (crs == ConfirmationResult.Yes)
                        {
                            relief.isDutiableValueModified = relief.isExemptModified = true;
                            relief.TotalLandedCost =  curramount;
                            relief.VAT = (relief.TaxableGoods *( (int)relief.VatRate / 100M));
                        }
                    }
                    // Validation uses the Save context against the view's ObjectSpace; a broken
                    // rule raises a validation exception, which ends the accept before any entry
                    // is removed or the document is touched.
                    DevExpress.Persistent.Validation.Validator.RuleSet.Validate(ObjectSpace, relief,   DevExpress.Persistent.Validation.ContextIdentifier.Save);
                    // The unticked entries are copied to a separate list first, because removing
                    // items from relief.Details while enumerating it directly would break the
                    // enumeration.
                    List<ReliefImportationMatchDetail>  untickedDetails = new List<ReliefImportationMatchDetail>();
                    untickedDetails.AddRange(relief.Details.Where(o => !o.Match).ToList());
                    foreach (ReliefImportationMatchDetail dtl in untickedDetails)
                    {
                        relief.Details.Remove(dtl);
                    }

                    // A VAT line is written only when VAT is nonzero. Its description reads
                    // "Taxable Goods Value " plus TaxableGoods formatted "n2" plus " x " plus the
                    // rate's display name; for example, TaxableGoods 1234.5 gives "Taxable Goods
                    // Value 1,234.50 x " followed by the VatRate's XafDisplayName.
                    if (relief.VAT != decimal.Zero)
                    {
                        // The display name is read by reflection from the XafDisplayNameAttribute
                        // on the VatRate enum member, so this relies on that member carrying the
                        // attribute.
                        string Vatdesc = ((DevExpress.ExpressApp.DC.XafDisplayNameAttribute)relief.VatRate.GetType().GetMember(relief.VatRate.ToString()).FirstOrDefault().GetCustomAttribute(typeof(DevExpress.ExpressApp.DC.XafDisplayNameAttribute), false)).DisplayName;
                        string itemdesc = "Taxable Goods Value " + relief.TaxableGoods.ToString("n2") + " x " + Vatdesc;
                        // Payment, Bills and APDN follow the same pattern: update the line already
                        // flagged FromReliefImportation, or else append a new flagged line. Both
                        // happen in the document's own session, so the line is saved with the
                        // document. The flag lets later runs find and update the line, and it
                        // keeps the line out of the ERT detail queries, which exclude
                        // FromReliefImportation.
                        if (this.View.CurrentObject is BO.GL.Payment)
                        {
                            BO.GL.Payment payment = this.View.CurrentObject as BO.GL.Payment;
                            var documentSession = (payment as PersistentBase).Session;
                            BO.GST.TaxCodes ertTaxCode = documentSession.Query<BO.GST.TaxCodes>().Where(a => a.TaxDescriptionPH == TaxDescriptionPH.ERT).FirstOrDefault();
                            if (payment.Details.Where(a => a.GLAccount != null && a.FromReliefImportation).Any())
                            {
                                BO.GL.PaymentDetail dtl = payment.Details.Where(a => a.GLAccount != null && a.FromReliefImportation).FirstOrDefault();
                                if (dtl != null)
                                {
                                    dtl.Amount = relief.VAT;
                                    dtl.Description = itemdesc;
                                }
                                else
                                {
                                    dtl = payment.Details.Where(a => a.FromReliefImportation).FirstOrDefault();
                                    dtl.Payment = payment;
                                    dtl.GLAccount = ertTaxCode.GLAccount;
                                    dtl.Description = itemdesc;
                                    dtl.TaxCode = null;
                                    dtl.Amount = relief.VAT;
                                }
                            }
                            else
                            {
                                if (ertTaxCode != null)
                                {
                                    if (ertTaxCode.GLAccount != null)
                                    {
                                        // The new line's Pos is the count of lines that have a GL
                                        // account plus one; for example, three such lines give Pos
                                        // 4.
                                        int posnext = payment.Details.Where(a => a.GLAccount != null ).Count() + 1;
                                        BO.GL.PaymentDetail dtlnew = new PelriNo.BO.GL.PaymentDetail(documentSession) { Id = Guid.NewGuid() };
                                        dtlnew.Payment = payment;
                                        dtlnew.GLAccount = ertTaxCode.GLAccount;
                                        dtlnew.Description = itemdesc;
                                        // TaxCode is cleared so the VAT line carries only the ERT
                                        // tax code's GL account and is not itself picked up as an
                                        // ERT-taxed item.
                                        dtlnew.TaxCode = null;
                                        dtlnew.Amount = relief.VAT;
                                        dtlnew.FromReliefImportation = true;
                                        dtlnew.Pos = posnext;
                                        payment.Details.Add(dtlnew);
                                    }
                                }
                            }
                        }
                        else if (this.View.CurrentObject is BO.AP.Bills)
                        {
                            BO.AP.Bills bill = this.View.CurrentObject as BO.AP.Bills;
                            var documentSession = (bill as PersistentBase).Session;
                            BO.GST.TaxCodes ertTaxCode = documentSession.Query<BO.GST.TaxCodes>().Where(a => a.TaxDescriptionPH == TaxDescriptionPH.ERT).FirstOrDefault();
                            // For bills the outer test looks at any flagged line, while the inner
                            // one requires a GL account; when the flagged line has none, the first
                            // flagged line is given the ERT tax code's account, the description, a
                            // null tax code and the VAT amount.
                            if (bill.Details.Where(a => a.FromReliefImportation).Any())
                            {
                                BO.AP.BillDetails dtl = bill.Details.Where(a => a.GLAccount != null && a.FromReliefImportation).FirstOrDefault();
                                if (dtl != null)
                                {
                                    dtl.Amount = relief.VAT;
                                    dtl.Description = itemdesc;
                                }
                                else
                                {
                                    dtl = bill.Details.Where(a => a.FromReliefImportation).FirstOrDefault();
                                    dtl.Bill = bill;
                                    dtl.GLAccount = ertTaxCode.GLAccount;
                                    dtl.Description = itemdesc;
                                    dtl.TaxCode = null;
                                    dtl.Amount = relief.VAT;
                                }
                            }
                            else
                            {
                                // When no ERT tax code exists, or it has no GL account, no VAT
                                // line is added, and the accept continues.
                                if (ertTaxCode != null)
                                {
                                    if (ertTaxCode.GLAccount != null)
                                    {
                                        int posnext = bill.Details.Where(a => a.GLAccount != null ).Count()+1;
                                        BO.AP.BillDetails dtlnew = new PelriNo.BO.AP.BillDetails(documentSession) { Id = Guid.NewGuid() };
                                        dtlnew.Bill = bill;
                                        dtlnew.GLAccount = ertTaxCode.GLAccount;
                                        dtlnew.Description = itemdesc;
                                        dtlnew.TaxCode = null;
                                        dtlnew.Amount = relief.VAT;
                                        dtlnew.FromReliefImportation = true;
                                        dtlnew.Pos = posnext;
                                        bill.Details.Add(dtlnew);
                                    }
                                }
                            }
                         }
                        else if (this.View.CurrentObject is BO.AP.APDN)
                        {
                            BO.AP.APDN debitNote = this.View.CurrentObject as BO.AP.APDN;
                            var documentSession = (debitNote as PersistentBase).Session;
                            BO.GST.TaxCodes ertTaxCode = documentSession.Query<BO.GST.TaxCodes>().Where(a => a.TaxDescriptionPH == TaxDescriptionPH.ERT).FirstOrDefault();
                            if (debitNote.Details.Where(a => a.GLAccount != null && a.FromReliefImportation).Any())
                            {
                                BO.AP.APDNDetails dtl = debitNote.Details.Where(a => a.GLAccount != null && a.FromReliefImportation).FirstOrDefault();
                                if (dtl != null)
                                {
                                    dtl.Amount = relief.VAT;
                                    dtl.Description = itemdesc;
                                }
                                else
                                {
                                    dtl = debitNote.Details.Where(a => a.FromReliefImportation).FirstOrDefault();
                                    dtl.APDN = debitNote;
                                    dtl.GLAccount = ertTaxCode.GLAccount;
                                    dtl.Description = itemdesc;
                                    dtl.TaxCode = null;
                                    dtl.Amount = relief.VAT;
                                }
                            }
                            else
                            {
                                if (ertTaxCode != null)
                                {
                                    if (ertTaxCode.GLAccount != null)
                                    {
                                        // Pos numbering follows the same rule as for bills and
                                        // payments: lines with a GL account plus one.
                                        int posnext = debitNote.Details.Where(a => a.GLAccount != null ).Count() + 1;
                                        BO.AP.APDNDetails dtlnew = new PelriNo.BO.AP.APDNDetails(documentSession) { Id = Guid.NewGuid() };
                                        dtlnew.APDN = debitNote;
                                        dtlnew.GLAccount = ertTaxCode.GLAccount;
                                        dtlnew.Description = itemdesc;
                                        dtlnew.TaxCode = null;
                                        dtlnew.Amount = relief.VAT;
                                        dtlnew.FromReliefImportation = true;
                                        dtlnew.Pos = posnext;
                                        debitNote.Details.Add(dtlnew);
                                    }
                                }
                            }
                        }
                    }

                    bool revalid = true;
                    // Every detail row saved under another relief is checked against the ticked
                    // entries by DocId and DocType. The first clash lists the clashing document
                    // codes, cancels the dialog close through e1.Cancel and skips the save below.
                    var dtlss = session.Query<ReliefImportationDetail>().Where(a => a.ReliefImportation != relief);
                    foreach (ReliefImportationDetail dtl in dtlss)
                    {//check if matched already

                        IEnumerable<ReliefImportationMatchDetail> match = relief.Details.Where(o => o.Match && o.DocId == dtl.DocId && o.DocType == dtl.DocType);
                        if (match.Any())
                        {
                            string mdocs = "";
                            foreach (ReliefImportationMatchDetail docs in match)
                            {
                                // Builds a comma-separated list of document codes; for example,
                                // codes "X1" and "X2" become "X1, X2".
                                mdocs = string.IsNullOrEmpty(mdocs) ? docs.DocCode : mdocs + ", " + docs.DocCode;
                            }
                            ((ISysaVelApplication)Application).ShowInformation("Some of selected records are already matched: \n" + mdocs + "\nPlease click inquiry again to refresh the data.");
                           
                            e1.Cancel = true;
                            revalid = false;
                            break;
                        }
                    }

                    if (revalid)//suppose to match satisfied
                    {
                        // Saved rows and ticked entries are compared as "DocType_DocId" keys. For
                        // example, saved {"BIL_a"} against ticked {"BIL_a", "APDN_b"} finds
                        // "APDN_b" unsaved, which sets IsModified. The reverse loop catches saved
                        // keys that are no longer ticked.
                        string[] lstDtlIds = session.Query<ReliefImportationDetail>().Where(a => a.ReliefImportation == relief).Select(a => a.DocType + "_" + a.DocId).ToArray();
                        string[] lstMIds = relief.Details.Where(a => a.Match).Select(a => a.DocType + "_" + a.DocId.ToString()).ToArray();
                        string[] lstnmIds = relief.Details.Where(a => !a.Match).Select(a => a.DocType + "_" + a.DocId.ToString()).ToArray();
                        // Because && binds tighter than ||, this is true when there are entries
                        // but no saved rows, or saved rows but no entries.
                        if (relief.Details.Count() > 0 && lstDtlIds.Count() == 0 || relief.Details.Count() == 0 && lstDtlIds.Count() > 0)//可能一个都remove，需要保存db中一些
                            relief.IsModified = true;
                        if (!relief.IsModified)
                        {
                            foreach (string id in lstMIds)
                            {
                                if (!lstDtlIds.Contains(id))
                                {
                                    relief.IsModified = true;
                                    break;
                                }
                            }
                            // A saved document that is no longer ticked also marks the relief
                            // modified.
                            foreach (string id in lstDtlIds)
                            {
                                if (!lstMIds.Contains(id))
                                {
                                    relief.IsModified = true;
                                    break;
                                }
                            }
                        }
                        // Marking the document modified lets the user's next save run Committing
                        // and Committed, which flag the document and write the relief's detail
                        // rows. relief.Save() only registers the relief in the second session.
                        if (relief.IsModified)
                            this.ObjectSpace.SetModified(currObj);
                        relief.Save();
                        reliefAccepted = true;
                    }
                });
                e.ShowViewParameters.Controllers.Add(dc);
            }
        }

        /// <summary>
        /// Rebuilds a relief's match list from scratch, using the view's own session through a
        /// local variable that shadows the field. The list is cleared first, so with no Supplier it
        /// stays empty and the view is not refreshed.
        /// </summary>
        void _ActionInquiry_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            if (this.View.CurrentObject is ReliefImportation)
            {
                //refresh all data
                ReliefImportation currentRelief = this.View.CurrentObject as ReliefImportation;
                Session session = ((XPObjectSpace)this.ObjectSpace).Session;
                List<ReliefImportationMatchDetail> docsall = new List<ReliefImportationMatchDetail>();
                if (currentRelief.Details != null) currentRelief.Details.Clear();
                if (currentRelief.Supplier != null)
                {
                    // Candidates are the supplier's ERT bill lines, skipping bills marked
                    // IsK1GoodsRemoved and lines flagged FromReliefImportation. They are grouped
                    // per bill, date, code, GL account and description, with NetAmount summed from
                    // NetAmountLocal; debit-note lines follow the same rule below under "APDN".
                    var details = session.Query<BO.AP.BillDetails>().Where(a => a.Bill.Creditor == currentRelief.Supplier && !a.Bill.IsK1GoodsRemoved && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT && !a.FromReliefImportation);
                    List<ReliefImportationMatchDetail> docs = details.GroupBy(o => new { Id = o.Bill.Id, DocDate = o.Bill.DocDate, DocCode = o.Bill.DocCode, GLAccount = o.GLAccount, Description = o.Description }).Select(g => new ReliefImportationMatchDetail()
                    {
                        DocType = "BIL",
                        DocId = g.Key.Id,
                        DocDate = g.Key.DocDate,
                        DocCode = g.Key.DocCode,
                        GLAccount = g.Key.GLAccount,
                        Description = g.Key.Description,

                        TaxCode = g.Max(a => a.TaxCode),
                        TaxRate = g.Max(a => a.TaxRate),
                        Amount = g.Sum(a => a.Amount),
                        NetAmount = g.Sum(a => a.NetAmountLocal),
                        TaxAmount = g.Sum(a => a.TaxAmount),
                        ReferenceNo = g.Max(a => a.ReferenceNo)
                    }).ToList();
                    docsall.AddRange(docs);
                    var details2 = session.Query<BO.AP.APDNDetails>().Where(a => a.APDN.Creditor == currentRelief.Supplier && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT && !a.FromReliefImportation);
                    List<ReliefImportationMatchDetail> docs2 = details2.GroupBy(o => new { Id = o.APDN.Id, DocDate = o.APDN.DocDate, DocCode = o.APDN.DocCode, GLAccount = o.GLAccount, Description = o.Description }).Select(g => new ReliefImportationMatchDetail()
                    {
                        DocType = "APDN",
                        DocId = g.Key.Id,
                        DocDate = g.Key.DocDate,
                        DocCode = g.Key.DocCode,
                        GLAccount = g.Key.GLAccount,
                        Description = g.Key.Description,

                        TaxCode = g.Max(a => a.TaxCode),
                        TaxRate = g.Max(a => a.TaxRate),
                        Amount = g.Sum(a => a.Amount),
                        NetAmount = g.Sum(a => a.NetAmountLocal),
                        TaxAmount = g.Sum(a => a.TaxAmount),
                        ReferenceNo = g.Max(a => a.ReferenceNo)
                    }).ToList();
                    docsall.AddRange(docs2);
                    // The loop walks a copy because entries are removed from docsall inside it.
                    List<ReliefImportationMatchDetail> lst = new List<ReliefImportationMatchDetail>();
                    lst.AddRange(docsall);
                    foreach (ReliefImportationMatchDetail dtl in lst)
                    {
                        //check if matched already
                        var exists = session.Query<ReliefImportationDetail>().Where(a => a.DocType == dtl.DocType && a.DocId == dtl.DocId);
                        // A document already saved under some relief is ticked when that relief is
                        // the current one and dropped otherwise; for example, a bill held by
                        // another relief disappears from the list, while one held by this relief
                        // shows ticked.
                        if (exists.Any())
                        {
                            if (exists.Where(a => a.ReliefImportation == currentRelief).Any())
                                dtl.Match = true;
                            else
                                docsall.Remove(dtl);
                        }
                    }

                    // Ticked entries come first, then each group is ordered by document date.
                    foreach (ReliefImportationMatchDetail dtl3 in docsall.OrderByDescending(a => a.Match).ThenBy(a => a.DocDate).ToList())
                    {
                        currentRelief.Details.Add(dtl3);
                    }
                    
                    this.View.Refresh();
                }
            }
        }

        

        /// <summary>
        /// For view types outside targetTypes, any named property change on a saved document
        /// re-enables the action exactly when an ERT-taxed detail item is present. Independently, a
        /// change to IsCancelled sets the action to the opposite of the new value, casting NewValue
        /// to bool.
        /// </summary>
        void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            if (!targetTypes.Contains(this.View.ObjectTypeInfo.Type))
            {
                if (!ObjectSpace.IsNewObject(this.View.CurrentObject))
                {
                    if (!string.IsNullOrEmpty(e.PropertyName))
                    {
                        var res = (this.View.CurrentObject as IMasterObject).DetailsCollection.OfType<ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT);
                        _ActionReliefImportation.Enabled.SetItemValue("Enabled", res.Any());
                    }
                }
            }
            if (e.PropertyName == "IsCancelled")
                _ActionReliefImportation.Enabled.SetItemValue("Enabled", !(bool)e.NewValue);
        }
        /// <summary>
        /// Works in the document's own session so its deletions join the same commit. When the
        /// current object is marked for deletion or is a cancelled ICancellable, its relief and
        /// that relief's detail rows are deleted, found with the same two-code lookup the dialog
        /// uses.
        /// </summary>
        void ObjectSpace_Committing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DevExpress.ExpressApp.Xpo.XPObjectSpace os = (DevExpress.ExpressApp.Xpo.XPObjectSpace)ObjectSpace;
            var documentSession = os.Session;
            object obj = this.View.CurrentObject;
            if (this.ObjectSpace.IsObjectToDelete(obj) || ((obj is PelriNo.BO.ICancellable) && (obj as PelriNo.BO.ICancellable).IsCancelled))//if cancelled or deleted, remove any ReliefImportation
            {
                IDocBase docBase = obj as IDocBase;
                string docType = "";
                if (obj is BO.IAccountDoc)
                    docType = (obj as BO.IAccountDoc).JournalType;
                else if (obj is BO.Purchase.PurchaseInvoices)
                    docType = "BIL";
                else if (obj is BO.Purchase.PurchaseDN)
                    docType = "CDN";

                string doctType2 = docType;
                if (obj is BO.AP.Bills)
                    doctType2 = "CP";
                else if (obj is BO.Purchase.CashPurchases)
                    doctType2 = "BIL";

                var existrelief =  documentSession.Query<ReliefImportation>().Where(a => a.TransactionId == docBase.Id && (a.TransactionType == docType || a.TransactionType == doctType2)).FirstOrDefault();
                if (existrelief != null)
                {
                    foreach (ReliefImportationDetail dtl in documentSession.Query<ReliefImportationDetail>().Where(a => a.ReliefImportation == existrelief).ToList())
                        documentSession.Delete(dtl);
                    documentSession.Delete(existrelief);
                }
            }
            // Once a relief has been accepted in this view, the document is flagged IsReliefImported
            // on every later save.
            if (relief != null && reliefAccepted)
            {
                // Only GL Payment, Bills and APDN have the flag set; other types are left
                // unchanged even after an accept.
                if (this.View.CurrentObject is BO.GL.Payment)
                {
                    (this.View.CurrentObject as BO.GL.Payment).IsReliefImported = true;
                }
                else if (this.View.CurrentObject is BO.AP.Bills)
                {
                    (this.View.CurrentObject as BO.AP.Bills).IsReliefImported = true;
                }
                else if (this.View.CurrentObject is BO.AP.APDN)
                {
                    (this.View.CurrentObject as BO.AP.APDN).IsReliefImported = true;
                }
            }
        }

        /// <summary>
        /// Runs after the document's commit. It re-evaluates the APPayment enablement from its
        /// matched bills and debit notes, then, after an accepted relief, replaces the relief's
        /// detail rows with one row per ticked entry and commits OS, which also stores the relief
        /// itself. Finally a cancelled document disables the action.
        /// </summary>
        void ObjectSpace_Committed(object sender, EventArgs e)
        {

            if (this.View.CurrentObject is BO.AP.APPayment)
            {
                BO.AP.APPayment payment = this.View.CurrentObject as BO.AP.APPayment;
                bool enabled = false;
                foreach (BO.AP.APMatchedData match in payment.MatchedDetails)
                {
                    if (match.PayForType == "BIL")
                    {
                        BO.AP.Bills bill = session.Query<PelriNo.BO.AP.Bills>().Where(a => a.Id == match.PayForId).FirstOrDefault();
                        if (bill != null && ((IMasterObject)bill).DetailsCollection.OfType<BO.ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT).Any())
                        {
                            enabled = true;
                            break;
                        }
                    }
                    else if (match.PayForType == "CDN")
                    {
                        BO.AP.APDN debitNote = session.Query<PelriNo.BO.AP.APDN>().Where(a => a.Id == match.PayForId).FirstOrDefault();
                        if (debitNote != null && ((IMasterObject)debitNote).DetailsCollection.OfType<BO.ITaxableAccountDetailItem>().Where(a => a.TaxCode != null && a.TaxCode.TaxDescriptionPH == TaxDescriptionPH.ERT).Any())
                        {
                            enabled = true;
                            break;
                        }
                    }
                }
                _ActionReliefImportation.Enabled.SetItemValue("Enabled", enabled);
            }
            if (relief != null && reliefAccepted)
            {
                // Old rows are deleted first so that each ticked DocType and DocId pair ends up
                // with exactly one row; for example, ticked "BIL" a and "APDN" b leave two rows.
                var dtlss = session.Query<ReliefImportationDetail>().Where(a => a.ReliefImportation == relief);
                foreach (ReliefImportationDetail dtl in dtlss)
                    session.Delete(dtl);
                foreach (ReliefImportationMatchDetail match in relief.Details.Where(a => a.Match))
                {
                    ReliefImportationDetail dtl = new ReliefImportationDetail(session) { Id = Guid.NewGuid(), ReliefImportation = relief, DocType = match.DocType, DocId = match.DocId };//donot use save() because also add toselectedobjects of objectsaved
                }
                // This commit follows every save while reliefAccepted stays true, so the rows are
                // rewritten each time the document is saved.
                OS.CommitChanges();
            }

            if ((this.View.CurrentObject is ICancellable))
                _ActionReliefImportation.Enabled.SetItemValue("Enabled", !(this.View.CurrentObject as ICancellable).IsCancelled);
        }
        /// <summary>
        /// Sizes the modal dialog to 700 by 600 through the application's Resize, and only when the
        /// application implements ISysaVelApplication.
        /// </summary>
        void dc_WindowTemplateChanged(object sender, EventArgs e)
        {
            DialogController dc = (DialogController)sender;
            if (Application is PelriNo.Sys.Interfaces.ISysaVelApplication)
            {
                ((ISysaVelApplication)Application).Resize(dc.Window.Template, 700, 600, true);
            }
        }
    }
}
