/*
 * Declares the app-facing analytics contract: firing typed events with optional parameters, and
 * setting user properties from enum or string values.
 */
namespace Shared.Source.Analytics
{
  public interface IAnalyticsController
  {
    void FireEvent(AnalyticsEvent theEvent, params EventParameter[] parameters);

    void SetUserProperty(UserProperty.Name propertyName, UserProperty.Value value);

    void SetUserProperty(UserProperty.Name propertyName, string value);
  }
}
