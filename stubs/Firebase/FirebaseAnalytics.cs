// Stand-in for Firebase Analytics (Firebase.Analytics): every event and screen is logged with its
// parameters, and kept in FirebaseAnalytics.StandInEvents for a test to read.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    /// <summary>
    /// A named value of an event.
    /// </summary>
    public class Parameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    /// <summary>
    /// Stand-in only: an event as the analytics stand-in received it.
    /// </summary>
    public class StandInEvent
    {
        public string Name;
        public Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public override string ToString()
        {
            return Name + " {" + string.Join(", ", Parameters.Select(p => p.Key + "=" + string.Format(CultureInfo.InvariantCulture, "{0}", p.Value))) + "}";
        }
    }

    /// <summary>
    /// Firebase Analytics.
    /// </summary>
    public static class FirebaseAnalytics
    {
        public static readonly string EventLevelUp = "level_up";
        public static readonly string EventSpendVirtualCurrency = "spend_virtual_currency";
        public static readonly string ParameterCharacter = "character";
        public static readonly string ParameterItemName = "item_name";
        public static readonly string ParameterLevel = "level";
        public static readonly string ParameterPrice = "price";
        public static readonly string ParameterValue = "value";
        public static readonly string ParameterVirtualCurrencyName = "virtual_currency_name";

        /// <summary>
        /// Stand-in only: the events logged so far (screens as "screen_view"), oldest first.
        /// </summary>
        public static readonly List<StandInEvent> StandInEvents = new List<StandInEvent>();

        public static void LogEvent(string name)
        {
            Log(name);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Log(name, parameters ?? new Parameter[0]);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Log(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Log(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Log(name, new Parameter(parameterName, parameterValue));
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Log("screen_view", new Parameter("screen_name", screenName), new Parameter("screen_class", screenClass));
        }

        /// <summary>
        /// Any name and parameters are kept here, with no upload to Firebase; the real SDK checks
        /// event and parameter names and sends valid events to the Analytics service. A repeated
        /// parameter name leaves only its last value.
        /// </summary>
        private static void Log(string name, params Parameter[] parameters)
        {
            var logged = new StandInEvent { Name = name };
            foreach (var parameter in parameters)
            {
                logged.Parameters[parameter.Name] = parameter.Value;
            }
            StandInEvents.Add(logged);
            Debug.Log("[FirebaseAnalytics] " + logged);
        }
    }
}
