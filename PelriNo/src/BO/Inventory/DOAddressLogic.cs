namespace PelriNo.BO.Inventory
{
    /// <summary>
    /// Fills a sales document's delivery fields from its customer's default delivery address.
    /// </summary>
    public static class DOAddressLogic
    {
        /// <summary>
        /// A customer without a default delivery address leaves the fields as they are.
        /// </summary>
        public static void AfterChange_Debtor(IDOAddress doc)
        {
            DeliveryAddresses address = doc.Debtor?.BaseDOAddress;
            if (address == null) return;
            doc.DOBranchCode = address.BranchCode;
            doc.DOBranchName = address.BranchName;
            doc.DORegistationNo = address.RegistationNo;
            doc.DOGSTRegNo = address.GSTRegNo;
            doc.DOArea = address.Area;
            doc.DOAddress1 = address.Address1;
            doc.DOAddress2 = address.Address2;
            doc.DOAddress3 = address.Address3;
            doc.DOAddress4 = address.Address4;
            doc.DOContact = address.Contact;
            doc.DOPhone = address.Phone;
            doc.DOPhone2 = address.Phone2;
            doc.DOFax = address.Fax;
            doc.DOEmail = address.Email;
            doc.DORemark = address.Remark;
        }
    }
}
