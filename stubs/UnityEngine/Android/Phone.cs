// Stands in for the Android phone that AndroidJavaObject and AndroidJavaClass reach: the activity, the game's native module (gip1, e1/e2), Toast, Intent, Uri and PackageManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Android
{
    internal static class Phone
    {
        const string Activity = "com.unity3d.player.UnityPlayerActivity";
        const string NativeClass = "com.pelbevan.mynativemodule.NativeClass";
        const string Intent = "android.content.Intent";
        const string Uri = "android.net.Uri";
        const string Toast = "android.widget.Toast";
        const string PackageManager = "android.content.pm.PackageManager";
        static readonly string[] installedPackages = { "com.google.android.play.games" };

        internal static void Construct(AndroidJavaObject obj, object[] args)
        {
            // Only these two classes can be built, and the constructor arguments are ignored, so
            // an Intent made with an action string gets no action, unlike Android's
            // Intent(String).
            if (obj.className != NativeClass && obj.className != Intent)
                throw missing(obj.className, "<init>");
        }

        internal static object GetStatic(string className, string field)
        {
            if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity") return make(Activity);
            if (className == Toast && field == "LENGTH_SHORT") return 0;
            throw missing(className, field);
        }

        internal static object CallStatic(string className, string method, object[] args)
        {
            if (className == Uri && method == "parse") return make(Uri, "text", args[0]);
            if (className == Toast && method == "makeText") return make(Toast, "text", args[1]);
            throw missing(className, method);
        }

        internal static object Call(AndroidJavaObject obj, string method, object[] args)
        {
            switch (obj.className + "." + method)
            {
                case Activity + ".getPackageManager":
                    return make(PackageManager);
                // Runs the runnable at once on the calling thread, while Android queues it for the
                // UI thread.
                case Activity + ".runOnUiThread":
                    ((AndroidJavaRunnable) args[0])();
                    return null;
                case Activity + ".startActivity":
                    var intent = (AndroidJavaObject) args[0];
                    Engine.Print("start activity: Intent { act=" + intent.get("action") + " dat=" + intent.get("data") +
                                 " pkg=" + intent.get("package") + " }");
                    return null;
                case PackageManager + ".getLaunchIntentForPackage":
                    // Only the packages in the fixed list count as installed.
                    if (Array.IndexOf(installedPackages, args[0]) < 0) return null;
                    var launch = make(Intent, "package", args[0]);
                    launch.fields["action"] = "android.intent.action.MAIN";
                    return launch;
                case Intent + ".setAction":
                    obj.fields["action"] = args[0];
                    return obj;
                case Intent + ".setData":
                    obj.fields["data"] = ((AndroidJavaObject) args[0]).get("text");
                    return obj;
                case Intent + ".setPackage":
                    obj.fields["package"] = args[0];
                    return obj;
                case Toast + ".show":
                    Engine.Print("toast: " + obj.get("text"));
                    return null;
                case NativeClass + ".gip1":
                    var dir = Path.Combine(Engine.DataPath, "internal");
                    Directory.CreateDirectory(dir);
                    return dir;
                case NativeClass + ".e1":
                    var bytes = Encoding.UTF8.GetBytes((string) args[0]);
                    mask(bytes);
                    return Convert.ToBase64String(bytes);
                case NativeClass + ".e2":
                    var coded = Convert.FromBase64String(((string) args[0]).Trim());
                    mask(coded);
                    return Encoding.UTF8.GetString(coded);
            }
            throw missing(obj.className, method);
        }

        // e1/e2: each byte XOR ((0x5A + 7 * i) & 0xFF), then Base64 (the contract's encoding, our own).
        static void mask(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= (byte) ((0x5A + 7 * i) & 0xFF);
        }

        static AndroidJavaObject make(string className, string field = null, object value = null)
        {
            var obj = new AndroidJavaObject(className, new Dictionary<string, object>());
            if (field != null) obj.fields[field] = value;
            return obj;
        }

        /// <summary>
        /// Unity raises an AndroidJavaException for a missing Java member, while this stub throws
        /// an InvalidOperationException.
        /// </summary>
        static Exception missing(string className, string member) =>
            new InvalidOperationException("java.lang.NoSuchMethodError: " + className + "." + member + " (not on the stand-in phone)");
    }
}
