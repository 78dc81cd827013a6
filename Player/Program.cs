// The Player's start: boots the game and reads commands from standard input or from a file.
using System;
using System.IO;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without --data, game data goes to a "game-player" folder in the system temp
            // directory.
            string dataPath = Path.Combine(Path.GetTempPath(), "game-player");
            string commandFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                // "--data DIR" sets the data folder; any other argument is taken as the command
                // file, the last one winning.
                if (args[i] == "--data" && i + 1 < args.Length)
                    dataPath = args[++i];
                else
                    commandFile = args[i];
            }
            Directory.CreateDirectory(dataPath);
            TextReader input = commandFile == null ? Console.In : new StreamReader(commandFile);
            PlayerHost host = new PlayerHost();
            host.Boot(dataPath);
            Console.WriteLine("ready: show, click PATH, type PATH [TEXT], tap PATH, drag FROM TO [HOLD], wait SECONDS, sleep SECONDS, quit");
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (commandFile != null)
                    Console.WriteLine("> " + line);
                // Run returns false on quit. The end of input also stops the loop.
                if (!host.Run(line, Console.Out))
                    break;
            }
            return 0;
        }
    }
}
