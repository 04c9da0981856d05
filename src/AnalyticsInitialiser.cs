/*
 * Starts ADBMobile lifecycle tracking once per app run with a launch data entry, then pauses and
 * resumes that tracking as the application is paused and resumed.
 */
using System.Collections.Generic;
using UnityEngine;
using com.adobe.mobile;

public class AnalyticsInitialiser : MonoBehaviour
{
    private static bool initialised = false;

    void Awake()
    {
        // The static flag keeps later instances, such as one created after a scene reload, from
        // repeating the launch call.
        if (!initialised)
        {
            ADBMobile.SetContext();
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("launch.data", "added");
            ADBMobile.CollectLifecycleData(data);

            initialised = true;
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            ADBMobile.PauseCollectingLifecycleData();
        }
        else
        {
            ADBMobile.CollectLifecycleData();
        }
    }
}
