/*
 * Provides view models for the tax code update wizard; each page reports IsComplete and CanReturn,
 * and none allows going back. The SST page extends the updater and is complete once skipped or
 * once the updater reports UpToDate. The start and finish pages are always complete. TaxCodeData
 * carries a version and an array of tax code records.
 */
using PelriNo.GST.SSTTaxCodeUpdate;

namespace PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels;

public class SSTTaxCodePageViewModel : SSTTaxCodeUpdater, IWizardPageViewModel {
    public SSTTaxCodePageViewModel(string connectionString, SSTTaxCodeViewModel taxCode) : base(connectionString, taxCode) { }

    public bool Skip { get; set; }

    public bool CanReturn => false;

    /// <summary>
    /// Example: an updater that still needs an update keeps the page incomplete until SkipTaxCode
    /// is called.
    /// </summary>
    public bool IsComplete => Skip || UpdateAction == TaxCodeUpdateAction.UpToDate;

    public void SkipTaxCode() {
        Skip = true;
    }
}

class FinishPageViewModel : IWizardPageViewModel {
    public bool IsComplete => true;
    public bool CanReturn => false;
}

class StartPageViewModel : IWizardPageViewModel {
    public bool IsComplete => true;
    public bool CanReturn => false;
}

public class TaxCodeData {
    public string Version { get; set; }

    public TaxCodeViewModel[] TaxCodes { get; set; }
}

public class TaxCodeViewModel {
    public bool IsOutputTax { get; set; }
    public string TaxType { get; set; }
    public string StrTaxType { get; set; }
    public string TaxCode { get; set; }
    public string OldTaxCode { get; set; }
    public int TaxDescription { get; set; }
    public string Description { get; set; }
    public int TaxClass { get; set; }
    public decimal TaxRate { get; set; }
    public bool IsActive { get; set; }
    public bool PostGSTExpenseToSameAccount { get; set; }
    public int InputTaxCode { get; set; }
    public int OutputTaxCode { get; set; }
}

/// <summary>
/// A narrower record holding only code, description and active flag.
/// </summary>
public class TaxCodeDataItem {
    public string TaxCode { get; set; }
    public string Description { get; set; }
    public bool IsActive { get; set; }
}
