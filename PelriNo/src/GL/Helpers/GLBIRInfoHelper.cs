/*
 * Looks up the GLBIRClsInfo record for a GL account whose SACode is AR or AP. For AR it first
 * finds the debtor whose CompanyCode equals the account code, and for AP the matching creditor.
 * That party's RegistrationNo is then matched against RegTIN.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.Common;

namespace PelriNo.GL.Helpers
{
    public static class GLBIRInfoHelper
    {
        public static GLBIRClsInfo SetCurrentBirCompany(Session session, GLAccount birCompany)
        {   
            GLBIRClsInfo result = null;

            // A null account, any other SACode, a missing debtor or creditor, or no RegTIN match
            // all leave the result null. The method only returns the record and stores nothing.
            if (birCompany != null)
            {
                if (birCompany.SACode == SAType.AR)
                {
                    Debtors debtor = session.FindObject<Debtors>(new BinaryOperator("CompanyCode", birCompany.GLAccountCode));

                    if (debtor != null)
                        result = session.FindObject<GLBIRClsInfo>(new BinaryOperator("RegTIN", debtor.RegistrationNo));
                }
                else if (birCompany.SACode == SAType.AP)
                {
                    Creditors creditor = session.FindObject<Creditors>(new BinaryOperator("CompanyCode", birCompany.GLAccountCode));

                    if (creditor != null)
                        result = session.FindObject<GLBIRClsInfo>(new BinaryOperator("RegTIN", creditor.RegistrationNo));
                }
            }

            return result;
        }
    }
}
