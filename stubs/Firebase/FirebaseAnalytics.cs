// Stands in for Firebase Analytics (Firebase.Analytics): each logged event is printed as "event: NAME k=v ...".
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string ParameterItemName = "item_name";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        /// <summary>
        /// Only prints one line built from the name and parameters; the real LogEvent records the
        /// event for Firebase Analytics and prints nothing.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var line = new StringBuilder("event: " + name);
            foreach (var parameter in parameters)
                line.Append(' ').Append(parameter.name).Append('=').Append(parameter.value);
            Engine.Print(line.ToString());
        }

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            LogEvent(name, new Parameter(parameterName, parameterValue));

        public static void LogEvent(string name, string parameterName, long parameterValue) =>
            LogEvent(name, new Parameter(parameterName, parameterValue));
    }

    public class Parameter
    {
        internal readonly string name;
        internal readonly string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue) :
            this(parameterName, parameterValue.ToString(CultureInfo.InvariantCulture))
        {
        }
    }
}
