/*
 * Shows a short Android toast. The text and the current activity are stored in fields, then
 * showToast is posted to the activity's UI thread, where Toast.makeText builds the toast with
 * LENGTH_SHORT and shows it.
 */
using UnityEngine;

public class ToastMessage
{
    private string toastString;
    private AndroidJavaObject currentActivity;

    public void showToastOnUiThread(string toastString)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        this.toastString = toastString;
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(showToast));
    }

    private void showToast()
    {
        AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject toast = toastClass.CallStatic<AndroidJavaObject>("makeText", currentActivity, toastString,
            toastClass.GetStatic<int>("LENGTH_SHORT"));
        toast.Call("show");
    }
}
