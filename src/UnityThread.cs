/*
 * Creates at most one UnityThread object and keeps it across scene loads; later calls return at
 * once.
 */
using UnityEngine;

public class UnityThread : MonoBehaviour
{
    private static UnityThread instance;

    public static void initUnityThread()
    {
        if (instance != null)
        {
            return;
        }

        instance = new GameObject("UnityThread").AddComponent<UnityThread>();
        DontDestroyOnLoad(instance.gameObject);
    }
}
