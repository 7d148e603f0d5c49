// Stand-in for the Flurry analytics Unity plugin (global FlurryManager), an analytics service. It
// writes each event and its parameters to the log.
using System.Collections;
using System.Linq;
using UnityEngine;

public class FlurryManager : MonoBehaviour
{
    public void init() { Debug.Log("Flurry: session started"); }

    public static void setUserID(string userId) { Debug.Log("Flurry: user " + userId); }

    public static void logEvent(string eventId) { Debug.Log("Flurry: " + eventId); }

    public static void logEvent(string eventId, Hashtable parameters)
    {
        Debug.Log("Flurry: " + eventId + " {" + string.Join(", ", parameters.Keys.Cast<object>()
            .OrderBy(k => k.ToString(), System.StringComparer.Ordinal).Select(k => k + "=" + parameters[k])) + "}");
    }
}
