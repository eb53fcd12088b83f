// Stand-in for the DataEye analytics SDK (DCEvent): each event is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class DCEvent
{
    public static void onEvent(string eventId, string label)
    {
        Debug.Log("DCEvent " + eventId + ": " + label);
    }

    public static void onEvent(string eventId, Dictionary<string, string> map)
    {
        Debug.Log("DCEvent " + eventId + ": " + string.Join(", ", map.Select(kv => kv.Key + "=" + kv.Value).ToArray()));
    }
}
