// Stand-in for the Unity Analytics client: it logs each event with Debug.Log.
using System.Collections.Generic;
using System.Linq;
using AnalyticsClient;
using UnityEngine;

public class UnityAnalyticsClient : IAnalyticsClient
{
    public void SendEvent(string eventName, Dictionary<string, object> parameters)
    {
        Debug.Log("UnityAnalytics " + eventName + ": " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
    }
}
