/*
 * Marks the given instance as the default by setting its IsDefault to true.
 */
namespace PelriNo.Common
{
    public class ISetDefaultLogic
    {
        public static void SetDefault(ISetDefault instance)
        {
            instance.IsDefault = true;
        }
    }
}
