using System;
using System.IO;
using Player;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        private static string Run(string saveFolder, params string[] commands)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                Runner runner = new Runner(output);
                runner.Boot(saveFolder);
                foreach (string command in commands)
                {
                    runner.Execute(command);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void TapGoesToTheTutorialFirstThenToTheStartScreenOnceItIsComplete()
        {
            string save = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

            string first = Run(save, "frames 5", "tap", "frames 5");
            Assert.Contains("Tap to play", Run(save, "frames 5", "show"));
            Assert.Contains("push GameplayScreen", first);

            FtueSystem.Instance.SetFtueFirstPlayComplete();
            string second = Run(save, "frames 5", "tap", "frames 5", "show", "prefs");
            Assert.Contains("StartScreen", second);
            Assert.Contains("\"sessions_played\":3", second);
        }
    }
}
