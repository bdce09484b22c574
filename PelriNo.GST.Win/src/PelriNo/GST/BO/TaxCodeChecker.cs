using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PelriNo.GST.SSTTaxCodeUpdate;
using PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels;

namespace PelriNo.GST.BO
{
    /// <summary>
    /// Finds the company's tax codes that differ from the official tax code list. Without a list
    /// given, the list is read from the program's "GSTTaxCodes.json" file (none when the file is
    /// missing).
    /// </summary>
    public class TaxCodeChecker
    {
        private readonly TaxCodeData _officialList;

        public TaxCodeChecker(TaxCodeData officialList)
        {
            _officialList = officialList ?? ReadOfficialList();
        }

        private static TaxCodeData ReadOfficialList()
        {
            var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GSTTaxCodes.json");
            return File.Exists(fileName) ? JsonConvert.DeserializeObject<TaxCodeData>(File.ReadAllText(fileName)) : new TaxCodeData { TaxCodes = new TaxCodeViewModel[0] };
        }

        public List<SSTTaxCodePageViewModel> GetOutDatedTaxCodes(string connectionString)
        {
            return _officialList.TaxCodes
                .Select(o => new SSTTaxCodePageViewModel(connectionString, new SSTTaxCodeViewModel
                {
                    TaxCode = o.TaxCode, OldTaxCode = o.OldTaxCode, Description = o.Description,
                    IsOutputTax = o.IsOutputTax, TaxRate = o.TaxRate, IsActive = o.IsActive
                }))
                .Where(o => o.UpdateAction != TaxCodeUpdateAction.UpToDate)
                .ToList();
        }
    }
}
