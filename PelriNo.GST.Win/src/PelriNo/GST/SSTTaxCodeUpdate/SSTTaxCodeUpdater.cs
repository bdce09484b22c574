/*
 * Decides once, at construction, how the company's tax code differs from one official entry, and
 * on Update writes the official values through a new unit of work. The constructor's session is
 * disposed before it returns, so Update looks the code up again. After a successful commit the
 * action reads UpToDate, and further calls do nothing.
 */
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.BO.GST;
using PelriNo.GST.Win.Forms.TaxCodeUpdateWizard.ViewModels;

namespace PelriNo.GST.SSTTaxCodeUpdate
{
    /// <summary>
    /// Compares one tax code of the official list with the company's tax code (found by its code,
    /// or by its old code) and brings the company's up to date.
    /// </summary>
    public class SSTTaxCodeUpdater
    {
        private readonly string _connectionString;

        public SSTTaxCodeUpdater(string connectionString, SSTTaxCodeViewModel taxCode)
        {
            _connectionString = connectionString;
            TaxCode = taxCode;
            using (var session = CreateSession())
                UpdateAction = GetUpdateAction(FindTaxCode(session));
        }

        public SSTTaxCodeViewModel TaxCode { get; }

        public TaxCodeUpdateAction UpdateAction { get; private set; }

        private Session CreateSession()
        {
            // An empty connection string falls back to XPO's default data layer; otherwise the
            // schema must already exist.
            return string.IsNullOrEmpty(_connectionString) ? new Session() : new Session(XpoDefault.GetDataLayer(_connectionString, AutoCreateOption.SchemaAlreadyExists));
        }

        private TaxCodes FindTaxCode(Session session)
        {
            var codes = new XPQuery<TaxCodes>(session);
            // The old code is tried only when no code matches the new one and an old code is
            // given.
            return codes.FirstOrDefault(o => o.TaxCode == TaxCode.TaxCode)
                ?? (string.IsNullOrEmpty(TaxCode.OldTaxCode) ? null : codes.FirstOrDefault(o => o.TaxCode == TaxCode.OldTaxCode));
        }

        private TaxCodeUpdateAction GetUpdateAction(TaxCodes current)
        {
            if (current == null) return TaxCodeUpdateAction.Create;
            if (current.TaxCode != TaxCode.TaxCode) return TaxCodeUpdateAction.ChangeCode;
            if (current.Description != TaxCode.Description) return TaxCodeUpdateAction.UpdateDescription;
            if (current.IsActive != TaxCode.IsActive) return TaxCodeUpdateAction.UpdateActive;
            if (current.TaxRate != TaxCode.TaxRate) return TaxCodeUpdateAction.UpdateRate;
            return TaxCodeUpdateAction.UpToDate;
        }

        /// <summary>
        /// Writes the official code, description, rate and active flag into the company's tax code,
        /// creating it when it has none.
        /// </summary>
        public void Update()
        {
            if (UpdateAction == TaxCodeUpdateAction.UpToDate)
                return;
            using (var uow = string.IsNullOrEmpty(_connectionString) ? new UnitOfWork() : new UnitOfWork(XpoDefault.GetDataLayer(_connectionString, AutoCreateOption.SchemaAlreadyExists)))
            {
                // A new code takes its output-tax flag from the official entry. An existing code
                // keeps its own flag, since only the code, description, active flag and rate are
                // overwritten.
                var current = FindTaxCode(uow) ?? new TaxCodes(uow) { IsOutputTax = TaxCode.IsOutputTax };
                current.TaxCode = TaxCode.TaxCode;
                current.Description = TaxCode.Description;
                current.IsActive = TaxCode.IsActive;
                current.TaxRate = TaxCode.TaxRate;
                uow.CommitChanges();
            }
            // If CommitChanges throws, this line is not reached and the action keeps its previous
            // value.
            UpdateAction = TaxCodeUpdateAction.UpToDate;
        }
    }
}
