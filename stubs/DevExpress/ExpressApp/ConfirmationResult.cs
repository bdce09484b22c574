// Stand-in for the vendor's application framework (DevExpress.ExpressApp): the answer to a confirmation.
namespace DevExpress.ExpressApp
{
    public enum ConfirmationResult { Yes, No, Cancel }
}
