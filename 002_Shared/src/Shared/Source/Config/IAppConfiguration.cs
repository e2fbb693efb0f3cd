/*
 * Selects one of five build configurations and reads string or string-array settings by key.
 */
namespace Shared.Source.Config
{
  public enum Configuration
  {
    Dev,
    Qa,
    Staging,
    Prod,
    Debug
  }

  public interface IAppConfiguration
  {
    string this[string key] { get; }

    Configuration CurrentConfiguration { get; }

    string[] GetStringArrayForKey(string key);
  }
}
