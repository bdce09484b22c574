/*
 * Header is 0 and Footer is 1 implicitly; Right is set to 2, the next number anyway.
 */
namespace PelriNo.Enums
{
    public enum ReportDateTimeStampLocation
    {
        Header,Footer,
        Right = 2,
    }
}
