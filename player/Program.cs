/*
 * Parses the command line, boots a Runner on a save folder, then feeds it each line of the
 * commands file, or of standard input, until the input ends. A failing command is printed with its
 * line and the run goes on, so Main always returns 0.
 */
using System;
using System.IO;

namespace Player
{
    /// <summary>
    /// dotnet run --project player -- [--save DIR] [--fb-user NAME] [commands-file]
    /// Reads one command a line from the file, or from standard input when no file is named.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveFolder = null;
            string commandsFile = null;
            // Any argument that is not a recognized flag followed by a value becomes the commands
            // file, so a later one wins and a flag given last is taken as the file name.
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] == "--save" && i + 1 < args.Length)
                {
                    saveFolder = Path.GetFullPath(args[++i]);
                }
                else if (args[i] == "--fb-user" && i + 1 < args.Length)
                {
                    Facebook.Unity.FB.TestUser = args[++i];
                }
                else
                {
                    commandsFile = args[i];
                }
            }
            if (saveFolder == null)
            {
                // Without --save each run gets a fresh, empty folder.
                saveFolder = Path.Combine(Path.GetTempPath(), "game-save-" + Guid.NewGuid().ToString("N"));
            }

            Runner runner = new Runner(Console.Out);
            runner.Boot(saveFolder);
            TextReader input = commandsFile == null ? Console.In : new StreamReader(commandsFile);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                try
                {
                    runner.Execute(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[Player] " + line.Trim() + ": " + e.Message);
                }
            }
            return 0;
        }
    }
}
