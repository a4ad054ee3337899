// Stands in for the Tapsell ad SDK (TapsellSDK): every request is answered with an ad on a later frame; a shown ad is printed and reported watched to the end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapsellSDK
{
    public class Tapsell
    {
        private static Action<TapsellAdFinishedResult> rewardListener;
        private static int nativeAdCount;

        /// <summary>
        /// Does nothing with the key, while the real SDK sets itself up here.
        /// </summary>
        public static void initialize(string appKey)
        {
        }

        /// <summary>
        /// Always delivers an ad a frame later and never calls the other callbacks, though the real
        /// SDK calls them when no ad or no network is available.
        /// </summary>
        public static void requestAd(string zoneId, bool cached, Action<TapsellAd> onAdAvailable,
            Action<string> onNoAdAvailable, Action<TapsellError> onError, Action<string> onNoNetwork,
            Action<TapsellAd> onExpiring)
        {
            var ad = new TapsellAd { zoneId = zoneId };
            TapsellAnswers.later(() => onAdAvailable(ad));
        }

        public static void requestNativeBannerAd(MonoBehaviour monoBehaviour, string zoneId,
            Action<TapsellNativeBannerAd> onAdAvailable, Action<string> onNoAdAvailable,
            Action<TapsellError> onError, Action<string> onNoNetwork)
        {
            nativeAdCount++;
            var ad = new TapsellNativeBannerAd
            {
                zoneId = zoneId,
                title = "تبلیغ " + nativeAdCount,
                description = "متن کوتاه این تبلیغ",
                callToActionText = "نصب"
            };
            TapsellAnswers.later(() => onAdAvailable(ad));
        }

        /// <summary>
        /// Shows nothing: it prints the zone and at once reports the ad completed and rewarded,
        /// where the real SDK first shows the ad.
        /// </summary>
        public static void showAd(TapsellAd ad, TapsellShowOptions showOptions)
        {
            Engine.Print("ad shown: " + ad.zoneId);
            if (rewardListener != null)
                rewardListener(new TapsellAdFinishedResult { completed = true, rewarded = true });
        }

        public static void setRewardListener(Action<TapsellAdFinishedResult> listener)
        {
            rewardListener = listener;
        }
    }

    public class TapsellAd
    {
        public string zoneId;
    }

    public class TapsellNativeBannerAd
    {
        internal string zoneId;
        public string title;
        public string description;
        public string callToActionText;
        private Texture2D icon;
        private Texture2D landscapeBanner;

        public string getTitle() => title;
        public string getDescription() => description;
        public string getCallToAction() => callToActionText;
        public Texture2D getIcon() => icon ?? (icon = new Texture2D(2, 2));
        public Texture2D getLandscapeBannerImage() => landscapeBanner ?? (landscapeBanner = new Texture2D(2, 2));
        public void onShown() => Engine.Print("native ad shown: " + zoneId + " " + title);
        public void onClicked() => Engine.Print("native ad clicked: " + zoneId + " " + title);
    }

    public class TapsellError
    {
        public string error;
    }

    public class TapsellAdFinishedResult
    {
        public bool completed;
        public bool rewarded;
    }

    public class TapsellShowOptions
    {
        public const int ROTATION_UNLOCKED = 3;
        public bool backDisabled;
        public bool immersiveMode;
        public int rotationMode;
        public bool showDialog;
    }

    // Hidden helper kept across scenes: hands each answer over on a frame after the request.
    internal class TapsellAnswers : MonoBehaviour
    {
        private static TapsellAnswers instance;
        private readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        internal static void later(Action answer)
        {
            if (instance == null)
            {
                instance = new GameObject("TapsellSDK").AddComponent<TapsellAnswers>();
                DontDestroyOnLoad(instance.gameObject);
            }
            instance.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
        }

        private void Update()
        {
            while (pending.Count > 0 && pending[0].Key < Time.frameCount)
            {
                var answer = pending[0].Value;
                pending.RemoveAt(0);
                answer();
            }
        }
    }
}
