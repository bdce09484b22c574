/*
 * Fills the XPO ObjectType discriminator on AP bills, debit notes, credit notes and payments that
 * have none, splitting rows at the system cutoff date into past and current classes. Each class is
 * resolved to its XPObjectType through the session, and its Oid is written by parameterized SQL.
 * Only rows whose ObjectType is null are touched, so rows that already have a type keep their
 * class. Nothing changes when no cutoff date is set.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using System;

namespace PelriNo.AP.DatabaseUpdate
{
    public class PastEntriesObjectTypeUpdater : ModuleUpdater
    {
        public PastEntriesObjectTypeUpdater(IObjectSpace objectSpace, Version currentDBVersion)
            : base(objectSpace, currentDBVersion)
        {
        }

        public override void UpdateDatabaseAfterUpdateSchema()
        {
            // The cast needs an XPObjectSpace, since the raw session is used both for
            // ExecuteNonQuery and for the object type lookups.
            Session session = ((XPObjectSpace)ObjectSpace).Session;

            DateTime cutoffDate = SystemData.GetCutoffDate(session);


            // DateTime.MinValue is treated as no cutoff, and in that case every ObjectType is left
            // as it is.
            if (cutoffDate > DateTime.MinValue)
            {
                XPObjectType curObjType = session.GetObjectType(session.GetClassInfo(typeof(Bills)));
                XPObjectType pastObjType = session.GetObjectType(session.GetClassInfo(typeof(PastBills)));

                // Rows before the cutoff are past and rows on or after it are current, so a bill
                // dated exactly at the cutoff gets the Bills type. Rows with a null BillDate match
                // neither statement, because SQL comparisons with null are not true.
                session.ExecuteNonQuery("Update Bills Set ObjectType = @Type Where BillDate < @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { pastObjType.Oid, cutoffDate });
                session.ExecuteNonQuery("Update Bills Set ObjectType = @Type Where BillDate >= @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { curObjType.Oid, cutoffDate });



                XPObjectType curDNObjType = session.GetObjectType(session.GetClassInfo(typeof(APDN)));
                XPObjectType pastDNObjType = session.GetObjectType(session.GetClassInfo(typeof(PastAPDN)));

                // Debit notes are split on DNDate with the same rule as bills.
                session.ExecuteNonQuery("Update APDN Set ObjectType = @Type Where DNDate < @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { pastDNObjType.Oid, cutoffDate });
                session.ExecuteNonQuery("Update APDN Set ObjectType = @Type Where DNDate >= @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { curDNObjType.Oid, cutoffDate });


                XPObjectType curCNObjType = session.GetObjectType(session.GetClassInfo(typeof(APCN)));
                XPObjectType pastCNObjType = session.GetObjectType(session.GetClassInfo(typeof(PastAPCN)));

                // Credit notes are split on CNDate with the same rule.
                session.ExecuteNonQuery("Update APCN Set ObjectType = @Type Where CNDate < @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { pastCNObjType.Oid, cutoffDate });
                session.ExecuteNonQuery("Update APCN Set ObjectType = @Type Where CNDate >= @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { curCNObjType.Oid, cutoffDate });


                XPObjectType pastPaymentObjType = session.GetObjectType(session.GetClassInfo(typeof(PastAPPayment)));
                // The order of the two creditor steps matters. Past payments are typed first, and
                // then the next statement, which has no date test, gives the APPayment type to
                // every creditor payment still untyped, including any with a null PaymentDate.
                session.ExecuteNonQuery("Update Payments Set ObjectType = @Type Where CreditorId Is Not Null And PaymentDate < @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { pastPaymentObjType.Oid, cutoffDate });

                XPObjectType curPaymentObjType = session.GetObjectType(session.GetClassInfo(typeof(APPayment)));
                session.ExecuteNonQuery("Update Payments Set ObjectType = @Type Where CreditorId Is Not Null And ObjectType is null",
                        new string[] { "@Type" }, new object[] { curPaymentObjType.Oid });

                XPObjectType paymentObjType = session.GetObjectType(session.GetClassInfo(typeof(Payment)));
                // Payments with no creditor that are dated on or after the cutoff get the plain
                // Payment type.
                session.ExecuteNonQuery("Update Payments Set ObjectType = @Type Where CreditorId Is Null And PaymentDate >= @CutoffDate AND ObjectType is null",
                        new string[] { "@Type", "@CutoffDate" }, new object[] { paymentObjType.Oid, cutoffDate });
            }

            // The base step runs whether or not a cutoff was set.
            base.UpdateDatabaseAfterUpdateSchema();
        }
    }
}
