// The game's start: registers the scenes, optionally serves the level server stand-in
// (--serve DIR; GAME_SERVER gives its address), and runs the player loop from the first scene
// on commands read from standard input.
using System;
using UnityEngine;

namespace GameStart
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register();
            LevelServer server = null;
            var serve = Array.IndexOf(args, "--serve");
            if (serve >= 0 && serve + 1 < args.Length)
            {
                // Serving without GAME_SERVER set uses a fixed loopback address for both sides.
                if (Engine.ServerAddress == null) Engine.ServerAddress = "http://127.0.0.1:8765";
                server = LevelServer.Start(args[serve + 1], Engine.ServerAddress);
            }
            try
            {
                Engine.Run("first", Console.In);
            }
            finally
            {
                if (server != null) server.Stop();
            }
        }
    }
}
