// Stand-in for the Flurry analytics plugin's Flurry (analytics stand-in): sessions and events are logged, nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    public sealed class Flurry
    {
        public static readonly Flurry Instance = new Flurry();

        Flurry()
        {
        }

        /// <summary>
        /// Both API keys are ignored here; the real plugin starts its session with the key for the
        /// running platform.
        /// </summary>
        public void StartSession(string iOSApiKey, string androidApiKey)
        {
            Debug.Log("Flurry: session started");
        }

        public void LogEvent(string eventName)
        {
            Debug.Log("Flurry: " + eventName);
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Debug.Log("Flurry: " + eventName + " " + Join(parameters));
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters, Dictionary<string, float> values)
        {
            Debug.Log("Flurry: " + eventName + " " + Join(parameters) + " " + Join(values));
        }

        static string Join<T>(Dictionary<string, T> parameters)
        {
            return parameters == null ? "{}" : "{" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) + "}";
        }
    }
}
