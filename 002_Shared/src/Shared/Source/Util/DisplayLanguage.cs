/*
 * Languages the UI can show; None, as value 0, is the default.
 */
namespace Shared.Source.Util
{
    public enum DisplayLanguage
    {
        None,
        English,
        Spanish
    }
}
