/*
 * Declares the two kinds of creditor credit information, Business and Company.
 */
namespace PelriNo.AP.Controllers
{
    public enum CreditorCreditInfoType
    {
        Business, Company
    }
}
