// Stand-in for the Unity engine (misc): Caching, Resources.UnloadUnusedAssets and JsonUtility over System.Text.Json (public fields, as Unity serialises them).
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class Caching
    {
        public static int clearCount;

        public static bool ClearCache()
        {
            clearCount++;
            return true;
        }
    }

    public static class Resources
    {
        sealed class DoneOperation : AsyncOperation
        {
            public DoneOperation() { SetDone(); }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new DoneOperation();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are read here as well as public fields, and private fields marked
        /// SerializeField are not, whereas Unity's JsonUtility reads fields only, private
        /// SerializeField ones included.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
        };

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                return JsonSerializer.Deserialize(json, type, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
