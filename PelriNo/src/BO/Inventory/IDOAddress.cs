/*
 * DO address fields held on a document beside a read-only Debtor reference: branch, registration
 * and GST numbers, area, four address lines, contacts, email and remark are all settable on their
 * own.
 */
using PelriNo.BO.AR;
using PelriNo.BO.Maint;

namespace PelriNo.BO.Inventory
{
    public interface IDOAddress
    {
        Debtors Debtor { get; }

        string DOBranchCode { get; set; }
        string DOBranchName { get; set; }
        string DORegistationNo { get; set; }
        string DOGSTRegNo { get; set; }
        Areas DOArea { get; set; }
        string DOAddress1 { get; set; }
        string DOAddress2 { get; set; }
        string DOAddress3 { get; set; }
        string DOAddress4 { get; set; }
        string DOContact { get; set; }
        string DOPhone { get; set; }
        string DOPhone2 { get; set; }
        string DOFax { get; set; }
        string DOEmail { get; set; }
        string DORemark { get; set; }
    }
}
