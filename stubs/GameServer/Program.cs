// Start of the game server stand-in as a program: `dotnet run --project stubs/GameServer -- --port N`
// (or env GAME_SERVER_PORT; 0 = a free port; none = 5000, the port of Resources/GameSettings.json). Prints the URL it listens on; runs until stopped.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    setting = args[++i];
            }
            int port = 5000;
            if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
            {
                Console.Error.WriteLine("port must be a number: " + setting);
                return 2;
            }
            Server.Verbose = true;
            string url = Server.Start(port);
            Console.WriteLine("GameServer listening on " + url);
            Console.Out.Flush();

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.Wait();
            Server.Stop();
            return 0;
        }
    }
}
