/*
 * Holds one lazily created instance that passes analytics events straight to
 * FirebaseAnalytics.LogEvent. There is one overload for each form used: name only, a parameter
 * array, or a single string or long parameter. The instance keeps no other state.
 */
using Firebase.Analytics;

public class FirebaseHelper
{
    private static FirebaseHelper instance;

    public static FirebaseHelper getInstance()
    {
        if (instance == null)
        {
            instance = new FirebaseHelper();
        }
        return instance;
    }

    public void LogEvent(string name)
    {
        FirebaseAnalytics.LogEvent(name);
    }

    public void LogEvent(string name, Parameter[] parameters)
    {
        FirebaseAnalytics.LogEvent(name, parameters);
    }

    public void LogEvent(string name, string parameterName, string parameterValue)
    {
        FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }

    public void LogEvent(string name, string parameterName, long parameterValue)
    {
        FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
    }
}
