/*
 * Ten tax type codes valued 1 to 10, so zero names none.
 */
namespace PelriNo.Attributes
{
    public enum TaxType
    {
        SR = 1,
        ZR = 2,
        EX = 3,
        OS = 4,
        NA = 5,
        CO = 6,
        DM = 7,
        IM = 8,
        DE = 9,
        NR = 10,
    }
}
