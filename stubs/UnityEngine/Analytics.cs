// Stand-in for Unity Analytics: nothing is sent; each custom event is logged.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Sends nothing and returns nothing here; Unity's CustomEvent sends the event and returns
        /// an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            List<string> pairs = new List<string>();
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    pairs.Add(pair.Key + "=" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }
            string line = customEventName + " {" + string.Join(", ", pairs) + "}";
            Debug.Log("[Analytics] " + line);
        }
    }
}
