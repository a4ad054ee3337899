/*
 * Bridges Unity C# code to a Java class on Android. Each method looks up Unity's current activity
 * where it needs one, builds a fresh instance of the native class, and calls one of its methods by
 * name through JNI, returning its string result when it has one. Nothing is cached between calls.
 */
using UnityEngine;

public class AndroidCaller : MonoBehaviour
{
		public AndroidCaller ()
		{

		}
		/// <summary>
		/// Passes the current activity to native method ct1 and discards any result.
		/// </summary>
		public static void checkTamper ()
		{
				AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
				AndroidJavaObject nativeClass = new AndroidJavaObject ("com.pelbevan.mynativemodule.NativeClass");
				nativeClass.Call ("ct1", currentActivity);
		}

		/// <summary>
		/// Returns the string that native method gip1 gives for the current activity.
		/// </summary>
		public static string getInternalPath ()
		{
				AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
				AndroidJavaObject nativeClass = new AndroidJavaObject ("com.pelbevan.mynativemodule.NativeClass");
				return nativeClass.Call<string> ("gip1", currentActivity);
		}

		/// <summary>
		/// Returns whatever native method e1 produces for the input.
		/// </summary>
		public static string encrypt (string input)
		{
				AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject nativeClass = new AndroidJavaObject ("com.pelbevan.mynativemodule.NativeClass"); 
				return nativeClass.Call<string> ("e1", input);
		}

		/// <summary>
		/// Same as encrypt, but routes the input through native method e2.
		/// </summary>
		public static string decrypt (string input)
		{
				AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject nativeClass = new AndroidJavaObject ("com.pelbevan.mynativemodule.NativeClass");
				return nativeClass.Call<string> ("e2", input);
		}
}
