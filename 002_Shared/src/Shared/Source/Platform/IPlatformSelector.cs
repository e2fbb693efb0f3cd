/*
 * Contract for choosing between an Android value and an iOS value.
 */
namespace Shared.Source.Platform
{
    public interface IPlatformSelector
    {
        T Select<T>(T android, T ios);
    }
}
