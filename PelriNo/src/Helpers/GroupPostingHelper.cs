/*
 * Turns a document's detail lines into summarised general-ledger posting lines. Each of the seven
 * methods picks candidate keys from lines that have a GL account and a non-zero amount. For each
 * new combination of posting settings it builds one output item whose amounts are the sums over
 * every input line with those settings. Text fields are joined, cleared of blanks and repeats, and
 * cut to fixed lengths. IsPostDatedCheque always comes from the first input line. The class has no
 * fields, so calls need no order; the methods differ only in the settings that form the key and in
 * the amounts and texts they carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.WTax;
using PelriNo.Common;
using PelriNo.Interfaces;

namespace PelriNo.Helpers {
    /// <summary>
    /// Each method here folds document lines into one posting line per distinct set of posting
    /// settings. Amounts are summed, and the text fields are merged and cut to 250, 50 or 100
    /// characters. A null or empty input returns an empty list and never throws.
    /// </summary>
    internal static class GroupPostingHelper {
        /// <summary>
        /// fromAccount, when not empty, is put first in every merged Description, and is left out
        /// if a line already carries exactly that text.
        /// </summary>
        internal static IList<IAccountDetailItem> GroupWTaxDetailItems<T>(string fromAccount, IEnumerable<T> items)
                where T : ITaxableAccountDetailItem, IWTax {
            // iitems is the list handed back. The posted list further down holds the same objects
            // typed as WTaxAccountDetailItem, so the skip test can read their tax and withholding
            // fields directly.
            var iitems = new List<IAccountDetailItem>();
            // Count() walks the whole sequence just to test for emptiness. items is read again by
            // FirstOrDefault, by the grouping query and by each group's filter, so it must yield
            // the same lines on every pass.
            if (items == null || items.Count() == 0)
                return iitems;
            // Only the first line decides whether Reason is merged and which IsPostDatedCheque
            // value every output line gets. Mixed inputs follow that first line.
            var firstItem = items.FirstOrDefault();
            // Lines with no GLAccount, or with both TaxAmount and NetAmount at zero, cannot start
            // a group. Id is part of the key, so each Id gives its own candidate key.
            var refItems = from o in items
                           where o.GLAccount != null && (o.TaxAmount != 0 || o.NetAmount != 0)
                           group o by new { o.Id, o.GLAccount, o.Project, o.Department, o.CostCentre, o.TaxCode, o.TaxRate, o.IsTaxInclusive, o.TaxClass, o.TaxClassValue, o.WTaxCode, o.WTaxRate } into g select g.Key;
            // posted holds the lines built so far, so a repeated key is skipped. The check ignores
            // Id, so lines from several Ids with the same settings fold into the first one met,
            // and that line keeps the first Id.
            var posted = new List<WTaxAccountDetailItem>();
            // The foreach runs the deferred grouping query. GroupBy yields keys in the order their
            // first line appears, so output lines follow that order. For example, A (Id 1, GL
            // 4000, tax 10), B (Id 2, same settings, tax 5) and C (Id 1, GL 5000, tax 3) give
            // three keys: A's key builds a line with Id 1 and TaxAmount 15, B's key is skipped,
            // and C's key builds a second line.
            foreach (var g in refItems) {
                // This match compares WTaxRate, as the groupItems filter below does.
                if (posted.Any(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate))
                    continue;
                // The output line copies its settings from the key and passes g.Id to the
                // constructor, which is the Id of the first qualifying line with these settings.
                var item = new WTaxAccountDetailItem(g.Id) {
                    CostCentre = g.CostCentre,
                    Project = g.Project,
                    Department = g.Department,
                    GLAccount = g.GLAccount,
                    IsTaxInclusive = g.IsTaxInclusive,
                    TaxCode = g.TaxCode,
                    TaxRate = g.TaxRate,
                    TaxClass = g.TaxClass,
                    TaxClassValue = g.TaxClassValue,
                    WTaxCode = g.WTaxCode,
                    WTaxRate = g.WTaxRate
                };
                // The filter repeats the key fields without the zero-amount test. Zero-amount
                // lines that share a key are still summed and still add their text.
                var groupItems = items.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate);
                // groupItems is a deferred query, so each Sum below runs the filter over items
                // again. The foreign and local totals of each field therefore cover the same
                // lines.
                item.Amount = groupItems.Sum(o => o.Amount);
                item.AmountLocal = groupItems.Sum(o => o.AmountLocal);
                item.SubAmount = groupItems.Sum(o => o.SubAmount);
                item.SubAmountLocal = groupItems.Sum(o => o.SubAmountLocal);
                item.NetAmount = groupItems.Sum(o => o.NetAmount);
                item.NetAmountLocal = groupItems.Sum(o => o.NetAmountLocal);
                // LocalOneCentsDiff is summed here and in GroupwithATCTaxableDetailItems, but not
                // in the other five methods.
                item.LocalOneCentsDiff = groupItems.Sum(o => o.LocalOneCentsDiff);
                item.TaxAmount = groupItems.Sum(o => o.TaxAmount);
                item.TaxAmountLocal = groupItems.Sum(o => o.TaxAmountLocal);
                item.TaxExclusiveAmount = groupItems.Sum(o => o.TaxExclusiveAmount);
                item.TaxExclusiveAmountLocal = groupItems.Sum(o => o.TaxExclusiveAmountLocal);
                // Withholding totals come from the same lines as the tax totals, so one output
                // line never mixes WTaxCode or WTaxRate values.
                item.WTaxAmount = groupItems.Sum(o => o.WTaxAmount);
                item.WTaxAmountLocal = groupItems.Sum(o => o.WTaxAmountLocal);
                // Only lines that implement IIndiaGST add to the GST split. If none do, the sums
                // are zero.
                item.SgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmount);
                item.CgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmount);
                item.IgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmount);
                item.SgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmountLocal);
                item.CgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmountLocal);
                item.IgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmountLocal);
                // Blank descriptions are dropped and exact duplicates merged, keeping first-seen
                // order. For example, "Rent", "Rent", "Fees" with fromAccount "Bank" gives "Bank,
                // Rent, Fees".
                var descriptions = groupItems.Where(o => !string.IsNullOrWhiteSpace(o.Description)).Select(o => o.Description).Distinct().ToList();
                // Distinct above and this Contains test both use ordinary case-sensitive string
                // equality. "Rent" and "rent" stay as two entries, and fromAccount "Bank" is still
                // put in front when a line reads "bank".
                if (!string.IsNullOrEmpty(fromAccount) && !descriptions.Contains(fromAccount)) {
                    descriptions.Insert(0, fromAccount);
                }
                // With no texts and an empty fromAccount, Join returns an empty string, so
                // Description is set to empty rather than null.
                var description = string.Join(", ", descriptions);
                // The cut is a plain character cut and can end partway through an entry or a ", "
                // separator.
                if (description.Length > 250)
                    description = description.Substring(0, 250);
                // ReferenceNo is merged the same way but without fromAccount, and is cut to 50
                // characters. For example, "INV-1", "INV-2", "INV-1" become "INV-1, INV-2".
                var referenceNo = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.ReferenceNo)).Select(o => o.ReferenceNo).Distinct());
                if (referenceNo.Length > 50)
                    referenceNo = referenceNo.Substring(0, 50);
                // Both texts are assigned after capping, so an over-long join is stored already
                // shortened: a 260-character Description keeps its first 250 characters.
                item.Description = description;
                item.ReferenceNo = referenceNo;
                // Reason is merged only when the first line implements IReason. It is then capped
                // at 100 characters, and lines that are not IReason add nothing.
                if (firstItem is IReason)
                {
                    // Blank reasons are skipped and repeats merged in first-seen order. For
                    // example, "Late", "Late" and "Damaged" give "Late, Damaged".
                    string reason = string.Join(", ", groupItems.OfType<IReason>().Where(o => !string.IsNullOrWhiteSpace(o.Reason)).Select(o => o.Reason).Distinct());
                    if (reason.Length > 100)
                        reason = reason.Substring(0, 100);
                    item.Reason = reason;
                }
                // The flag is copied from the first input line to every output line, not taken
                // from each group.
                if (firstItem is IPostDatedCheque)
                    item.IsPostDatedCheque = (firstItem as IPostDatedCheque).IsPostDatedCheque;
                // The item goes into both lists. iitems is returned, while posted is only read by
                // the skip test at the top of the loop.
                iitems.Add(item);
                posted.Add(item);
            }
            // There is one line per setting set with at least one qualifying line. Sets whose
            // lines all have a null GLAccount, or zero TaxAmount and zero NetAmount, get no line.
            return iitems;
        }

        /// <summary>
        /// Same as GroupWTaxDetailItems, with WVatCode and WVatRate added to the key and WVat
        /// amounts summed. LocalOneCentsDiff is not carried over here.
        /// </summary>
        internal static IList<IAccountDetailItem> GroupWTaxWithWVatDetailItems<T>(string fromAccount, IEnumerable<T> items)
                where T : ITaxableAccountDetailItem, IWTax, IWVat {
            // The flow matches GroupWTaxDetailItems. Only the key, the skip test, the filter and
            // the extra WVat sums differ.
            var iitems = new List<IAccountDetailItem>();
            // Any() stops at the first line, where most of the other methods call Count(). The
            // empty result is the same.
            if (items == null || !items.Any())
                return iitems;
            var firstItem = items.FirstOrDefault();
            // With WVatCode and WVatRate in the key, two lines with equal withholding tax but
            // different withholding VAT become separate posting lines.
            var refItems = from o in items
                           where o.GLAccount != null && (o.TaxAmount != 0 || o.NetAmount != 0)
                           group o by new { o.Id, o.GLAccount, o.Project, o.Department, o.CostCentre, o.TaxCode, o.TaxRate, o.IsTaxInclusive, o.TaxClass, o.TaxClassValue, o.WTaxCode, o.WTaxRate, o.WVatCode, o.WVatRate } into g select g.Key;
            // posted is typed as WTaxWithWVatAccountDetailItem so the skip test can read WVatCode
            // and WVatRate.
            var posted = new List<WTaxWithWVatAccountDetailItem>();
            foreach (var g in refItems) {
                // This match includes Id-free versions of every key field, so only Id differences
                // fold into an earlier line.
                if (posted.Any(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate && o.WVatCode == g.WVatCode && o.WVatRate == g.WVatRate))
                    continue;
                // As in the other methods, g.Id comes from the first qualifying line with these
                // settings. Later Ids with the same settings are merged into this line.
                var item = new WTaxWithWVatAccountDetailItem(g.Id) {
                    CostCentre = g.CostCentre,
                    Project = g.Project,
                    Department = g.Department,
                    GLAccount = g.GLAccount,
                    IsTaxInclusive = g.IsTaxInclusive,
                    TaxCode = g.TaxCode,
                    TaxRate = g.TaxRate,
                    TaxClass = g.TaxClass,
                    TaxClassValue = g.TaxClassValue,
                    WTaxCode = g.WTaxCode,
                    WTaxRate = g.WTaxRate,
                    WVatCode = g.WVatCode,
                    WVatRate = g.WVatRate
                };
                // Every grouping field is matched here, so the totals cover exactly the lines that
                // share the posted line's settings.
                var groupItems = items.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate && o.WVatCode == g.WVatCode && o.WVatRate == g.WVatRate);
                // Each Sum runs the deferred filter again over items. Zero-amount lines that match
                // the settings take part in the totals too.
                item.Amount = groupItems.Sum(o => o.Amount);
                item.AmountLocal = groupItems.Sum(o => o.AmountLocal);
                item.SubAmount = groupItems.Sum(o => o.SubAmount);
                item.SubAmountLocal = groupItems.Sum(o => o.SubAmountLocal);
                item.NetAmount = groupItems.Sum(o => o.NetAmount);
                item.NetAmountLocal = groupItems.Sum(o => o.NetAmountLocal);
                item.TaxAmount = groupItems.Sum(o => o.TaxAmount);
                item.TaxAmountLocal = groupItems.Sum(o => o.TaxAmountLocal);
                item.TaxExclusiveAmount = groupItems.Sum(o => o.TaxExclusiveAmount);
                item.TaxExclusiveAmountLocal = groupItems.Sum(o => o.TaxExclusiveAmountLocal);
                item.WTaxAmount = groupItems.Sum(o => o.WTaxAmount);
                item.WTaxAmountLocal = groupItems.Sum(o => o.WTaxAmountLocal);
                // WVat totals are summed over the same lines as every other amount, so each output
                // line carries one WVatCode with its full WVat total.
                item.WVatAmount = groupItems.Sum(o => o.WVatAmount);
                item.WVatAmountLocal = groupItems.Sum(o => o.WVatAmountLocal);
                // OfType leaves out lines that do not implement IIndiaGST, so they count as zero
                // in the GST split, but their other amounts are still summed above.
                item.SgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmount);
                item.CgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmount);
                item.IgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmount);
                item.SgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmountLocal);
                item.CgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmountLocal);
                item.IgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmountLocal);
                // Description is built as in GroupWTaxDetailItems: fromAccount first, blank and
                // repeated texts dropped, then cut to 250 characters.
                var descriptions = groupItems.Where(o => !string.IsNullOrWhiteSpace(o.Description)).Select(o => o.Description).Distinct().ToList();
                if (!string.IsNullOrEmpty(fromAccount) && !descriptions.Contains(fromAccount)) {
                    descriptions.Insert(0, fromAccount);
                }
                var description = string.Join(", ", descriptions);
                if (description.Length > 250)
                    description = description.Substring(0, 250);
                // The 50-character cap bites quickly. Ten distinct 8-character numbers join to 98
                // characters (80 plus nine ", " separators), and only the first 50 are kept.
                var referenceNo = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.ReferenceNo)).Select(o => o.ReferenceNo).Distinct());
                if (referenceNo.Length > 50)
                    referenceNo = referenceNo.Substring(0, 50);
                item.Description = description;
                item.ReferenceNo = referenceNo;
                // Reason is written only when the first input line is IReason. Otherwise
                // item.Reason keeps whatever value it had after construction.
                if (firstItem is IReason)
                {
                    string reason = string.Join(", ", groupItems.OfType<IReason>().Where(o => !string.IsNullOrWhiteSpace(o.Reason)).Select(o => o.Reason).Distinct());
                    if (reason.Length > 100)
                        reason = reason.Substring(0, 100);
                    item.Reason = reason;
                }
                // The flag comes from the first input line even when that line has no GLAccount or
                // zero amounts and so formed no key.
                if (firstItem is IPostDatedCheque)
                    item.IsPostDatedCheque = (firstItem as IPostDatedCheque).IsPostDatedCheque;
                // The same object goes into the returned list and into posted, which blocks later
                // keys with matching settings.
                iitems.Add(item);
                posted.Add(item);
            }
            // The output order follows the first qualifying line of each WVat-aware setting set.
            return iitems;
        }

        /// <summary>
        /// This version is for lines taxed without withholding. TaxClassValueRef is part of the
        /// key, and cash sale or purchase lines move their text into DetailDescription.
        /// </summary>
        internal static IList<IAccountDetailItem> GroupTaxableDetailItems(string fromAccount, IEnumerable<ITaxableAccountDetailItem> items) {
            // This non-generic version takes ITaxableAccountDetailItem lines. It has no
            // withholding fields and does no Reason merge.
            var iitems = new List<IAccountDetailItem>();
            if (items == null || items.Count() == 0)
                return iitems;
            var firstItem = items.FirstOrDefault();
            // TaxClassValueRef is part of the key here, so lines that differ only in it stay on
            // separate output lines.
            var refItems = from o in items
                           where o.GLAccount != null && (o.TaxAmount != 0 || o.NetAmount != 0)
                           group o by new { o.Id, o.GLAccount, o.Project, o.Department, o.CostCentre, o.TaxCode, o.TaxRate, o.IsTaxInclusive, o.TaxClass, o.TaxClassValue, o.TaxClassValueRef } into g select g.Key;
            // posted is typed as TaxableAccountDetailItem so the skip test can read
            // TaxClassValueRef and the tax settings.
            var posted = new List<TaxableAccountDetailItem>();
            foreach (var g in refItems) {
                // Where(...).Count() > 0 gives the same answer as the Any calls in the other
                // methods. It compares every key field except Id.
                if (posted.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.TaxClassValueRef == g.TaxClassValueRef).Count() > 0)
                    continue;
                // The new line takes all ten settings from the key and the Id of the first
                // qualifying line with them.
                var item = new TaxableAccountDetailItem(g.Id) {
                    CostCentre = g.CostCentre,
                    Project = g.Project,
                    Department = g.Department,
                    GLAccount = g.GLAccount,
                    IsTaxInclusive = g.IsTaxInclusive,
                    TaxCode = g.TaxCode,
                    TaxRate = g.TaxRate,
                    TaxClass = g.TaxClass,
                    TaxClassValue = g.TaxClassValue,
                    TaxClassValueRef = g.TaxClassValueRef
                };
                // The filter uses the same fields as the skip test above, so each source line with
                // a GLAccount lands in exactly one output line.
                var groupItems = items.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.TaxClassValueRef == g.TaxClassValueRef);
                // Only base amounts, tax amounts and the GST split are summed here. There is no
                // LocalOneCentsDiff and no withholding total.
                item.Amount = groupItems.Sum(o => o.Amount);
                item.AmountLocal = groupItems.Sum(o => o.AmountLocal);
                item.SubAmount = groupItems.Sum(o => o.SubAmount);
                item.SubAmountLocal = groupItems.Sum(o => o.SubAmountLocal);
                item.NetAmount = groupItems.Sum(o => o.NetAmount);
                item.NetAmountLocal = groupItems.Sum(o => o.NetAmountLocal);
                item.TaxAmount = groupItems.Sum(o => o.TaxAmount);
                item.TaxAmountLocal = groupItems.Sum(o => o.TaxAmountLocal);
                item.TaxExclusiveAmount = groupItems.Sum(o => o.TaxExclusiveAmount);
                item.TaxExclusiveAmountLocal = groupItems.Sum(o => o.TaxExclusiveAmountLocal);
                item.SgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmount);
                item.CgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmount);
                item.IgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmount);
                item.SgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmountLocal);
                item.CgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmountLocal);
                item.IgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmountLocal);
                // descriptions is built first and may then be cleared by the cash blocks below, so
                // the order of these steps decides what Description holds.
                var descriptions = groupItems.Where(o => !string.IsNullOrWhiteSpace(o.Description)).Select(o => o.Description).Distinct().ToList();
                // For cash sales the merged line text goes to DetailDescription with no length
                // cap. Description is emptied here, so it ends up as fromAccount alone, or empty
                // when fromAccount is empty.
                if (firstItem is ICashSalesGLPostingDetailDescription)
                {
                    // The clear must come before fromAccount is inserted, or the line descriptions
                    // would stay in Description.
                    descriptions.Clear();
                    // Only the cash-sales lines in the group give text. Other lines in the group
                    // still count towards the amounts above.
                    var cashItems = groupItems.OfType<ICashSalesGLPostingDetailDescription>().ToList();
                    // For example, details "Soap", "Soap", "Salt" give DetailDescription "Soap,
                    // Salt". The join is never cut, and fromAccount is not added to it.
                    var cashDescriptions = cashItems.Where(o => !string.IsNullOrWhiteSpace(o.DetailDescription)).Select(o => o.DetailDescription).Distinct().ToList();
                    var cashDescription = string.Join(", ", cashDescriptions);
                    item.DetailDescription = cashDescription;
                }
                // This is the same handling for cash purchases. If the first line implements both
                // interfaces, this block runs second and its text replaces the sales text.
                if (firstItem is ICashPurchaseGLPostingDetailDescription) 
                {
                    // Clearing again is harmless when the sales block already ran. Either way
                    // Description loses the line texts.
                    descriptions.Clear();
                    // Only lines in the group that implement the purchase interface give text
                    // here.
                    var cashItems = groupItems.OfType<ICashPurchaseGLPostingDetailDescription>().ToList();
                    var cashDescriptions = cashItems.Where(o => !string.IsNullOrWhiteSpace(o.DetailDescription)).Select(o => o.DetailDescription).Distinct().ToList();
                    var cashDescription = string.Join(", ", cashDescriptions);
                    // This assignment overwrites any DetailDescription the sales block set for
                    // this item.
                    item.DetailDescription = cashDescription;
                }
                // After a cash block has run, descriptions is empty, so with fromAccount "Cash"
                // the Description becomes just "Cash".
                if (!string.IsNullOrEmpty(fromAccount) && !descriptions.Contains(fromAccount)) {
                    descriptions.Insert(0, fromAccount);
                }
                var description = string.Join(", ", descriptions);
                // Without a cash block, a long list of line texts is cut at 250 characters, which
                // may split an entry.
                if (description.Length > 250)
                    description = description.Substring(0, 250);
                // ReferenceNo is merged from all lines in the group, whether or not they are cash
                // lines.
                var referenceNo = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.ReferenceNo)).Select(o => o.ReferenceNo).Distinct());
                if (referenceNo.Length > 50)
                    referenceNo = referenceNo.Substring(0, 50);
                item.Description = description;
                item.ReferenceNo = referenceNo;
                // This method does no Reason merge, so only the post-dated cheque flag is copied
                // from the first line.
                if (firstItem is IPostDatedCheque)
                    item.IsPostDatedCheque = (firstItem as IPostDatedCheque).IsPostDatedCheque;
                // Items are added to both lists so the skip test sees every line built so far.
                iitems.Add(item);
                posted.Add(item);
            }
            // There is one line per distinct setting set, including TaxClassValueRef, in order of
            // first appearance.
            return iitems;
        }

        /// <summary>
        /// Non-taxable lines are grouped by account, project, department and cost centre only. No
        /// fromAccount is added, and no tax amounts are carried over.
        /// </summary>
        internal static IList<IAccountDetailItem> GroupNonTaxableDetailItems(IEnumerable<IAccountDetailItem> items) {
            // Grouping uses only GLAccount, Project, Department and CostCentre, with Id added to
            // the candidate key.
            var iitems = new List<IAccountDetailItem>();
            if (items == null || items.Count() == 0)
                return iitems;
            var firstItem = items.FirstOrDefault();
            // The candidate filter tests Amount rather than TaxAmount or NetAmount, since these
            // lines carry no tax figures.
            var refItems = from o in items.OfType<IAccountDetailItem>()
                           where o.GLAccount != null && o.Amount != 0
                           group o by new { o.Id, o.GLAccount, o.Project, o.Department, o.CostCentre } into g select g.Key;
            // Keys are visited in order of first appearance. A second Id with the same four
            // settings is skipped by the test below.
            foreach (var g in refItems) {
                // The duplicate check runs against the output list itself. This works because
                // every item added to it is an AccountDetailItem built here.
                if (iitems.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre).Count() > 0)
                    continue;
                // The constructor gets the Id of the first line that had a GLAccount and a
                // non-zero Amount for these settings.
                var item = new AccountDetailItem(g.Id) {
                    CostCentre = g.CostCentre,
                    Project = g.Project,
                    Department = g.Department,
                    GLAccount = g.GLAccount
                };
                // The filter drops the Amount test, so zero-Amount lines with matching settings
                // still add their texts.
                var groupItems = items.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre);
                // Only Amount and AmountLocal are carried. Any tax fields the source lines may
                // hold are not copied.
                item.Amount = groupItems.Sum(o => o.Amount);
                item.AmountLocal = groupItems.Sum(o => o.AmountLocal);
                // Description here is just the joined line texts: blank ones dropped, repeats
                // merged, cut to 250 characters, and no fromAccount.
                var description = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.Description)).Select(o => o.Description).Distinct());
                if (description.Length > 250)
                    description = description.Substring(0, 250);
                // ReferenceNo follows the same rule with a 50-character cap. For example, "PO-7",
                // "PO-7", "PO-9" give "PO-7, PO-9".
                var referenceNo = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.ReferenceNo)).Select(o => o.ReferenceNo).Distinct());
                if (referenceNo.Length > 50)
                    referenceNo = referenceNo.Substring(0, 50);
                item.Description = description;
                item.ReferenceNo = referenceNo;
                // DetailDescription is joined with line breaks rather than commas and has no
                // length cap. Only IGLPostingDetailDescription lines add to it.
                item.DetailDescription = string.Join(Environment.NewLine, groupItems.OfType<IGLPostingDetailDescription>().Where(o => !string.IsNullOrWhiteSpace(o.DetailDescription)).Select(o => o.DetailDescription).Distinct());
                // The flag comes from the first input line, even one that was dropped for a zero
                // Amount.
                if (firstItem is IPostDatedCheque)
                    item.IsPostDatedCheque = (firstItem as IPostDatedCheque).IsPostDatedCheque;
                // iitems also serves as the skip list, so each added line blocks later keys with
                // the same four settings.
                iitems.Add(item);
            }
            // An input with no line that has both a GLAccount and a non-zero Amount gives an empty
            // list.
            return iitems;
        }

        /// <summary>
        /// This version adds ATCCode to the taxable grouping, so lines with different ATC codes
        /// stay on separate posting lines. LocalOneCentsDiff is summed as well.
        /// </summary>
        internal static IList<IAccountDetailItem> GroupwithATCTaxableDetailItems(string fromAccount, IEnumerable<IVatATCAccountDetailItem> items) {
            // This method follows GroupTaxableDetailItems, with ATCCode added to the key, the skip
            // test and the filter.
            var iitems = new List<IAccountDetailItem>();
            if (items == null || items.Count() == 0)
                return iitems;
            var firstItem = items.FirstOrDefault();
            // ATCCode and TaxClassValueRef are both in the key. Two lines with the same tax code
            // but different ATC codes produce two candidate keys.
            var refItems = from o in items
                           where o.GLAccount != null && (o.TaxAmount != 0 || o.NetAmount != 0)
                           group o by new { o.Id, o.GLAccount, o.Project, o.Department, o.CostCentre, o.TaxCode, o.TaxRate, o.IsTaxInclusive, o.TaxClass, o.TaxClassValue, o.TaxClassValueRef, o.ATCCode } into g select g.Key;
            // posted is typed as VatATCAccountDetailItem so the skip test can read ATCCode.
            var posted = new List<VatATCAccountDetailItem>();
            foreach (var g in refItems) {
                // ATCCode and TaxClassValueRef both take part in the skip test, matching the
                // grouping key apart from Id.
                if (posted.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.ATCCode == g.ATCCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.TaxClassValueRef == g.TaxClassValueRef).Count() > 0)
                    continue;
                // The constructor gets the Id of the first qualifying line for this exact
                // combination of settings, ATCCode included.
                var item = new VatATCAccountDetailItem(g.Id) {
                    CostCentre = g.CostCentre,
                    Project = g.Project,
                    Department = g.Department,
                    GLAccount = g.GLAccount,
                    IsTaxInclusive = g.IsTaxInclusive,
                    TaxCode = g.TaxCode,
                    TaxRate = g.TaxRate,
                    TaxClass = g.TaxClass,
                    TaxClassValue = g.TaxClassValue,
                    TaxClassValueRef = g.TaxClassValueRef,
                    ATCCode = g.ATCCode
                };
                // The filter has no zero-amount test, so every line matching all eleven settings
                // is summed, including those that could not start a group.
                var groupItems = items.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.TaxClassValueRef == g.TaxClassValueRef && o.ATCCode == g.ATCCode);
                // Amount and AmountLocal are summed before the one-cent difference. The order of
                // these assignments has no effect on the results.
                item.Amount = groupItems.Sum(o => o.Amount);
                item.AmountLocal = groupItems.Sum(o => o.AmountLocal);
                // The one-cent differences are summed so the local rounding adjustment of the
                // merged line equals that of its source lines.
                item.LocalOneCentsDiff = groupItems.Sum(o => o.LocalOneCentsDiff);
                // The remaining sums run over the same lines, so subtotal, net, tax and
                // tax-exclusive figures stay consistent with Amount.
                item.SubAmount = groupItems.Sum(o => o.SubAmount);
                item.SubAmountLocal = groupItems.Sum(o => o.SubAmountLocal);
                item.NetAmount = groupItems.Sum(o => o.NetAmount);
                item.NetAmountLocal = groupItems.Sum(o => o.NetAmountLocal);
                item.TaxAmount = groupItems.Sum(o => o.TaxAmount);
                item.TaxAmountLocal = groupItems.Sum(o => o.TaxAmountLocal);
                item.TaxExclusiveAmount = groupItems.Sum(o => o.TaxExclusiveAmount);
                item.TaxExclusiveAmountLocal = groupItems.Sum(o => o.TaxExclusiveAmountLocal);
                // Only IIndiaGST lines add to the GST split, and a group with none of them gets
                // zeros.
                item.SgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmount);
                item.CgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmount);
                item.IgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmount);
                item.SgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmountLocal);
                item.CgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmountLocal);
                item.IgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmountLocal);
                // The list may be emptied by the cash blocks below, which then leave Description
                // as fromAccount alone.
                var descriptions = groupItems.Where(o => !string.IsNullOrWhiteSpace(o.Description)).Select(o => o.Description).Distinct().ToList();
                // The cash sale and purchase handling is the same as in GroupTaxableDetailItems.
                // Description keeps only fromAccount, and the line texts go uncapped into
                // DetailDescription.
                if (firstItem is ICashSalesGLPostingDetailDescription)
                {
                    // Clearing comes before fromAccount is inserted, so the line texts move to
                    // DetailDescription instead of Description.
                    descriptions.Clear();
                    // Only cash-sales lines in the group give DetailDescription text. Their
                    // amounts were already counted above.
                    var cashItems = groupItems.OfType<ICashSalesGLPostingDetailDescription>().ToList();
                    // Blank details are skipped and repeats merged in first-seen order, with no
                    // length cap.
                    var cashDescriptions = cashItems.Where(o => !string.IsNullOrWhiteSpace(o.DetailDescription)).Select(o => o.DetailDescription).Distinct().ToList();
                    var cashDescription = string.Join(", ", cashDescriptions);
                    item.DetailDescription = cashDescription;
                }
                // When the first line implements both cash interfaces, this block runs second and
                // its text replaces the sales text.
                if (firstItem is ICashPurchaseGLPostingDetailDescription) 
                {
                    // Clearing again keeps Description free of line texts whichever cash block
                    // ran.
                    descriptions.Clear();
                    // Only cash-purchase lines in the group give text here.
                    var cashItems = groupItems.OfType<ICashPurchaseGLPostingDetailDescription>().ToList();
                    var cashDescriptions = cashItems.Where(o => !string.IsNullOrWhiteSpace(o.DetailDescription)).Select(o => o.DetailDescription).Distinct().ToList();
                    var cashDescription = string.Join(", ", cashDescriptions);
                    item.DetailDescription = cashDescription;
                }
                // The insert is skipped when fromAccount is empty or already matches one of the
                // remaining texts exactly.
                if (!string.IsNullOrEmpty(fromAccount) && !descriptions.Contains(fromAccount)) {
                    descriptions.Insert(0, fromAccount);
                }
                // With a cash block and an empty fromAccount, the join yields an empty
                // Description.
                var description = string.Join(", ", descriptions);
                if (description.Length > 250)
                    description = description.Substring(0, 250);
                // ReferenceNo draws on every line in the group and is capped at 50 characters.
                var referenceNo = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.ReferenceNo)).Select(o => o.ReferenceNo).Distinct());
                if (referenceNo.Length > 50)
                    referenceNo = referenceNo.Substring(0, 50);
                item.Description = description;
                item.ReferenceNo = referenceNo;
                // This method has no Reason handling. Only the post-dated cheque flag is copied
                // from the first input line.
                if (firstItem is IPostDatedCheque)
                    item.IsPostDatedCheque = (firstItem as IPostDatedCheque).IsPostDatedCheque;
                // Adding to posted makes later keys with equal settings but another Id skip
                // straight to the next key.
                iitems.Add(item);
                posted.Add(item);
            }
            // Lines with different ATC codes come back as separate items even when all other
            // settings match.
            return iitems;
        }

        /// <summary>
        /// This version combines ATC grouping with withholding tax. The key adds WTaxCode, WTaxRate
        /// and ATCCode, and Reason is merged when the first line is IReason.
        /// </summary>
        internal static IList<IAccountDetailItem> GroupwithATCWTaxDetailItems<T>(string fromAccount, IEnumerable<T> items)
                    where T : IVatATCAccountDetailItem, IWTax {
            // This method follows GroupWTaxDetailItems, with ATCCode added to the key, the skip
            // test and the filter.
            var iitems = new List<IAccountDetailItem>();
            if (items == null || items.Count() == 0)
                return iitems;
            var firstItem = items.FirstOrDefault();
            // Unlike GroupwithATCTaxableDetailItems, TaxClassValueRef is not in this key, so lines
            // that differ only in it share an output line.
            var refItems = from o in items
                           where o.GLAccount != null && (o.TaxAmount != 0 || o.NetAmount != 0)
                           group o by new { o.Id, o.GLAccount, o.Project, o.Department, o.CostCentre, o.TaxCode, o.TaxRate, o.IsTaxInclusive, o.TaxClass, o.TaxClassValue, o.WTaxCode, o.WTaxRate, o.ATCCode } into g select g.Key;
            // posted is typed as VatATCWTaxAccountDetailItem so the skip test can read both the
            // withholding fields and ATCCode.
            var posted = new List<VatATCWTaxAccountDetailItem>();
            foreach (var g in refItems) {
                // As in GroupWTaxDetailItems, WTaxRate is compared here, as the groupItems
                // filter compares it.
                if (posted.Any(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate && o.ATCCode == g.ATCCode))
                    continue;
                // The constructor gets the Id of the first qualifying line with this combination
                // of tax, withholding and ATC settings.
                var item = new VatATCWTaxAccountDetailItem(g.Id) {
                    CostCentre = g.CostCentre,
                    Project = g.Project,
                    Department = g.Department,
                    GLAccount = g.GLAccount,
                    IsTaxInclusive = g.IsTaxInclusive,
                    TaxCode = g.TaxCode,
                    TaxRate = g.TaxRate,
                    TaxClass = g.TaxClass,
                    TaxClassValue = g.TaxClassValue,
                    WTaxCode = g.WTaxCode,
                    WTaxRate = g.WTaxRate,
                    ATCCode = g.ATCCode
                };
                // ATCCode is matched along with the withholding fields, so each total stays within
                // one ATC code.
                var groupItems = items.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate && o.ATCCode == g.ATCCode);
                // No LocalOneCentsDiff is summed in this method. The base, tax and withholding
                // totals follow.
                item.Amount = groupItems.Sum(o => o.Amount);
                item.AmountLocal = groupItems.Sum(o => o.AmountLocal);
                item.SubAmount = groupItems.Sum(o => o.SubAmount);
                item.SubAmountLocal = groupItems.Sum(o => o.SubAmountLocal);
                item.NetAmount = groupItems.Sum(o => o.NetAmount);
                item.NetAmountLocal = groupItems.Sum(o => o.NetAmountLocal);
                item.TaxAmount = groupItems.Sum(o => o.TaxAmount);
                item.TaxAmountLocal = groupItems.Sum(o => o.TaxAmountLocal);
                item.TaxExclusiveAmount = groupItems.Sum(o => o.TaxExclusiveAmount);
                item.TaxExclusiveAmountLocal = groupItems.Sum(o => o.TaxExclusiveAmountLocal);
                // Withholding totals are taken over the same lines as the tax totals, one WTaxCode
                // and ATCCode per output line.
                item.WTaxAmount = groupItems.Sum(o => o.WTaxAmount);
                item.WTaxAmountLocal = groupItems.Sum(o => o.WTaxAmountLocal);
                // Lines that do not implement IIndiaGST add nothing to these six GST totals.
                item.SgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmount);
                item.CgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmount);
                item.IgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmount);
                item.SgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmountLocal);
                item.CgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmountLocal);
                item.IgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmountLocal);
                // There is no cash-sale handling here, so Description always keeps the line texts,
                // with fromAccount put in front.
                var descriptions = groupItems.Where(o => !string.IsNullOrWhiteSpace(o.Description)).Select(o => o.Description).Distinct().ToList();
                if (!string.IsNullOrEmpty(fromAccount) && !descriptions.Contains(fromAccount)) {
                    descriptions.Insert(0, fromAccount);
                }
                var description = string.Join(", ", descriptions);
                if (description.Length > 250)
                    description = description.Substring(0, 250);
                // ReferenceNo is merged from the whole group and capped at 50 characters.
                var referenceNo = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.ReferenceNo)).Select(o => o.ReferenceNo).Distinct());
                if (referenceNo.Length > 50)
                    referenceNo = referenceNo.Substring(0, 50);
                item.Description = description;
                item.ReferenceNo = referenceNo;
                // Whether Reason is merged depends only on the first input line, not on the lines
                // in this group.
                if (firstItem is IReason)
                {
                    string reason = string.Join(", ", groupItems.OfType<IReason>().Where(o => !string.IsNullOrWhiteSpace(o.Reason)).Select(o => o.Reason).Distinct());
                    if (reason.Length > 100)
                        reason = reason.Substring(0, 100);
                    item.Reason = reason;
                }
                // Every output line gets the first input line's post-dated cheque flag.
                if (firstItem is IPostDatedCheque)
                    item.IsPostDatedCheque = (firstItem as IPostDatedCheque).IsPostDatedCheque;
                // The item is recorded in posted so later Ids with the same settings are folded
                // into it.
                iitems.Add(item);
                posted.Add(item);
            }
            // The result has one line per distinct combination of these twelve settings, apart
            // from Id, in order of first appearance.
            return iitems;
        }

        /// <summary>
        /// This version covers ATC, withholding tax and withholding VAT together. It has the widest
        /// key of these methods, and each of its codes and rates must match exactly to share a
        /// line.
        /// </summary>
        internal static IList<IAccountDetailItem> GroupwithATCWTaxWithWVatDetailItems<T>(string fromAccount, IEnumerable<T> items)
                    where T : IVatATCAccountDetailItem, IWTax, IWVat {
            // This method follows GroupWTaxWithWVatDetailItems, with ATCCode added to the key, the
            // skip test and the filter.
            var iitems = new List<IAccountDetailItem>();
            // Any() is enough to detect an empty input, and a null input is caught first by the
            // short-circuit.
            if (items == null || !items.Any())
                return iitems;
            var firstItem = items.FirstOrDefault();
            // The key holds fifteen fields, Id included. TaxClassValueRef is not among them, so
            // lines differing only in it are merged.
            var refItems = from o in items
                           where o.GLAccount != null && (o.TaxAmount != 0 || o.NetAmount != 0)
                           group o by new { o.Id, o.GLAccount, o.Project, o.Department, o.CostCentre, o.TaxCode, o.TaxRate, o.IsTaxInclusive, o.TaxClass, o.TaxClassValue, o.WTaxCode, o.WTaxRate, o.WVatCode, o.WVatRate, o.ATCCode } into g select g.Key;
            // posted is typed as VatATCWTaxWithWvatAccountDetailItem so the skip test can read the
            // WVat and ATC fields.
            var posted = new List<VatATCWTaxWithWvatAccountDetailItem>();
            foreach (var g in refItems) {
                // Every key field except Id is compared, so only lines that differ by Id alone
                // merge into an earlier line.
                if (posted.Any(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate && o.WVatCode == g.WVatCode && o.WVatRate == g.WVatRate && o.ATCCode == g.ATCCode))
                    continue;
                // The constructor gets the Id of the first qualifying line with these settings.
                // Later Ids with the same settings only add to its totals.
                var item = new VatATCWTaxWithWvatAccountDetailItem(g.Id) {
                    CostCentre = g.CostCentre,
                    Project = g.Project,
                    Department = g.Department,
                    GLAccount = g.GLAccount,
                    IsTaxInclusive = g.IsTaxInclusive,
                    TaxCode = g.TaxCode,
                    TaxRate = g.TaxRate,
                    TaxClass = g.TaxClass,
                    TaxClassValue = g.TaxClassValue,
                    WTaxCode = g.WTaxCode,
                    WTaxRate = g.WTaxRate,
                    WVatCode = g.WVatCode,
                    WVatRate = g.WVatRate,
                    ATCCode = g.ATCCode
                };
                // The filter matches the skip test field for field, so no source line is counted
                // in two output lines.
                var groupItems = items.Where(o => o.GLAccount == g.GLAccount && o.Project == g.Project && o.Department == g.Department && o.CostCentre == g.CostCentre && o.TaxCode == g.TaxCode && o.TaxRate == g.TaxRate && o.IsTaxInclusive == g.IsTaxInclusive && o.TaxClass == g.TaxClass && o.TaxClassValue == g.TaxClassValue && o.WTaxCode == g.WTaxCode && o.WTaxRate == g.WTaxRate && o.WVatCode == g.WVatCode && o.WVatRate == g.WVatRate && o.ATCCode == g.ATCCode);
                // Each Sum re-runs the deferred filter. Zero-amount lines with matching settings
                // are included.
                item.Amount = groupItems.Sum(o => o.Amount);
                item.AmountLocal = groupItems.Sum(o => o.AmountLocal);
                item.SubAmount = groupItems.Sum(o => o.SubAmount);
                item.SubAmountLocal = groupItems.Sum(o => o.SubAmountLocal);
                item.NetAmount = groupItems.Sum(o => o.NetAmount);
                item.NetAmountLocal = groupItems.Sum(o => o.NetAmountLocal);
                item.TaxAmount = groupItems.Sum(o => o.TaxAmount);
                item.TaxAmountLocal = groupItems.Sum(o => o.TaxAmountLocal);
                item.TaxExclusiveAmount = groupItems.Sum(o => o.TaxExclusiveAmount);
                item.TaxExclusiveAmountLocal = groupItems.Sum(o => o.TaxExclusiveAmountLocal);
                item.WTaxAmount = groupItems.Sum(o => o.WTaxAmount);
                item.WTaxAmountLocal = groupItems.Sum(o => o.WTaxAmountLocal);
                // WVat totals are summed alongside WTax, so one output line holds both
                // withholdings for one combination of codes and rates.
                item.WVatAmount = groupItems.Sum(o => o.WVatAmount);
                item.WVatAmountLocal = groupItems.Sum(o => o.WVatAmountLocal);
                item.SgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmount);
                item.CgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmount);
                item.IgstAmount = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmount);
                item.SgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.SgstAmountLocal);
                item.CgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.CgstAmountLocal);
                item.IgstAmountLocal = groupItems.OfType<IIndiaGST>().Sum(o => o.IgstAmountLocal);
                // Description has no cash-sale handling here. Texts are merged, fromAccount goes
                // first, and the result is capped at 250 characters.
                var descriptions = groupItems.Where(o => !string.IsNullOrWhiteSpace(o.Description)).Select(o => o.Description).Distinct().ToList();
                if (!string.IsNullOrEmpty(fromAccount) && !descriptions.Contains(fromAccount)) {
                    descriptions.Insert(0, fromAccount);
                }
                var description = string.Join(", ", descriptions);
                if (description.Length > 250)
                    description = description.Substring(0, 250);
                // For example, "R1", "R2", "R1" give ReferenceNo "R1, R2". Longer joins are cut to
                // 50 characters.
                var referenceNo = string.Join(", ", groupItems.Where(o => !string.IsNullOrWhiteSpace(o.ReferenceNo)).Select(o => o.ReferenceNo).Distinct());
                if (referenceNo.Length > 50)
                    referenceNo = referenceNo.Substring(0, 50);
                item.Description = description;
                item.ReferenceNo = referenceNo;
                if (firstItem is IReason)
                {
                    // Lines that do not implement IReason add nothing. An empty result still
                    // overwrites Reason with an empty string.
                    string reason = string.Join(", ", groupItems.OfType<IReason>().Where(o => !string.IsNullOrWhiteSpace(o.Reason)).Select(o => o.Reason).Distinct());
                    if (reason.Length > 100)
                        reason = reason.Substring(0, 100);
                    item.Reason = reason;
                }
                // The flag is taken from the first input line, not from the lines of this group.
                if (firstItem is IPostDatedCheque)
                    item.IsPostDatedCheque = (firstItem as IPostDatedCheque).IsPostDatedCheque;
                // Recording the item in posted stops any later key with the same fourteen settings
                // from building a second line.
                iitems.Add(item);
                posted.Add(item);
            }
            // When no line has a GLAccount with non-zero TaxAmount or NetAmount, the loop never
            // runs and the list comes back empty.
            return iitems;
        }
    }
}
