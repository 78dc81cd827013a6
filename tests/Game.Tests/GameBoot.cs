// Boots the game as the Player does, against the game server stand-in started in-process on a free loopback port.
using System;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class GameBoot
    {
        static string s_ServerUrl;

        public static string ServerUrl
        {
            get
            {
                if (s_ServerUrl == null)
                    s_ServerUrl = GameServer.Server.Start(0);
                return s_ServerUrl;
            }
        }

        // A new player's machine: empty data folder, the game pointed at serverUrl (the stand-in by default).
        public static PlayerHost Start(string serverUrl = null)
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl ?? ServerUrl);
            string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            PlayerHost host = new PlayerHost();
            host.Boot(dataPath);
            return host;
        }
    }
}
