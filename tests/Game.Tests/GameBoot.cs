// Boots the game as the Player does, against the game server stand-in started in-process on a free loopback port.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class GameBoot
    {
        static string s_ServerUrl;

        // The in-process server starts, making the other players and guilds of its Data/Others, before any test runs:
        // xunit orders the test classes anew each run, and a test that makes a player or founds a guild on the server
        // directly would otherwise come before them when it runs first (its free guild then taking the quick join).
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StartServer()
        {
            s_ServerUrl = GameServer.Server.Start(0);
        }

        public static string ServerUrl
        {
            get { return s_ServerUrl; }
        }

        // A player's machine: the game pointed at serverUrl (the stand-in by default), its files in dataPath
        // (a new empty folder by default).
        public static PlayerHost Start(string serverUrl = null, string dataPath = null)
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl ?? ServerUrl);
            PlayerHost host = new PlayerHost();
            host.Boot(dataPath ?? NewDataPath());
            return host;
        }

        public static string NewDataPath()
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            return dataPath;
        }

        public static T Find<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        // Runs the battle for that much game time; whether the enemy side's energy (the arena's and the event PvP's,
        // filled by the enemies' energy skills) rose and then fell (spent by an enemy's skill).
        public static bool EnemyEnergyRoseAndFell(PlayerHost host, float seconds)
        {
            GameplayManager gameplay = ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance;
            bool rose = false, fell = false;
            for (float time = 0f; time < seconds; time += 0.1f)
            {
                float before = gameplay.ArenaEnergy;
                host.Wait(0.1f);
                rose |= gameplay.ArenaEnergy > before;
                fell |= rose && gameplay.ArenaEnergy < before;
            }
            return fell;
        }

        // Starts the game from the title as a player does and waits for the lobby; returns its top bar.
        public static GameLobby_Top EnterLobby(PlayerHost host)
        {
            Title_Main title = Find<Title_Main>();
            Assert.NotNull(title);
            Assert.True(EngineHost.Click(title.start_btn));
            host.Wait(5f);
            GameLobby_Top top = Find<GameLobby_Top>();
            Assert.True(top != null, "no lobby; errors: " + string.Join("\n", EngineHost.Errors) + "\n" + host.Show());
            return top;
        }
    }
}
