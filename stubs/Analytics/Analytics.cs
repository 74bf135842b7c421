// Stand-in for the engine's analytics service (UnityEngine.Analytics; not the service): a custom event is written to the log with its parameters.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            IEnumerable<string> values = (eventData ?? new Dictionary<string, object>())
                .Select(pair => pair.Key + "=" + System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            Engine.Report("Analytics: " + customEventName + " {" + string.Join(", ", values) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
