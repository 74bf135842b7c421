using System;

namespace ClickerFishing.Host
{
    /// <summary>
    /// The start: runs the game and reads the player's commands from standard input, one a line,
    /// until `quit` or the end of the input (which acts as quit).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The data folder is CLICKERFISHING_DATA, else the stand-in's default folder.
            GameHost host = GameHost.Start(Environment.GetEnvironmentVariable(GameHost.DataVariable));
            Console.WriteLine(host.StartOutput);
            Console.WriteLine(GameHost.Help);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(host.Run(line));
                if (host.HasQuit)
                {
                    return 0;
                }
            }

            Console.WriteLine("> quit");
            Console.WriteLine(host.Run("quit"));
            return 0;
        }
    }
}
