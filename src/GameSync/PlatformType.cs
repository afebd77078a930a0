/*
 * Enumerates platforms, with explicit values fixing each one's number.
 */
namespace GameSync
{
    public enum PlatformType
    {
        Standalone = 0,
        WindowsPhone = 1,
        Android = 2,
        iOS = 3       
    }
}
