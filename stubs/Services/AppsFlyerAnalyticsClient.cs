// Stand-in for the AppsFlyer analytics client: it logs each event with Debug.Log.
using System.Collections.Generic;
using System.Linq;
using AnalyticsClient;
using UnityEngine;

public class AppsFlyerAnalyticsClient : IAnalyticsClient
{
    public void SendEvent(string eventName, Dictionary<string, object> parameters)
    {
        Debug.Log("AppsFlyer " + eventName + ": " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
    }
}
