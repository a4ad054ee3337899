// Registers the game's three scenes with the engine stand-in and builds the first one: the start
// script, the ad loader and the menu music, which keep themselves across scenes.
using UnityEngine;

namespace GameStart
{
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("first", BuildFirst);
            Engine.RegisterScene("menu", MenuScene.Build);
            Engine.RegisterScene("main", MainScene.Build);
        }

        private static void BuildFirst()
        {
            // The config loader sits on the ad loader's object, which outlives this scene, so the
            // config request that the start sends still finishes after the next scene opens.
            var adLoader = new GameObject("AdLoader");
            adLoader.AddComponent<AdLoader>();
            var downloadHelper = adLoader.AddComponent<DownloadHelper>();

            var intro = new GameObject("IntroAudio");
            intro.AddComponent<AudioSource>().playOnAwake = false;
            intro.AddComponent<IntroAudioScript>();

            new GameObject("FirstScene").AddComponent<FirstSceneScript>().downloadHelper = downloadHelper;
        }
    }
}
