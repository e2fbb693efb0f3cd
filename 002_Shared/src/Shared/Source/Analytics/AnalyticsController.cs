/*
 * Turns typed analytics calls into plain strings and dictionaries for the injected platform sink.
 * Event and property enums become their Description text, and null event parameters are dropped.
 * Each remaining parameter writes its own key into one shared dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Source.Util.Extensions;

namespace Shared.Source.Analytics {
    public class AnalyticsController : IAnalyticsController {
        private readonly IPlatformAnalytics _platformAnalytics;


        public AnalyticsController(IPlatformAnalytics platformAnalytics) {
            _platformAnalytics = platformAnalytics;
            // Fires the splash-screen event during construction, so the field assignment above
            // must come first because this call uses it.
            FireEvent(AnalyticsEvent.SplashScreen);
        }


        public void FireEvent(AnalyticsEvent theEvent, params EventParameter[] parameters) {
            parameters = parameters.Where(parameter => parameter != null).ToArray();
            var eventName = theEvent.GetDescription();

            var dictionary = new Dictionary<string, object>();
            foreach (var parameter in parameters) {
                parameter.AddToDictionary(dictionary);
            }

            _platformAnalytics.FireEvent(eventName, dictionary);
        }


        public void SetUserProperty(UserProperty.Name propertyName, UserProperty.Value value) {
            _platformAnalytics.SetUserProperty(propertyName, value.GetDescription());
        }

        public void SetUserProperty(UserProperty.Name propertyName, string value) {
            _platformAnalytics.SetUserProperty(propertyName, value);
        }
    }
}
