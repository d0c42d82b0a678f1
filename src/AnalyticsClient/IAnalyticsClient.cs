using System.Collections.Generic;

namespace AnalyticsClient
{
    /// <summary>
    /// One analytics service. Each event arrives as a name and its parameters.
    /// </summary>
    public interface IAnalyticsClient
    {
        void SendEvent(string eventName, Dictionary<string, object> parameters);
    }
}
