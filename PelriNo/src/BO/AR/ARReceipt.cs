/*
 * Records a debtor's payment receipt, stored in its parent's table, and links that payment to
 * matched (knocked-off) documents and to debtor deposits. The ARMatch helper is built lazily over
 * MatchedDetails. It is refreshed on load, on save and when the debtor changes, and it is
 * rematched when the local net total changes. When the receipt is a root object and not being
 * deleted, OnSaving clears matching for cancelled or bounced receipts, reconciles
 * DebtorDepositLinks with the stored links while adjusting each deposit's TransferredAmount, and
 * chooses a posting call according to service tax. After the base save it rebuilds GL transactions
 * for receipts that have a deposit, and OnDeleting removes matched data, receipt details and
 * deposit links. Several non-persistent boolean properties feed validation rules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Calculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.BO.AR
{
     // Amount, Debtor and GLAccount are locked while HasDeposit is true. The calculated members
     // derive every total from Amount, and tax is TotalAmount * 0. For a receipt of 100 at rate
     // 1.5, the subtotal, net and tax-exclusive totals are 100, their local values are 150, and
     // the tax total is 0.
     [SysaVelStarterPackModule("")]
     [SysaVelModule(ModuleValue.PelriNo)]
     [NavigationItem("AR")]
     [VisibleInReports(true)]
     [XafDisplayName("Receive Payments")]
     [ImageName("BO_Receipt")]
     [MapInheritance(MapInheritanceType.ParentTable)]
     [DefaultClassOptions]
     [SalesPermissions]
     [ManagerPermissions("Navigate;Read")]
     [ModelDefault("IsCloneable", "True")]
     [Appearance("HasDeposit_True", Enabled = false, Criteria = "HasDeposit = True",
          TargetItems = "Amount;Debtor;GLAccount")]
     [CalculatedMember("TotalAmount", typeof(CurrencyCalculator), "Amount")]
     [CalculatedMember("TotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
     [CalculatedMember("TaxExclusiveTotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
     [CalculatedMember("TaxExclusiveTotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
     [CalculatedMember("SubtotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
     [CalculatedMember("SubtotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
     [CalculatedMember("TaxTotalAmount", typeof(CurrencyCalculator), "TotalAmount * 0")]
     [CalculatedMember("TaxTotalAmountLocal", typeof(CurrencyCalculator), "TaxTotalAmount * CurrencyRate")]
     [CalculatedMember("NetTotalAmount", typeof(CurrencyCalculator), "TotalAmount")]
     [CalculatedMember("NetTotalAmountLocal", typeof(CurrencyCalculator), "TotalAmount * CurrencyRate")]
     [CalculatedMember("CostLocal", typeof(CurrencyCalculator), "Cost * CurrencyRate")]
     [OnlineVideo(typeof(ARReceipt))]
     public class ARReceipt : Receipt, IAdvancePayment, IPayment, IKnockoffObject,
          IPostDatedCheque, IGLPostingFromAccount, IARKnockoffPayment, IKnockoffPayment, ISupportGroupFooter,
          IAuditDataItemCreated, IWTaxDate
     {
          // Backing fields for Cost and CostLocal. CostLocal is also declared on the class as a
          // calculated member equal to Cost * CurrencyRate.
          private decimal fCost;
          private decimal fCostLocal;

          public ARReceipt(Session session) : base(session)
          {
               // Set in the constructor, so every instance built with a session requires a debtor.
               IsDebtorRequired = true;
          }

          public override void AfterConstruction()
          {
               // New receipts start with PaymentReceiptInfo cleared and WTaxDate equal to the
               // document date. Later DocDate changes keep WTaxDate in step through OnChanged.
               base.AfterConstruction();
               PaymentReceiptInfo = null;
               WTaxDate = DocDate;
          }

          // Alias of TotalAmount: reads and writes go straight through. Setting Amount to 250
          // makes TotalAmount 250, and the subtotal and net totals follow through the calculated
          // members.
          [PersistentAlias("TotalAmount")]
          [ExcelTemplateMember]
          [EditorAlias("SysaVelPayAllEditor")]
          public decimal Amount
          {
               get => TotalAmount;
               set => TotalAmount = value;
          }

          [VisibleInListView(false)]
          [ModelDefault("DisplayFormat", "#,###,###,##0.00;(#,###,###,##0.00); ")]
          [ExcelTemplateMember]
          [ImmediatePostData]
          public decimal Cost
          {
               get => fCost;
               // ImmediatePostData makes the UI post an edit at once, so values derived from Cost,
               // such as CostLocal, refresh without waiting for focus to move.
               set => SetPropertyValue(nameof(Cost), ref fCost, value);
          }

          [VisibleInDetailView(false)]
          [VisibleInListView(false)]
          public decimal CostLocal
          {
               get => fCostLocal;
               set => SetPropertyValue(nameof(CostLocal), ref fCostLocal, value);
          }

          // Cached knock-off helper that stays null until ARMatch is first read. OnSaved, OnLoaded
          // and OnChanged test it for null, so they refresh it without forcing its creation.
          private ARKnockoff _ARMatch;

          protected override void OnSaved()
          {
               // Refreshes the matching view after a save, so the helper shows the data just
               // written.
               if (_ARMatch != null) _ARMatch.RefreshData();
               base.OnSaved();
          }

          protected override void OnSaving()
          {
               // Skipped for objects marked deleted, where OnDeleting does the cleanup, and
               // whenever ObjectSpaceHelper.IsRoot reports false.
               if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
               {
                    // A cancelled or bounced receipt must not stay matched. Each knock-off item is
                    // cleared, and the ARMatchedData rows carrying this payment's Id are deleted.
                    if (IsCancelled || IsBouncedCheque)
                    {
                         //set cancel to those items which are already linked to SI
                         foreach (var knockitem in ARMatch.KnockoffItems) knockitem.ClearMatch(); // for Cancelation

                         //delete the matching data
                         var matcheddatalist = new XPCollection<ARMatchedData>(Session,
                              new BinaryOperator("PaymentId", this.Id));
                         // When the country code is PH and the receipt is cancelled, the rows are
                         // flagged IsCancelled before they are deleted.
                         if (GlobalData.CountryCode == "PH" && IsCancelled)
                              foreach (var mdata in matcheddatalist)
                                   mdata.IsCancelled = IsCancelled;
                         Session.Delete(matcheddatalist);

                         //delete new ARMatchedData
                         var objsToSave = Session.GetObjectsToSave().OfType<ARMatchedData>();
                         // Rows still waiting to be saved in this session are also scanned, and
                         // those with this PaymentId are deleted. ToList takes a snapshot first,
                         // so deleting does not disturb the enumeration.
                         foreach (var o in objsToSave.ToList())
                              if (o.PaymentId == this.Id)
                              {
                                   if (GlobalData.CountryCode == "PH" && IsCancelled)
                                        o.IsCancelled = IsCancelled;
                                   Session.Delete(o);
                              }
                    }

                    // Entered when the receipt has a deposit, or when it has none but links are
                    // present in the in-memory DebtorDepositLinks list.
                    if (HasDeposit || !HasDeposit && DebtorDepositLinks.Count() > 0)
                    {
                         if (IsCancelled)
                         {
                              // On cancellation, every stored link for this receipt gives its
                              // amount back. A deposit with TransferredAmount 500 and a link of
                              // 200 drops to 300. The links are then deleted, the list is emptied
                              // and HasDeposit is cleared.
                              var deposits = new XPCollection<DebtorDepositLink>(Session,
                                   new BinaryOperator("ARReceipt", Id));
                              foreach (var deposit in deposits)
                              {
                                   var depositSuggest = Session.Query<DebtorDeposits>()
                                        .Where(a => a.Id == deposit.Deposit.Id).FirstOrDefault();
                                   depositSuggest.TransferredAmount -= deposit.DepositAmount;
                              }

                              DebtorDepositLinks = new List<DebtorDepositLink>();
                              Session.Delete(deposits);
                              HasDeposit = false;
                         }
                         else
                         {
                              // Otherwise each in-memory link is reconciled with the stored link
                              // for the same deposit and this receipt. This keeps each deposit's
                              // TransferredAmount in line with the current link amounts.
                              if (DebtorDepositLinks.Count() > 0)
                              {
                                   foreach (var dtl in DebtorDepositLinks)
                                   {
                                        var changedddl = Session.Query<DebtorDepositLink>()
                                             .Where(o => o.Deposit.Id == dtl.Deposit.Id && o.ARReceipt != null && o.ARReceipt.Id == Id)
                                             .SingleOrDefault();
                                        // When no stored link exists, a new one is created only
                                        // for a positive amount, and that amount is added to the
                                        // deposit's TransferredAmount. A zero amount creates
                                        // nothing.
                                        if (changedddl == null)
                                        {
                                             if (dtl.DepositAmount > 0)
                                             {
                                                  changedddl = new DebtorDepositLink(Session);
                                                  changedddl.ARReceipt = this;
                                                  changedddl.Deposit = Session.Query<DebtorDeposits>()
                                                       .Where(a => a.Id == dtl.Deposit.Id).FirstOrDefault();
                                                  changedddl.DepositAmount = dtl.DepositAmount;
                                                  changedddl.DepositAmountLocal = dtl.DepositAmountLocal;
                                                  changedddl.Deposit.TransferredAmount += changedddl.DepositAmount;
                                             }
                                        }
                                        else
                                        {
                                             if (dtl.DepositAmount == 0 && changedddl.ARReceipt == null)
                                             {
                                                  changedddl.Deposit.TransferredAmount -= changedddl.DepositAmount;
                                                  changedddl.Delete();
                                             }
                                             else if (dtl.DepositAmount == 0 && changedddl.ARReceipt != null)
                                             {
                                                  // A stored link whose new amount is zero is detached
                                                  // from the receipt. Its old amount is returned to
                                                  // the deposit, and its amounts are set to zero.
                                                  changedddl.ARReceipt = null;
                                                  changedddl.Deposit.TransferredAmount -= changedddl.DepositAmount;
                                                  changedddl.DepositAmount = dtl.DepositAmount;
                                                  changedddl.DepositAmountLocal = dtl.DepositAmountLocal;
                                             }
                                             else
                                             {
                                                  // Example: an old link of 200 and a new amount of
                                                  // 350 on a deposit at 500 gives 300 after the
                                                  // subtraction and 650 after the addition.
                                                  changedddl.ARReceipt = this;
                                                  changedddl.Deposit.TransferredAmount -= changedddl.DepositAmount;
                                                  changedddl.DepositAmount = dtl.DepositAmount;
                                                  changedddl.DepositAmountLocal = dtl.DepositAmountLocal;
                                                  // The previous amount of an existing link is
                                                  // subtracted before the new amount is added, so
                                                  // TransferredAmount reflects only the current amount.
                                                  changedddl.Deposit.TransferredAmount += changedddl.DepositAmount;
                                             }
                                        }
                                   }

                                   // Recomputed from the in-memory list: true only if some link
                                   // still carries a positive amount.
                                   HasDeposit = DebtorDepositLinks.Where(a => a.DepositAmount > 0).Count() > 0;
                              }
                         }
                    }

                    // True when any matched knock-off item pays a document that implements
                    // IServiceTaxAccountDoc and reports service tax. This flag selects which of
                    // the two InheritanceHelper posting calls runs.
                    var hasVat = ARMatch.KnockoffItems.FirstOrDefault(
                         o => o.Match && o.PayFor.Doc is IServiceTaxAccountDoc doc && doc.HasServiceTax()) != null;

                    if (hasVat)
                         InheritanceHelper.PostServiceTaxARReceiptToReceipt(this);
                    else
                         InheritanceHelper.PostARReceiptToReceipt(this);
               }

               // Runs on every save, including non-root and deleted objects, so TransferredDeposit
               // takes whatever HasDeposit holds after the steps above.
               TransferredDeposit = HasDeposit;

               base.OnSaving();
               // After the base save, a receipt with a deposit has its GL postings for this Id
               // cleaned up and rebuilt. There is one line per deposit link against that deposit's
               // Deposit account, plus the receipt's Details.
               if (HasDeposit)
               {
                    var pi = (IAccountDoc)this;

                    GLPostingHelper.CleanUp(Session, pi.Id);

                    var accountDetailItems = new List<IAccountDetailItem>();
                    // If the in-memory list is empty, for example after the reset at the end of an
                    // earlier pass, the stored links for this receipt are reloaded.
                    if (DebtorDepositLinks.Count() == 0)
                         DebtorDepositLinks = Session.Query<DebtorDepositLink>()
                              .Where(a => a.ARReceipt.Id == Id).ToList();

                    if (DebtorDepositLinks.Count() > 0)
                    {
                         foreach (var dtl in DebtorDepositLinks)
                         {
                              var i = new AccountDetailItem(Id)
                              {
                                   GLAccount = Session.Query<DebtorDeposits>().Where(a => a.Id == dtl.Deposit.Id)
                                        .FirstOrDefault().Deposit,
                                   Doc = pi
                              };
                              // Amounts are negated, so a link of 200 (300 local) becomes a line
                              // of -200 and -300. Contains relies on AccountDetailItem equality to
                              // skip a line already in the list.
                              i.SetAmount(-dtl.DepositAmount, -dtl.DepositAmountLocal);
                              if (!accountDetailItems.Contains(i))
                                   accountDetailItems.Add(i);
                         }

                         accountDetailItems.AddRange(Details);
                         // GL transactions are created only when at least one line exists. The
                         // list is then reset, so a later save reloads the links from storage.
                         if (accountDetailItems.Count > 0)
                              GLTransactionHelper.CreateGLTransactions(Session, pi, accountDetailItems);
                         DebtorDepositLinks = new List<DebtorDepositLink>();
                    }
               }
          }

          protected override void OnLoaded()
          {
               // Refreshes the helper after loading only if it already exists. Otherwise the first
               // read of ARMatch builds and refreshes it.
               if (_ARMatch != null) _ARMatch.RefreshData();
               base.OnLoaded();
          }

          protected override void OnDeleting()
          {
               // Deletes every ARMatchedData row for this payment together with its
               // ARMatchedDetailData children, children first. It then deletes the ReceiptDetail
               // rows whose Receipt is this receipt.
               var matcheddatalist = new XPCollection<ARMatchedData>(Session,
                    new BinaryOperator("PaymentId", this.Id));
               foreach (var match in matcheddatalist)
               {
                    var matchedd = new XPCollection<ARMatchedDetailData>(Session,
                         new BinaryOperator("ARMatchedData", match.Id));
                    Session.Delete(matchedd);
               }

               Session.Delete(matcheddatalist);

               var matcheddetaillist = new XPCollection<ReceiptDetail>(Session, new BinaryOperator("Receipt", this.Id));
               Session.Delete(matcheddetaillist);

               // Deposit links are unwound the same way as on cancellation. Each stored link's
               // amount is subtracted from its deposit's TransferredAmount, then the links are
               // deleted and HasDeposit is cleared.
               if (HasDeposit || DebtorDepositLinks.Count() > 0)
               {
                    var deposits = new XPCollection<DebtorDepositLink>(Session, new BinaryOperator("ARReceipt", Id));
                    foreach (var deposit in deposits)
                    {
                         var depositSuggest = Session.Query<DebtorDeposits>().Where(a => a.Id == deposit.Deposit.Id)
                              .FirstOrDefault();
                         depositSuggest.TransferredAmount -= deposit.DepositAmount;
                    }

                    Session.Delete(deposits);
                    HasDeposit = false;
               }

               base.OnDeleting();
          }

          protected override void OnChanged(string propertyName, object oldValue, object newValue)
          {
               // Base handling runs first, then the changed property selects one branch; the sync
               // and criteria steps at the end run for every property.
               base.OnChanged(propertyName, oldValue, newValue);
               if (propertyName == nameof(Debtor))
               {
                    // Setting the debtor to null leaves ReceivedFrom unchanged. The early return
                    // also skips the SyncMatchedData and criteria steps at the end.
                    if (Debtor == null) return;
                    ReceivedFrom = Debtor.CompanyName;
                    if (_ARMatch != null) _ARMatch.RefreshData();
               }
               else if (propertyName == "NetTotalAmountLocal")
               {
                    // A change in the local net total rematches all knock-off items and signals
                    // UnmatchAmount so its calculated value refreshes.
                    ARMatch.RematchAll();
                    RaisePropertyChangedEvent("UnmatchAmount");
               }
               else if (propertyName == nameof(DocDate))
               {
                    // WTaxDate tracks DocDate. For saved receipts in a foreign currency, matched
                    // rows of this payment whose PaymentLocal differs from PayForAmountLocal have
                    // their ForexPostingDate moved to the new date.
                    WTaxDate = DocDate;
                    if (!Session.IsNewObject(this))
                         if (Currency != null && Currency.IsForeign)
                         {
                              var arMatched = Session.QueryInTransaction<ARMatchedData>()
                                   .Where(o => o.PaymentId == Id && o.PaymentLocal != o.PayForAmountLocal)
                                   .ToArray();
                              foreach (var matched in arMatched) matched.ForexPostingDate = DocDate;
                         }
               }
               else if (propertyName == "UseMultiPayment")
               {
                    // Switching UseMultiPayment resets the receiving account and the bank charges.
                    ResetReceiveAccount();
               }

               if (_ARMatch != null)
               {
                    // Changes to Id, DocCode or DocDate are passed to the existing knock-off
                    // helper through SyncMatchedData.
                    if (propertyName == nameof(Id) || propertyName == nameof(DocCode) || propertyName == nameof(DocDate))
                         _ARMatch.SyncMatchedData();
               }

               // When Id changes, the MatchedDetails collection is re-filtered to rows whose
               // PaymentId equals the new Id.
               if (propertyName == nameof(Id)) ((XPBaseCollection)MatchedDetails).Criteria =
                    new BinaryOperator("PaymentId", this.Id);
          }

          private void ResetReceiveAccount()
          {
               // With multi-payment, the single GLAccount is cleared and any bank charges object
               // is deleted. Otherwise GLAccount takes the account that
               // DefaultInterfaceAccounts.GetDIA returns for CashFromCashSales, and existing bank
               // charges adopt the receipt's currency and rate.
               if (UseMultiPayment)
               {
                    GLAccount = null;
                    if (BankCharges != null)
                         Session.Delete(BankCharges);
                    BankCharges = null;
               }
               else
               {
                    GLAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashSales, Session);
                    if (BankCharges != null)
                    {
                         BankCharges.Currency = Currency;
                         BankCharges.CurrencyRate = CurrencyRate;
                    }
               }
          }

          [EditorAlias("DetailProperty")]
          [NonPersistent]
          [VisibleInListView(false)]
          [VisibleInDetailView(false)]
          public ARKnockoff ARMatch
          {
               get
               {
                    // Built on the first read from this receipt and MatchedDetails, then refreshed
                    // once. Later reads return the same instance.
                    if (_ARMatch == null)
                    {
                         _ARMatch = new ARKnockoff(this, MatchedDetails);
                         _ARMatch.RefreshData();
                    }

                    return _ARMatch;
               }
          }

          // Calculated as NetTotalAmount minus MatchedAmount and recalculated when NetTotalAmount
          // changes. A net total of 1,000 with 600 matched shows 400.
          [ImmediatePostData]
          [XafDisplayName("Unmatched Amount")]
          [VisibleInListView(false)]
          [CalculatedValue(typeof(CurrencyCalculator), "NetTotalAmount - MatchedAmount",
               Dependencies = "NetTotalAmount")]
          [ModelDefault("AllowEdit", "false")]
          public decimal UnmatchAmount
          {
               get => _UnmatchAmount;
               set => SetPropertyValue("UnmatchAmount", ref _UnmatchAmount, value);
          }

          private decimal _UnmatchAmount;
          private decimal _TotalWtaxAmount;

          // Read-only in the UI and tied to the WithholdingTax module through its member
          // attribute.
          [SysaVelModule2Member(ModuleValue2.WithholdingTax)]
          [VisibleInListView(false)]
          [ImmediatePostData]
          [ModelDefault("AllowEdit", "false")]
          public decimal TotalWtaxAmount
          {
               get => _TotalWtaxAmount;
               set => SetPropertyValue("TotalWtaxAmount", ref _TotalWtaxAmount, value);
          }

          [NonPersistent]
          [RuleFromBoolProperty(CustomMessageTemplate =
               "Receipt is already knocked-off. Cancel this receipt will clear all knock-off items",
               ResultType = ValidationResultType.Warning)]
          [Browsable(false)]
          public bool IsCancelMatched
          {
               // Returns false, which raises the warning, only when the receipt is cancelled and
               // some knock-off item has a positive Payment. Receipts that are not cancelled
               // always pass.
               get
               {
                    if (IsCancelled)
                    {
                         var detailRows = ARMatch.KnockoffItems.Where(o => o.Payment > 0).FirstOrDefault();
                         return detailRows == null ? true : false;
                    }

                    return true;
               }
          }

          [NonPersistent]
          [RuleFromBoolProperty(CustomMessageTemplate =
               "Receipt is already knocked-off. Set as bounced cheque will clear all knock-off items",
               ResultType = ValidationResultType.Warning)]
          [Browsable(false)]
          public bool IsBouncedChequeMatched
          {
               // The same test as IsCancelMatched, driven by IsBouncedCheque instead of
               // IsCancelled.
               get
               {
                    if (IsBouncedCheque)
                    {
                         var detailRows = ARMatch.KnockoffItems.Where(o => o.Payment > 0).FirstOrDefault();
                         return detailRows == null ? true : false;
                    }

                    return true;
               }
          }

          [NonPersistent]
          [RuleFromBoolProperty(CustomMessageTemplate = "Amount is less than total WTax Amount.",
               ResultType = ValidationResultType.Error)]
          [Browsable(false)]
          public bool IsAmountSmallerThanWTax
          {
               get
               {
                    // Checked only when the WithholdingTax professional module is enabled and the
                    // country code is PH, for receipts that are not cancelled and have a positive
                    // Amount. An Amount of 90 against paid items whose PayForWTaxAmount sums to
                    // 100 fails with the error, while 100 or more passes.
                    if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.WithholdingTax, ModuleType.Professional) &&
                        GlobalData.CountryCode == "PH")
                         if (!IsCancelled && Amount > 0)
                         {
                              var totalWTax = ARMatch.KnockoffItems.Where(o => o.Payment > 0)
                                   .Sum(m => m.PayForWTaxAmount);
                              return Amount < totalWTax ? false : true;
                         }

                    return true;
               }
          }

          #region Overrides

          // Adds nothing beyond the base collection of GL posting items.
          protected override void CollectGLPostingItems(CollectGLPostingItemsArguments args)
          {
               base.CollectGLPostingItems(args);
          }

          #endregion

          IAccountDoc IKnockoffObject.Doc => this;

          GLAccount IKnockoffObject.KnockoffAccount => Debtor?.GLAccount;

          Guid IKnockoffObject.KnockoffRefId => Id;

          // The knock-off amount is the total net of withholding tax. A TotalAmount of 1,000 with
          // WTaxTotalAmount 20 gives 980, and the local amounts work the same way.
          decimal IKnockoffObject.Amount => TotalAmount - WTaxTotalAmount;

          decimal IKnockoffObject.AmountLocal => TotalAmountLocal - WTaxTotalAmountLocal;

          // Sets the receipt total, then rematches the knock-off items against the new amount.
          void IAdvancePayment.SetTotal(decimal total)
          {
               Amount = total;
               ARMatch.RematchAll();
          }

          // GL postings start from the debtor's account when a debtor is set, and fall back to the
          // receipt's GLAccount otherwise.
          GLAccount IGLPostingFromAccount.FromAccount => Debtor != null ? Debtor.GLAccount : GLAccount;

          Knockoff IKnockoffPayment.KnockoffObj => ARMatch;

          void IAuditDataItemCreated.OnAuditDataItemCreated(AuditDataItemCreatedEventArgs e)
          {
               // Audit entries for the Details member are cancelled, so changes to it are not
               // recorded.
               if (e.Item.MemberInfo?.Name == "Details") e.Cancel = true;
          }

          // Starts empty. OnSaving reads it to reconcile the stored links, and replaces it with a
          // new empty list after a cancellation or after the GL rebuild.
          private List<DebtorDepositLink> _DebtorDepositLinks = new List<DebtorDepositLink>();

          public List<DebtorDepositLink> DebtorDepositLinks
          {
               get => _DebtorDepositLinks;
               set => SetPropertyValue("DebtorDepositLinks", ref _DebtorDepositLinks, value);
          }

          private bool _HasDeposit = false;

          [VisibleInListView(false)]
          [VisibleInDetailView(false)]
          [ModelDefault("AllowEdit", "false")]
          public bool HasDeposit
          {
               // Reads as false whenever the SalesDeposit professional module is off, whatever
               // value is stored. Branches keyed only on HasDeposit, such as the GL rebuild after
               // save, are then skipped.
               get
               {
                    if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue.SalesDeposit, ModuleType.Professional))
                         return _HasDeposit;
                    return false;
               }
               set => SetPropertyValue("HasDeposit", ref _HasDeposit, value);
          }

          private DateTime _WTaxDate;
          // Stored as a date column, checked against posting periods and not copied when cloning.
          // AfterConstruction and DocDate changes set it.
          [DbType("date")]
          [VisibleInListView(false)]
          [VisibleInDetailView(false)]
          [ExcelTemplateMember]
          [RulePostingPeriod]
          [NonCloneable]
          [SysaVelMultipleModuleMemberAttribute(ModuleValue2.WithholdingTax, ModuleValue2.WithholdingVat)]

          public DateTime WTaxDate
          {
               get => _WTaxDate;
               set => SetPropertyValue(nameof(WTaxDate), ref _WTaxDate, value);
          }

          [NonPersistent]
          [Browsable(false)]
          public bool HasWVat
          {
               // True when any matched detail has at least one ARMatchedDataByWVat entry. It sets
               // the target criteria of the IsBIRGovernment rule.
               get { return MatchedDetails.Where(a => a.ARMatchedDataByWVat.Count() > 0).Any(); }
          }

          [NonPersistent]
          [Browsable(false)]
          [RuleFromBoolProperty(TargetContextIDs = "Save", TargetCriteria = "HasWVat = True",
               CustomMessageTemplate = "Witbholding VAT Amount is reflected but Customer BIR Classification is not categorized as 'Government'.",
               ResultType = ValidationResultType.Warning)]

          public bool IsBIRGovernment
          {
               get
               {
                    // Passes only when the debtor's BIRClassification has WACate equal to
                    // Government. A missing debtor or classification yields false, which raises
                    // the warning on save whenever HasWVat is true.
                    if (Debtor != null)
                    {
                         return Debtor.BIRClassification?.WACate == WithholdingAgentCategory.Government;

                    }

                    return false;
               }
          }
     }
}
