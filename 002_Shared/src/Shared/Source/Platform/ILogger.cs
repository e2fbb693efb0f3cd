/*
 * Platform logging contract with error and debug levels, each taking a tag and a message.
 */
namespace Shared.Source.Platform
{
    public interface ILogger
    {
        void Error(string tag, string message);

        void Debug(string tag, string message);
    }
}
