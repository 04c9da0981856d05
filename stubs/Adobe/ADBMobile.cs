// Replacement for the Adobe Mobile Services (ADBMobile) Unity plugin: an analytics stand-in that records each call and sends nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adobe.mobile
{
    public static class ADBMobile
    {
        public static bool CollectingLifecycleData { get; private set; }

        public static void SetContext()
        {
            Log("SetContext", null, null);
        }

        public static void CollectLifecycleData()
        {
            CollectLifecycleData(null);
        }

        public static void CollectLifecycleData(Dictionary<string, object> cdata)
        {
            CollectingLifecycleData = true;
            Log("CollectLifecycleData", null, cdata);
        }

        public static void PauseCollectingLifecycleData()
        {
            CollectingLifecycleData = false;
            Log("PauseCollectingLifecycleData", null, null);
        }

        public static void TrackState(string state, Dictionary<string, object> cdata)
        {
            Log("TrackState", state, cdata);
        }

        public static void TrackAction(string action, Dictionary<string, object> cdata)
        {
            Log("TrackAction", action, cdata);
        }

        private static void Log(string method, string name, Dictionary<string, object> cdata)
        {
            string text = method;
            if (name != null)
            {
                text += " " + name;
            }
            if (cdata != null && cdata.Count > 0)
            {
                text += " " + string.Join(",", cdata.Select(kv => kv.Key + "=" + kv.Value));
            }
            EngineHost.Record("analytics", text);
        }
    }
}
