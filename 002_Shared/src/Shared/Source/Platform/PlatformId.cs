/*
 * Platform identifiers; Unknown, as value 0, is the default.
 */
namespace Shared.Source.Platform
{
    public enum PlatformId
    {
        Unknown,
        Android,
        IOS
    }
}
