/*
 * For databases at version 2017.5.1.2 or older whose CountryCode system setting (default "MY") is
 * one of the listed codes, fills in each creditor's BranchCode from its registration number and
 * otherwise defaults it to "0000".
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Utils.Extensions;
using System.Collections.Generic;
using PelriNo.BO.AP;

namespace PelriNo.AP.DatabaseUpdate
{
    public class UpdateCreditorBranchCode : SYSAVELModuleUpdater
    {
        public UpdateCreditorBranchCode(IObjectSpace objectSpace, Version currentDBVersion) : base(objectSpace, currentDBVersion)
        {
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();
            if (CurrentDBVersion <= new Version("2017.5.1.2"))
            {
                String countryCode;
                // A separate Session is opened only to read the setting and is disposed right
                // after.
                using (Session s = new Session())
                {
                    countryCode = PelriNo.BO.Maint.SystemData.GetSystemData<string>(s, "CountryCode", "MY");
                }
                var country = new[] { "PH", "MM", "VN", "TH", "LA", "KH", "ID", "US", "LK" };
                if (country.Contains(countryCode))
                {
                    IList<Creditors> creditors = ObjectSpace.GetObjects<Creditors>();
                    foreach(Creditors creditor in creditors)
                    {
                        if (!String.IsNullOrEmpty(creditor.RegistrationNo))
                        {
                            string[] splitRegNo = creditor.RegistrationNo.Split('-');
                            // Only a number with exactly four dash-separated parts sets the code;
                            // for example, "123-456-789-0001" gives "0001". Other shapes keep the
                            // current value.
                            if(splitRegNo.Length == 4)
                            creditor.BranchCode = splitRegNo[3];
                        }
                        // Only null is replaced; an empty BranchCode stays empty.
                        if(creditor.BranchCode == null)
                            creditor.BranchCode = "0000";
                    }
                }
            }
        }
    }
}
