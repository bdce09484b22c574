/*
 * Three choices, Allow, Block and Warning, numbered 0 to 2 in order.
 */
namespace PelriNo.Enums
{
    public enum AllowBlockWarningControl
    {
        Allow, Block, Warning
    }
}
