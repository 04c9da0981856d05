/*
 * Thin static wrappers that forward screen states and user actions, with optional context data,
 * straight to ADBMobile tracking.
 */
using System.Collections.Generic;
using UnityEngine;
using com.adobe.mobile;

public class AnalyticsModule
{
    public static void TrackState(string state, Dictionary<string, object> data = null)
    {
        ADBMobile.TrackState(state, data);
    }

    public static void TrackAction(string action, Dictionary<string, object> data)
    {
        ADBMobile.TrackAction(action, data);
    }
}
