/*
 * A lower-level analytics sink that takes raw event-name strings, a dictionary of parameters, and
 * string-valued user properties.
 */
using System.Collections.Generic;

namespace Shared.Source.Analytics
{
  public interface IPlatformAnalytics
  {
    void FireEvent(string eventName, Dictionary<string, object> eventParameters);

    void SetUserProperty(UserProperty.Name propertyName, string value);
  }
}
